/*
 * Plays the win particles where any object tagged Player enters this trigger.
 */
using UnityEngine;

namespace LANNEREL
{
    public class WinParticleTrigger : MonoBehaviour
    {
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "Player")
            {
                Particles.Instance.PlayWinParticles(other.transform.position);
            }
        }
    }
}
