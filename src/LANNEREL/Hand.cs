using UnityEngine;

namespace LANNEREL
{

    /// <summary>
    /// This script is for the hand gameobjects.
    /// With input, a hand reaches out from the player, further when something is
    /// caught by its circle cast. On a trigger event with a pole it tells the player,
    /// and while holding it lerps to the pole's position until it is there.
    /// After leaving a pole it cools down before it can reach again.
    /// These stages are mainly handled by its Unity Update. 
    /// </summary>
    /// 
    public class Hand : MonoBehaviour
    {
        public delegate void UpdateMovement();
        public UpdateMovement updateMovement;
        public bool active = true;

        public bool can_reach = true;
        protected Player player;
        public Pole pole;
        public bool is_holding = false;

        public float m_reach_speed = 5.0f;

        public Vector3 m_reach_direction;
        /// <summary>
        /// Reach amounts are distances along m_reach_direction in local space: min when idle, half
        /// when reaching at nothing, max when the cast finds a collider.
        /// </summary>
        private float max_reach = 0.5f;
        private float min_reach = 0.25f;
        private float half_reach = 0.375f;

        private float m_reach_amount = 0.35f;
        private float reach_circle_cast_radius = 0.35f;

        protected float HANDLE_ALIGN_SPEED = 5.0f;
        private int pole_layer_index = 7; //Poles/Enemies layer     
        public float COOL_DOWN_TIME = 0.1f; //time in seconds
        public float cool_down_timer = 0f;
        public bool atPole = false;

        void Start()
        {
            player = GetComponentInParent<Player>();
            // The hand starts at 0.35 along its direction until canHoldUpdate moves it.
            transform.localPosition = m_reach_direction * m_reach_amount; //update the position
            updateMovement = canHoldUpdate;
        }

        /// <summary>
        /// Exiting a pole pulls the hand straight in to min reach and blocks reaching until
        /// coolTime seconds pass; COOL_DOWN_TIME is overwritten each call.
        /// </summary>
        public void CoolDown(float coolTime = 0.1f)
        {
            active = false;
            COOL_DOWN_TIME = coolTime;
            cool_down_timer = 0.0f;
            m_reach_amount = min_reach;
            transform.localPosition = m_reach_direction * m_reach_amount; //update the position
            updateMovement = coolDownUpdate;
            // Runs on every cooldown, so the player is told of a pole exit even when pole may be
            // unchanged.
            player.HandExitPole(pole, this); //tell the player that this hand left the pole for its pole management
        }

        public void canHoldUpdate()
        {
            float range = 0;
            if (GettingInput() && can_reach) //ready to reach and have input
            {
                // A zero-direction cast with zero distance acts as an overlap test of the circle
                // at the hand's position.
                if (Physics2D.CircleCast(transform.position, reach_circle_cast_radius, Vector2.zero, 0f, 1 << pole_layer_index).collider != null)
                {
                    range = max_reach;
                }
                else
                {
                    range = half_reach;
                }
            }
            else
            {
                range = min_reach;
            }

            if (m_reach_amount != range) //lerp to it
            {
                // Moves the reach toward the chosen range at m_reach_speed units per second; at 5
                // and 60 fps that is about 0.083 per frame.
                m_reach_amount = Mathf.MoveTowards(m_reach_amount, range, m_reach_speed * Time.deltaTime);
            }

            transform.localPosition = m_reach_direction * m_reach_amount; //update the position
        }

        public void isHoldingUpdate()
        {
            if (GettingInput() && !atPole) //lerp until pole snap point
            {
                // Lerp by a fraction of the remaining gap, so the hand slows as it nears and needs
                // the 0.01 threshold to count as arrived.
                transform.position = Vector3.Lerp(transform.position, pole.transform.position, Time.deltaTime * m_reach_speed * HANDLE_ALIGN_SPEED);
                if (Vector3.Distance(transform.position, pole.transform.position) < 0.01f) //close to the snap point
                {
                    atPole = true; //no longer lerp to it anymore.
                }
            }
        }

        /// <summary>
        /// Once the timer reaches COOL_DOWN_TIME the hand returns to normal reaching and active is
        /// set again.
        /// </summary>
        public void coolDownUpdate()
        {
            cool_down_timer += Time.deltaTime;
            if (cool_down_timer >= COOL_DOWN_TIME)
            {
                cool_down_timer = 0f;
                updateMovement = canHoldUpdate;
                active = true;
            }
        }

        /// <summary>
        /// Virtual so subclasses can supply input other than touch.
        /// </summary>
        public virtual bool GettingInput()
        {
            return GameInput.Instance.Touching();
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "POLE")
            {
                player.HandEnterPole(other.GetComponent<Pole>(), this);
            }
        }

        /// <summary>
        /// The delegate switches the hand between its stages; null does nothing.
        /// </summary>
        void Update()
        {
            if (updateMovement != null)
                updateMovement();
        }

    }
}
