// Stand-in for Unity's UnityEngine.Physics: ray tests against collider bounds, and a plain fixed step
// (Simulate) that moves rigidbodies, keeps solid bodies from sinking into each other and raises the
// trigger, collision and particle-collision messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        // Unity's "Ignore Raycast" layer: rays pass through objects on it.
        const int IgnoreRaycastLayer = 2;

        public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);

        // ---------------- rays ----------------

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
        }

        /// <summary>The nearest collider on the ray. Like Unity, a collider that holds the origin inside it is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        /// <summary>Every collider on the ray, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity)
        {
            var ray = new Ray(origin, direction);
            var hits = new List<RaycastHit>();
            if (ray.direction == Vector3.zero) return hits.ToArray();
            foreach (Collider c in Engine.Live<Collider>())
            {
                if (!c.enabled || c.gameObject.layer == IgnoreRaycastLayer) continue;
                Bounds b = c.bounds;
                if (StrictlyInside(b, origin)) continue;
                float distance;
                if (!b.IntersectRay(ray, out distance) || distance > maxDistance) continue;
                hits.Add(new RaycastHit(c, ray.GetPoint(distance), distance));
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static bool StrictlyInside(Bounds b, Vector3 p)
        {
            Vector3 lo = b.min, hi = b.max;
            return p.x > lo.x && p.x < hi.x && p.y > lo.y && p.y < hi.y && p.z > lo.z && p.z < hi.z;
        }

        // ---------------- the fixed step ----------------

        // Pairs that touched at the end of the last step: trigger overlaps and solid contacts.
        static HashSet<Pair> triggerPairs = new HashSet<Pair>(PairComparer.Instance);
        static HashSet<Pair> contactPairs = new HashSet<Pair>(PairComparer.Instance);

        /// <summary>
        /// Called by the engine after each FixedUpdate: moves the non-kinematic rigidbodies, stops solid
        /// bodies at the surface of what they run into (no bounce), then sends OnTriggerEnter/Stay/Exit,
        /// OnCollisionEnter and OnParticleCollision. Plain O(n^2) over the live, enabled colliders.
        /// </summary>
        internal static void Simulate(float dt)
        {
            var moved = new Dictionary<Rigidbody, Vector3>(RefComparer<Rigidbody>.Instance);
            foreach (Rigidbody rb in Engine.Live<Rigidbody>())
            {
                Vector3 before = rb.position;
                rb.Step(dt);
                moved[rb] = rb.position - before;
            }

            Collider[] cols = Engine.Live<Collider>().Where(c => c.enabled).ToArray();
            int n = cols.Length;
            var bodies = new Rigidbody[n];
            var boxes = new Bounds[n];
            for (int i = 0; i < n; i++)
            {
                bodies[i] = cols[i].attachedRigidbody;
                boxes[i] = cols[i].bounds;
            }

            var nowTriggers = new HashSet<Pair>(PairComparer.Instance);
            var nowContacts = new HashSet<Pair>(PairComparer.Instance);
            var newContacts = new List<Pair>();
            for (int i = 0; i < n; i++)
            {
                if (bodies[i] == null) continue;
                for (int j = 0; j < n; j++)
                {
                    if (j == i || (bodies[j] != null && j < i)) continue;
                    Collider a = cols[i], b = cols[j];
                    if (ReferenceEquals(a.gameObject, b.gameObject)) continue;
                    if (bodies[j] != null && ReferenceEquals(bodies[i], bodies[j])) continue;
                    var pair = new Pair(a, b);
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (boxes[i].Intersects(boxes[j])) nowTriggers.Add(pair);
                        continue;
                    }
                    Rigidbody ra = Dynamic(bodies[i]), rb = Dynamic(bodies[j]);
                    if (ra == null && rb == null) continue;
                    Vector3 da = ra == null ? Vector3.zero : Moved(moved, ra);
                    Vector3 db = rb == null ? Vector3.zero : Moved(moved, rb);
                    if (!Resolve(boxes[i], boxes[j], ra, rb, da, db, moved)) continue;
                    // Bodies were pushed apart: their colliders' boxes changed.
                    for (int k = 0; k < n; k++)
                        if (bodies[k] != null && (ReferenceEquals(bodies[k], ra) || ReferenceEquals(bodies[k], rb)))
                            boxes[k] = cols[k].bounds;
                    nowContacts.Add(pair);
                    if (!contactPairs.Contains(pair)) newContacts.Add(pair);
                }
            }

            var oldTriggers = triggerPairs;
            triggerPairs = nowTriggers;
            contactPairs = nowContacts;

            foreach (Pair p in oldTriggers)
                if (!nowTriggers.Contains(p) && Alive(p.a) && Alive(p.b)) SendBoth(p, "OnTriggerExit");
            foreach (Pair p in nowTriggers)
                SendBoth(p, oldTriggers.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (Pair p in newContacts)
            {
                if (Alive(p.a) && Alive(p.b)) Send(p.a, "OnCollisionEnter", new Collision(p.b));
                if (Alive(p.a) && Alive(p.b)) Send(p.b, "OnCollisionEnter", new Collision(p.a));
            }

            ParticleCollisions(cols);
        }

        static Rigidbody Dynamic(Rigidbody rb) { return rb != null && !rb.isKinematic ? rb : null; }

        static Vector3 Moved(Dictionary<Rigidbody, Vector3> moved, Rigidbody rb)
        {
            Vector3 d;
            return moved.TryGetValue(rb, out d) ? d : Vector3.zero;
        }

        /// <summary>
        /// If box a (of body ra, moved by da this step) and box b (body rb, moved by db) meet, pushes the
        /// moving body (or both, half each) back along one axis to where they just touch, and stops the
        /// velocity into the other along that axis. A swept test says whether they met during the step
        /// (so a fast body cannot pass through a thin one); the axis is, among those on which they were
        /// apart before the step, the one needing the least push; if they overlapped already, the axis
        /// of least overlap.
        /// </summary>
        static bool Resolve(Bounds a, Bounds b, Rigidbody ra, Rigidbody rb, Vector3 da, Vector3 db, Dictionary<Rigidbody, Vector3> moved)
        {
            Vector3 d = da - db;
            Vector3 pMin = a.min - d, pMax = a.max - d; // a where it was, relative to b
            Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
            float tEntry = float.NegativeInfinity, tExit = float.PositiveInfinity;
            for (int k = 0; k < 3; k++)
            {
                float dk = Get(d, k);
                if (Math.Abs(dk) < 1E-09f)
                {
                    if (Get(pMax, k) < Get(bMin, k) || Get(pMin, k) > Get(bMax, k)) return false;
                    continue;
                }
                float t1 = (Get(bMin, k) - Get(pMax, k)) / dk;
                float t2 = (Get(bMax, k) - Get(pMin, k)) / dk;
                tEntry = Math.Max(tEntry, Math.Min(t1, t2));
                tExit = Math.Min(tExit, Math.Max(t1, t2));
            }
            if (tEntry > tExit || tEntry > 1f || tExit < 0f) return false;

            int axis = -1;
            float correction = 0f; // how far a must move along axis, relative to b
            float best = float.PositiveInfinity;
            for (int k = 0; k < 3; k++)
            {
                bool wasBelow = Get(pMax, k) <= Get(bMin, k) + 1E-04f;
                bool wasAbove = Get(pMin, k) >= Get(bMax, k) - 1E-04f;
                if (!wasBelow && !wasAbove) continue;
                float dk = Get(d, k);
                bool fromBelow = Math.Abs(dk) < 1E-09f ? wasBelow : dk > 0f;
                float c = fromBelow ? Math.Min(0f, Get(bMin, k) - Get(aMax, k)) : Math.Max(0f, Get(bMax, k) - Get(aMin, k));
                if (Math.Abs(c) < best) { best = Math.Abs(c); axis = k; correction = c; }
            }
            if (axis < 0)
            {
                // Already overlapping before the step: push out along the axis of least overlap.
                for (int k = 0; k < 3; k++)
                {
                    bool goUp = Get(a.center, k) > Get(b.center, k) || (Get(a.center, k) == Get(b.center, k) && k == 1);
                    float c = goUp ? Get(bMax, k) - Get(aMin, k) : Get(bMin, k) - Get(aMax, k);
                    if (Math.Abs(c) < best) { best = Math.Abs(c); axis = k; correction = c; }
                }
            }

            float sign = correction > 0f ? 1f : correction < 0f ? -1f : (Get(a.center, axis) >= Get(b.center, axis) ? 1f : -1f);
            float shareA = ra != null && rb != null ? 0.5f : ra != null ? 1f : 0f;
            if (ra != null) Push(ra, axis, correction * shareA, sign, moved);
            if (rb != null) Push(rb, axis, -correction * (1f - shareA), -sign, moved);
            return true;
        }

        // Moves the body along the axis and stops its velocity there if it heads into the other (away from outward).
        static void Push(Rigidbody body, int axis, float amount, float outward, Dictionary<Rigidbody, Vector3> moved)
        {
            if (amount != 0f)
            {
                Vector3 shift = Set(Vector3.zero, axis, amount);
                body.position += shift;
                moved[body] = Moved(moved, body) + shift;
            }
            Vector3 v = body.velocity;
            if (Get(v, axis) * outward < 0f) body.velocity = Set(v, axis, 0f);
        }

        static float Get(Vector3 v, int k) { return k == 0 ? v.x : k == 1 ? v.y : v.z; }

        static Vector3 Set(Vector3 v, int k, float value)
        {
            if (k == 0) v.x = value;
            else if (k == 1) v.y = value;
            else v.z = value;
            return v;
        }

        /// <summary>
        /// A playing particle system with its collision module on "hits" every enabled collider (outside
        /// its own object's family) whose bounds come within shape.radius of it: each step,
        /// OnParticleCollision(that collider's object) goes to the particle system's object.
        /// </summary>
        static void ParticleCollisions(Collider[] cols)
        {
            foreach (ParticleSystem ps in Engine.Live<ParticleSystem>())
            {
                if (!ps.collision.enabled || !ps.isPlaying) continue;
                Transform own = ps.transform;
                Vector3 center = own.position;
                float r = ps.shape.radius;
                foreach (Collider c in cols)
                {
                    if (!Alive(c) || !ps || !ps.isPlaying) continue;
                    Transform t = c.transform;
                    if (t.IsChildOf(own) || own.IsChildOf(t)) continue;
                    if (c.bounds.SqrDistance(center) > r * r) continue;
                    Engine.SendMessageTo(ps.gameObject, "OnParticleCollision", c.gameObject);
                }
            }
        }

        // ---------------- messages ----------------

        static bool Alive(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

        static void SendBoth(Pair p, string message)
        {
            if (Alive(p.a) && Alive(p.b)) Send(p.a, message, p.b);
            if (Alive(p.a) && Alive(p.b)) Send(p.b, message, p.a);
        }

        // To the collider's object, and (as Unity does) to its rigidbody's object when that is another one.
        static void Send(Collider to, string message, object argument)
        {
            GameObject go = to.gameObject;
            Rigidbody rb = to.attachedRigidbody;
            Engine.SendMessageTo(go, message, argument);
            if (rb != null && !ReferenceEquals(rb.gameObject, go)) Engine.SendMessageTo(rb.gameObject, message, argument);
        }

        struct Pair
        {
            public readonly Collider a, b;
            public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
        }

        // Same two colliders, in either order, by reference.
        sealed class PairComparer : IEqualityComparer<Pair>
        {
            public static readonly PairComparer Instance = new PairComparer();

            public bool Equals(Pair x, Pair y)
            {
                return (ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b)) || (ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a));
            }

            public int GetHashCode(Pair p) { return RuntimeHelpers.GetHashCode(p.a) ^ RuntimeHelpers.GetHashCode(p.b); }
        }

        sealed class RefComparer<T> : IEqualityComparer<T> where T : class
        {
            public static readonly RefComparer<T> Instance = new RefComparer<T>();
            public bool Equals(T x, T y) { return ReferenceEquals(x, y); }
            public int GetHashCode(T o) { return RuntimeHelpers.GetHashCode(o); }
        }
    }
}
