// Stand-in for the Unity runtime itself: the scene's objects, the frame loop (Start, network messages, FixedUpdate,
// Update, coroutines, Invoke, Animator clips, Destroy at the end of the frame), scene loading by
// name and Instantiate. The player (stubs/UnityPlayer) registers the scene builders, drives the
// frames and reads the objects for `show`.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// All scene state lives in static lists. objects holds every GameObject that is not a prefab,
    /// behaviours holds the awoken scripts in Awake order, and coroutines and invokes hold the
    /// timers that Frame steps in the order they began. Objects made while a scene builder runs get
    /// Awake only after LoadScene has run the whole builder; at other times Added and Activated
    /// wake components as soon as they are active in the hierarchy. Destruction marks objects and
    /// components destroyed and every pass skips them, so each list is copied with ToList before a
    /// pass that may change it.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static List<GameObject> objects = new List<GameObject>();
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<InvokeCall> invokes = new List<InvokeCall>();
        static List<(Object target, float at)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static long serial;
        static bool building;
        static float fixedTime;
        internal static AsyncOperation pendingLoad;
        internal static string activeScene = "";

        /// <summary>Printed for every exception a script throws, as Unity's console would.</summary>
        public static Action<Exception> OnScriptException = e => Console.Error.WriteLine("Exception: " + e);

        /// <summary>The network client's dispatch (PUN's handler), run once a frame right after the pending Start calls.</summary>
        public static Action Network;

        public static void RegisterScene(string name, Action build) => sceneBuilders[name] = build;
        public static void RegisterResource(string path, Object asset) => resources[path] = asset;
        internal static Object LoadResource(string path) => resources.TryGetValue(path, out var o) ? o : null;

        /// <summary>Destroys every object, coroutine and timer, as the app's end and a new start would.</summary>
        public static void Reset()
        {
            foreach (var root in SceneRoots().ToList()) DestroyNow(root);
            objects = new List<GameObject>(); behaviours = new List<MonoBehaviour>();
            coroutines = new List<Coroutine>(); invokes = new List<InvokeCall>();
            destroyQueue = new List<(Object, float)>();
            Animator.playing.Clear();
            resources.Clear();
            pendingLoad = null; activeScene = ""; fixedTime = 0;
            Time.time = 0; Time.frameCount = 0;
        }

        public static IEnumerable<GameObject> SceneObjects() => objects.Where(o => !o.destroyed);
        public static IEnumerable<GameObject> SceneRoots() => SceneObjects().Where(o => o.tr.parentTr == null);

        internal static long NextSerial() => ++serial;
        internal static void Register(GameObject go) => objects.Add(go);

        /// <summary>Takes an object (and what is under it) out of the scene as a prefab: its scripts
        /// don't run and Find doesn't see it; Instantiate copies it into the scene.</summary>
        public static GameObject MakePrefab(GameObject go) { MarkPrefab(go); return go; }

        internal static IEnumerable<T> Find<T>() =>
            SceneObjects().Where(o => o.ActiveInHierarchy).SelectMany(o => o.components).Where(c => !c.destroyed).OfType<T>();

        #region Lifecycle

        internal static void MarkPrefab(GameObject go)
        {
            go.isPrefab = true;
            objects.Remove(go);
            foreach (var child in go.tr.children) MarkPrefab(child.owner);
        }

        /// <summary>Unity's loader: objects made here get Awake only when the whole scene exists.</summary>
        public static void LoadScene(string name)
        {
            foreach (var root in SceneRoots().Where(r => !r.keepOnLoad).ToList()) DestroyNow(root);
            activeScene = name;
            var kept = SceneRoots().ToList();
            building = true;
            // A scene name with no registered builder throws KeyNotFoundException here, whereas
            // Unity logs an error and loads nothing.
            try { sceneBuilders[name](); }
            finally { building = false; }
            foreach (var root in SceneRoots().Except(kept).ToList()) Activated(root);
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb && !building && !c.owner.isPrefab && c.owner.ActiveInHierarchy) Awake(mb);
            if (c is Animator a && !building && !c.owner.isPrefab && c.owner.ActiveInHierarchy) a.Play();
        }

        /// <summary>An object became active in the hierarchy: first Awake for scripts, Animators play.</summary>
        internal static void Activated(GameObject go)
        {
            if (building || go.isPrefab) return;
            var list = new List<GameObject>();
            void Walk(GameObject g) { if (!g.activeFlag) return; list.Add(g); foreach (var c in g.tr.children.ToList()) Walk(c.owner); }
            Walk(go);
            foreach (var g in list)
                foreach (var c in g.components.ToList())
                {
                    if (c.destroyed || !g.ActiveInHierarchy) continue;
                    if (c is MonoBehaviour mb && !mb.awoken) Awake(mb);
                    else if (c is Animator a && a.enabled) a.Play();
                }
        }

        /// <summary>Deactivating an object stops the coroutines of its scripts, as in Unity.</summary>
        internal static void Deactivated(GameObject go)
        {
            var inside = new HashSet<GameObject>();
            void Walk(GameObject g) { inside.Add(g); foreach (var c in g.tr.children) Walk(c.owner); }
            Walk(go);
            foreach (var co in coroutines.Where(co => inside.Contains(co.owner.owner))) co.done = true;
        }

        internal static void Enabled(Behaviour b)
        {
            if (b is Animator a && !b.owner.isPrefab && b.owner.ActiveInHierarchy) a.Play();
        }

        static void Awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            behaviours.Add(mb);
            Call(mb, "Awake");
            if (mb.enabled && !mb.destroyed) Call(mb, "OnEnable");
        }

        internal static MethodInfo Method(Type type, string name)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(All).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
                return methodCache[(type, name)] = m;
            }
        }

        internal static void Call(object target, string name)
        {
            var m = Method(target.GetType(), name);
            if (m == null) return;
            try { m.Invoke(target, null); }
            catch (TargetInvocationException e) { OnScriptException(e.InnerException); }
        }

        /// <summary>Runs a script callback the way Unity does: an exception is printed and the frame goes on.</summary>
        public static void Guard(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) { OnScriptException(e.InnerException); }
            catch (Exception e) { OnScriptException(e); }
        }

        #endregion

        #region Frame

        /// <summary>One frame: Start, network messages, FixedUpdate, Update, coroutines, Invoke, Animators, Destroy, scene load.</summary>
        public static void Frame()
        {
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            Time.frameCount++;

            RunPendingStarts();
            if (Network != null) Guard(Network);

            while (fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                fixedTime += Time.fixedDeltaTime;
                CallLive("FixedUpdate");
            }
            CallLive("Update");

            // The list is in start order: a coroutine is added when it starts.
            foreach (var co in coroutines.ToList())
                if (!co.done && co.Ready()) Step(co);
            coroutines.RemoveAll(c => c.done);

            foreach (var call in invokes.ToList())
            {
                if (call.cancelled || call.owner.destroyed || Time.time + 1e-5f < call.at) continue;
                if (call.repeat > 0) call.at += call.repeat; else call.cancelled = true;
                var m = Method(call.owner.GetType(), call.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + call.owner.GetType().Name + "." + call.method + " couldn't be called.");
                else Guard(() => m.Invoke(call.owner, null));
            }
            invokes.RemoveAll(c => c.cancelled || c.owner.destroyed);

            foreach (var a in Animator.playing.ToList()) a.Tick();
            CallLive("LateUpdate");

            foreach (var item in destroyQueue.Where(d => d.at <= Time.time + 1e-5f).ToList())
            {
                destroyQueue.Remove(item);
                if (!item.target.destroyed) DestroyNow(item.target);
            }

            if (pendingLoad != null)
            {
                var op = pendingLoad;
                op.progress = 0.9f;
                if (op.allowSceneActivation && op.framesWaited++ > 0)
                {
                    pendingLoad = null;
                    Guard(() => LoadScene(op.sceneName));
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
        }

        static void RunPendingStarts()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (var mb in behaviours.ToList())
                {
                    if (mb.started || mb.destroyed || !mb.enabled || !mb.owner.ActiveInHierarchy) continue;
                    mb.started = true;
                    again = true;
                    // The return value is dropped, so a Start declared as IEnumerator never runs
                    // its body, while Unity runs such a Start as a coroutine.
                    Call(mb, "Start");
                }
            }
        }

        /// <summary>Calls a per-frame method on every started script that is still live when its turn comes.</summary>
        static void CallLive(string method)
        {
            foreach (var mb in behaviours.ToList())
                if (mb.started && !mb.destroyed && mb.enabled && mb.owner.ActiveInHierarchy) Call(mb, method);
        }

        /// <summary>Calls OnApplicationQuit on every live script, as Unity does when the app closes.</summary>
        public static void Quit()
        {
            foreach (var mb in behaviours.Where(b => !b.destroyed).ToList()) Call(mb, "OnApplicationQuit");
        }

        #endregion

        #region Coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            owner.Check();
            if (!owner.owner.ActiveInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.RawName + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.frame = Time.frameCount;
            co.wait = null;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { OnScriptException(e); more = false; }
            if (!more || co.done) { co.done = true; return; }
            co.wait = co.routine.Current;
            if (co.wait is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
            else if (co.wait is IEnumerator nested) co.wait = StartCoroutine(co.owner, nested);
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines.Where(c => c.owner == (object)owner && (routine == null || c.routine == routine))) co.done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            owner.Check();
            invokes.Add(new InvokeCall { owner = owner, method = method, at = Time.time + delay, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (var c in invokes.Where(c => c.owner == (object)owner && (method == null || c.method == method))) c.cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            invokes.Any(c => !c.cancelled && c.owner == (object)owner && (method == null || c.method == method));

        class InvokeCall { public MonoBehaviour owner; public string method; public float at, repeat; public bool cancelled; }

        #endregion

        #region Destroy

        internal static void QueueDestroy(Object target, float delay) => destroyQueue.Add((target, Time.time + delay));

        static void DestroyNow(Object target)
        {
            if (target is GameObject go)
            {
                go.tr.parentTr?.children.Remove(go.tr);
                go.tr.parentTr = null;
                DestroyTree(go);
            }
            else if (target is Component c && !(c is Transform))
            {
                c.owner.components.Remove(c);
                DestroyComponent(c);
            }
            else if (target is Transform t) DestroyNow(t.owner);
            else target.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.tr.children.ToList()) DestroyTree(child.owner);
            foreach (var c in go.components.ToList()) DestroyComponent(c);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                // Only OnDestroy is called here; Unity first calls OnDisable on an enabled script
                // of an active object that is being destroyed.
                if (mb.awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
                foreach (var co in coroutines.Where(x => x.owner == (object)mb)) co.done = true;
                foreach (var call in invokes.Where(x => x.owner == (object)mb)) call.cancelled = true;
            }
            c.destroyed = true;
        }

        #endregion

        #region Instantiate

        /// <summary>Deep-copies an object (or a prefab) with its children; references inside the copied
        /// hierarchy point into the copy. Scripts keep only their serialized fields, as Unity's copy does.</summary>
        internal static Object Instantiate(Object original, Transform parent, Vector3? position)
        {
            original.Check();
            var source = original is Component comp ? comp.owner : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(source, map);
            clone.name = source.RawName + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields(pair.Key, pair.Value, map);
            if (parent != null) clone.tr.SetParent(parent, false);
            if (position.HasValue) clone.tr.position = position.Value;
            if (clone.ActiveInHierarchy) Activated(clone);
            return original is Component ? map[original] : clone;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            // Of the source transform, only localPosition (and a RectTransform's sizeDelta) is
            // carried over, whereas Unity's copy keeps the Transform's whole state.
            var copy = new GameObject(source.RawName, source.tr is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.activeFlag = source.activeFlag;
            copy.tag = source.tag;
            copy.tr.localPosition = source.tr.localPosition;
            if (source.tr is RectTransform rs) ((RectTransform)copy.tr).sizeDelta = rs.sizeDelta;
            map[source] = copy;
            map[source.tr] = copy.tr;
            foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.owner = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in source.tr.children)
            {
                var cc = CloneTree(child.owner, map);
                cc.tr.parentTr = copy.tr;
                copy.tr.children.Add(cc.tr);
            }
            return copy;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            bool script = from is MonoBehaviour && from.GetType().Assembly != typeof(Engine).Assembly;
            if (from is Behaviour b) ((Behaviour)to).isEnabled = b.isEnabled;
            for (var t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(All))
                {
                    if (f.IsLiteral || f.IsInitOnly && script) continue;
                    if (script && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || script && !Serializable(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
        }

        /// <summary>What Unity's serializer keeps: plain values, engine structs, objects, arrays and lists of them.</summary>
        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            // Custom classes and structs marked Serializable fail this test and are not copied,
            // though Unity's serializer keeps them.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsValueType && t.Namespace == "UnityEngine" || typeof(Events.UnityEventBase).IsAssignableFrom(t);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Array a when a.GetType().GetElementType().IsSubclassOf(typeof(Object)) || a.GetType().GetElementType() == typeof(Object):
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(CopyValue(arr.GetValue(i), map), i);
                    return arr;
                case Events.UnityEventBase e: return e.CopyFor(map);
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map));
                    return copy;
                // An array whose elements are not engine objects comes back as the same reference,
                // so original and copy share it, while Unity's copy gives the clone its own array.
                default: return value;
            }
        }

        #endregion
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal float resumeAt;
        internal bool done;

        internal bool Ready()
        {
            if (owner.destroyed) { done = true; return false; }
            switch (wait)
            {
                case WaitForSeconds _: return Time.time + 1e-5f >= resumeAt;
                case AsyncOperation op: return op.isDone;
                case WWW www: return www.isDone;
                case Coroutine co: return co.done;
                default: return Time.frameCount > frame;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal int framesWaited;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
