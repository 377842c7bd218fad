/*
 * Models a door that is passable when open and solid when closed, and kills the player if it
 * closes on them. While open, its box collider is a trigger, so the enter and exit triggers track
 * whether the player is inside. Close uses that record to call Kill. DoorButton drives Open and
 * Close.
 */
using UnityEngine;

namespace LANNEREL
{
    public class CrushBlock : Block
    {
        public Animator animator;
        public bool open { get; private set; }

        Player player;

        BoxCollider2D boxCollider;
        int openHash;

        public void Start()
        {
            openHash = Animator.StringToHash("Open");
            boxCollider = GetComponent<BoxCollider2D>();
            // Starts closed; no player has been recorded yet, so nothing is killed.
            Close();

        }
        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "Player")
                player = other.gameObject.GetComponentInParent<Player>();

        }

        void OnTriggerExit2D(Collider2D other)
        {
            if (other.tag == "Player")
                player = null;
        }


        public void Close()
        {
            if (player)
                player.Kill();

            if (animator)
                animator.SetBool(openHash, false);
            boxCollider.isTrigger = false;
            open = false;

            // Cleared here because a solid collider won't send the trigger exit that normally
            // clears it.
            player = null;
        }

        public void Open()
        {
            if (animator)
                animator.SetBool(openHash, true);
            boxCollider.isTrigger = true;
            open = true;
        }

        public void Rumble()
        {
            Vector3 pos = Camera.main.WorldToViewportPoint(transform.position);

            // Rumbles only when the block is near or on screen: viewport x between -0.1 and 1.1,
            // and y between 0.1 and 1.1.
            if (pos.x > -.1f && pos.x < 1.1f && pos.y > .1f && pos.y < 1.1f)
            {
                GameCamera.instance.Rumble();
            }
        }
    }
}
