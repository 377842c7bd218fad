/*
 * Shakes the game camera when this object is near the screen, or anywhere if playOffScreen is set.
 */
using UnityEngine;

namespace LANNEREL
{
    public class RumbleTrigger : MonoBehaviour
    {
        public bool playOffScreen;

        public void Rumble(float duration = 0.2f)
        {
            Vector3 posVp = Camera.main.WorldToViewportPoint(transform.position);

            // The margin is wider sideways: a viewport x of 1.2 still rumbles, but a y of 1.2 does
            // not.
            if (playOffScreen || posVp.x > -0.3f && posVp.x < 1.3f && posVp.y > -0.1f && posVp.y < 1.1f)
            {
                GameCamera.instance.Rumble(duration);
            }
        }
    }
}
