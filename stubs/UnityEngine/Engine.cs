// Stand-in for the Unity engine's player loop. The host (the example or a test) calls Step for
// each frame; the engine sends the scripts' messages in Unity's order, runs coroutines, physics
// contacts, animation events, destruction and scene loads. Prefabs and scenes are registered here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float resumeTime;
        internal int waitFrame;
        internal int doneFrame;
        internal bool done;
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Runs one frame of delta seconds: Start, physics, Update, coroutines, animation events,
        /// then the destruction and scene loads asked for during the frame.
        /// </summary>
        public static void Step(float delta)
        {
            Time.frameCount++;
            // Any delta passes through, only scaled. Unity also clamps deltaTime to
            // Time.maximumDeltaTime, which is a third of a second by default.
            Time.deltaTime = delta * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }

            // This stub simulates physics once per Step, whatever the delta, and sends no
            // FixedUpdate. Unity steps physics and sends FixedUpdate on its fixed timestep, which
            // can happen zero or several times in a frame.
            Physics2D.Simulate();

            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && Runs(b))
                {
                    Send(b, "Update");
                }
            }

            // No LateUpdate pass follows Update in this stub. Unity sends LateUpdate to every
            // running behaviour after all Updates.
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && Ready(c))
                {
                    Advance(c);
                }
            }
            coroutines.RemoveAll(c => c.done);

            Animator.RunEvents();
            Input.EndFrame();

            foreach (Object o in doomed.ToArray())
            {
                Destroy(o, true);
            }
            doomed.Clear();

            foreach (var load in SceneManager.loads.Where(l => l.allowSceneActivation).ToArray())
            {
                SceneManager.loads.Remove(load);
                foreach (GameObject go in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToArray())
                {
                    Destroy(go, true);
                }
                scenes[load.sceneName]();
            }
        }

        /// <summary>
        /// Destroys every object and starts time again from zero (for tests).
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToArray())
            {
                Destroy(go, true);
            }
            objects.Clear();
            coroutines.Clear();
            doomed.Clear();
            SceneManager.loads.Clear();
            Animator.events.Clear();
            Physics2D.contacts.Clear();
            Time.time = Time.deltaTime = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
        }

        /// <summary>
        /// The builder that makes a scene's objects when that scene is loaded.
        /// </summary>
        public static void AddScene(string name, Action build) { scenes[name] = build; }

        /// <summary>
        /// Makes a built tree an asset, as a prefab is: it gets no messages, no search finds it,
        /// and its copies start active.
        /// </summary>
        public static GameObject Prefab(GameObject root)
        {
            root.isAsset = true;
            root.activeSelf = true;
            objects.RemoveAll(g => g.transform.root.gameObject == root);
            return root;
        }

        static bool Runs(MonoBehaviour b) { return b.awoken && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy; }

        static List<MonoBehaviour> Behaviours() { return objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList(); }


        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo m;
            if (!methods.TryGetValue((type, name), out m))
            {
                // The most derived declaration wins, at any access level.
                for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(x => x.Name == name);
                }
                methods[(type, name)] = m;
            }
            return m;
        }

        /// <summary>
        /// Sends a message as the engine does: an exception is logged and the frame goes on.
        /// </summary>
        internal static void Send(MonoBehaviour b, string name, object arg = null)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static void Awaken(Component c)
        {
            var b = c as MonoBehaviour;
            if (b == null || b.awoken || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            b.awoken = true;
            Send(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enableSent = true;
                Send(b, "OnEnable");
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelf == value)
            {
                return;
            }
            go.activeSelf = value;
            foreach (MonoBehaviour b in go.GetComponentsInChildrenAll().OfType<MonoBehaviour>())
            {
                if (value && !b.awoken)
                {
                    Awaken(b);
                }
                else
                {
                    EnabledChanged(b);
                }
            }
            StopOrphans();
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            var b = behaviour as MonoBehaviour;
            if (b == null || !b.awoken)
            {
                return;
            }
            bool on = b.enabled && b.gameObject.activeInHierarchy;
            if (on != b.enableSent)
            {
                b.enableSent = on;
                Send(b, on ? "OnEnable" : "OnDisable");
            }
        }

        internal static void Destroy(Object o, bool immediate)
        {
            if (o == null)
            {
                return;
            }
            if (!immediate)
            {
                doomed.Add(o);
                return;
            }
            var go = o as GameObject;
            List<Component> doomedComponents = go != null ? go.GetComponentsInChildrenAll() : new List<Component> { (Component)o };
            foreach (MonoBehaviour b in doomedComponents.OfType<MonoBehaviour>())
            {
                if (b.enableSent)
                {
                    b.enableSent = false;
                    Send(b, "OnDisable");
                }
                if (b.awoken)
                {
                    Send(b, "OnDestroy");
                }
            }
            foreach (Component c in doomedComponents)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (go != null)
                {
                    c.gameObject.destroyed = true;
                    objects.Remove(c.gameObject);
                }
            }
            if (go != null)
            {
                go.transform.SetParent(null);
            }
            StopOrphans();
        }

        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            foreach (Component c in copy.GetComponentsInChildrenAll())
            {
                Awaken(c);
            }
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelf = source.activeSelf };
            if (source.transform is RectTransform)
            {
                copy.transform.ReplaceWith(new RectTransform());
            }
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>
        /// Copies the serialised fields; references into the copied tree point at the copies, and
        /// arrays and lists are copied.
        /// </summary>
        static void CopyFields(Object source, Object copy, Dictionary<Object, Object> map)
        {
            if (source is Behaviour)
            {
                ((Behaviour)copy).enabled = ((Behaviour)source).enabled;
            }
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                f.SetValue(copy, Remap(f.GetValue(source), map));
            }
        }

        /// <summary>
        /// The fields the engine serialises: public or [SerializeField].
        /// </summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object && map.TryGetValue((Object)value, out mapped))
            {
                return mapped;
            }
            var array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                }
                return copy;
            }
            var list = value as IList;
            if (list != null)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            // Anything else, including an instance of a plain serializable class, is returned as
            // it is, so the clone shares that instance with the original. Unity's serialiser gives
            // the clone its own copy of such a field.
            return value;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            if (!owner.gameObject.activeInHierarchy)
            {
                // Unity logs a similar error and returns null. This stub returns a Coroutine
                // already marked done, so a caller that checks the result for null still gets an
                // object.
                Debug.LogError("Coroutine couldn't be started because " + owner.name + " is inactive");
                c.done = true;
                return c;
            }
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c != null && !c.done)
            {
                c.done = true;
                c.doneFrame = Time.frameCount;
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.Where(r => r.owner == owner))
            {
                StopCoroutine(c);
            }
        }

        /// <summary>
        /// Coroutines end with their object's deactivation or destruction.
        /// </summary>
        static void StopOrphans()
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    StopCoroutine(c);
                }
            }
        }

        /// <summary>
        /// Nothing resumes in the frame it yielded in.
        /// </summary>
        static bool Ready(Coroutine c)
        {
            if (c.waitFrame == Time.frameCount)
            {
                return false;
            }
            if (c.wait is WaitForSeconds)
            {
                return Time.time >= c.resumeTime;
            }
            if (c.wait is WaitUntil)
            {
                return ((WaitUntil)c.wait).predicate();
            }
            if (c.wait is Coroutine)
            {
                var child = (Coroutine)c.wait;
                return child.done && child.doneFrame < Time.frameCount;
            }
            return true;
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                StopCoroutine(c);
                return;
            }
            c.wait = c.routine.Current;
            c.waitFrame = Time.frameCount;
            if (c.wait is WaitForSeconds)
            {
                c.resumeTime = Time.time + ((WaitForSeconds)c.wait).seconds;
            }
        }
    }
}
