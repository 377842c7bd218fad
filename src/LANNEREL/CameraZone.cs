/*
 * Defines an area that constrains the game camera while the player is inside it. Entering
 * registers the zone with GameCamera and raises e_playerEntered; leaving unregisters it. The
 * camera asks GetClampedPosition for a point. That point is either a fixed override point or the
 * closest point in a shrunken copy of the area's bounds.
 */
using UnityEngine;

namespace LANNEREL
{
    public class CameraZone : MonoBehaviour
    {
        public delegate void CameraZoneEvent(CameraZone c);
        public static event CameraZoneEvent e_playerEntered;

        int number;

        public BoxCollider2D area;
        public Transform overridePoint;

        Bounds CalculateBounds()
        {

            Bounds bounds = area.bounds;
            Vector3 boundSize = bounds.size;
            // Shrinks by 3 in x and 8 in y, collapsing to 0.1 when too small: a 10×12 area yields
            // a 7×4 box, and a 2×6 area a 0.1×0.1 box.
            boundSize.x = boundSize.x > 3 ? boundSize.x - 3 : .1f;
            boundSize.y = boundSize.y > 8 ? boundSize.y - 8 : .1f;
            bounds.size = boundSize;
            return bounds;
        }

        public int GetNumber()
        {
            // Assigned lazily; the int overload of Random.Range excludes the maximum, so values
            // lie in 1..998.
            if (number == 0)
            {
                number = Random.Range(1, 999);
            }

            return number;
        }
        public Vector3 GetClampedPosition(Vector3 pos)
        {
            if (overridePoint != null)
            {
                return overridePoint.position;
            }
            return CalculateBounds().ClosestPoint(pos);
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "Player")
            {
                GameCamera.instance.AddZone(this);

                if (e_playerEntered != null)
                {
                    e_playerEntered(this);
                }
            }

        }

        void OnTriggerExit2D(Collider2D other)
        {

            if (other.tag == "Player")
            {
                GameCamera.instance.RemoveZone(this);
            }

        }
    }
}
