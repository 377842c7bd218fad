/*
 * Rotates a block between four directions and keeps the directions of its edges in step.
 * SetDirection turns it instantly. RotateTo turns it over several frames with its animators
 * running, and switches the edge directions once the turn is more than half done. Edge directions
 * are rotated relative to the old facing. Collisions bounce the player only when SameLane accepts
 * the block's position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LANNEREL
{
    public class RotatingBlock : Block
    {
        public float speed = 1;
        /// <summary>
        /// Edges whose direction field is rotated along with the block.
        /// </summary>
        public Edge[] edges;
        /// <summary>
        /// These run only during RotateTo; the rest of the time they are paused at speed 0.
        /// </summary>
        public Animator[] animators;

        [SerializeField]
        Direction direction;
        void Awake()
        {
            // Applies the rotation of the serialized direction; since the old and new directions
            // are equal here, edge directions stay as authored.
            SetDirection(direction);

            if (animators.Length > 0)
            {
                foreach (Animator a in animators)
                {
                    a.speed = 0f;
                }
            }
        }



        public void SetDirection(Direction newDirection)
        {
            Direction oldDirection = direction;
            direction = newDirection;
            transform.rotation = DirectionUtility.DirectionToQuaternion(newDirection);
            // With the same direction or no edges, only the transform is set.
            if(edges.Length == 0 || oldDirection == newDirection)
            {
                return;
            }
            // Rotates each edge by the same relative turn as the block: clockwise, anticlockwise
            // or a half turn. For example, a block turned clockwise also turns each edge's
            // direction clockwise.
            if (newDirection == DirectionUtility.Rotate90ClockWise(oldDirection))
            {
                foreach (Edge e in edges)
                {

                    e.direction = DirectionUtility.Rotate90ClockWise(e.direction);

                }
            }
            else if (newDirection == DirectionUtility.Rotate90AntiClockWise(oldDirection))
            {
                foreach (Edge e in edges)
                {

                    e.direction = DirectionUtility.Rotate90AntiClockWise(e.direction);

                }
            }
            else if (newDirection == DirectionUtility.Opposite(oldDirection))
            {
                foreach (Edge e in edges)
                {

                    e.direction = DirectionUtility.Opposite(e.direction);

                }
            }
        }

        /// <summary>
        /// The same edge bookkeeping as SetDirection, without touching the transform, so RotateTo
        /// can switch the edges partway through a turn.
        /// </summary>
        void SetEdgeDirection(Direction newDirection)
        {
            Direction oldDirection = direction;
            direction = newDirection;
  
            if (edges.Length == 0 || oldDirection == newDirection)
            {
                return;
            }
            if (newDirection == DirectionUtility.Rotate90ClockWise(oldDirection))
            {
                foreach (Edge e in edges)
                {

                    e.direction = DirectionUtility.Rotate90ClockWise(e.direction);

                }
            }
            else if (newDirection == DirectionUtility.Rotate90AntiClockWise(oldDirection))
            {
                foreach (Edge e in edges)
                {

                    e.direction = DirectionUtility.Rotate90AntiClockWise(e.direction);

                }
            }
            else if (newDirection == DirectionUtility.Opposite(oldDirection))
            {
                foreach (Edge e in edges)
                {

                    e.direction = DirectionUtility.Opposite(e.direction);

                }
            }
        }


        public IEnumerator RotateTo(Direction newDirection) {
            Quaternion turnTo = DirectionUtility.DirectionToQuaternion(newDirection);
            if (animators.Length > 0)
            {
                foreach (Animator a in animators)
                {
                    a.speed = 1f;
                }
            }

            bool pastHalfWay = false;
            while ( transform.rotation != turnTo)
            {

                // Turns 360 × speed degrees per second; at speed 1, a 90-degree turn takes about
                // 0.25 s and a half turn about 0.5 s.
                transform.rotation = Quaternion.RotateTowards(transform.rotation, turnTo, Time.deltaTime * 360 * speed);
                // Edges switch once the block is within 45 degrees of the goal: halfway through a
                // 90-degree turn, or three quarters of the way through a half turn. The flag makes
                // the switch happen only once.
                if(!pastHalfWay && Quaternion.Angle(transform.rotation, turnTo) < 45)
                {
                    SetEdgeDirection(newDirection);
                    pastHalfWay = true;
                }
                yield return null;
            }
            if (animators.Length > 0)
            {
                foreach (Animator a in animators)
                {
                    a.speed = 0f;
                }
            }
            // Snaps to the exact quaternion, then yields one more frame before callers continue.
            transform.rotation = DirectionUtility.DirectionToQuaternion(newDirection);
            yield return null;

        }

        protected override void OnCollisionEnter2D(Collision2D other)
        {
            if (other.gameObject.tag == "Player")
            {


                Player p = other.gameObject.GetComponent<Player>();
                if (p && p.SameLane(transform.position))
                {
                    Vector2 surface_normal = (Vector2)other.gameObject.transform.position - other.contacts[0].point;

                    other.gameObject.GetComponent<Player>().HitWall(surface_normal);
                    Particles.Instance.PlayBlockParticles(other.contacts[0].point);

                }
            }

        }

    }
}
