/*
 * Drives a RotatingBlock through a list of timed instructions. Start snaps the block to the first
 * instruction's direction and launches MoveRoutine. That routine waits each instruction's
 * duration, turns the block, then advances with GetNextInstruction, either looping or
 * ping-ponging. Deactivate pauses the waiting but not a turn already under way; Activate resumes
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LANNEREL
{
    public class RotatingBlockSequence : MonoBehaviour, IActivatable
    {
        [System.Serializable]
        public struct MoveInstruction
        {
            public Direction direction;
            /// <summary>
            /// Seconds to wait before turning to this direction; only whole numbers are possible.
            /// </summary>
            public int duration;
        }

        public bool pingPong;
        public MoveInstruction[] moveInstructions;

        RotatingBlock rotatingBlock;
        int currentInstruction;
        /// <summary>
        /// True while ping-pong is stepping back toward index 0.
        /// </summary>
        bool reversed;
        bool active = true;

        void Start()
        {
            rotatingBlock = GetComponent<RotatingBlock>();

            // An empty list leaves the block as it is and starts no routine.
            if (moveInstructions.Length > 0)
            {
                rotatingBlock.SetDirection(moveInstructions[currentInstruction].direction);
                StartCoroutine(MoveRoutine());
            }
        }

        /// <summary>
        /// Ping-pong with three steps goes 0,1,2,1,0,1… . Otherwise it wraps to 0.
        /// </summary>
        void GetNextInstruction()
        {
            if (reversed)
            {
                if (currentInstruction > 0)
                {
                    currentInstruction--;

                }

                if (currentInstruction == 0)
                {
                    reversed = false;
                }



            }
            else
            {
                currentInstruction++;

                if (currentInstruction == moveInstructions.Length)
                {
                    if (pingPong)
                    {
                        // Steps back from one past the end: length 3 goes from 3 to 1 and length 2
                        // goes to 0. Landing on 0 goes forward again, and length 1 stays at 0.
                        currentInstruction = Mathf.Max(currentInstruction - 2, 0);
                        reversed = currentInstruction > 0;
                    }
                    else
                    {
                        currentInstruction = 0;
                    }
                }
            }
        }

        // Rotates the block through its instructions over time.
        IEnumerator MoveRoutine()
        {
            float timer = 0;


            while (true)
            {
                timer = 0;
                // The first pass waits on instruction 0 and then turns to the direction Start
                // already set, so the first visible turn is toward index 1.
                while (timer < moveInstructions[currentInstruction].duration)
                {
                    if (!active)
                    {
                        // While the sequence is inactive, the timer doesn't advance.
                        yield return new WaitUntil(() => active); 
                    }
                    timer += Time.deltaTime;
                    yield return null;
                }
                yield return StartCoroutine(rotatingBlock.RotateTo(moveInstructions[currentInstruction].direction));
                GetNextInstruction();
            }
        }

        public void Activate()
        {
            active = true;
        }

        public void Deactivate()
        {
            active = false;
        }
    }
}
