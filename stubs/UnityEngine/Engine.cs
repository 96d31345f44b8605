// Stand-in for the Unity engine's player loop: object registry, lifecycle messages, the frame
// (input, Start, Update, Invoke and coroutines, animations and tweens, LateUpdate, destroy), scene
// loading through builders that the host registers, and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs one frame at a time for the host and tests, calling lifecycle messages by name through
    /// reflection. Objects, pending Awake calls, Invokes, coroutines and destroys are kept in
    /// static lists. Unlike Unity, each frame is a single fixed step, and a scene is whatever its
    /// registered builder creates rather than a loaded file. Reset brings back a fresh engine
    /// between runs.
    /// </summary>
    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Behaviour> pendingAwake = new List<Behaviour>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string, Type), MethodInfo> methodCache = new Dictionary<(Type, string, Type), MethodInfo>();
        private static int deferAwake;
        private static string pendingLevel;
        private static readonly List<AsyncOperation> pendingAsync = new List<AsyncOperation>();

        /// <summary>Ticked once a frame after the coroutines: animations, particles, tweens.</summary>
        public static event Action OnAnimate;
        /// <summary>Set by Application.Quit; the host's loop ends.</summary>
        public static bool quitRequested;

        private class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public float repeat;
        }

        // ---- scenes ----
        public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }
        public static IEnumerable<string> SceneNames { get { return scenes.Keys; } }
        public static bool HasScene(string name) { return scenes.ContainsKey(name); }

        internal static void RequestLoad(string name, AsyncOperation op)
        {
            pendingLevel = name;
            if (op != null) pendingAsync.Add(op);
        }

        /// <summary>Loads a scene now: all that is not kept across loads goes, then the builder runs.</summary>
        public static bool LoadScene(string name)
        {
            Action builder;
            if (!scenes.TryGetValue(name, out builder))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.keepOnLoad && !go.destroyed) DestroyNow(go);
            }
            destroyQueue.RemoveAll(o => o.destroyed);
            Application.loadedLevelName = name;
            BuildScene(builder);
            return true;
        }

        /// <summary>Runs a scene builder: the objects it makes wake only after all of them are built,
        /// as when Unity deserializes a scene.</summary>
        public static void BuildScene(Action builder)
        {
            deferAwake++;
            try { builder(); }
            finally { deferAwake--; }
            FlushAwake();
        }

        private static void FlushAwake()
        {
            if (deferAwake > 0) return;
            List<Behaviour> batch = new List<Behaviour>(pendingAwake);
            pendingAwake.Clear();
            foreach (Behaviour b in batch) if (!b.destroyed && b.gameObject.activeInHierarchy) Wake(b);
        }

        /// <summary>Destroys every object, kept ones too, and clears timers: a fresh engine.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null && !go.destroyed) DestroyNow(go);
            objects.Clear();
            pendingAwake.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            coroutines.Clear();
            pendingLevel = null;
            pendingAsync.Clear();
            quitRequested = false;
            Object.nextId = 1;
            Time.Reset();
            Input.Reset();
            Application.loadedLevelName = "";
        }

        // ---- registry and lifecycle ----
        internal static void Register(GameObject go) { objects.Add(go); }
        internal static List<GameObject> AllObjects()
        {
            List<GameObject> live = new List<GameObject>();
            foreach (GameObject go in objects) if (!go.destroyed) live.Add(go);
            return live;
        }

        internal static void ComponentAdded(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null) return;
            if (deferAwake > 0) { pendingAwake.Add(b); return; }
            if (c.gameObject.activeInHierarchy) Wake(b);
        }

        private static void Wake(Behaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b.destroyed) continue;
                if (active)
                {
                    if (!b.awoken) { if (deferAwake > 0) { if (!pendingAwake.Contains(b)) pendingAwake.Add(b); } else Wake(b); }
                    else if (b.enabled) Call(b, "OnEnable");
                }
                else if (b.awoken && b.enabled)
                {
                    Call(b, "OnDisable");
                }
            }
            if (!active) foreach (Coroutine co in coroutines) if (co.owner != null && co.owner.gameObject == go) co.done = true;
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
            }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (Component c in go.components.ToArray()) DestroyComponent(c, active);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        private static void DestroyComponent(Component c, bool active)
        {
            Behaviour b = c as Behaviour;
            if (b != null && b.awoken)
            {
                if (active && b.enabled) Call(b, "OnDisable");
                Call(b, "OnDestroy");
            }
            c.destroyed = true;
            invokes.RemoveAll(e => e.target == c);
            foreach (Coroutine co in coroutines) if (co.owner == c) co.done = true;
        }

        // ---- the frame ----
        /// <summary>One frame: input (set by the host before), Start, FixedUpdate, Update, Invoke and
        /// coroutines, animations and tweens, LateUpdate, OnGUI and OnPostRender, then destroyed
        /// objects go and a requested scene loads.</summary>
        public static void Frame()
        {
            List<Behaviour> all = LiveBehaviours();
            foreach (Behaviour b in all)
            {
                if (IsRunning(b) && !b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            all = LiveBehaviours();
            // Physics steps before FixedUpdate, and exactly once a frame. Unity runs FixedUpdate
            // and then its physics step, zero or more times a frame, on its own fixed time step.
            Physics.Step(Time.deltaTime);
            ForEachRunning(all, "FixedUpdate");
            ForEachRunning(all, "Update");
            RunInvokes();
            StepCoroutines();
            Animation.TickAll(Time.deltaTime);
            AudioSource.TickAll(Time.deltaTime);
            ParticleSystem.TickAll(Time.deltaTime);
            if (OnAnimate != null) OnAnimate();
            ForEachRunning(LiveBehaviours(), "LateUpdate");
            // OnGUI is called once a frame, where Unity calls it once for each GUI event, layout
            // and repaint at least.
            ForEachRunning(LiveBehaviours(), "OnGUI");
            foreach (Camera cam in Camera.allCameras)
            {
                foreach (Component c in cam.gameObject.components.ToArray())
                {
                    if (c is MonoBehaviour && IsRunning((Behaviour)c)) Call(c, "OnPostRender");
                }
            }
            Input.EndFrame();
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                LoadScene(level);
                // An async load finishes whole at this frame's end, so isDone turns true at once
                // and there is no progress value.
                foreach (AsyncOperation op in pendingAsync) op.Complete();
                pendingAsync.Clear();
            }
            Time.Advance();
        }

        private static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components) if (c is Behaviour) list.Add((Behaviour)c);
            }
            return list;
        }

        private static bool IsRunning(Behaviour b)
        {
            return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
        }

        private static void ForEachRunning(List<Behaviour> list, string message)
        {
            foreach (Behaviour b in list)
            {
                if (IsRunning(b) && b.started) Call(b, message);
            }
        }

        // ---- messages by name ----
        internal static MethodInfo FindMethod(Type type, string name, object arg)
        {
            (Type, string, Type) key = (type, name, arg == null ? null : arg.GetType());
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                MethodInfo best = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && best == null) best = m;
                    else if (ps.Length == 1 && (arg == null || ps[0].ParameterType.IsInstanceOfType(arg)))
                    {
                        if (arg != null || best == null) best = m;
                    }
                }
                if (best != null) { found = best; break; }
            }
            methodCache[key] = found;
            return found;
        }

        /// <summary>Calls a message method (any access, inherited too). Returns whether the receiver
        /// has the method.</summary>
        internal static bool CallByName(object target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name, arg);
            if (m == null) return false;
            Invoke(m, target, arg);
            return true;
        }

        /// <summary>Calls a found message method with the argument (a value type's default for none)
        /// and starts the coroutine it returns; exceptions are logged as Unity does.</summary>
        internal static void Invoke(MethodInfo m, object target, object arg)
        {
            try
            {
                object[] args = null;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1)
                {
                    Type pt = ps[0].ParameterType;
                    args = new object[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
                }
                object result = m.Invoke(target, args);
                IEnumerator routine = result as IEnumerator;
                if (routine != null && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static void Call(object target, string name) { CallByName(target, name, null); }


        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(e => e.target == target && (method == null || e.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Exists(e => e.target == target && e.method == method);
        }
        private static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e) || e.time > Time.time + 1e-4f) continue;
                if (e.target.destroyed) { invokes.Remove(e); continue; }
                if (e.repeat > 0f) e.time += e.repeat;
                else invokes.Remove(e);
                if (!CallByName(e.target, e.method, null))
                {
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                }
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            if (routine == null) { co.done = true; return co; }
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }


        private static bool Ready(Coroutine co)
        {
            object w = co.waitingFor;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time + 1e-4f >= co.waitUntil;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is IYieldWait) return !((IYieldWait)w).keepWaiting;
            // Any other yielded value resumes at the next frame's coroutine step. Coroutines are
            // stepped only there and when started, so unlike Unity nothing resumes later in the
            // same frame.
            return true;
        }

        private static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner == null || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co)) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void Step(Coroutine co)
        {
            co.waitingFor = null;
            while (co.stack.Count > 0 && !co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
                co.waitingFor = y;
                if (y is WaitForSeconds) co.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
            co.done = true;
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = Object.GameObjectOf(original);
            if (srcGo == null) return original.CloneAsset();

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            deferAwake++;
            GameObject root;
            try
            {
                root = CloneHierarchy(srcGo, null, map);
                foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                {
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
                }
                root.name = srcGo.name + "(Clone)";
            }
            finally { deferAwake--; }
            FlushAwake();
            return map[original];
        }

        private static GameObject CloneHierarchy(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name);
            map[src] = go;
            map[src.transform] = go.transform;
            go.tag = src.tag;
            go.layer = src.layer;
            if (!src.activeSelf) go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType());
                copy.AttachTo(go);
                go.components.Add(copy);
                map[c] = copy;
                if (c is Behaviour) { ((Behaviour)copy).enabled = ((Behaviour)c).enabled; pendingAwake.Add((Behaviour)copy); }
            }
            foreach (Transform child in src.transform.children) CloneHierarchy(child.gameObject, go.transform, map);
            return go;
        }

        private static readonly HashSet<string> engineInternals = new HashSet<string> { "owner", "awoken", "started", "enabledFlag" };

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engineInternals.Contains(f.Name) && (t == typeof(Component) || t == typeof(Behaviour))) continue;
                    if (!engineType && !IsSerialized(f)) continue;
                    // An engine component's readonly collections are its own state (an animation's states): a clone starts with fresh ones.
                    if (f.IsInitOnly) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, engineType));
                }
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || f.IsLiteral) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map, bool engineType)
        {
            if (v == null) return null;
            Object uo = v as Object;
            if (!ReferenceEquals(uo, null))
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : v;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && !t.IsGenericType) return v;
            if (t.IsArray)
            {
                Array a = (Array)v;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, engineType), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)v, copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map, engineType));
                return copy;
            }
            if (!engineType && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (IsSerialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map, false));
                }
                return copy;
            }
            return engineType ? v : null;
        }
    }

    /// <summary>What a coroutine can wait on besides time and other coroutines (WWW, AsyncOperation).</summary>
    public interface IYieldWait
    {
        bool keepWaiting { get; }
    }
}
