/*
 * A one-way door. A player arriving on the side its up axis points to makes the door solid and
 * bounces off it. A player arriving from the other side triggers the open animation and passes
 * through the trigger.
 */
using UnityEngine;

namespace LANNEREL
{
    public class OneWayDoor : Block
    {
        Collider2D _collider;
        Animator animator;
        int openHash;

        void Start()
        {
            _collider = GetComponent<Collider2D>();
            animator = GetComponent<Animator>();
            openHash = Animator.StringToHash("Open");

        }

        void OnTriggerEnter2D(Collider2D col)
        {
            if (col.CompareTag("Player"))
            {
                Vector2 heading = col.transform.position - transform.position;

                // Heading isn't normalised, so the dot product is distance times cosine: a player
                // 1 unit straight along up scores 1 and is blocked.
                if (Vector2.Dot(heading, transform.up) > .5f)
                {
                    _collider.isTrigger = false;

                }
                else if (animator)
                {
                    animator.SetTrigger(openHash);

                }
            }
        }

        void OnCollisionStay2D(Collision2D other)
        {
            base.OnCollisionEnter2D(other);
            // After the bounce, the door reverts to a trigger for later passes.
            _collider.isTrigger = true;
        }


    }

}
