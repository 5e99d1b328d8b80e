// Stand-in for the Unity engine: the player loop (messages, coroutines, destroy, instantiate), Time and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Networking;

namespace UnityEngine
{
    // Host and test entry points. One frame: Start for newly enabled behaviours, Update, coroutines (after the web
    // requests in flight got up to deltaTime of real time to answer), end-of-frame coroutines, deferred Destroy.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool inFrame;
        internal static double time, realtime;
        const int NextFrame = 1, Seconds = 2, EndOfFrame = 3, Custom = 4, Async = 5, Child = 6;

        public static void Frame(float deltaTime = 0.02f)
        {
            inFrame = true;
            try
            {
                Time.frameCount++;
                Time.deltaTime = deltaTime;
                time += deltaTime;
                realtime += deltaTime;
                Prune();
                for (int i = 0; i < startQueue.Count; i++)
                {
                    var mb = startQueue[i];
                    mb.startQueued = false;
                    if (mb.destroyed || !mb.on || mb.started) continue;
                    mb.started = true;
                    Send(mb, "Start");
                }
                startQueue.Clear();
                // Only Start and Update are sent each frame; Unity also sends FixedUpdate,
                // LateUpdate and physics messages such as OnTriggerEnter2D, which this stub never
                // sends.
                foreach (var mb in behaviours.ToArray())
                    if (mb.on && mb.started && !mb.destroyed) Send(mb, "Update");
                UnityWebRequest.Pace(deltaTime);
                Resume(false);
                Resume(true);
                // Deferred destroys run after the end-of-frame coroutines here, so those
                // coroutines still see objects destroyed this frame; Unity finishes such destroys
                // before rendering, ahead of WaitForEndOfFrame.
                ProcessDestroys();
            }
            finally { inFrame = false; }
        }

        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            int n = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < n; i++) Frame(deltaTime);
        }

        public static void UnloadAll()
        {
            ProcessDestroys();
            for (int pass = 0; pass < 10 && objects.Any(g => !g.destroyed); pass++)
                foreach (var g in objects.ToArray())
                    if (!g.destroyed && !g.dying && g.tr.m_Parent is null) DestroyGameObject(g);
            foreach (var c in coroutines) c.done = true;
            startQueue.Clear();
            pendingDestroy.Clear();
            Prune();
        }

        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);

        static void Broadcast(string message, object arg)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.go.activeInHierarchy) Send(mb, message, arg);
        }

        static void Prune()
        {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        // Messages: the most-derived method of that name (any visibility), looked up once per type.
        internal static void Send(Object target, string name, object arg = null)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, name), out var m))
            {
                int argc = arg == null ? 0 : 1;
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.ContainsGenericParameters);
                methods[(type, name)] = m;
            }
            if (m == null) return;
            try
            {
                var r = m.Invoke(target, arg == null ? null : new[] { arg });
                // Any message that returns an IEnumerator is started as a coroutine, Update
                // included; Unity allows this for Start but reports an error for an Update
                // coroutine.
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
        }

        internal static void SetActive(GameObject g, bool value)
        {
            if (g.destroyed || g.m_Active == value) return;
            bool was = g.activeInHierarchy;
            g.m_Active = value;
            Changed(g, was);
        }

        static void Changed(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (now && !was) Activate(g);
            else if (was && !now) Deactivate(g);
        }

        // Depth-first, components in add order: Awake (once) then OnEnable for each behaviour.
        static void Activate(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
            {
                if (!g.activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.destroyed) Wake(mb);
            }
            foreach (var t in g.tr.children.ToArray())
                if (g.activeInHierarchy && t.go.m_Active && !t.go.destroyed) Activate(t.go);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.on && !mb.destroyed && !mb.dying && mb.go.activeInHierarchy) Enable(mb);
        }

        static void Enable(MonoBehaviour mb)
        {
            mb.on = true;
            if (!mb.started && !mb.startQueued)
            {
                mb.startQueued = true;
                startQueue.Add(mb);
            }
            Send(mb, "OnEnable");
        }

        static void Disable(MonoBehaviour mb)
        {
            mb.on = false;
            Send(mb, "OnDisable");
        }

        static void Deactivate(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
            {
                if (g.activeInHierarchy) return;
                if (c is MonoBehaviour mb && mb.on) Disable(mb);
            }
            StopCoroutines(co => co.owner.go == g);
            foreach (var t in g.tr.children.ToArray())
                if (!g.activeInHierarchy && t.go.m_Active && !t.go.destroyed) Deactivate(t.go);
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.m_Enabled == value) return;
            b.m_Enabled = value;
            if (b is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.go.activeInHierarchy)
            {
                if (value && !mb.on) Enable(mb);
                else if (!value && mb.on) Disable(mb);
            }
        }

        internal static Component AddComponent(GameObject g, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(g.tr is RectTransform)) ToRect(g);
                return g.tr;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (g.GetComponent(r.m_Type0) == null) AddComponent(g, r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(g, c);
            if (c is MonoBehaviour mb && g.activeInHierarchy) Wake(mb);
            return c;
        }

        static void Attach(GameObject g, Component c)
        {
            c.go = g;
            g.comps.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is Collider2D col) colliders.Add(col);
        }

        static void ToRect(GameObject g)
        {
            var old = g.tr;
            var rt = new RectTransform { go = g, m_Parent = old.m_Parent, children = old.children, m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale };
            foreach (var ch in rt.children) ch.m_Parent = rt;
            if (!(old.m_Parent is null)) old.m_Parent.children[old.m_Parent.children.FindIndex(x => ReferenceEquals(x, old))] = rt;
            g.comps[0] = g.tr = rt;
            old.destroyed = true;
        }

        internal static void Reparent(Transform t, Transform p, bool worldPositionStays)
        {
            if (Object.IsNull(p)) p = null;
            if (ReferenceEquals(t.m_Parent, p)) return;
            for (var a = p; !(a is null); a = a.m_Parent)
                if (ReferenceEquals(a, t))
                {
                    Debug.LogError("A transform cannot become a child of itself or of its children.");
                    return;
                }
            bool was = t.go.activeInHierarchy;
            Vector3 pos = t.position;
            Quaternion rot = t.rotation;
            t.m_Parent?.children.RemoveAll(x => ReferenceEquals(x, t));
            t.m_Parent = p;
            p?.children.Add(t);
            if (worldPositionStays)
            {
                t.position = pos;
                t.rotation = rot;
            }
            Changed(t.go, was);
        }

        internal static void Destroy(Object o, bool immediate)
        {
            if (Object.IsNull(o) || o.dying) return;
            // An Object that is neither a GameObject nor a Component, such as a ScriptableObject,
            // is only marked destroyed below, with no messages; Unity sends a ScriptableObject
            // OnDisable and OnDestroy.
            if (!immediate)
            {
                if (!pendingDestroy.Any(x => ReferenceEquals(x, o))) pendingDestroy.Add(o);
            }
            else if (o is GameObject g) DestroyGameObject(g);
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                Kill(c);
                c.go.comps.RemoveAll(x => ReferenceEquals(x, c));
            }
            else o.destroyed = true;
        }

        // OnDisable for every enabled behaviour of the tree if it was active, then OnDestroy for those that woke up.
        static void DestroyGameObject(GameObject g)
        {
            var all = new List<GameObject>();
            Flatten(g, all);
            foreach (var x in all) x.dying = true;
            if (g.activeInHierarchy)
                foreach (var x in all)
                    foreach (var c in x.comps.ToArray())
                        if (c is MonoBehaviour mb && mb.on) Disable(mb);
            g.tr.m_Parent?.children.RemoveAll(x => ReferenceEquals(x, g.tr));
            foreach (var x in all)
            {
                foreach (var c in x.comps.ToArray()) Kill(c);
                x.destroyed = true;
            }
        }

        static void Flatten(GameObject g, List<GameObject> all)
        {
            if (g.destroyed || g.dying) return;
            all.Add(g);
            foreach (var t in g.tr.children.ToArray()) Flatten(t.go, all);
        }

        static void Kill(Component c)
        {
            c.dying = true;
            if (c is MonoBehaviour mb)
            {
                if (mb.on) Disable(mb);
                StopCoroutines(co => co.owner == mb);
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) Destroy(o, true);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (mb.destroyed || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            return Run(mb, routine);
        }

        static Coroutine Run(MonoBehaviour mb, IEnumerator routine)
        {
            var co = new Coroutine { owner = mb, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null) co.done = true;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> match)
        {
            foreach (var co in coroutines)
                if (!co.done && match(co)) co.done = true;
        }

        // Runs the routine until it yields something to wait for; a routine that ends (or throws) resumes its waiter.
        static void Step(Coroutine co)
        {
            try
            {
                while (!co.done)
                {
                    if (!co.routine.MoveNext()) break;
                    if (co.done || Wait(co, co.routine.Current)) return;
                }
            }
            catch (Exception e) { Debug.LogException(e); }
            if (co.done) return;
            co.done = true;
            var w = co.waiter;
            co.waiter = null;
            if (w != null && !w.done)
            {
                w.kind = 0;
                Step(w);
            }
        }

        static bool Wait(Coroutine co, object y)
        {
            co.frame = Time.frameCount + 1;
            switch (y)
            {
                case WaitForSeconds w:
                    co.kind = Seconds;
                    co.until = time + w.seconds - 1e-5;
                    return true;
                case WaitForEndOfFrame _:
                    co.kind = EndOfFrame;
                    co.frame = inFrame ? Time.frameCount : Time.frameCount + 1;
                    return true;
                case Coroutine c:
                    if (c.done) return false;
                    c.waiter = co;
                    co.kind = Child;
                    return true;
                case CustomYieldInstruction cy:
                    if (!cy.keepWaiting) return false;
                    co.kind = Custom;
                    co.custom = cy;
                    return true;
                case AsyncOperation op:
                    if (op.isDone) return false;
                    co.kind = Async;
                    co.op = op;
                    return true;
                case IEnumerator e:
                    var child = Run(co.owner, e);
                    if (child.done) return false;
                    child.waiter = co;
                    co.kind = Child;
                    return true;
                default:
                    co.kind = NextFrame;
                    return true;
            }
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.kind == 0 || co.kind == Child || (co.kind == EndOfFrame) != endOfFrame || Time.frameCount < co.frame) continue;
                bool ready;
                try { ready = co.kind == Seconds ? time >= co.until : co.kind == Custom ? !co.custom.keepWaiting : co.kind != Async || co.op.isDone; }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    continue;
                }
                if (!ready) continue;
                co.kind = 0;
                Step(co);
            }
        }

        // Instantiate: copies the tree and its components' serialized fields; references into the tree point at the copy.
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (Object.IsNull(parent)) parent = null;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var src = original as GameObject ?? (original as Component)?.go;
            if (src is null)
            {
                Object copy = original.CloneRaw();
                if (original is ScriptableObject)
                {
                    copy = (Object)Activator.CreateInstance(original.GetType(), true);
                    CopyFields(original, copy, map);
                }
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var root = CopyTree(src, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c) CopyFields(c, pair.Value, map);
            root.m_Name = src.m_Name + "(Clone)";
            root.m_Active = false;
            var t = root.tr;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.children.Add(t);
            }
            if (pos.HasValue)
            {
                t.position = pos.Value;
                t.rotation = rot.Value;
            }
            else if (parent == null || worldSpace)
            {
                t.position = src.tr.position;
                t.rotation = src.tr.rotation;
            }
            if (src.m_Active) SetActive(root, true);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.m_Name, src.tr is RectTransform) { layer = src.layer, m_Active = src.m_Active };
            map[src] = g;
            map[src.tr] = g.tr;
            g.tr.m_LocalPosition = src.tr.m_LocalPosition;
            g.tr.m_LocalRotation = src.tr.m_LocalRotation;
            g.tr.m_LocalScale = src.tr.m_LocalScale;
            if (src.tr is RectTransform sr) ((RectTransform)g.tr).m_SizeDelta = sr.m_SizeDelta;
            foreach (var c in src.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                Attach(g, nc);
                map[c] = nc;
            }
            foreach (var ch in src.tr.children)
            {
                if (ch.go.destroyed) continue;
                var cg = CopyTree(ch.go, map);
                cg.tr.m_Parent = g.tr;
                g.tr.children.Add(cg.tr);
            }
            return g;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Serialization.Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
        }

        static object CopyValue(object v, Type type, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
            if (depth > 10) return null;
            if (type.IsArray)
            {
                var a = (Array)v;
                var et = type.GetElementType();
                var r = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), et, map, depth + 1), i);
                return r;
            }
            if (v is IList list)
            {
                var r = (IList)Activator.CreateInstance(type);
                foreach (var x in list) r.Add(CopyValue(x, type.GetGenericArguments()[0], map, depth + 1));
                return r;
            }
            var copy = Serialization.Create(type);
            foreach (var f in Serialization.Fields(type)) f.SetValue(copy, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
            return copy;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int kind, frame;
        internal double until;
        internal CustomYieldInstruction custom;
        internal AsyncOperation op;
        internal Coroutine waiter;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime { get; internal set; } = 0.02f;
        /// <summary>
        /// Advances only by each frame's deltaTime, so it follows simulated frames and not
        /// wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)Engine.realtime;
        public static int frameCount { get; internal set; }
    }

    // Every line also goes to Debug.Logs; LogWarning/LogError/LogException lines start with "Warning: ", "Error: ",
    // "Exception: " (the console gets the exception's stack trace too).
    public static class Debug
    {
        public static readonly List<string> Logs = new List<string>();

        static void Write(string line, string console = null)
        {
            lock (Logs) Logs.Add(line);
            Console.WriteLine(console ?? line);
        }

        static string Text(object message) => message == null ? "Null" : message.ToString();
        public static void Log(object message) => Write(Text(message));
        public static void LogFormat(string format, params object[] args) => Write(string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: " + Text(message));
        public static void LogError(object message) => Write("Error: " + Text(message));
        public static void LogException(Exception exception) =>
            Write("Exception: " + exception.GetType().Name + ": " + exception.Message, "Exception: " + exception);
    }
}
