// Stand-in for UnityEngine.Physics (Unity engine): casts against plain world shapes, the fixed step and contact messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform
        {
            get
            {
                Rigidbody r = rigidbody;
                return r != null ? r.transform : collider != null ? collider.transform : null;
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    public class Collision
    {
        internal Collider other;
        internal Rigidbody body;
        public Vector3 relativeVelocity { get; internal set; }
        public Vector3 impulse { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public int contactCount { get { return contacts.Length; } }
        public Collider collider { get { return other; } }
        public Rigidbody rigidbody { get { return body; } }
        public Transform transform { get { return body != null ? body.transform : other.transform; } }
        public GameObject gameObject { get { return body != null ? body.gameObject : other.gameObject; } }
        public ContactPoint GetContact(int index) { return contacts[index]; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        class Touch
        {
            public Collider a, b;
            public bool trigger;
            public int kind;
            public Vector3 point, normal, rv;
            public float j;
        }

        static readonly List<Collider> colliders = new List<Collider>(), live = new List<Collider>(), sorted = new List<Collider>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly List<Touch> events = new List<Touch>();
        static Dictionary<long, Touch> touching = new Dictionary<long, Touch>(), next = new Dictionary<long, Touch>();
        static readonly string[] triggerNames = { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit" };
        static readonly string[] collisionNames = { "OnCollisionEnter", "OnCollisionStay", "OnCollisionExit" };
        static float[] boxes = new float[0];
        internal static int refreshes;
        static int serial, version, steps, stamp = -1, stampFrame = -1, stampSteps = -1;

        internal static void Add(Collider c) { c.serial = ++serial; colliders.Add(c); version++; }
        internal static void Remove(Collider c) { colliders.Remove(c); version++; }
        internal static void Add(Rigidbody b) { bodies.Add(b); version++; }
        internal static void Remove(Rigidbody b) { bodies.Remove(b); version++; }
        internal static void Changed() { version++; }

        // The project's layer collision matrix: pairs of layers that never touch (contacts and triggers).
        static readonly bool[] ignored = new bool[32 * 32];
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { ignored[layer1 * 32 + layer2] = ignored[layer2 * 32 + layer1] = ignore; }

        internal static void HostReset()
        {
            colliders.Clear(); live.Clear(); bodies.Clear(); touching.Clear(); next.Clear(); Array.Clear(ignored);
            gravity = new Vector3(0f, -9.81f, 0f);
            version++;
        }

        internal static List<Collider> LiveColliders()
        {
            Refresh();
            return new List<Collider>(live);
        }

        // World shapes are rebuilt at most once per frame and after each step (Unity also syncs transforms at the step).
        internal static void Refresh()
        {
            if (stamp == version && stampFrame == Time.frameCount && stampSteps == steps) return;
            stamp = version; stampFrame = Time.frameCount; stampSteps = steps;
            refreshes++;
            live.Clear();
            foreach (Collider c in colliders)
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                c.rb = c.attachedRigidbody;
                c.Shape();
                c.shaped = refreshes;
                live.Add(c);
            }
            if (boxes.Length < live.Count * 6) boxes = new float[live.Count * 12];
            for (int i = 0, k = 0; i < live.Count; i++, k += 6)
            {
                Collider c = live[i];
                boxes[k] = c.mn.x; boxes[k + 1] = c.mn.y; boxes[k + 2] = c.mn.z;
                boxes[k + 3] = c.mx.x; boxes[k + 4] = c.mx.y; boxes[k + 5] = c.mx.z;
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, maxDistance, 0f, layerMask, queryTriggerInteraction, out RaycastHit hit);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, maxDistance, 0f, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, maxDistance, 0f, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Linecast(start, end, out RaycastHit hit, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(start, end - start, (end - start).magnitude, 0f, layerMask, queryTriggerInteraction, out hitInfo);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, maxDistance, radius, layerMask, queryTriggerInteraction, out hitInfo);
        }

        internal static bool CastSegment(Vector3 from, Vector3 to, float radius, int layerMask, out RaycastHit hit)
        {
            return Cast(from, to - from, (to - from).magnitude, radius, layerMask, QueryTriggerInteraction.Ignore, out hit);
        }

        // Nearest shape entered by a sphere of radius rad moving along the ray; shapes the sphere starts in are not hit.
        static bool Cast(Vector3 o, Vector3 dir, float max, float rad, int mask, QueryTriggerInteraction q, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            float len = dir.magnitude;
            if (len < 1e-9f) return false;
            Vector3 d = dir / len, pad = new Vector3(rad, rad, rad);
            Refresh();
            bool found = false;
            Vector3 e = new Vector3(d.x == 0f ? o.x : o.x + d.x * max, d.y == 0f ? o.y : o.y + d.y * max, d.z == 0f ? o.z : o.z + d.z * max);
            float x0 = Math.Min(o.x, e.x) - rad, y0 = Math.Min(o.y, e.y) - rad, z0 = Math.Min(o.z, e.z) - rad;
            float x1 = Math.Max(o.x, e.x) + rad, y1 = Math.Max(o.y, e.y) + rad, z1 = Math.Max(o.z, e.z) + rad;
            float[] b = boxes;
            for (int i = 0, k = 0, count = live.Count; i < count; i++, k += 6)
            {
                if (b[k] > x1 || b[k + 3] < x0 || b[k + 1] > y1 || b[k + 4] < y0 || b[k + 2] > z1 || b[k + 5] < z0) continue;
                Collider c = live[i];
                // In this stub, UseGlobal acts the same as Collide, so triggers are always hit
                // unless Ignore is passed. Unity instead follows Physics.queriesHitTriggers, which
                // is true by default, so results differ only when that setting is turned off.
                if ((mask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && q == QueryTriggerInteraction.Ignore)) continue;
                if (!Slab(o, d, c.mn - pad, c.mx + pad, out float t, out Vector3 n) || t > max) continue;
                if (!HitShape(c, o, d, rad, max, ref t, ref n) || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                max = t;
                found = true;
                hit = new RaycastHit { point = o + d * t - n * rad, normal = n, distance = t, collider = c };
            }
            return found;
        }

        static bool HitShape(Collider c, Vector3 o, Vector3 d, float rad, float max, ref float t, ref Vector3 n)
        {
            // In this stub, a box is tested as the axis-aligned region between mn and mx, so its
            // rotation never changes the result. Unity casts against the oriented box that follows
            // the collider's transform.
            if (c.box)
            {
                if ((o - Clamp(o, c.mn, c.mx)).magnitude <= rad) return false;
                if (rad <= 0f) return true;
                for (int i = 0; i < 40; i++)
                {
                    Vector3 p = o + d * t, g = p - Clamp(p, c.mn, c.mx);
                    float m = g.magnitude;
                    if (m - rad < 1e-4f)
                    {
                        if (m > 1e-6f) n = g / m;
                        return true;
                    }
                    t += m - rad;
                    if (t > max) return false;
                }
                return false;
            }
            float r = c.r + rad;
            if ((o - OnSegment(o, c.p0, c.p1)).sqrMagnitude <= r * r) return false;
            t = RayCapsule(o, d, c.p0, c.p1, r);
            if (t > max) return false;
            Vector3 at = o + d * t;
            n = Dir(at - OnSegment(at, c.p0, c.p1));
            return true;
        }

        static bool Slab(Vector3 o, Vector3 d, Vector3 mn, Vector3 mx, out float t, out Vector3 n)
        {
            float t0 = 0f, t1 = float.PositiveInfinity;
            int axis = -1;
            t = 0f;
            n = Vector3.zero;
            if (!Axis(o.x, d.x, mn.x, mx.x, 0, ref t0, ref t1, ref axis) || !Axis(o.y, d.y, mn.y, mx.y, 1, ref t0, ref t1, ref axis)
                || !Axis(o.z, d.z, mn.z, mx.z, 2, ref t0, ref t1, ref axis)) return false;
            t = t0;
            if (axis == 0) n = new Vector3(-Math.Sign(d.x), 0f, 0f);
            else if (axis == 1) n = new Vector3(0f, -Math.Sign(d.y), 0f);
            else if (axis == 2) n = new Vector3(0f, 0f, -Math.Sign(d.z));
            return true;
        }

        static bool Axis(float o, float d, float mn, float mx, int i, ref float t0, ref float t1, ref int axis)
        {
            if (Math.Abs(d) < 1e-12f) return o >= mn && o <= mx;
            float a = (mn - o) / d, b = (mx - o) / d;
            if (a > b) { float s = a; a = b; b = s; }
            if (a > t0) { t0 = a; axis = i; }
            if (b < t1) t1 = b;
            return t0 <= t1;
        }

        static float RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r)
        {
            float best = Math.Min(RaySphere(o, d, a, r), RaySphere(o, d, b, r));
            Vector3 ba = b - a, oa = o - a;
            float L = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
            float A = L - bard * bard, B = L * Vector3.Dot(oa, d) - baoa * bard, C = L * Vector3.Dot(oa, oa) - baoa * baoa - r * r * L;
            float h = B * B - A * C;
            if (L > 1e-10f && A > 1e-10f && h >= 0f)
            {
                float t = (-B - (float)Math.Sqrt(h)) / A, y = baoa + t * bard;
                if (t >= 0f && y > 0f && y < L && t < best) best = t;
            }
            return best;
        }

        static float RaySphere(Vector3 o, Vector3 d, Vector3 c, float r)
        {
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), h = b * b - (Vector3.Dot(oc, oc) - r * r);
            if (h < 0f) return float.PositiveInfinity;
            float t = -b - (float)Math.Sqrt(h);
            return t >= 0f ? t : float.PositiveInfinity;
        }

        internal static Vector3 Clamp(Vector3 p, Vector3 mn, Vector3 mx)
        {
            return new Vector3(Math.Clamp(p.x, mn.x, mx.x), Math.Clamp(p.y, mn.y, mx.y), Math.Clamp(p.z, mn.z, mx.z));
        }

        static Vector3 OnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float L = Vector3.Dot(ab, ab);
            return L < 1e-12f ? a : a + ab * Math.Clamp(Vector3.Dot(p - a, ab) / L, 0f, 1f);
        }

        static Vector3 Dir(Vector3 v)
        {
            float m = v.magnitude;
            return m > 1e-6f ? v / m : Vector3.up;
        }

        static void SegSeg(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r), s = 0f, t = 0f;
            if (a <= 1e-12f) t = e <= 1e-12f ? 0f : Math.Clamp(f / e, 0f, 1f);
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= 1e-12f) s = Math.Clamp(-c / a, 0f, 1f);
                else
                {
                    float b = Vector3.Dot(d1, d2), den = a * e - b * b;
                    s = den > 1e-12f ? Math.Clamp((b * f - c * e) / den, 0f, 1f) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Math.Clamp(-c / a, 0f, 1f); }
                    else if (t > 1f) { t = 1f; s = Math.Clamp((b - c) / a, 0f, 1f); }
                }
            }
            c1 = p1 + d1 * s;
            c2 = p2 + d2 * t;
        }

        // Overlap of two shapes whose boxes overlap; normal points from b towards a.
        static bool Overlap(Collider a, Collider b, out Vector3 point, out Vector3 normal)
        {
            if (a.box && b.box)
            {
                Vector3 lo = new Vector3(Math.Max(a.mn.x, b.mn.x), Math.Max(a.mn.y, b.mn.y), Math.Max(a.mn.z, b.mn.z));
                Vector3 hi = new Vector3(Math.Min(a.mx.x, b.mx.x), Math.Min(a.mx.y, b.mx.y), Math.Min(a.mx.z, b.mx.z));
                Vector3 gap = hi - lo, towards = (a.mn + a.mx) - (b.mn + b.mx);
                point = (lo + hi) * 0.5f;
                if (gap.x <= gap.y && gap.x <= gap.z) normal = new Vector3(towards.x < 0f ? -1f : 1f, 0f, 0f);
                else if (gap.y <= gap.z) normal = new Vector3(0f, towards.y < 0f ? -1f : 1f, 0f);
                else normal = new Vector3(0f, 0f, towards.z < 0f ? -1f : 1f);
                return true;
            }
            Vector3 pa, pb;
            if (a.box || b.box)
            {
                Collider bx = a.box ? a : b, s = a.box ? b : a;
                Vector3 ps = (s.p0 + s.p1) * 0.5f, pq = ps;
                for (int i = 0; i < 6; i++)
                {
                    pq = Clamp(ps, bx.mn, bx.mx);
                    ps = OnSegment(pq, s.p0, s.p1);
                }
                pq = Clamp(ps, bx.mn, bx.mx);
                if (a.box) { pa = pq; pb = ps; } else { pa = ps; pb = pq; }
            }
            else SegSeg(a.p0, a.p1, b.p0, b.p1, out pa, out pb);
            float dist = (pa - pb).magnitude;
            normal = dist > 1e-6f ? (pa - pb) / dist : Dir((a.mn + a.mx) - (b.mn + b.mx));
            // In this stub, every collision reports a single contact point, taken midway between
            // the two closest surface points. Unity can report several contact points for one
            // pair, for example a box resting flat on another box.
            point = ((pa - normal * a.r) + (pb + normal * b.r)) * 0.5f;
            return dist <= a.r + b.r;
        }

        internal static void HostStep(float dt)
        {
            foreach (Rigidbody b in bodies) if (b.gameObject.activeInHierarchy) b.Step(dt);
            steps++;
            Refresh();
            sorted.Clear();
            sorted.AddRange(live);
            sorted.Sort((x, y) => x.mn.x.CompareTo(y.mn.x));
            events.Clear();
            next.Clear();
            for (int i = 0; i < sorted.Count; i++)
            {
                Collider a = sorted[i];
                object ra = a.rb;
                for (int j = i + 1; j < sorted.Count; j++)
                {
                    Collider b = sorted[j];
                    if (b.mn.x > a.mx.x) break;
                    object rb = b.rb;
                    if (ra == rb || b.mn.y > a.mx.y || a.mn.y > b.mx.y || b.mn.z > a.mx.z || a.mn.z > b.mx.z || ignored[a.gameObject.layer * 32 + b.gameObject.layer]) continue;
                    if (!a.isTrigger && !b.isTrigger && InverseMass(a.rb) == 0f && InverseMass(b.rb) == 0f) continue; // contacts need a dynamic body
                    if (!Overlap(a, b, out Vector3 p, out Vector3 n)) continue;
                    Collider x = a.serial < b.serial ? a : b, y = (object)x == a ? b : a;
                    long key = ((long)x.serial << 32) | (uint)y.serial;
                    if (touching.TryGetValue(key, out Touch t)) t.kind = 1;
                    else t = new Touch { a = x, b = y, kind = 0 };
                    t.trigger = a.isTrigger || b.isTrigger;
                    t.point = p;
                    t.normal = (object)x == a ? n : -n;
                    next[key] = t;
                    events.Add(t);
                    if (!t.trigger) Resolve(t);
                }
            }
            foreach (var kv in touching)
            {
                if (next.ContainsKey(kv.Key)) continue;
                // In this stub, an exit event reuses the pair's last contact point and normal with
                // a zero impulse, so OnCollisionExit still gets one contact. In Unity the
                // Collision passed to OnCollisionExit has no contacts, so its contactCount is
                // zero.
                kv.Value.kind = 2;
                kv.Value.j = 0f;
                events.Add(kv.Value);
            }
            var old = touching;
            touching = next;
            next = old;
            for (int i = 0; i < events.Count; i++)
            {
                Touch t = events[i];
                int kind = t.kind;
                if (t.trigger)
                {
                    Deliver(t.a, triggerNames[kind], t.b);
                    Deliver(t.b, triggerNames[kind], t.a);
                }
                else
                {
                    Deliver(t.a, collisionNames[kind], Hit(t.a, t.b, t.normal, t.point, t.rv, t.j));
                    Deliver(t.b, collisionNames[kind], Hit(t.b, t.a, -t.normal, t.point, -t.rv, t.j));
                }
            }
        }

        // As Unity's solver at velocity level: the speed at which the pair closes along the normal is taken out of the
        // bodies (no bounce) and reported as the impulse; the bodies are not moved apart.
        static void Resolve(Touch t)
        {
            // In this stub, only the closing speed along the normal is removed, and no friction
            // acts along the contact surface. Unity also applies friction from the colliders'
            // physic materials, including the default material when none is assigned.
            Rigidbody ra = t.a.rb, rb = t.b.rb;
            float wa = InverseMass(ra), wb = InverseMass(rb), vn;
            t.rv = Velocity(ra) - Velocity(rb);
            vn = Vector3.Dot(t.rv, t.normal);
            t.j = vn < 0f ? -vn / (wa + wb > 0f ? wa + wb : 1f) : 0f;
            if (wa > 0f) ra.velocity += t.normal * (t.j * wa);
            if (wb > 0f) rb.velocity -= t.normal * (t.j * wb);
        }

        static Collision Hit(Collider self, Collider other, Vector3 n, Vector3 p, Vector3 rv, float j)
        {
            return new Collision
            {
                other = other, body = other.rb, relativeVelocity = rv, impulse = n * j,
                contacts = new[] { new ContactPoint { point = p, normal = n, thisCollider = self, otherCollider = other } }
            };
        }

        static Vector3 Velocity(Rigidbody r) { return r != null ? r.velocity : Vector3.zero; }
        static float InverseMass(Rigidbody r) { return r != null && !r.isKinematic && r.mass > 0f ? 1f / r.mass : 0f; }

        static void Deliver(Collider self, string message, object arg)
        {
            if (self == null) return;
            GameObject go = self.gameObject;
            if (go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody r = self.rb;
            if (r != null && r.gameObject != go && r.gameObject.activeInHierarchy) r.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
