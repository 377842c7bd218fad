// Stand-in for the Unity engine's 2D physics: colliders placed at their object's position (boxes
// axis-aligned), overlap tests that send the trigger and collision messages, circle casts, and
// bodies moved by their velocity. There is no solver.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>
        /// The body on this object or its nearest parent.
        /// </summary>
        internal Rigidbody2D body { get { return GetComponentInParent<Rigidbody2D>(); } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        public override Bounds bounds { get { return new Bounds(transform.position, new Vector3(radius * 2, radius * 2)); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override Bounds bounds { get { return new Bounds(transform.position, size); } }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;

        public void AddForce(Vector2 force) { velocity += force * Time.deltaTime; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Collider2D collider;
        public ContactPoint2D[] contacts;

        public Transform transform { get { return gameObject.transform; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>
        /// The pairs in contact, each with whether the contact is a trigger's.
        /// </summary>
        internal static readonly Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        static List<Collider2D> Live()
        {
            return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider2D>().Where(c => c.enabled).ToList();
        }

        /// <summary>
        /// A cast with a zero direction and distance: the colliders that overlap the circle, within
        /// the layer mask.
        /// </summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask = -1)
        {
            var probe = new GameObject("cast").AddComponent<CircleCollider2D>();
            probe.radius = radius;
            probe.transform.position = origin;
            RaycastHit2D[] hits = Live().Where(c => c != probe && (layerMask & 1 << c.gameObject.layer) != 0 && Overlap(probe, c))
                .Select(c => new RaycastHit2D { collider = c }).ToArray();
            Engine.Destroy(probe.gameObject, true);
            return hits;
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask = -1)
        {
            return CircleCastAll(origin, radius, direction, distance, layerMask).FirstOrDefault();
        }

        /// <summary>
        /// Moves the bodies, then sends enter, stay and exit messages for each pair whose contact
        /// began, went on or ended; a pair of one body's own colliders never touches.
        /// </summary>
        internal static void Simulate()
        {
            foreach (Rigidbody2D body in Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody2D>().ToList())
            {
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            }

            List<Collider2D> live = Live();
            var touching = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    Rigidbody2D bodyA = a.body, bodyB = b.body;
                    if ((bodyA != null || bodyB != null) && bodyA != bodyB && Overlap(a, b))
                    {
                        touching[a.id < b.id ? (a, b) : (b, a)] = a.isTrigger || b.isTrigger;
                    }
                }
            }

            foreach (var pair in contacts)
            {
                if (!touching.ContainsKey(pair.Key))
                {
                    Notify(pair.Key, pair.Value, "Exit");
                }
            }
            // A contact whose collider turns solid or back into a trigger goes on as the same one.
            foreach (var pair in touching)
            {
                if (!contacts.ContainsKey(pair.Key))
                {
                    Notify(pair.Key, pair.Value, "Enter");
                }
                else if (!pair.Value)
                {
                    Notify(pair.Key, false, "Stay");
                }
            }
            contacts.Clear();
            foreach (var pair in touching)
            {
                contacts[pair.Key] = pair.Value;
            }
        }

        static void Notify((Collider2D, Collider2D) pair, bool trigger, string phase)
        {
            Collider2D a = pair.Item1, b = pair.Item2;
            Vector2 point = ContactPoint(a, b);
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                if (!self.gameObject.activeInHierarchy)
                {
                    continue;
                }
                object arg = trigger ? (object)other : new Collision2D
                {
                    gameObject = other.gameObject,
                    collider = other,
                    contacts = new[] { new ContactPoint2D { point = point } }
                };
                self.gameObject.SendMessage((trigger ? "OnTrigger" : "OnCollision") + phase + "2D", arg);
            }
        }

        /// <summary>
        /// A point on the touching boundary: on the box nearest the other's centre, or on the first
        /// circle towards the second.
        /// </summary>
        static Vector2 ContactPoint(Collider2D a, Collider2D b)
        {
            if (b is BoxCollider2D)
            {
                return b.bounds.ClosestPoint(a.transform.position);
            }
            if (a is BoxCollider2D)
            {
                return a.bounds.ClosestPoint(b.transform.position);
            }
            Vector2 centre = a.transform.position;
            return centre + ((Vector2)b.transform.position - centre).normalized * ((CircleCollider2D)a).radius;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            var circleA = a as CircleCollider2D;
            var circleB = b as CircleCollider2D;
            if (circleA != null && circleB != null)
            {
                return Vector2.Distance(a.transform.position, b.transform.position) < circleA.radius + circleB.radius;
            }
            if (circleA != null || circleB != null)
            {
                CircleCollider2D circle = circleA ?? circleB;
                Collider2D box = circleA != null ? b : a;
                Vector3 centre = circle.transform.position;
                return Vector2.Distance(box.bounds.ClosestPoint(centre), centre) < circle.radius;
            }
            Bounds p = a.bounds, q = b.bounds;
            return p.min.x < q.max.x && q.min.x < p.max.x && p.min.y < q.max.y && q.min.y < p.max.y;
        }
    }
}
