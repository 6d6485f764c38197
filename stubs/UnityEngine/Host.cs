// Stand-in for the Unity engine's player loop: UnityEngine.Host is the host's handle on the headless engine
// (Reset, Scene, Frame, Run); the rest of this file is the world, callbacks, clones, coroutines and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due, rate;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Exception> errors = new List<Exception>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
        static Dictionary<Object, Object> cloneMap;
        static string pendingScene;
        static float fixedAccumulator;
        internal static bool building, quit;
        internal static string activeScene = "";

        public static void Reset()
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); errors.Clear();
            destroyQueue.Clear(); scenes.Clear();
            pendingScene = null; activeScene = ""; fixedAccumulator = 0f; building = false; quit = false;
            Time.Reset();
            Input.Reset();
            // Seeds Random with 0 on every reset, so each run repeats the same sequence, unlike
            // Unity, which picks a different seed at startup.
            Random.InitState(0);
            Physics.HostReset();
            ParticleSystem.HostReset();
            DG.Tweening.DOTween.HostReset();
            PathologicalGames.PoolManager.HostReset();
            Chronos.Timekeeper.HostReset();
            QualitySettings.HostReset();
        }

        public static void Scene(string name, Action build) { scenes[name] = build; }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60f);
            for (int i = 0; i < frames && !quit; i++) Frame();
        }

        public static void Frame()
        {
            Input.Advance();
            // Every frame advances exactly 1/60 s of unscaled time, whereas Unity's frame delta
            // follows the real frame duration; so Run(1.5f) always gives 90 frames here.
            Time.BeginFrame(1f / 60f);
            StartPass();
            fixedAccumulator += Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixed = true;
                Time.fixedTime += Time.fixedDeltaTime;
                foreach (MonoBehaviour mb in Running()) Run(mb, ref mb.fixedUpdate, "FixedUpdate");
                Physics.HostStep(Time.fixedDeltaTime);
                ResumeCoroutines(w => w is WaitForFixedUpdate);
                Time.inFixed = false;
            }
            StartPass();
            foreach (MonoBehaviour mb in Running()) Run(mb, ref mb.update, "Update");
            ResumeCoroutines(w => !(w is WaitForFixedUpdate) && !(w is WaitForEndOfFrame));
            RunInvokes();
            DG.Tweening.DOTween.HostUpdate(Time.deltaTime, Time.unscaledDeltaTime);
            foreach (MonoBehaviour mb in Running()) Run(mb, ref mb.lateUpdate, "LateUpdate");
            ParticleSystem.HostUpdate(Time.deltaTime);
            ResumeCoroutines(w => w is WaitForEndOfFrame);
            for (int i = 0; i < destroyQueue.Count; i++)
            {
                if (destroyQueue[i].Value > Time.time) continue;
                Object o = destroyQueue[i].Key;
                destroyQueue.RemoveAt(i--);
                DestroyNow(o);
            }
            if (pendingScene != null) LoadNow();
        }

        internal static void RequestScene(string name)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            pendingScene = name;
        }

        static void LoadNow()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject g in objects.ToList())
                if (!g.destroyed && g.transform.parent == null && !g.dontDestroy) DestroyNow(g);
            activeScene = name;
            Time.timeSinceLevelLoad = 0f;
            Build(scenes[name]);
        }

        internal static void Build(Action build)
        {
            int first = objects.Count;
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (GameObject g in objects.Skip(first).ToList())
                if (g.activeInHierarchy)
                    foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList()) Wake(mb);
        }

        static List<MonoBehaviour> Running()
        {
            return behaviours.Where(mb => mb.started && mb.isActiveAndEnabled).ToList();
        }

        static readonly Action none = () => { };

        static void Run(MonoBehaviour mb, ref Action cached, string method)
        {
            if (mb.destroyed || !mb.isActiveAndEnabled) return;
            if (cached == null)
            {
                MethodInfo m = Find(mb.GetType(), method, 0);
                cached = m == null ? none : (Action)m.CreateDelegate(typeof(Action), mb);
            }
            if (cached == none) return;
            try { cached(); }
            catch (Exception e) { Log(e); }
        }

        static void StartPass()
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (mb.started || !mb.awoken || mb.destroyed || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine, "Start");
            }
        }

        internal static void Log(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            errors.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }

        static MethodInfo Find(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name;
            if (!methodCache.TryGetValue(key, out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name && m.GetParameters().Length <= 1));
                methodCache[key] = found = list.ToArray();
            }
            return found.FirstOrDefault(m => m.GetParameters().Length == args) ?? (args == 1 ? found.FirstOrDefault() : null);
        }

        internal static object Call(Component c, string method, object arg = null)
        {
            MethodInfo m = Find(c.GetType(), method, arg == null ? 0 : 1) ?? Find(c.GetType(), method, 1);
            if (m == null) return null;
            try
            {
                if (m.GetParameters().Length == 0) return m.Invoke(c, null);
                Type p = m.GetParameters()[0].ParameterType;
                return m.Invoke(c, new[] { arg ?? (p.IsValueType ? Activator.CreateInstance(p) : null) });
            }
            catch (Exception e) { Log(e); return null; }
        }

        internal static void Send(GameObject g, string method, object arg)
        {
            if (!g.activeInHierarchy) return;
            foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed) Call(mb, method, arg);
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed) Call(mb, "OnEnable");
        }

        internal static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed); }

        internal static IEnumerable<GameObject> Subtree(GameObject g)
        {
            yield return g;
            foreach (Transform c in g.transform.children.ToList())
                foreach (GameObject d in Subtree(c.gameObject)) yield return d;
        }

        internal static void ActiveChanged(IEnumerable<GameObject> tree, List<bool> before)
        {
            int i = 0;
            foreach (GameObject g in tree.ToList())
            {
                bool was = before[i++], now = g.activeInHierarchy;
                if (was == now) continue;
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (now)
                    {
                        if (!mb.awoken) { if (!building) Wake(mb); }
                        else if (mb.enabled) Call(mb, "OnEnable");
                    }
                    else
                    {
                        if (mb.awoken && mb.enabled) Call(mb, "OnDisable");
                        StopCoroutines(mb, c => true);
                    }
                }
            }
        }

        internal static Component Attach(GameObject g, Type type, bool added = true)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            if (type == typeof(RectTransform) && g.components.Count > 0)
            {
                Transform old = g.transform, rt = (Transform)c;
                rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
                rt.parentTr = old.parentTr;
                if (old.parentTr != null) old.parentTr.children[old.parentTr.children.IndexOf(old)] = rt;
                foreach (Transform child in old.children) { child.parentTr = rt; rt.children.Add(child); }
                g.components[0] = rt;
                old.destroyed = true;
                return rt;
            }
            g.components.Add(c);
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                Serialized(mb);
            }
            else if (added) c.OnAdd();
            return c;
        }

        // Unity's serializer leaves no serialized string, array, list or [Serializable] class field null.
        static void Serialized(MonoBehaviour mb)
        {
            for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(mb) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(mb, "");
                    else if (ft.IsArray) f.SetValue(mb, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(mb, Activator.CreateInstance(ft));
                    else if (ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(mb, Activator.CreateInstance(ft));
                }
            }
        }

        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot, Transform parent)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneObject(src, map, pairs);
            root.name = src.name + "(Clone)";
            Transform t = root.transform, s = src.transform;
            if (parent != null && pos == null)
            {
                t.localPosition = s.localPosition; t.localRotation = s.localRotation;
                t.parentTr = parent; parent.children.Add(t);
            }
            else
            {
                t.localPosition = pos ?? s.position; t.localRotation = rot ?? s.rotation;
                if (parent != null) t.SetParent(parent, true);
            }
            cloneMap = map;
            try
            {
                foreach (var p in pairs)
                {
                    if (p.Value is Transform) continue;
                    if (p.Value is MonoBehaviour) CopyFields(p.Key, p.Value, typeof(MonoBehaviour), true);
                    else p.Value.CopyState(p.Key);
                }
            }
            finally { cloneMap = null; }
            foreach (var p in pairs)
                if (!(p.Value is MonoBehaviour) && !(p.Value is Transform)) p.Value.OnAdd();
            if (!building)
                foreach (GameObject g in Subtree(root).ToList())
                    if (g.activeInHierarchy)
                        foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList()) Wake(mb);
            return map[original];
        }

        static GameObject CloneObject(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(src.name, true) { layer = src.layer, tag = src.tag };
            typeof(GameObject).GetField("active", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(g, src.activeSelf);
            map[src] = g;
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                Component d = Attach(g, c.GetType(), false);
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
                if (d is Transform dt)
                {
                    Transform st = (Transform)c;
                    dt.CopyState(st);
                    foreach (Transform child in st.children)
                    {
                        GameObject cg = CloneObject(child.gameObject, map, pairs);
                        cg.transform.parentTr = dt;
                        dt.children.Add(cg.transform);
                    }
                }
            }
            return g;
        }

        internal static void CopyFields(Component source, Component target, Type stop, bool serializedOnly)
        {
            for (Type t = source.GetType(); t != null && t != stop; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (serializedOnly && (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) 
                        || typeof(Delegate).IsAssignableFrom(f.FieldType)
                        || (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() != typeof(List<>))))
                        continue;
                    f.SetValue(target, Remap(f.GetValue(source)));
                }
            }
        }

        static object Remap(object v)
        {
            if (v is Object o) return cloneMap != null && cloneMap.TryGetValue(o, out Object m) ? m : o;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i)), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in list) copy.Add(Remap(e));
                return copy;
            }
            // A [Serializable] class instance, like any other reference that is not an Object,
            // array or List, comes back as is, so a clone shares it with the original, unlike
            // Unity, which serializes such fields by value and gives the clone its own copy.
            return v;
        }

        internal static void Destroy(Object o, float t)
        {
            if (o is null || o.destroyed) return;
            destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                var tree = Subtree(g).ToList();
                foreach (GameObject d in tree)
                    foreach (Component c in d.components.ToList()) Remove(c, d.activeInHierarchy);
                foreach (GameObject d in tree) d.destroyed = true;
                if (g.transform.parentTr != null) g.transform.parentTr.children.Remove(g.transform);
                objects.RemoveAll(x => x.destroyed);
            }
            else if (o is Component c)
            {
                // Any component is removed here, a Transform included, whereas Unity refuses to
                // destroy a Transform component and logs an error.
                Remove(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
        }

        static void Remove(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken && active && mb.enabled) Call(mb, "OnDisable");
                if (mb.awoken) Call(mb, "OnDestroy");
                StopCoroutines(mb, x => true);
                invokes.RemoveAll(i => i.owner == (object)mb);
                behaviours.Remove(mb);
            }
            else c.OnRemove();
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var co = new Coroutine { owner = owner, root = routine, methodName = name };
            if (routine == null) { co.done = true; return co; }
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)owner && !c.done && which(c)) c.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        static void ResumeCoroutines(Func<object, bool> phase)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || !phase(co.waitFor)) continue;
                if (co.waitFor is WaitForSeconds && Time.time < co.wakeTime) continue;
                if (co.waitFor is Coroutine other && !other.done) continue;
                Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Log(e); co.done = true; return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (current is Coroutine c && c.done) continue;
                if (current is WaitForSeconds w) co.wakeTime = Time.time + w.seconds;
                co.waitFor = current;
                return;
            }
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToList())
            {
                if (i.due > Time.time || !invokes.Contains(i)) continue;
                if (i.rate > 0f) i.due += i.rate;
                else invokes.Remove(i);
                if (!i.owner.destroyed) Call(i.owner, i.method);
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Stays at the frame's time even inside a fixed step, unlike Unity, where Time.time read
        /// during FixedUpdate returns fixedTime.
        /// </summary>
        public static float time { get; internal set; }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } internal set { frameDelta = value; } }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime { get { return timeScale == 0f ? fixedDeltaTime : fixedDeltaTime / timeScale; } }
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Returns the simulated unscaled time, not wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get; internal set; }
        /// <summary>
        /// Equals deltaTime with no smoothing, unlike Unity's smoothed value.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        static float frameDelta;
        internal static bool inFixed;

        internal static void BeginFrame(float unscaled)
        {
            frameCount++;
            unscaledDeltaTime = unscaled;
            unscaledTime += unscaled;
            frameDelta = unscaled * timeScale;
            time += frameDelta;
            timeSinceLevelLoad += frameDelta;
        }

        internal static void Reset()
        {
            time = unscaledTime = unscaledDeltaTime = fixedTime = timeSinceLevelLoad = frameDelta = 0f;
            timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0; inFixed = false;
        }
    }
}
