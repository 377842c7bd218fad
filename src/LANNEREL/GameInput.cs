/*
 * Tracks a single touch state for the player: pointer down or drag sets touching, and pointer up
 * clears it. The M key drives the same calls each frame. A need-to-lift flag makes a held touch
 * count only after it has been released and pressed again. While paused, Touching reports false
 * and releases are ignored. A pause can be applied at once or after a delay.
 */
using System.Collections;
using UnityEngine;

namespace LANNEREL
{
    public class GameInput : MonoBehaviour
    {
        public static GameInput Instance { get; private set; }

        private bool inputPaused = false;
        /// <summary>
        /// Set by SetNeedToLift or ClearInput. While it is true, presses and drags are ignored
        /// until PointerUp clears it.
        /// </summary>
        private bool needToLiftTouch;
        private bool touching;

        private void Awake()
        {
            if (Instance)
            {
                DestroyImmediate(gameObject);
                return;
            }

            Instance = this;
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.M))
            {
                PointerDown();
            }
            else if (Input.GetKeyUp(KeyCode.M))
            {
                PointerUp();
            }
        }

        private void basicInput()
        {
            if (inputPaused || needToLiftTouch) return;

            touching = true;
        }

        public void PointerDown()
        {
            basicInput();
        }

        public void PointerUp()
        {
            // A release during a pause is dropped, so a need-to-lift flag set before the pause
            // stays set until a later release arrives unpaused.
            if (inputPaused) return;

            needToLiftTouch = touching = false;
        }

        public void PointerDrag()
        {
            basicInput(); 
        }

        public void SetNeedToLift()
        {
            // Only an active touch is turned into a must-lift state; with no touch, nothing
            // changes.
            if (inputPaused || touching == false) return;

            needToLiftTouch = true;
            touching = false;
        }

        public void ClearInput(bool andNeedToLift = true)
        {
            touching = false;
            needToLiftTouch = andNeedToLift;
        }

        public void PauseInput()
        {
            inputPaused = true;
        }

        public void UnPauseInput()
        {
            inputPaused = false;
        }

        IEnumerator pauseRoutine(bool pause, float time)
        {
            // The sign of time is dropped, so -2 and 2 both wait two seconds before the pause
            // state is applied.
            yield return new WaitForSeconds(Mathf.Abs(time));
            Pause(pause);
        }

        public void PauseInput(float time)
        {
           StartCoroutine(pauseRoutine(true, time));
        }

        public void UnPauseInput(float time)
        {
            StartCoroutine(pauseRoutine(false, time));
        }

        public bool Touching()
        {
            if (inputPaused) return false;

            return touching;
        }

        public void Pause(bool pause)
        {
            inputPaused = pause;
        }
    }
}
