/*
 * Base for surfaces the player can touch. Triggers add this edge to the player's edges collection
 * and remove it again, and CollisionWithPlayer decides the outcome, by default killing the player
 * and returning true.
 */
using UnityEngine;

namespace LANNEREL
{
    public class Edge : MonoBehaviour
    {

        /// <summary>
        /// RotatingBlock rotates this value when its block turns.
        /// </summary>
        public Direction direction;

        public string collisionSFX;
        public virtual bool CollisionWithPlayer(Player player, Vector2 surface_normal)
        {
            player.Kill();
            return true;

        }
        protected virtual void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "Player")
            {

                other.gameObject.GetComponent<Player>().edges.Add(this);
            }

        }

        protected virtual void OnTriggerExit2D(Collider2D other)
        {
            if (other.tag == "Player")
            {

                other.gameObject.GetComponent<Player>().edges.Remove(this);
            }

        }
    }

}
