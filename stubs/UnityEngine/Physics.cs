// Stand-in for the Unity engine: physics world (fixed step, contacts, collision and trigger messages) and its queries.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Physics
    {
        /// <summary>
        /// Runs a small physics world over the engine's live colliders. StepWorld integrates each
        /// active rigidbody, then tests every pair of world shapes for overlap and pushes dynamic
        /// bodies apart through their push offsets. It then compares this step's contacts with the
        /// last step's, kept in s_Touching, to send Enter, Stay and Exit messages. Raycasts and
        /// OverlapSphere test the same shapes without moving anything.
        /// </summary>
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>Colliders closer than this count as touching (resting contact keeps its Stay messages).</summary>
        internal const float Skin = 0.01f;
        /// <summary>
        /// These are fixed for every pair, unlike Unity, which takes bounciness and friction from
        /// each collider's physics material.
        /// </summary>
        const float Restitution = 0.2f;   // between two moving bodies; against static colliders a body does not bounce
        const float Friction = 0.6f;      // against static or kinematic colliders

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        /// <summary>A collider in world space: an axis-aligned box (centre, half extents) or a sphere (centre, radius).</summary>
        internal struct Shape
        {
            public bool sphere;
            public Vector3 c;
            public Vector3 e;
            public float r;

            /// <summary>
            /// A box here has no rotation, so every box is tested axis-aligned, while Unity's box
            /// colliders turn with their transform.
            /// </summary>
            public static Shape Box(Vector3 centre, Vector3 halfExtents)
            {
                return new Shape { c = centre, e = halfExtents, r = Math.Max(halfExtents.x, Math.Max(halfExtents.y, halfExtents.z)) };
            }

            public static Shape Ball(Vector3 centre, float radius)
            {
                return new Shape { sphere = true, c = centre, r = radius, e = new Vector3(radius, radius, radius) };
            }

            public Vector3 min { get { return c - e; } }
            public Vector3 max { get { return c + e; } }
        }

        sealed class Entry
        {
            public Collider col;
            public Rigidbody rb;
            public bool dynamic;
            public Shape shape;
            public Shape Now { get { Shape s = shape; if (rb != null) s.c += rb.push; return s; } }
        }

        sealed class Contact
        {
            public Collider a, b;
            public bool trigger;
            public Vector3 point, normal, relative;   // normal points from b to a; relative = velocity of a - velocity of b
        }

        /// <summary>A pair of colliders, the same whichever order they come in.</summary>
        struct PairKey : IEquatable<PairKey>
        {
            public Collider a, b;
            public bool Equals(PairKey o)
            {
                return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            }
            public override bool Equals(object obj) { return obj is PairKey && Equals((PairKey)obj); }
            public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
        }

        static Dictionary<PairKey, Contact> s_Touching = new Dictionary<PairKey, Contact>();

        static partial void ResetWorld()
        {
            s_Touching = new Dictionary<PairKey, Contact>();
            gravity = new Vector3(0f, -9.81f, 0f);
        }

        /// <summary>One fixed step: integrate the bodies, push them out of what they hit, then send the messages.</summary>
        static partial void StepWorld(float dt)
        {
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (go != null && go.activeInHierarchy)
                {
                    bodies.AddRange(go.GetComponents<Rigidbody>());
                }
            }
            foreach (Rigidbody rb in bodies)
            {
                rb.Integrate(dt);
            }

            List<Entry> entries = new List<Entry>();
            foreach (Collider c in LiveColliders())
            {
                Rigidbody rb = c.attachedRigidbody;
                entries.Add(new Entry { col = c, rb = rb, dynamic = rb != null && !rb.isKinematic, shape = c.WorldShape() });
            }

            Dictionary<PairKey, Contact> now = new Dictionary<PairKey, Contact>();
            for (int pass = 0; pass < 2; pass++)   // solid contacts first, then triggers against the resolved positions
            {
                for (int i = 0; i < entries.Count; i++)
                {
                    for (int j = i + 1; j < entries.Count; j++)
                    {
                        Entry a = entries[i], b = entries[j];
                        bool trigger = a.col.isTrigger || b.col.isTrigger;
                        // Layers are not checked, so any pair may collide, unlike Unity, which
                        // skips pairs whose layers are turned off in the layer collision matrix.
                        if ((pass == 1) != trigger || (a.rb == null && b.rb == null) || ReferenceEquals(a.rb, b.rb))
                        {
                            continue;
                        }
                        if (!trigger && !a.dynamic && !b.dynamic)
                        {
                            continue;
                        }
                        Shape sa = a.Now, sb = b.Now;
                        Vector3 n;
                        float depth;
                        if (!Overlap(sa, sb, out n, out depth))
                        {
                            continue;
                        }
                        Contact ct = new Contact { a = a.col, b = b.col, trigger = trigger, normal = n, point = ContactPoint(sa, sb) };
                        if (!trigger)
                        {
                            ct.relative = Velocity(a.rb) - Velocity(b.rb);
                            if (depth > 0f)
                            {
                                Resolve(a, b, sa, sb, n, depth);
                            }
                        }
                        now[new PairKey { a = a.col, b = b.col }] = ct;
                    }
                }
            }

            foreach (Rigidbody rb in bodies)
            {
                if (rb.push != Vector3.zero)
                {
                    rb.transform.position += rb.push;
                    rb.push = Vector3.zero;
                }
                rb.UpdateSleep(dt);
            }

            Dictionary<PairKey, Contact> before = s_Touching;
            s_Touching = now;
            foreach (KeyValuePair<PairKey, Contact> kv in now)
            {
                Send(kv.Value, before.ContainsKey(kv.Key) ? "Stay" : "Enter");
            }
            foreach (KeyValuePair<PairKey, Contact> kv in before)
            {
                // Only pairs that moved apart: a collider that was disabled, deactivated or destroyed gets no Exit.
                if (!now.ContainsKey(kv.Key) && IsLive(kv.Value.a) && IsLive(kv.Value.b))
                {
                    Send(kv.Value, "Exit");
                }
            }
        }

        static Vector3 Velocity(Rigidbody rb)
        {
            return rb == null ? Vector3.zero : rb.velocity;
        }

        /// <summary>Pushes a and b apart. A body against a static or kinematic collider leaves it along the contact normal and
        /// loses its speed into it (with friction); two bodies part along the line between their centres and trade speed.</summary>
        static void Resolve(Entry a, Entry b, Shape sa, Shape sb, Vector3 n, float depth)
        {
            float ima = a.dynamic ? 1f / Mass(a.rb) : 0f;
            float imb = b.dynamic ? 1f / Mass(b.rb) : 0f;
            float sum = ima + imb;
            bool bodies = a.dynamic && b.dynamic;
            Vector3 dir = n;
            float push = depth;
            if (bodies)
            {
                Vector3 line = sa.c - sb.c;
                if (line.sqrMagnitude > 1e-8f)
                {
                    dir = line.normalized;
                    push = depth / Math.Max(Vector3.Dot(dir, n), 0.5f);
                }
            }
            if (a.dynamic) { a.rb.push += dir * (push * ima / sum); }
            if (b.dynamic) { b.rb.push -= dir * (push * imb / sum); }

            Vector3 va = Velocity(a.rb), vb = Velocity(b.rb);
            float vn = Vector3.Dot(va - vb, dir);
            if (vn >= 0f)
            {
                return;
            }
            float j = -(1f + (bodies ? Restitution : 0f)) * vn / sum;
            if (bodies)
            {
                a.rb.velocity = va + dir * (j * ima);
                b.rb.velocity = vb - dir * (j * imb);
                return;
            }
            Entry body = a.dynamic ? a : b;
            Vector3 other = a.dynamic ? vb : va;
            Vector3 normal = a.dynamic ? dir : -dir;
            Vector3 v = body.rb.velocity - other;
            v -= normal * Vector3.Dot(v, normal);                     // no speed into the surface
            float slow = Friction * (-vn);                            // Coulomb: at most mu times the normal change
            float vt = v.magnitude;
            v = vt > slow ? v * ((vt - slow) / vt) : Vector3.zero;
            body.rb.velocity = v + other;
            Vector3 w = body.rb.angularVelocity;
            float spin = w.magnitude;
            float reach = Math.Max(Math.Max(body.shape.e.x, body.shape.e.z), 0.25f);
            float slowSpin = slow / reach;
            body.rb.angularVelocity = spin > slowSpin ? w * ((spin - slowSpin) / spin) : Vector3.zero;
        }

        static float Mass(Rigidbody rb)
        {
            return rb.mass > 0f ? rb.mass : 1f;
        }

        static void Send(Contact ct, string phase)
        {
            if (ct.trigger)
            {
                Deliver(ct.a, "OnTrigger" + phase, ct.b);
                Deliver(ct.b, "OnTrigger" + phase, ct.a);
                return;
            }
            Deliver(ct.a, "OnCollision" + phase, new Collision(ct.b, ct.point, ct.normal, -ct.relative));
            Deliver(ct.b, "OnCollision" + phase, new Collision(ct.a, ct.point, -ct.normal, ct.relative));
        }

        /// <summary>To the scripts on the collider's object and, if it differs, on its rigidbody's object.</summary>
        static void Deliver(Collider self, string message, object arg)
        {
            if (self == null)
            {
                return;
            }
            GameObject go = self.gameObject;
            Rigidbody rb = self.attachedRigidbody;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (rb != null && !ReferenceEquals(rb.gameObject, go) && rb.gameObject != null)
            {
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        static bool IsLive(Collider c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        /// <summary>Every enabled collider on an active object.</summary>
        internal static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (go == null || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c.enabled)
                    {
                        list.Add(c);
                    }
                }
            }
            return list;
        }

        /// <summary>Whether a and b overlap or touch (within Skin). normal: the way out of b for a; depth: how far in (negative
        /// when apart but within Skin).</summary>
        internal static bool Overlap(Shape a, Shape b, out Vector3 normal, out float depth)
        {
            if (a.sphere && b.sphere)
            {
                Vector3 d = a.c - b.c;
                float dist = d.magnitude;
                normal = dist > 1e-6f ? d / dist : Vector3.up;
                depth = a.r + b.r - dist;
            }
            else if (a.sphere || b.sphere)
            {
                Shape ball = a.sphere ? a : b, box = a.sphere ? b : a;
                Vector3 p = new Vector3(Clamp(ball.c.x, box.min.x, box.max.x), Clamp(ball.c.y, box.min.y, box.max.y), Clamp(ball.c.z, box.min.z, box.max.z));
                Vector3 d = ball.c - p;
                float dist = d.magnitude;
                if (dist > 1e-6f)
                {
                    normal = d / dist;
                    depth = ball.r - dist;
                }
                else
                {
                    BoxAxis(ball.c - box.c, box.e, out normal, out depth);
                    depth += ball.r;
                }
                if (!a.sphere)
                {
                    normal = -normal;
                }
            }
            else
            {
                BoxAxis(a.c - b.c, a.e + b.e, out normal, out depth);
                Vector3 d = a.c - b.c;
                float oy = a.e.y + b.e.y - Math.Abs(d.y);
                if (d.y > 0f && oy < 0.1f && depth >= -Skin && oy > depth)
                {
                    // A body just above a box rests on its top rather than being pushed off its side (seams between grounds).
                    normal = Vector3.up;
                    depth = oy;
                }
            }
            return depth > -Skin;
        }

        /// <summary>The axis of least overlap between a point offset d from a box centre and the box's half extents e.</summary>
        static void BoxAxis(Vector3 d, Vector3 e, out Vector3 normal, out float depth)
        {
            float ox = e.x - Math.Abs(d.x), oy = e.y - Math.Abs(d.y), oz = e.z - Math.Abs(d.z);
            if (oy <= ox && oy <= oz)
            {
                normal = new Vector3(0f, d.y >= 0f ? 1f : -1f, 0f);
                depth = oy;
            }
            else if (ox <= oz)
            {
                normal = new Vector3(d.x >= 0f ? 1f : -1f, 0f, 0f);
                depth = ox;
            }
            else
            {
                normal = new Vector3(0f, 0f, d.z >= 0f ? 1f : -1f);
                depth = oz;
            }
        }

        static Vector3 ContactPoint(Shape a, Shape b)
        {
            Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max);
            return (lo + hi) * 0.5f;
        }

        static float Clamp(float v, float lo, float hi)
        {
            return v < lo ? lo : (v > hi ? hi : v);
        }

        static bool InMask(Collider c, int layerMask)
        {
            return (layerMask & (1 << c.gameObject.layer)) != 0;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            Shape ball = Shape.Ball(position, radius);
            List<Collider> found = new List<Collider>();
            foreach (Collider c in LiveColliders())
            {
                Vector3 n;
                float depth;
                if (InMask(c, layerMask) && Overlap(ball, c.WorldShape(), out n, out depth) && depth >= 0f)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        /// <summary>Every collider the ray enters within maxDistance, nearest first; a collider around the origin is not hit.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f)
            {
                return hits.ToArray();
            }
            Vector3 dir = direction.normalized;
            foreach (Collider c in LiveColliders())
            {
                float t;
                Vector3 normal;
                if (InMask(c, layerMask) && Ray(c.WorldShape(), origin, dir, out t, out normal) && t <= maxDistance)
                {
                    hits.Add(new RaycastHit(c, origin + dir * t, normal, t));
                }
            }
            // Sorted nearest first, where Unity leaves the order of RaycastAll results
            // unspecified.
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        static bool Ray(Shape s, Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            if (s.sphere)
            {
                Vector3 m = o - s.c;
                float b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - s.r * s.r;
                float disc = b * b - c;
                if (c <= 0f || disc < 0f)
                {
                    return false;
                }
                t = -b - (float)Math.Sqrt(disc);
                normal = (o + d * t - s.c).normalized;
                return t >= 0f;
            }
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : (i == 1 ? o.y : o.z);
                float di = i == 0 ? d.x : (i == 1 ? d.y : d.z);
                float lo = i == 0 ? s.min.x : (i == 1 ? s.min.y : s.min.z);
                float hi = i == 0 ? s.max.x : (i == 1 ? s.max.y : s.max.z);
                if (Math.Abs(di) < 1e-9f)
                {
                    if (oi < lo || oi > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
                if (near > enter)
                {
                    enter = near;
                    axis = i;
                    sign = di > 0f ? -1f : 1f;
                }
                exit = Math.Min(exit, far);
            }
            if (axis < 0 || enter > exit || enter < 0f)
            {
                return false;
            }
            t = enter;
            normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
            return true;
        }
    }

    public struct RaycastHit
    {
        Collider m_Collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };
        static int s_NextUserLayer = 8;

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        /// <summary>Built-in layers by their Unity numbers; any other name is a project layer, numbered from 8 on first use
        /// (there are no project settings here). -1 when all 32 are taken or the name is empty.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (s_Layers)
            {
                int layer;
                // An unknown name gets a new layer number here, where Unity returns -1 for a name
                // that is not set up in the project's layers.
                if (!s_Layers.TryGetValue(layerName, out layer))
                {
                    if (s_NextUserLayer > 31)
                    {
                        return -1;
                    }
                    layer = s_NextUserLayer++;
                    s_Layers[layerName] = layer;
                }
                return layer;
            }
        }
    }
}
