/*
 * Moves the object forever through a list of axis-aligned steps, each measured from where the
 * object stands when the step begins, with a pause after each one. A single coroutine started in
 * Start does all the work. It moves toward the target at moveSpeed and waits pauseTime. Then it
 * advances the step index, either cycling or ping-ponging with reversed directions. The animators
 * are frozen at speed 0 during pauses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LANNEREL
{
    // It infinitely follows the path.
    public class MovePath : MonoBehaviour
    {
        public float moveSpeed;
        public float pauseTime;
        public bool pingPong;
        public MoveInstruction[] moveInstructions;
        public Animator[] animators;
        private int currentInstruction;
        private bool reversed;
        
        private bool active = true;

        [System.Serializable]
        public struct MoveInstruction
        {
            public Direction direction;
            public int distance;
        }
        
        private Vector3 GetTarget(int i, bool reversed)
        {
            Vector3 direction = Vector3.zero;

            // An out-of-range index gives a zero offset, so the target equals the current position
            // and that step ends at once.
            if (i < moveInstructions.Length && i >= 0)
            {
                switch (moveInstructions[i].direction)
                {
                    case Direction.UP:
                        direction = (reversed ? Vector3.down : Vector3.up) * moveInstructions[i].distance;
                        break;
                    case Direction.DOWN:
                        direction = (reversed ? Vector3.up : Vector3.down) * moveInstructions[i].distance;
                        break;
                    case Direction.LEFT:
                        direction = (reversed ? Vector3.right : Vector3.left) * moveInstructions[i].distance;
                        break;
                    case Direction.RIGHT:
                        direction = (reversed ? Vector3.left : Vector3.right) * moveInstructions[i].distance;
                        break;
                }
            }
            
            // Example: an UP step with distance 2 taken from (3,1,0) targets (3,3,0).
            return transform.position + direction;
        }
        
        private void Start()
        {
            StartCoroutine(MoveRoutine());
        }

        private IEnumerator MoveRoutine()
        {
            while (true)
            {
                var target = GetTarget(currentInstruction, reversed);
                // This comparison ends because MoveTowards returns the target itself once it is
                // within one frame's step.
                while (transform.position != target)
                {
                    if (!active)
                    {
                        // The casts truncate toward zero, so x = 2.7 becomes 2 and x = -1.4
                        // becomes -1.
                        var nearestPos = new Vector3((int) transform.position.x, (int) transform.position.y, transform.position.z);
                        while (transform.position != nearestPos)
                        {
                            transform.position = Vector3.MoveTowards(transform.position, nearestPos, moveSpeed*Time.deltaTime);
                            yield return null;
                        }

                        ActivateAnimators(false);
                        yield return new WaitUntil(() => active == true);
                        ActivateAnimators(true);
                    }
                        
                    transform.position = Vector3.MoveTowards(transform.position, target, moveSpeed*Time.deltaTime);
                    yield return null;
                }
                
                ActivateAnimators(false);
                var timer = 0f;
                // Because the test is <=, the pause lasts at least one frame, and frames spent
                // inactive are not counted.
                while (timer <= pauseTime)
                {
                    if (!active)
                        yield return new WaitUntil(() => active == true);
                    
                    timer += Time.deltaTime;
                    yield return null;
                }
                
                ActivateAnimators(true);

                if (pingPong)
                {
                    // With three steps, the indices run 0,1,2 forward, then 2,1,0 reversed, then 0
                    // forward again, so each end step is immediately undone.
                    if (currentInstruction == moveInstructions.Length - 1 && !reversed)
                        reversed = true;
                    else if (currentInstruction == 0 && reversed)
                        reversed = false;
                    else
                        currentInstruction += reversed ? -1 : 1;
                }
                else
                {
                    if (currentInstruction == moveInstructions.Length - 1)
                        currentInstruction = 0;
                    else
                        currentInstruction++;
                }
            }

        }

        private void ActivateAnimators(bool active)
        {
            if (animators.Length > 0)
            {
                foreach (var anim in animators)
                {
                    // Setting the speed to 0 freezes the animator without resetting its state.
                    anim.speed = active ? 1 : 0;
                }
            }
        }
    }
}
