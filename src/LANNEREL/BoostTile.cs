/*
 * When an object tagged Player enters this trigger, sets the Player found on it or its parents to
 * its maximum speed.
 */
using UnityEngine;

namespace LANNEREL
{
    public class BoostTile : MonoBehaviour
    {
        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "Player")
            {
                Debug.Log("Enter Edge");
                Player p = other.gameObject.GetComponentInParent<Player>();
                p.speed = p.SPEED_MAX;
            }
        }
    }
}
