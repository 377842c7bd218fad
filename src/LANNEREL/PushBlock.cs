/*
 * A block the player can shove one unit along the grid. On a player collision it snaps the push to
 * a Direction and checks the destination for other blocks. It slides there if the way is free, and
 * bounces the player off either way. The starting local position is kept, so a level restart
 * returns the block there and stops any slide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace LANNEREL
{
    public class PushBlock : Block
    {
        public static event Action e_Pushed;

        Vector3 startPos;
        const float castRadius = .3f;
        const float speed = 5f;


        public void Awake()
        {
            startPos = transform.localPosition;
        }
        protected override void OnCollisionEnter2D(Collision2D other)
        {
            if (other.gameObject.CompareTag("Player"))
            {
                // The direction from player to block, snapped by VectorToDirection, so the block
                // moves away from the player.
                Direction dir = DirectionUtility.VectorToDirection(transform.position - other.transform.position);
                Vector3 targetPos = transform.position + (Vector3)DirectionUtility.DirectionToVector(dir);
                // A zero cast distance makes this an overlap test of a circle with radius 0.3 at
                // the destination.
                RaycastHit2D[] hit = Physics2D.CircleCastAll(targetPos, castRadius, Vector2.zero, 0);


                bool hasRoom = true;
                foreach(RaycastHit2D r in hit)
                {

                    // Only colliders tagged BLOCK stop the push; other colliders, such as the
                    // player, don't.
                    if (r.collider.CompareTag("BLOCK"))
                    {
                  

                        hasRoom = false;
                        break;
                    }
                }


                if (hasRoom)
                {
                    StartCoroutine(Slide(targetPos));
                }
                           

                base.OnCollisionEnter2D(other);

            }
        }

        IEnumerator Slide(Vector3 targetPos)
        {

            if(e_Pushed != null)
            {
                e_Pushed();
            }
           // Lerps at 5 × deltaTime until within about 0.03 units (0.001 squared), then snaps to
           // the exact cell.
           while(( transform.position - targetPos).sqrMagnitude >= .001f)
            {
                transform.position = Vector3.Lerp(transform.position, targetPos, speed * Time.deltaTime);
                yield return null;

            }

            transform.position = targetPos;

        }

        void OnEnable()
        {
            LevelLoader.e_RestartLevel += Reset;
        }

        void OnDisable()
        {
            LevelLoader.e_RestartLevel -= Reset;
        }
        void Reset()
        {
            // Stops a slide in progress so it can't carry the block away from startPos after the
            // reset.
            StopAllCoroutines();
            transform.localPosition = startPos;
        }
    }
}
