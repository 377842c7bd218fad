/*
 * Base for solid level pieces: when the player collides, it bounces the player off and plays
 * particles at the contact point.
 */
using UnityEngine;

namespace LANNEREL
{
    public class Block : MonoBehaviour
    {
        public string collisionSFX;
        protected virtual void OnCollisionEnter2D(Collision2D other)
        {
            if (other.gameObject.tag == "Player")
            {
                // Points from the first contact to the player's centre, giving the wall normal
                // that HitWall uses.
                Vector2 surface_normal = (Vector2)other.gameObject.transform.position - other.contacts[0].point;

                other.gameObject.GetComponent<Player>().HitWall(surface_normal);
                Particles.Instance.PlayBlockParticles(other.contacts[0].point);
            }
        }
    }
}
