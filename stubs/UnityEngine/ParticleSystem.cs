// Stand-in for UnityEngine.ParticleSystem (Unity engine): live particles in world space, emission, collision and trigger passes each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        static readonly List<ParticleSystem> all = new List<ParticleSystem>();
        static ParticleSystem[] snap = new ParticleSystem[16];
        static Vector3[] prev = new Vector3[256];
        static System.Random rng = new System.Random(0);
        static List<Collider> frameColliders;
        static float[] boxes = new float[0], cand = new float[0];

        Particle[] buf = new Particle[16];
        int count;
        bool registered, awake, playing, emitting, paused;
        float t, rateAcc;

        float duration = 5f, simulationSpeed = 1f;
        bool loop = true, playOnAwake = true;
        MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, gravityModifier = 0f;
        MinMaxGradient startColor = Color.white;
        int maxParticles = 1000;
        /// <summary>
        /// simulationSpace is stored but never read. Particles always move in world coordinates and
        /// never follow the transform, unlike Unity in Local space, where live particles move with
        /// the object.
        /// </summary>
        ParticleSystemSimulationSpace simulationSpace;

        bool emEnabled = true;
        MinMaxCurve rateOverTime = 10f;
        Burst[] bursts = new Burst[0];

        bool shEnabled = true;
        float shAngle = 25f, shRadius = 1f;

        bool colEnabled, colSend;
        int colMask = -1;
        MinMaxCurve colLifetimeLoss = 0f;
        float colRadiusScale = 1f;
        List<ParticleCollisionEvent> events = new List<ParticleCollisionEvent>();
        List<GameObject> eventTargets = new List<GameObject>();
        List<GameObject> hitTargets = new List<GameObject>();

        bool trEnabled;
        float trRadiusScale = 1f;
        ParticleSystemOverlapAction trInside = ParticleSystemOverlapAction.Kill, trOutside, trEnter, trExit;
        List<Component> trColliders = new List<Component>();
        List<int> insideIdx = new List<int>();
        List<int> enterIdx = new List<int>();
        static Vector3[] tc = new Vector3[8], te = new Vector3[8];
        static bool[] ts = new bool[8];

        bool subEnabled = true;
        List<ParticleSystem> subSystems = new List<ParticleSystem>();
        List<ParticleSystemSubEmitterType> subTypes = new List<ParticleSystemSubEmitterType>();

        bool tsaEnabled;
        int tsaCycleCount = 1;

        public MainModule main => new MainModule { s = this };
        public EmissionModule emission => new EmissionModule { s = this };
        public ShapeModule shape => new ShapeModule { s = this };
        public CollisionModule collision => new CollisionModule { s = this };
        public TriggerModule trigger => new TriggerModule { s = this };
        public SubEmittersModule subEmitters => new SubEmittersModule { s = this };
        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule { s = this };

        public int particleCount => count;
        public bool isPlaying => playing && !paused;
        public bool isEmitting => emitting && !paused;
        public bool isStopped => !playing && !paused;
        public bool isPaused => paused;
        public float time => t;

        protected internal override void OnAdd()
        {
            registered = true;
            all.Add(this);
        }

        protected internal override void OnRemove()
        {
            registered = false;
            all.Remove(this);
        }

        protected internal override void CopyState(Component source)
        {
            base.CopyState(source);
            buf = new Particle[16];
            count = 0;
            awake = playing = emitting = paused = false;
            t = rateAcc = 0f;
            events.Clear();
            eventTargets.Clear();
            hitTargets.Clear();
            insideIdx.Clear();
            enterIdx.Clear();
        }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (var s in Systems(withChildren))
            {
                if (s.gameObject.activeInHierarchy) s.awake = true;
                if (!s.emitting)
                {
                    s.t = s.rateAcc = 0f;
                }
                s.playing = s.emitting = true;
                s.paused = false;
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var s in Systems(withChildren))
            {
                if (s.gameObject.activeInHierarchy) s.awake = true;
                s.emitting = s.paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) s.count = 0;
                if (s.count == 0) s.playing = false;
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (var s in Systems(withChildren)) s.paused = true;
        }

        public void Clear(bool withChildren = true)
        {
            foreach (var s in Systems(withChildren)) s.count = 0;
        }

        Particle NewParticle(Vector3 pos, Vector3 dir)
        {
            var p = new Particle();
            p.position = pos;
            p.velocity = dir * startSpeed.Eval();
            p.startSize = startSize.Eval();
            p.startLifetime = p.remainingLifetime = startLifetime.Eval();
            p.startColor = startColor.color;
            p.randomSeed = (uint)rng.Next();
            return p;
        }

        void Add(ref Particle p)
        {
            if (count >= maxParticles) return;
            if (count == buf.Length) Array.Resize(ref buf, count * 2);
            p.inTrigger = false;
            buf[count++] = p;
        }

        /// <summary>
        /// Every particle spawns at the transform's position and heads along transform.forward. The
        /// shape fields are never read, whereas Unity spreads spawn positions and directions over
        /// the shape module's shape, which is a cone by default.
        /// </summary>
        public void Emit(int count)
        {
            var tr = transform;
            Vector3 pos = tr.position, dir = tr.forward;
            for (int i = 0; i < count; i++)
            {
                var p = NewParticle(pos, dir);
                Add(ref p);
            }
        }

        public void Emit(EmitParams emitParams, int count)
        {
            var tr = transform;
            Vector3 pos = tr.position, dir = tr.forward;
            var e = emitParams;
            for (int i = 0; i < count; i++)
            {
                var p = NewParticle(e.hasPos ? e.p.position : pos, dir);
                if (e.hasVel) p.velocity = e.p.velocity;
                if (e.hasSize) p.startSize = e.p.startSize;
                if (e.hasLife) p.startLifetime = p.remainingLifetime = e.p.startLifetime;
                if (e.hasColor) p.startColor = e.p.startColor;
                if (e.hasRot) p.rotation3D = e.p.rotation3D;
                if (e.hasAngVel) p.angularVelocity3D = e.p.angularVelocity3D;
                if (e.hasSeed) p.randomSeed = e.p.randomSeed;
                Add(ref p);
            }
        }

        public void Emit(Particle particle)
        {
            Add(ref particle);
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(count, particles.Length);
            Array.Copy(buf, particles, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size = -1)
        {
            int n = Math.Min(size < 0 ? particles.Length : size, particles.Length);
            if (buf.Length < n) buf = new Particle[Math.Max(n, buf.Length * 2)];
            count = 0;
            for (int i = 0; i < n && count < maxParticles; i++)
            {
                if (particles[i].remainingLifetime > 0f) buf[count++] = particles[i];
            }
        }

        void RemoveDead()
        {
            int j = 0;
            for (int i = 0; i < count; i++)
            {
                if (buf[i].remainingLifetime > 0f)
                {
                    if (j != i) buf[j] = buf[i];
                    j++;
                }
            }
            count = j;
        }

        internal static void HostUpdate(float dt)
        {
            int n = all.Count;
            if (snap.Length < n) snap = new ParticleSystem[n * 2];
            all.CopyTo(snap);
            frameColliders = null;
            for (int i = 0; i < n; i++)
            {
                var s = snap[i];
                snap[i] = null;
                if (s.registered) s.Step(dt);
            }
        }

        internal static void HostReset()
        {
            all.Clear();
            rng = new System.Random(0);
        }

        void Step(float dt)
        {
            if (events.Count > 0)
            {
                events.Clear();
                eventTargets.Clear();
                hitTargets.Clear();
            }
            if (!gameObject.activeInHierarchy)
            {
                if (awake)
                {
                    awake = playing = emitting = paused = false;
                    count = 0;
                }
                return;
            }
            if (!awake)
            {
                awake = true;
                if (playOnAwake)
                {
                    t = rateAcc = 0f;
                    playing = emitting = true;
                    paused = false;
                }
            }
            if (paused) return;
            dt *= simulationSpeed;
            Simulate(dt);
            int moved = count;
            if (emitting) Emission(dt);
            else if (count == 0) playing = false;
            if (colEnabled && moved > 0) Collide(moved);
            if (trEnabled && trColliders.Count > 0 && count > 0) Trigger();
        }

        void Simulate(float dt)
        {
            bool col = colEnabled;
            if (col && prev.Length < count) prev = new Vector3[Math.Max(count, prev.Length * 2)];
            float gm = gravityModifier.Eval();
            Vector3 g = gm != 0f ? Physics.gravity * (gm * dt) : Vector3.zero;
            int j = 0;
            for (int i = 0; i < count; i++)
            {
                ref Particle p = ref buf[i];
                if ((p.remainingLifetime -= dt) <= 0f) continue;
                if (col) prev[j] = p.position;
                p.velocity.x += g.x;
                p.velocity.y += g.y;
                p.velocity.z += g.z;
                p.position.x += p.velocity.x * dt;
                p.position.y += p.velocity.y * dt;
                p.position.z += p.velocity.z * dt;
                p.rotation3D.x += p.angularVelocity3D.x * dt;
                p.rotation3D.y += p.angularVelocity3D.y * dt;
                p.rotation3D.z += p.angularVelocity3D.z * dt;
                if (j != i) buf[j] = p;
                j++;
            }
            count = j;
        }

        void Emission(float dt)
        {
            float t1 = t + dt;
            if (emEnabled)
            {
                rateAcc += rateOverTime.Eval() * dt;
                if (rateAcc >= 1f)
                {
                    int n = (int)rateAcc;
                    rateAcc -= n;
                    Emit(n);
                }
                Bursts(t, Math.Min(t1, duration));
            }
            if (t1 >= duration)
            {
                if (loop)
                {
                    t1 -= duration;
                    if (emEnabled) Bursts(0f, t1);
                }
                else
                {
                    emitting = false;
                }
            }
            t = t1;
        }

        void Bursts(float from, float to)
        {
            for (int i = 0; i < bursts.Length; i++)
            {
                var b = bursts[i];
                float interval = b.repeatInterval > 0f ? b.repeatInterval : float.MaxValue;
                int k = from <= b.time ? 0 : (int)Math.Ceiling((from - b.time) / interval);
                for (; b.cycleCount == 0 || k < b.cycleCount; k++)
                {
                    float bt = b.time + k * interval;
                    if (bt >= to) break;
                    if (bt >= from) Emit((int)b.count.Eval());
                }
            }
        }

        static void FrameColliders()
        {
            frameColliders = Physics.LiveColliders();
            if (boxes.Length < frameColliders.Count * 6) boxes = new float[frameColliders.Count * 12];
            for (int i = 0, k = 0; i < frameColliders.Count; i++, k += 6)
            {
                var b = frameColliders[i].bounds;
                Vector3 mn = b.center - b.extents, mx = b.center + b.extents;
                boxes[k] = mn.x; boxes[k + 1] = mn.y; boxes[k + 2] = mn.z;
                boxes[k + 3] = mx.x; boxes[k + 4] = mx.y; boxes[k + 5] = mx.z;
            }
        }

        void Collide(int n)
        {
            if (frameColliders == null) FrameColliders();
            if (cand.Length < boxes.Length) cand = new float[boxes.Length];
            int nb = 0;
            for (int i = 0; i < frameColliders.Count; i++)
            {
                var c = frameColliders[i];
                if (c.isTrigger || (colMask & (1 << c.gameObject.layer)) == 0) continue;
                Array.Copy(boxes, i * 6, cand, nb, 6);
                nb += 6;
            }
            if (nb == 0) return;
            float rs = 0.5f * colRadiusScale, loss = colLifetimeLoss.Eval();
            bool dead = false;
            for (int i = 0; i < n; i++)
            {
                ref Particle p = ref buf[i];
                Vector3 a = prev[i], e = p.position;
                float r = p.startSize * rs;
                float x0 = Math.Min(a.x, e.x) - r, y0 = Math.Min(a.y, e.y) - r, z0 = Math.Min(a.z, e.z) - r;
                float x1 = Math.Max(a.x, e.x) + r, y1 = Math.Max(a.y, e.y) + r, z1 = Math.Max(a.z, e.z) + r;
                int k = 0;
                for (; k < nb; k += 6)
                {
                    if (x1 >= cand[k] && x0 <= cand[k + 3] && y1 >= cand[k + 1] && y0 <= cand[k + 4] && z1 >= cand[k + 2] && z0 <= cand[k + 5]) break;
                }
                if (k == nb || !Physics.CastSegment(a, e, r, colMask, out RaycastHit hit)) continue;
                var c = hit.collider;
                if (c.isTrigger) continue;
                if (colSend)
                {
                    var go = c.gameObject;
                    events.Add(new ParticleCollisionEvent { intersection = hit.point, normal = hit.normal, velocity = p.velocity, colliderComponent = c });
                    eventTargets.Add(go);
                    if (!hitTargets.Contains(go)) hitTargets.Add(go);
                }
                p.remainingLifetime = loss >= 1f ? 0f : p.remainingLifetime - loss * p.startLifetime;
                if (p.remainingLifetime <= 0f)
                {
                    dead = true;
                }
                else
                {
                    // A particle that survives a hit is parked at the hit point with zero
                    // velocity. Unity instead bounces it off the surface using dampen and bounce
                    // settings, which this stub has no fields for.
                    p.position = hit.point;
                    p.velocity = Vector3.zero;
                }
            }
            if (dead) RemoveDead();
            var self = gameObject;
            for (int i = 0; i < hitTargets.Count; i++)
            {
                var go = hitTargets[i];
                go.SendMessage("OnParticleCollision", self, SendMessageOptions.DontRequireReceiver);
                self.SendMessage("OnParticleCollision", go, SendMessageOptions.DontRequireReceiver);
            }
        }

        void Trigger()
        {
            int nc = 0;
            foreach (var comp in trColliders)
            {
                var c = comp as Collider;
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                if (nc == tc.Length)
                {
                    Array.Resize(ref tc, nc * 2);
                    Array.Resize(ref te, nc * 2);
                    Array.Resize(ref ts, nc * 2);
                }
                var b = c.bounds;
                tc[nc] = b.center;
                te[nc] = b.extents;
                ts[nc] = c is SphereCollider;
                nc++;
            }
            if (nc == 0) return;
            float rs = 0.5f * trRadiusScale;
            bool kill = false;
            for (int i = 0; i < count; i++)
            {
                ref Particle p = ref buf[i];
                float r = p.startSize * rs;
                bool inside = false;
                for (int k = 0; k < nc && !inside; k++)
                {
                    float dx = p.position.x - tc[k].x, dy = p.position.y - tc[k].y, dz = p.position.z - tc[k].z;
                    // Colliders are approximated from their bounds: a SphereCollider becomes a
                    // sphere of radius extents.x, and any other collider becomes an axis-aligned
                    // box. Unity tests against the collider's real shape.
                    if (ts[k])
                    {
                        float rr = te[k].x + r;
                        inside = dx * dx + dy * dy + dz * dz <= rr * rr;
                    }
                    else
                    {
                        inside = Math.Abs(dx) <= te[k].x + r && Math.Abs(dy) <= te[k].y + r && Math.Abs(dz) <= te[k].z + r;
                    }
                }
                // Only the inside and enter actions run. trOutside and trExit are stored but never
                // applied, so GetTrigger yields no particles for Outside or Exit, unlike Unity,
                // which handles all four event types.
                bool enter = inside && !p.inTrigger;
                p.inTrigger = inside;
                if (inside) kill |= Act(trInside, i, insideIdx, ref p);
                if (enter) kill |= Act(trEnter, i, enterIdx, ref p);
            }
            bool send = insideIdx.Count + enterIdx.Count > 0;
            if (send) gameObject.SendMessage("OnParticleTrigger", null, SendMessageOptions.DontRequireReceiver);
            if (send || kill) RemoveDead();
            insideIdx.Clear();
            enterIdx.Clear();
        }

        static bool Act(ParticleSystemOverlapAction a, int i, List<int> idx, ref Particle p)
        {
            if (a == ParticleSystemOverlapAction.Callback) idx.Add(i);
            if (a != ParticleSystemOverlapAction.Kill) return false;
            p.remainingLifetime = 0f;
            return true;
        }

        internal int GetTrigger(ParticleSystemTriggerEventType type, List<Particle> list)
        {
            list.Clear();
            var idx = type == ParticleSystemTriggerEventType.Inside ? insideIdx : type == ParticleSystemTriggerEventType.Enter ? enterIdx : null;
            if (idx == null) return 0;
            foreach (int i in idx) list.Add(buf[i]);
            return list.Count;
        }

        internal void SetTrigger(ParticleSystemTriggerEventType type, List<Particle> list)
        {
            var idx = type == ParticleSystemTriggerEventType.Inside ? insideIdx : type == ParticleSystemTriggerEventType.Enter ? enterIdx : null;
            if (idx == null) return;
            for (int j = 0; j < idx.Count && j < list.Count; j++) buf[idx[j]] = list[j];
        }

        internal int GetEvents(GameObject go, List<ParticleCollisionEvent> list)
        {
            list.Clear();
            for (int i = 0; i < events.Count; i++)
            {
                if ((object)eventTargets[i] == go) list.Add(events[i]);
            }
            return list.Count;
        }

        internal int EventCount => events.Count;

        public struct Particle
        {
            public Vector3 position, velocity, rotation3D, angularVelocity3D;
            public float remainingLifetime, startLifetime, startSize;
            public Color32 startColor;
            public uint randomSeed;
            internal bool inTrigger;
            public float rotation { get => rotation3D.z; set => rotation3D = new Vector3(0f, 0f, value); }
            public float angularVelocity { get => angularVelocity3D.z; set => angularVelocity3D = new Vector3(0f, 0f, value); }
            /// <summary>
            /// Size and color stay at their start values here, whereas Unity applies the
            /// size-over-lifetime and color-over-lifetime modules to these results.
            /// </summary>
            public float GetCurrentSize(ParticleSystem system) => startSize;
            public Color32 GetCurrentColor(ParticleSystem system) => startColor;
        }

        public struct EmitParams
        {
            internal Particle p;
            internal bool hasPos, hasVel, hasSize, hasLife, hasColor, hasRot, hasAngVel, hasSeed;
            public Vector3 position { get => p.position; set { p.position = value; hasPos = true; } }
            public Vector3 velocity { get => p.velocity; set { p.velocity = value; hasVel = true; } }
            public float startSize { get => p.startSize; set { p.startSize = value; hasSize = true; } }
            public float startLifetime { get => p.startLifetime; set { p.startLifetime = value; hasLife = true; } }
            public Color32 startColor { get => p.startColor; set { p.startColor = value; hasColor = true; } }
            public float rotation { get => p.rotation; set { p.rotation = value; hasRot = true; } }
            public Vector3 rotation3D { get => p.rotation3D; set { p.rotation3D = value; hasRot = true; } }
            public float angularVelocity { get => p.angularVelocity; set { p.angularVelocity = value; hasAngVel = true; } }
            public Vector3 angularVelocity3D { get => p.angularVelocity3D; set { p.angularVelocity3D = value; hasAngVel = true; } }
            public uint randomSeed { get => p.randomSeed; set { p.randomSeed = value; hasSeed = true; } }
            /// <summary>
            /// applyShapeToPosition is stored but ignored by Emit, unlike Unity, where it offsets
            /// the given position by the shape module.
            /// </summary>
            public bool applyShapeToPosition { get; set; }
            public void ResetPosition() { hasPos = false; }
            public void ResetVelocity() { hasVel = false; }
        }

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin, constantMax;
            public float constant { get => constantMax; set => constantMax = value; }
            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = 0f; constantMax = constant; }
            public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
            /// <summary>
            /// Only Constant and TwoConstants are evaluated. Any other mode returns constantMax,
            /// because the stub holds no curves, whereas Unity samples the curves.
            /// </summary>
            internal float Eval() => mode == ParticleSystemCurveMode.TwoConstants ? constantMin + (constantMax - constantMin) * (float)rng.NextDouble() : constantMax;
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct Burst
        {
            public float time, repeatInterval;
            public MinMaxCurve count;
            public int cycleCount;
            public Burst(float time, short count) : this(time, (MinMaxCurve)count) { }
            public Burst(float time, MinMaxCurve count) { this.time = time; this.count = count; cycleCount = 1; repeatInterval = 0.01f; }
        }

        public struct MainModule
        {
            internal ParticleSystem s;
            public float duration { get => s.duration; set => s.duration = value; }
            public bool loop { get => s.loop; set => s.loop = value; }
            public bool playOnAwake { get => s.playOnAwake; set => s.playOnAwake = value; }
            public MinMaxCurve startLifetime { get => s.startLifetime; set => s.startLifetime = value; }
            public float startLifetimeMultiplier { get => s.startLifetime.constant; set => s.startLifetime.constant = value; }
            public MinMaxCurve startSpeed { get => s.startSpeed; set => s.startSpeed = value; }
            public float startSpeedMultiplier { get => s.startSpeed.constant; set => s.startSpeed.constant = value; }
            public MinMaxCurve startSize { get => s.startSize; set => s.startSize = value; }
            public float startSizeMultiplier { get => s.startSize.constant; set => s.startSize.constant = value; }
            public MinMaxGradient startColor { get => s.startColor; set => s.startColor = value; }
            public MinMaxCurve gravityModifier { get => s.gravityModifier; set => s.gravityModifier = value; }
            public float gravityModifierMultiplier { get => s.gravityModifier.constant; set => s.gravityModifier.constant = value; }
            public float simulationSpeed { get => s.simulationSpeed; set => s.simulationSpeed = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => s.simulationSpace; set => s.simulationSpace = value; }
            public int maxParticles { get => s.maxParticles; set => s.maxParticles = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem s;
            public bool enabled { get => s.emEnabled; set => s.emEnabled = value; }
            public MinMaxCurve rateOverTime { get => s.rateOverTime; set => s.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => s.rateOverTime.constant; set => s.rateOverTime.constant = value; }
            public int burstCount { get => s.bursts.Length; set => Array.Resize(ref s.bursts, value); }
            public Burst GetBurst(int index) => s.bursts[index];
            public void SetBurst(int index, Burst burst) { s.bursts[index] = burst; }
            public int GetBursts(Burst[] bursts)
            {
                int n = Math.Min(bursts.Length, s.bursts.Length);
                Array.Copy(s.bursts, bursts, n);
                return n;
            }
            public void SetBursts(Burst[] bursts, int size = -1)
            {
                s.bursts = new Burst[size < 0 ? bursts.Length : size];
                Array.Copy(bursts, s.bursts, s.bursts.Length);
            }
        }

        public struct ShapeModule
        {
            internal ParticleSystem s;
            public bool enabled { get => s.shEnabled; set => s.shEnabled = value; }
            public float angle { get => s.shAngle; set => s.shAngle = value; }
            public float radius { get => s.shRadius; set => s.shRadius = value; }
        }

        public struct CollisionModule
        {
            internal ParticleSystem s;
            public bool enabled { get => s.colEnabled; set => s.colEnabled = value; }
            public LayerMask collidesWith { get => s.colMask; set => s.colMask = value; }
            public bool sendCollisionMessages { get => s.colSend; set => s.colSend = value; }
            public MinMaxCurve lifetimeLoss { get => s.colLifetimeLoss; set => s.colLifetimeLoss = value; }
            public float lifetimeLossMultiplier { get => s.colLifetimeLoss.constant; set => s.colLifetimeLoss.constant = value; }
            public float radiusScale { get => s.colRadiusScale; set => s.colRadiusScale = value; }
        }

        public struct TriggerModule
        {
            internal ParticleSystem s;
            public bool enabled { get => s.trEnabled; set => s.trEnabled = value; }
            public ParticleSystemOverlapAction inside { get => s.trInside; set => s.trInside = value; }
            public ParticleSystemOverlapAction outside { get => s.trOutside; set => s.trOutside = value; }
            public ParticleSystemOverlapAction enter { get => s.trEnter; set => s.trEnter = value; }
            public ParticleSystemOverlapAction exit { get => s.trExit; set => s.trExit = value; }
            public float radiusScale { get => s.trRadiusScale; set => s.trRadiusScale = value; }
            public int colliderCount => s.trColliders.Count;
            public Component GetCollider(int index) => index < s.trColliders.Count ? s.trColliders[index] : null;
            public void SetCollider(int index, Component collider)
            {
                while (s.trColliders.Count <= index) s.trColliders.Add(null);
                s.trColliders[index] = collider;
            }
        }

        public struct SubEmittersModule
        {
            internal ParticleSystem s;
            public bool enabled { get => s.subEnabled; set => s.subEnabled = value; }
            public int subEmittersCount => s.subSystems.Count;
            public ParticleSystem GetSubEmitterSystem(int index) => s.subSystems[index];
            public ParticleSystemSubEmitterType GetSubEmitterType(int index) => s.subTypes[index];
            /// <summary>
            /// Sub-emitters are only recorded, and the properties argument is ignored. The stub
            /// never spawns them on birth, collision or death as Unity does.
            /// </summary>
            public void AddSubEmitter(ParticleSystem subEmitter, ParticleSystemSubEmitterType type, ParticleSystemSubEmitterProperties properties)
            {
                s.subSystems.Add(subEmitter);
                s.subTypes.Add(type);
            }
            public void RemoveSubEmitter(int index)
            {
                s.subSystems.RemoveAt(index);
                s.subTypes.RemoveAt(index);
            }
        }

        public struct TextureSheetAnimationModule
        {
            internal ParticleSystem s;
            public bool enabled { get => s.tsaEnabled; set => s.tsaEnabled = value; }
            public int cycleCount { get => s.tsaCycleCount; set => s.tsaCycleCount = value; }
        }
    }
}
