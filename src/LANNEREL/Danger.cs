/*
 * Kills the player on a physical, non-trigger collision with anything tagged Player.
 */
using UnityEngine;  

namespace LANNEREL
{
    public class Danger : MonoBehaviour
    {
        void OnCollisionEnter2D(Collision2D col)
        {
            if (col.gameObject.CompareTag("Player"))
            {
                col.gameObject.GetComponent<Player>().Kill();
            }
        }
    }
}
