/*
 * Drives the player character through a coroutine state machine. FSM repeatedly copies nextState
 * into state and runs that state's coroutine, and each state coroutine loops until something else
 * changes nextState. When a hand reaches a pole the player swings around it, and releasing the
 * touch lets go. A wall hit is either handled by a registered edge or bounces the player into a
 * frozen state that an animation event ends; death and celebration also freeze the player. Speed
 * eases back toward a normal value every frame, and input comes from the GameInput singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace LANNEREL
{
    public class Player : MonoBehaviour, Pausible
    {
        public delegate void PlayerEvent();

        public static event PlayerEvent e_PlayerDied;
        public static event PlayerEvent e_PlayerBounced;
        public static event PlayerEvent e_PlayerSwung;

        public static Player Instance { get; private set; }

        /// <summary>
        /// Freeze, WaitingForInput, MovingForward and StickingToWall are started by coroutine name,
        /// so each must match a method of the same name in this class.
        /// </summary>
        public enum State
        {
            Freeze,
            WaitingForInput,
            MovingForward,
            SwingingClockwise,
            SwingingAntiClockwise,
            StickingToWall
        }

        public State state { get; private set; }

        /// <summary>
        /// Holds CLOCKWISE or ANTI_CLOCKWISE while swinging, and one of the four travel directions
        /// otherwise.
        /// </summary>
        public Direction direction { get; private set; }

        public float SPEED_NORMAL = 1.5f;
        public float SPEED_MAX = 1.8f;
        public float SPEED_MIN = 0.2f;
        public float SWING_SPEED = 360.0f;

        private float WALK_SPEED = Mathf.PI;
        private float WALK_ALIGN_SPEED = 15.0f;
        private float SWING_DISTANCE = 0.5f;
        private float POLE_INC = 2.5f;
        private float POLE_DEC = 2.5f;
        private float WALK_INC = 1.0f;
        private float WALK_DEC = 3.0f;

        public bool dead { get; private set; }

        /// <summary>
        /// True while the player moves, swings or sticks to a wall; false while frozen or waiting
        /// for the first touch.
        /// </summary>
        public bool Active
        {
            get
            {
                return state == State.MovingForward ||
                    state == State.StickingToWall ||
                    state == State.SwingingAntiClockwise || state == State.SwingingClockwise;
            }
        }

        /// <summary>
        /// When true, a swing keeps holding the pole even after the touch is released.
        /// </summary>
        public bool cantLetGo;

        /// <summary>
        /// Written by input, hands, collisions and animation events. The running state coroutine
        /// watches it and returns as soon as it differs from its own state.
        /// </summary>
        public State nextState;

        /// <summary>
        /// Edges listed here get the first chance to handle a wall hit in CheckEdges.
        /// </summary>
        public List<Edge> edges;

        /// <summary>
        /// Multiplies WALK_SPEED while moving, and NormaliseSpeed pulls it back toward
        /// SPEED_NORMAL.
        /// </summary>
        public float speed;

        public Hand left_hand;
        public Hand right_hand;
        public Pole m_pole;

        private Animator animator;
        private int leftHash;
        private int rightHash;
        private int bounceHash;
        private int deathHash;
        private int resetHash;
        private int celebrateHash;
        private int stuckHash;

        public PlayerDeath deathExplosion;

        /// <summary>
        /// Snaps a point to the centre of its unit cell and flattens z; for example (2.7, -0.3, 4)
        /// becomes (2.5, -0.5, 0). Used to build move targets and to compare lanes.
        /// </summary>
        private Vector3 GridPos(Vector3 position)
        {
            position.x = Mathf.Floor(position.x) + 0.5f;
            position.y = Mathf.Floor(position.y) + 0.5f;
            position.z = 0;

            return position;
        }

        private IEnumerator FSM()
        {
            while(true)
            {
                // state changes only here, after the previous state's coroutine has returned.
                state = nextState;
                
                // Both swing states share one coroutine that takes a direction argument; every
                // other state is started by its enum name as a string.
                if (state == State.SwingingClockwise)
                    yield return StartCoroutine(Swinging(Direction.CLOCKWISE));
                else if (state == State.SwingingAntiClockwise)
                    yield return StartCoroutine(Swinging(Direction.ANTI_CLOCKWISE));
                else yield return StartCoroutine(state.ToString());
            }
        }

        private void Awake()
        {
            if (Instance)
            {
                DestroyImmediate(gameObject);
                return;
            }

            Instance = this;
        }

        /// <summary>
        /// Entered after bounces, deaths and celebrations. It ends only when another caller writes
        /// nextState, for example ReleasePlayer from the bounce animation or EndKillSequence.
        /// </summary>
        private IEnumerator Freeze()
        {
            if (particles)
            {
                particles.Stop();
            }

            // wait for state update
            while (nextState == State.Freeze) yield return null;
        }

        private IEnumerator WaitingForInput()
        {
            CircleCollider2D collider = GetComponent<CircleCollider2D>();
            if (collider != null)
            {
                // Kill turns the collider into a trigger; this restores solid collisions when the
                // player respawns.
                collider.isTrigger = false;
            }

            GameCamera.instance.FollowPlayer(this);

            // A touch still held from before this state must be lifted before it can start
            // movement.
            GameInput.Instance.SetNeedToLift();

            if (particles)
            {
                particles.Stop();
            }

            // Any hand still on a pole is released, and the pole is notified, before waiting
            // begins.
            if (left_hand.is_holding) HandExitPole(left_hand.pole, left_hand);
            if (right_hand.is_holding) HandExitPole(right_hand.pole, right_hand);
            // Letting go of a pole asks to move on, but after a respawn the player waits for a touch.
            nextState = State.WaitingForInput;

            // wait for until next state
            while (nextState == State.WaitingForInput)
            {
                // wait for touch to start movin
                if (GameInput.Instance.Touching())
                    nextState = State.MovingForward;

                yield return null;
            }
        }

        private IEnumerator MovingForward()
        {
            // The travel direction is read back from the z rotation left by earlier states, such
            // as SetDirection or the exit turn of a swing.
            direction = DirectionUtility.AngleToDirection(transform.rotation.eulerAngles.z);
            Direction  currentDirection = direction;

            Vector3 currentDirectionVector = DirectionUtility.DirectionToVector(direction);

            if (particles)
            {
                particles.Play();
            }

            // loop until state gets changed
            while (nextState == State.MovingForward)
            {
                // While paused the loop still yields every frame, so the state is kept but nothing
                // moves.
                if (_paused == false)
                {
                    // Keeps the cached vector in step if another caller changes direction while
                    // the player is moving.
                    if (currentDirection != direction)
                    {
                        currentDirection = direction;
                        currentDirectionVector = DirectionUtility.DirectionToVector(direction);
                    }

                    bool wantsToMove = GameInput.Instance.Touching();
                    // Both hand animations reach out only while the touch is held.
                    animator.SetBool(leftHash, wantsToMove);
                    animator.SetBool(rightHash, wantsToMove);
                
                    Vector3 gridPosition = GridPos(transform.position);
                    // The target is the centre of the next cell ahead, so steering toward it
                    // gradually pulls the player back onto the lane centre.
                    Vector3 desiredPosition = gridPosition + currentDirectionVector;

                    // align our transform to the perpendicular component of the current direction
                    {
                        Quaternion desiredRotation = Quaternion.LookRotation(transform.position - desiredPosition, Vector3.forward);
                        // Zeroing the x and y parts keeps only rotation about z, so the player
                        // stays turned within the 2D plane.
                        desiredRotation.x = 0.0f;
                        desiredRotation.y = 0.0f;
                        transform.rotation = Quaternion.Slerp(transform.rotation, desiredRotation, WALK_ALIGN_SPEED * Time.deltaTime);
                    }

                    // move us forward
                    transform.Translate(Vector3.up * WALK_SPEED * speed * Time.deltaTime);

                    // At speed 1.5, the step above covers about 4.7 units per second (pi times
                    // 1.5); easing afterwards makes boosts and slowdowns fade.
                    NormaliseSpeed();
                }

                yield return null;
            }
        }

        /// <summary>
        /// Rotates a 2D vector counter-clockwise by an angle in degrees. For example, rotating (1,
        /// 0) by 90 gives (0, 1), and a negative angle turns clockwise.
        /// </summary>
        Vector2 RotateVector(Vector2 vector, float angle)
        {
            angle *= Mathf.Deg2Rad;
            var cos = Mathf.Cos(angle);
            var sin = Mathf.Sin(angle);
            return new Vector2(cos * vector.x - sin * vector.y, cos * vector.y + sin * vector.x);
        } 

        private IEnumerator Swinging(Direction swingDir)
        {
            if (e_PlayerSwung != null)
                e_PlayerSwung();

            SoundManager.instance.PlayClip("Pole");

            GameCamera.instance.Bump(DirectionUtility.DirectionToVector(direction));

            bool clockwise = swingDir == Direction.CLOCKWISE;

            animator.SetBool(rightHash, clockwise);
            animator.SetBool(leftHash, !clockwise);

            // Tracks the last exit direction sent to the pole, so the pole sprite is updated only
            // when that direction changes.
            Direction lastDirection = direction;

            // Starts as the travel direction on entry, then is recomputed each frame as the
            // tangent direction the player would leave along.
            Direction exitDirection = direction;
            // The travel direction is replaced by the swing sense, so SameLane reports false for
            // the whole swing.
            direction = swingDir;
            // Kept in a local because HandExitPole and HitWall clear m_pole while this loop may
            // still need the pole position.
            Pole pole = m_pole;

            // Blocks letting go until the exit direction first differs from the direction the
            // player entered with, so every swing turns at least into the next direction.
            bool first90 = true;

            // Negative angles turn clockwise in RotateVector.
            float directionMultiplier = clockwise ? -1 : 1;

            m_pole.PlayerHolding(this, clockwise ?
                DirectionUtility.Rotate90ClockWise(exitDirection) :
                DirectionUtility.Rotate90AntiClockWise(exitDirection));

            // loop until state gets changed
            while (nextState == State.SwingingClockwise || nextState == State.SwingingAntiClockwise)
            {
                if (_paused == false)
                {
                    // rotate position around pole centre
                    {
                        Vector3 poleToPlayer = (transform.position - pole.transform.position).normalized;

                        // At SWING_SPEED 360 and 30 frames per second, the player advances 12
                        // degrees per frame, one full turn per second.
                        poleToPlayer = RotateVector(poleToPlayer, SWING_SPEED * Time.deltaTime * directionMultiplier);

                        // Moving by this difference puts the player exactly SWING_DISTANCE from
                        // the pole centre, which also corrects any drift in radius.
                        transform.Translate(pole.transform.position + poleToPlayer * SWING_DISTANCE - transform.position, Space.World);

                        // look in direction to get rotation
                        Vector3 lookDirection;
                        if (clockwise)
                        {
                            // Crossing with the z axis gives the tangent of the circle, flipped
                            // for the other sense, so the player faces along its motion.
                            lookDirection = Vector3.Cross(Vector3.back, poleToPlayer);
                        }
                        else
                        {
                            lookDirection = Vector3.Cross(poleToPlayer, Vector3.back);
                        }

                        transform.rotation = Quaternion.LookRotation(Vector3.forward, lookDirection);
                        
                        NormaliseSpeed();

                        bool wantsMore = GameInput.Instance.Touching();

                        Direction vectorDirection = DirectionUtility.VectorToDirection(poleToPlayer);

                        // The exit direction is the radial direction turned 90 degrees the same
                        // way as the swing, which is the tangent the player would fly off along.
                        exitDirection = clockwise ? DirectionUtility.Rotate90ClockWise(vectorDirection) : DirectionUtility.Rotate90AntiClockWise(vectorDirection);

                        if (first90 && exitDirection != lastDirection)
                        {
                            first90 = false;
                        }

                        // allow exit when within 90 degrees
                        if (!first90 && exitDirection != lastDirection)
                        {
                            m_pole.PlayerHolding(this, exitDirection);
                            lastDirection = exitDirection;
                        }

                        // Letting go requires the first direction change to have happened, no
                        // touch, and cantLetGo off; otherwise the holding hand is pinned to the
                        // pole centre each frame.
                        if (!first90 && !wantsMore && !cantLetGo)
                        {
                            // Turns about halfway toward the exit direction. MovingForward then
                            // reads this rotation and derives the travel direction from it.
                            transform.rotation = Quaternion.Slerp(transform.rotation, DirectionUtility.DirectionToQuaternion(exitDirection), 0.51f);

                            // If the other hand is free, this sets nextState to MovingForward,
                            // which ends the loop.
                            HandExitPole(pole, clockwise ? right_hand : left_hand);
                        }
                        else
                        {
                            (clockwise ? right_hand : left_hand).transform.position = pole.transform.position;
                        }
                    }
                    
                }

                yield return null;
            }

            // Both hand animations are lowered, whatever ended the swing.
            animator.SetBool(rightHash, false);
            animator.SetBool(leftHash, false);
        }

        /// <summary>
        /// Holds the player against a wall until a fresh touch arrives; as in WaitingForInput, the
        /// current touch must be lifted first. The stuck animation plays on entry, and Reset is
        /// triggered on exit, whichever state follows.
        /// </summary>
        private IEnumerator StickingToWall()
        {
            GameCamera.instance.FollowPlayer(this);

            GameInput.Instance.SetNeedToLift();

            if (particles)
            {
                particles.Stop();
            }

            animator.SetTrigger(stuckHash);
            
            // loop until state gets changed
            while (nextState == State.StickingToWall)
            {
                // wait for touch to start movin
                if (GameInput.Instance.Touching())
                    nextState = State.MovingForward;
                yield return null;
            }

            animator.SetTrigger(resetHash);
        }

        /// <summary>
        /// Eases speed toward SPEED_NORMAL without overshooting. On a pole, speed changes by 2.5
        /// per second in either direction; off a pole, it falls by 3 per second and rises by 1 per
        /// second. For example, at 30 frames per second a speed of 1.8 off a pole goes to 1.7, then
        /// 1.6, then 1.5, and is clamped if a step would pass 1.5.
        /// </summary>
        public void NormaliseSpeed()
        {
            if (m_pole != null)
            {
                // normalising in pole
                if (speed > SPEED_NORMAL)
                {
                    speed -= POLE_DEC * Time.deltaTime;

                    if (speed < SPEED_NORMAL)
                    {
                        speed = SPEED_NORMAL;
                    }
                }

                if (speed < SPEED_NORMAL)
                {
                    speed += POLE_INC * Time.deltaTime;

                    if (speed > SPEED_NORMAL)
                    {
                        speed = SPEED_NORMAL;
                    }
                }
            }
            else
            {
                // normalising in level
                if (speed > SPEED_NORMAL)
                {
                    speed -= WALK_DEC * Time.deltaTime;

                    if (speed < SPEED_NORMAL)
                    {
                        speed = SPEED_NORMAL;
                    }
                }

                if (speed < SPEED_NORMAL)
                {
                    speed += WALK_INC * Time.deltaTime;

                    if (speed > SPEED_NORMAL)
                    {
                        speed = SPEED_NORMAL;
                    }
                }
            }
        }

        public void HandEnterPole(Pole pole, Hand hand)
        {
            // A hand touching a pole is ignored before the first touch and whenever the touch is
            // not held, so a grab needs the input down.
            if (state == State.WaitingForInput)
                return;

            if (GameInput.Instance.Touching() == false)
                return;

            // The left hand swings anti-clockwise and the right hand clockwise. A grab is refused
            // while the other hand already holds, and the other hand stops reaching until release.
            if (hand == left_hand)
            {
                if (right_hand.is_holding)
                    return;

                nextState = State.SwingingAntiClockwise;
                GameCamera.instance.FollowPole(pole.transform);

                // Switches the hand's per-frame behaviour to its holding routine.
                hand.updateMovement = hand.isHoldingUpdate;
                right_hand.can_reach = false;
            }
            else if (hand == right_hand)
            {
                if (left_hand.is_holding)
                    return;

                nextState = State.SwingingClockwise;
                GameCamera.instance.FollowPole(pole.transform);

                hand.updateMovement = hand.isHoldingUpdate;
                left_hand.can_reach = false;
            }

            m_pole = pole;

            // Tells the pole it is held, which Pole then reports through IsActive.
            pole.PlayerHold(this);

            hand.atPole = false;
            hand.is_holding = true;
            hand.pole = pole;
        }

        public void HandExitPole(Pole pole, Hand hand)
        {
            // Delegates compare by target and method, so a hand already in its cooldown routine
            // keeps it; any other routine is replaced by canHoldUpdate.
            if (hand.updateMovement != new Hand.UpdateMovement(hand.coolDownUpdate))
                hand.updateMovement = hand.canHoldUpdate;
            hand.is_holding = false;
            hand.pole = null;

            // Both hands can reach again, including the one that HandEnterPole blocked.
            left_hand.can_reach = true;
            right_hand.can_reach = true;

            Hand other = hand == left_hand ? right_hand : left_hand;

            // we are not holding anything
            if (other.is_holding == false)
            {
                // The player leaves the swing only when neither hand holds: movement resumes, the
                // camera returns to the player, and the pole is notified.
                nextState = State.MovingForward;
                GameCamera.instance.FollowPlayer(this);

                if (m_pole != null) m_pole.PlayerLetGo(this);
                m_pole = null;
            }
        }

        [HideInInspector]
        public void HitWall(Vector2 surface_normal)
        {
            // A matching edge may take the hit entirely, in which case there is no bounce.
            if (CheckEdges(surface_normal)) return;

            // detach us from pole, so we dont spin into the wall
            if (state == State.SwingingAntiClockwise)
                HandExitPole(m_pole, left_hand);

            if (state == State.SwingingClockwise)
                HandExitPole(m_pole, right_hand);

            // Turns the player to face along the surface normal.
            SetDirection(DirectionUtility.VectorToDirection(surface_normal));

            animator.SetTrigger(bounceHash);

            // The player stays frozen until the bounce animation calls BounceFinish, which
            // releases it into MovingForward.
            nextState = State.Freeze;
                    
            if (!string.IsNullOrEmpty(LevelLoader.instance.currentLevel.defaultBlockCollisionSFX))
                SoundManager.instance.PlayClip(LevelLoader.instance.currentLevel.defaultBlockCollisionSFX);
            // direction now follows the surface normal, so its opposite bumps the camera against
            // that normal.
            GameCamera.instance.Bump(DirectionUtility.DirectionToVector(DirectionUtility.Opposite(direction)));

            if (e_PlayerBounced != null)
                e_PlayerBounced();
        }

        /// <summary>
        /// Tells whether a position is in the row or column the player is travelling along,
        /// comparing cell centres. For example, moving UP from (2.3, 5.9), a point at (2.8, 9.1)
        /// shares the column x = 2.5, so the result is true.
        /// </summary>
        public bool SameLane(Vector3 asPos)
        {
            // not a direction
            if (direction == Direction.ANTI_CLOCKWISE || direction == Direction.CLOCKWISE)
                return false;

            // for comparing grid positions
            asPos = GridPos(asPos);

            Vector3 grid = GridPos(transform.position);

            switch (direction)
            {
                case Direction.UP:
                    return grid.x == asPos.x;
                case Direction.DOWN:
                    return grid.x == asPos.x;
                case Direction.LEFT:
                    return grid.y == asPos.y;
                case Direction.RIGHT:
                    return grid.y == asPos.y;
            }

            return false;
        }

        public void SetDirection(Direction newDirection)
        {
            direction = newDirection;
            transform.rotation = DirectionUtility.DirectionToQuaternion(direction);
        }

        public bool CheckEdges(Vector2 surface_normal)
        {
            // Entries that compare equal to null are pruned and the list is rebuilt before
            // scanning.
            edges = edges.Where(e => e != null).ToList();

            foreach (Edge edge in edges)
            {
                // Only the first edge whose direction is opposite to the player's travel direction
                // handles the hit. Its return value tells HitWall whether to skip the bounce.
                if (direction == DirectionUtility.Opposite(edge.direction))
                {
                    if (!string.IsNullOrEmpty(edge.collisionSFX))
                        SoundManager.instance.PlayClip(edge.collisionSFX);
                        
                    return edge.CollisionWithPlayer(this, surface_normal);
                }
            }

            return false;
        }

        /// <summary>
        /// Called from the bounce animation event to leave Freeze.
        /// </summary>
        public void ReleasePlayer()
        {
            nextState = State.MovingForward;
        }

        public void Start()
        {
            // Requests 30 frames per second for the whole application.
            Application.targetFrameRate = 30;

            SPEED_NORMAL = 1.5f;
            // These overwrite the inspector values.
            SPEED_MAX = 1.8f;

            SPEED_MIN = 0.2f;

            // hashing
            leftHash = Animator.StringToHash("LeftHand");
            rightHash = Animator.StringToHash("RightHand");
            bounceHash = Animator.StringToHash("Bounce");
            deathHash = Animator.StringToHash("Death");
            resetHash = Animator.StringToHash("Reset");
            celebrateHash = Animator.StringToHash("Celebrate");
            stuckHash = Animator.StringToHash("Stuck");

            // The animator is looked up on this object or its children.
            animator = GetComponentInChildren<Animator>();

            edges = new List<Edge>();

            // The state machine starts by waiting for a first touch and keeps running for the
            // lifetime of this component.
            nextState = State.WaitingForInput;

            StartCoroutine(FSM());
        }

        /// <summary>
        /// Makes the collider a trigger, freezes the player and plays the death animation. The
        /// death effect, if one is set, is created and later ends the sequence through
        /// EndKillSequence, and the death counter goes up by one.
        /// </summary>
        public void Kill()
        {
            CircleCollider2D collider = GetComponent<CircleCollider2D>();
            if (collider != null)
            {
                collider.isTrigger = true;
            }

            nextState = State.Freeze;
            animator.SetTrigger(deathHash);

            if (deathExplosion)
            {
                Instantiate(deathExplosion).Init(this);
            }

            GameData.instance.deaths++;
        }

        /// <summary>
        /// Holds the callback until the celebration animation reports that it has ended.
        /// </summary>
        private Action celebrateEndAction;
        public void Celebrate(Action endCallback)
        {
            celebrateEndAction = endCallback;

            nextState = State.Freeze;
            animator.SetTrigger(celebrateHash);

        }

        public void CelebrateEnd()
        {
            // The callback runs at most once per Celebrate call; later calls find it cleared.
            celebrateEndAction?.Invoke();
            celebrateEndAction = null;
        }

        public void Hide()
        {
        }

        /// <summary>
        /// Resets the UI after a death, returns to waiting for a touch, and forgets all registered
        /// edges. It is reached from the death effect and from the DeathFinish animation event.
        /// </summary>
        public void EndKillSequence()
        {
            UI.instance.DeathReset();
            nextState = State.WaitingForInput;
            edges.Clear();
        }

        public void ResetAnimator()
        {
            animator.SetTrigger(resetHash);
        }
        
        private ParticleSystem particles;

        /// <summary>
        /// Replaces any previous effect with a new instance attached at the player's origin; the
        /// state coroutines start and stop it.
        /// </summary>
        public void SetParticles(ParticleSystem prefab)
        {
            if (particles)
            {
                Destroy(particles.gameObject);
            }

            particles = Instantiate(prefab);
            particles.transform.SetParent(transform);
            particles.transform.localPosition = Vector3.zero;
        }


        private bool _paused;
        /// <summary>
        /// MovingForward and Swinging skip their frame updates while paused; the other states still
        /// read input.
        /// </summary>
        public void Pause(bool pause)
        {
            _paused = pause;
        }
    }
}
