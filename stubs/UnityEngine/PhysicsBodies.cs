// Stand-in for UnityEngine.Rigidbody and the colliders (Unity engine): bodies integrated at each fixed step, plain world shapes.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    public class Rigidbody : Component
    {
        Vector3 accel, kick, spinAccel, spinKick, movePos;
        Quaternion moveRot;
        bool moving, turning;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        /// <summary>
        /// Step only stores interpolation and collisionDetectionMode and never reads them. Unity
        /// uses them to smooth the drawn pose between physics steps and to sweep fast bodies
        /// against colliders.
        /// </summary>
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void MovePosition(Vector3 position) { movePos = position; moving = true; }
        public void MoveRotation(Quaternion rotation) { moveRot = rotation; turning = true; }
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { Push(ref accel, ref kick, force, mode); }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * force, mode); }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { Push(ref spinAccel, ref spinKick, torque, mode); }

        // Torque uses the mass as a plain inertia.
        void Push(ref Vector3 a, ref Vector3 k, Vector3 f, ForceMode mode)
        {
            if (mode == ForceMode.Force) a += f / mass;
            else if (mode == ForceMode.Acceleration) a += f;
            else if (mode == ForceMode.Impulse) k += f / mass;
            else k += f;
        }

        internal void Step(float dt)
        {
            Transform t = transform;
            if (moving) t.position = movePos;
            if (turning) t.rotation = moveRot;
            moving = turning = false;
            if (!isKinematic)
            {
                Vector3 v = velocity + accel * dt + kick, w = angularVelocity + spinAccel * dt + spinKick;
                if (useGravity) v += Physics.gravity * dt;
                v *= 1f / (1f + drag * dt);
                w *= 1f / (1f + angularDrag * dt);
                float speed = w.magnitude;
                if (speed > maxAngularVelocity) w *= maxAngularVelocity / speed;
                RigidbodyConstraints c = constraints;
                if (c != RigidbodyConstraints.None)
                {
                    v = new Vector3(Free(c, 2) * v.x, Free(c, 4) * v.y, Free(c, 8) * v.z);
                    w = new Vector3(Free(c, 16) * w.x, Free(c, 32) * w.y, Free(c, 64) * w.z);
                }
                velocity = v;
                angularVelocity = w;
                if (v.sqrMagnitude > 0f) t.position += v * dt;
                speed = w.magnitude;
                if (speed > 0f) t.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * t.rotation;
            }
            accel = kick = spinAccel = spinKick = Vector3.zero;
        }

        static float Free(RigidbodyConstraints c, int flag) { return ((int)c & flag) != 0 ? 0f : 1f; }

        protected internal override void OnAdd()
        {
            accel = kick = spinAccel = spinKick = Vector3.zero;
            moving = turning = false;
            Physics.Add(this);
        }
        protected internal override void OnRemove() { Physics.Remove(this); }
    }

    public abstract class Collider : Component
    {
        bool on = true;
        internal int serial, shaped;
        internal bool box;
        internal float r;
        internal Vector3 p0, p1, mn, mx, pos, scale;
        internal Quaternion rot;
        internal Rigidbody rb;

        public bool enabled { get { return on; } set { on = value; Physics.Changed(); } }
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public Bounds bounds
        {
            get
            {
                Physics.Refresh();
                if (shaped != Physics.refreshes) Shape();
                return new Bounds((mn + mx) * 0.5f, mx - mn);
            }
        }

        internal abstract void Shape();

        internal void Pose()
        {
            Transform t = transform;
            pos = t.position;
            rot = t.rotation;
            scale = t.lossyScale;
        }
        internal Vector3 World(Vector3 local) { return pos + rot * Vector3.Scale(scale, local); }
        internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

        internal void Round(Vector3 a, Vector3 b, float radius)
        {
            Vector3 e = new Vector3(radius, radius, radius);
            box = false;
            p0 = a;
            p1 = b;
            r = radius;
            mn = new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)) - e;
            mx = new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)) + e;
        }

        protected internal override void OnAdd() { Physics.Add(this); }
        protected internal override void OnRemove() { Physics.Remove(this); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override void Shape()
        {
            Pose();
            Vector3 s = Abs(scale), c = World(center);
            Round(c, c, radius * Math.Max(s.x, Math.Max(s.y, s.z)));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override void Shape()
        {
            Pose();
            Vector3 s = Abs(scale), c = World(center);
            float along = direction == 0 ? s.x : direction == 1 ? s.y : s.z;
            float across = direction == 0 ? Math.Max(s.y, s.z) : direction == 1 ? Math.Max(s.x, s.z) : Math.Max(s.x, s.y);
            Vector3 axis = rot * (direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward);
            float radiusW = radius * across, half = Math.Max(0f, height * along * 0.5f - radiusW);
            Round(c - axis * half, c + axis * half, radiusW);
        }
    }

    // Rotation only widens the box: the world shape is the axis-aligned box around the rotated one.
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override void Shape()
        {
            Pose();
            Vector3 e = Abs(Vector3.Scale(size, scale)) * 0.5f, c = World(center);
            Vector3 h = Abs(rot * new Vector3(e.x, 0f, 0f)) + Abs(rot * new Vector3(0f, e.y, 0f)) + Abs(rot * new Vector3(0f, 0f, e.z));
            box = true;
            r = 0f;
            mn = c - h;
            mx = c + h;
        }
    }
}
