// Stand-in for the Unity engine's Animator. Clips are art, so there is no animation: the
// parameters are kept, and the host can attach to a trigger the message that a clip's animation
// event would send, and can set the current state.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime;
        internal string stateName;

        public bool IsName(string name) { return name == stateName; }
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<string, int> hashes = new Dictionary<string, int>();
        internal static readonly List<(Animator animator, float time, string message, string parameter)> events = new List<(Animator, float, string, string)>();

        public float speed = 1;

        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        [SerializeField]
        Dictionary<int, (string message, float delay, string parameter)> triggerEvents = new Dictionary<int, (string, float, string)>();
        AnimatorStateInfo state;

        public static int StringToHash(string name)
        {
            int hash;
            if (!hashes.TryGetValue(name, out hash))
            {
                hash = hashes[name] = hashes.Count + 1;
            }
            return hash;
        }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { bools[id] = value; }
        public bool GetBool(string name) { bool b; return bools.TryGetValue(StringToHash(name), out b) && b; }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        public void SetTrigger(int id)
        {
            // A trigger stays set until a transition uses it, and no transition runs here.
            bools[id] = true;
            (string message, float delay, string parameter) e;
            if (triggerEvents.TryGetValue(id, out e))
            {
                events.Add((this, Time.time + e.delay, e.message, e.parameter));
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return state; }

        /// <summary>
        /// Host: the trigger's clip sends message, with its string parameter if any, to this object
        /// delay seconds after it is set.
        /// </summary>
        public void AddEvent(string trigger, string message, float delay, string parameter = null)
        {
            triggerEvents[StringToHash(trigger)] = (message, delay, parameter);
        }

        /// <summary>
        /// Host: the state the animator is in.
        /// </summary>
        public void SetState(string name, float normalizedTime)
        {
            state = new AnimatorStateInfo { stateName = name, normalizedTime = normalizedTime };
        }

        internal static void RunEvents()
        {
            foreach (var e in events.Where(e => e.time <= Time.time).ToList())
            {
                events.Remove(e);
                if (e.animator && e.animator.gameObject.activeInHierarchy)
                {
                    e.animator.gameObject.SendMessage(e.message, e.parameter);
                }
            }
        }
    }
}
