/*
 * Runs a tutorial that starts when an object tagged "Player" enters this object's 2D trigger.
 * HandlePlayer runs the stage coroutines one after another, and each stage pauses the player while
 * no touch is held and shows the "ShowHide" hint while it is paused. Update moves through a queue
 * of point objects on its own, showing the next one once the current one is gone. When the queue
 * is empty it sets _tutorialEnded, unpauses the player, lets it let go and shows the end object.
 * That flag ends the HoldingPole loop and makes later trigger events do nothing.
 */
using LANNEREL;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LANNEREL
{
    public class TutorialController : MonoBehaviour
    {
        public enum State
        {
            PlayerEnter,
            MovingTowardsPole,
            HoldingPole,
            ReleasingPole,
            PlayerExit,

            EndStateMachine
        }

        public Pole _pole;
        public Player _player;

        public Animator _animator;
        public GameObject _currentPoint;
        public List<GameObject> _points;

        public GameObject _endObject;
        public GameObject _holdObject;
        public GameObject _letGoObject;

        /// <summary>
        /// Set once in Update and never cleared.
        /// </summary>
        bool _tutorialEnded;

        public State state;
        public State nextState;

        public IEnumerator PlayerEnter()
        {
            _animator.SetBool("ShowHide", true);

            yield return null;
        }

        /// <summary>
        /// Checks the touch state at the start and then each frame for as long as the player is in
        /// MovingForward. Pause and the hint are updated only on frames where the touch state has
        /// changed.
        /// </summary>
        public IEnumerator MovingTowardsPole()
        {
            bool wasTouching = GameInput.Instance.Touching();
            bool isTouching = wasTouching;

            bool pause = !isTouching;
            if (_player)
            {
                _player.Pause(pause);
            }

            yield return null;

            while (_player && _player.state == Player.State.MovingForward)
            {
                isTouching = GameInput.Instance.Touching();
                if (wasTouching != isTouching)
                {
                    wasTouching = isTouching;
                    pause = !isTouching;
                    
                    _player.Pause(pause);

                    if (_animator)
                    {
                        _animator.SetBool("ShowHide", !isTouching);
                    }
                }
                yield return null;
            }

            yield return null;
        }

        public IEnumerator HoldingPole()
        {
            bool wasTouching = GameInput.Instance.Touching();
            bool isTouching = wasTouching;

            bool pause = !isTouching;
            if (_player)
            {
                _player.Pause(pause);
            }

            yield return null;

            // Keeps the player from letting go of the pole until Update ends the tutorial and sets
            // this back to false.
            _player.cantLetGo = !_tutorialEnded;

            // The player stays in this stage until Update has used up every point.
            while (!_tutorialEnded)
            {
                isTouching = GameInput.Instance.Touching();
                if(wasTouching != isTouching)
                {
                    wasTouching = isTouching;
                    pause = !isTouching;

                    _player.Pause(pause);

                    if (_animator)
                    {
                        _animator.SetBool("ShowHide", !isTouching);
                    }
                }
                yield return null;
            }
            yield return null;
        }

        public IEnumerator ReleasingPole()
        {
            yield return null;
        }

        public IEnumerator PlayerExit()
        {
            yield return null;
        }

        /// <summary>
        /// Each yield on StartCoroutine waits for that stage to finish before the next one starts.
        /// The final Pause(false) makes sure the player is not left paused when the sequence ends.
        /// </summary>
        public IEnumerator HandlePlayer()
        {
            // PLAYER ENTER
            yield return StartCoroutine(PlayerEnter());

            // MOVING FORWARD
            yield return StartCoroutine(MovingTowardsPole());

            // HOLDING POLE
            yield return StartCoroutine(HoldingPole());

            // RELEASING POLE
            yield return StartCoroutine(ReleasingPole());

            // PLAYER EXIT
            yield return StartCoroutine(PlayerExit());

            if (_player)
            {
                _player.Pause(false);
            }
        }

        void Start()
        {
            // Without an end object or at least one point, the object removes itself at once, and
            // the return stops the rest of Start from running.
            if (_endObject == null || _points == null || _points.Count == 0)
            {
                DestroyImmediate(gameObject);
                return;
            }
            else
            {
                var count = _points.Count;
                // Every point except the first is hidden. The first becomes the current point and
                // is taken out of the list, so the list holds only the points still to come. With
                // 3 points, points 1 and 2 are hidden and 2 remain in the list.
                for(int i =1; i < count; i++)
                {
                    _points[i].SetActive(false);
                }

                _currentPoint = _points[0];
                _points.RemoveAt(0);

                _endObject.SetActive(false);
            }

            // Looks for an Animator on this object first, then in its children.
            if(!_animator)
            {
                _animator = GetComponent<Animator>();
            }

            if (!_animator)
            {
                _animator = GetComponentInChildren<Animator>();
            }
        }

        void Update()
        {
            // Move to next point if finished
            if (_currentPoint == null)
            {
                // A point counts as finished once its object is destroyed, because Unity's null
                // check then returns true. At most one queued point is activated and removed per
                // frame.
                if (_points.Count > 0)
                {
                    _currentPoint = _points[0];
                    _currentPoint.SetActive(true);
                    _points.RemoveAt(0);
                }
                else if(!_tutorialEnded)
                {
                    // TUTORIAL END
                    Debug.Log("TutorialEnded");
                    // The !_tutorialEnded check means this end block runs only once.
                    _tutorialEnded = true;
                    if (_player)
                    {
                        _player.Pause(false);
                        _player.cantLetGo = false;
                    }

                    if (_endObject)
                    {
                        _endObject.transform.SetParent(transform.parent);
                        _endObject.SetActive(true);
                    }
                }
            }

            if (_tutorialEnded)
            {
                // After the end, the hold hint shows unless the player is swinging in either
                // direction, and the let-go hint shows only while it is swinging, so exactly one
                // of the two is visible.
                _holdObject.SetActive(_player.state != Player.State.SwingingClockwise && _player.state != Player.State.SwingingAntiClockwise);
                _letGoObject.SetActive(_player.state == Player.State.SwingingClockwise || _player.state == Player.State.SwingingAntiClockwise);
            }
            else
            {
                _holdObject.SetActive(true);
                _letGoObject.SetActive(false);
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Once the tutorial is over, entering the trigger again does not restart the stage
            // sequence.
            if (_tutorialEnded)
            {
                return;
            }

            if (other.tag == "Player")
            {
                _player = other.gameObject.GetComponent<Player>();
                StartCoroutine(HandlePlayer());
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (_tutorialEnded)
            {
                return;
            }

            // Leaving the trigger unpauses the player so it does not stay frozen outside the
            // tutorial area.
            if (other.tag == "Player" && _player)
            {
                _player.Pause(false);
            }
        }
    }
}
