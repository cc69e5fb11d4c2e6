// Stand-in for Unity: MonoBehaviour with Invoke and coroutines, and the lifecycle as Unity runs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;
        internal long awakeOrder;

        public void Invoke(string methodName, float time) => World.invokes.Add(new World.PendingInvoke { owner = this, method = methodName, due = Time.time + time });

        public void CancelInvoke() => World.invokes.RemoveAll(i => i.owner == (object)this);

        public void CancelInvoke(string methodName) => World.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);

        public Coroutine StartCoroutine(IEnumerator routine) => World.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }

        public void StopAllCoroutines() => World.coroutines.ForEach(c => { if (c.owner == (object)this) c.stopped = true; });
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool stopped, done;
        internal float resumeAt;
        internal Coroutine waitFor;
        internal int lastFrame = -1;
    }

    /// <summary>The scene's objects and the engine's per-frame work.</summary>
    static class World
    {
        internal struct PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();
        static long awakeCount;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Finds a method by name, most-derived declaration first, any visibility.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.ContainsGenericParameters) { found = m; break; }
                if (found != null) break;
            }
            methods[key] = found;
            return found;
        }

        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null) return;
            // An exception from a message escapes this stub and cuts off the rest of the frame's
            // calls. Unity logs such an exception and goes on with the other behaviours.
            try { m.Invoke(mb, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        /// <summary>Physics messages reach disabled behaviours too, as in Unity.</summary>
        internal static void SendMessage(GameObject go, string name, object arg)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Call(mb, name, arg);
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.inScene || !go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) { yield return go; continue; }
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void ClearAsset(GameObject go)
        {
            go.isAsset = false;
            foreach (Transform child in go.transform.children) ClearAsset(child.gameObject);
        }

        #region Lifecycle
        internal static void Activate(GameObject go)
        {
            if (go.destroyed || !go.inScene || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) ActivateComponent(mb);
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        internal static void ActivateComponent(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                mb.awakeOrder = ++awakeCount;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.onEnabled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void DisableComponent(MonoBehaviour mb)
        {
            if (!mb.onEnabled) return;
            mb.onEnabled = false;
            Call(mb, "OnDisable");
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    DisableComponent(mb);
                    coroutines.ForEach(r => { if (r.owner == (object)mb) r.stopped = true; });
                }
            foreach (Transform child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                if (go.inScene && go.activeInHierarchy) Deactivate(go);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) DestroyNow(comp.gameObject);
                else
                {
                    if (comp is MonoBehaviour mb) DisableComponent(mb);
                    DestroyComponent(comp);
                    comp.gameObject.components.Remove(comp);
                }
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            invokes.RemoveAll(i => i.owner == (object)c);
            coroutines.ForEach(r => { if (r.owner == (object)c) r.stopped = true; });
            if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
            c.destroyed = true;
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch { c.done = true; throw; }
            if (!more) { c.done = true; return; }
            object y = c.routine.Current;
            c.waitFor = y as Coroutine;
            c.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }

        internal static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.stopped || c.done || c.lastFrame == Time.frameCount) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.stopped = true; continue; }
                if (c.waitFor != null && !c.waitFor.done && !c.waitFor.stopped) continue;
                if (Time.time < c.resumeAt) continue;
                Advance(c);
            }
            coroutines.RemoveAll(c => c.stopped || c.done);
        }
        #endregion

        internal static void RunInvokes()
        {
            for (int guard = 0; guard < 10000; guard++)
            {
                int next = -1;
                for (int i = 0; i < invokes.Count; i++)
                    if (invokes[i].due <= Time.time && (next < 0 || invokes[i].due < invokes[next].due)) next = i;
                if (next < 0) return;
                PendingInvoke p = invokes[next];
                invokes.RemoveAt(next);
                if (p.owner) Call(p.owner, p.method);
            }
        }

        internal static List<MonoBehaviour> ActiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.inScene || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.enabled && mb.awoken) list.Add(mb);
            }
            return list;
        }

        static bool Live(MonoBehaviour mb) => mb && mb.enabled && mb.gameObject.inScene && mb.gameObject.activeInHierarchy;

        internal static void RunFrame()
        {
            // In this stub, physics steps before the frame's pending Start calls. Unity runs Start
            // ahead of that frame's physics.
            Physics2D.Step(Time.deltaTime);
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                List<MonoBehaviour> starting = ActiveBehaviours();
                // Start comes in the order the behaviours woke up.
                starting.Sort((a, b) => a.awakeOrder.CompareTo(b.awakeOrder));
                foreach (MonoBehaviour mb in starting)
                    if (!mb.started && Live(mb)) { mb.started = true; any = true; Call(mb, "Start"); }
                if (!any) break;
            }
            foreach (MonoBehaviour mb in ActiveBehaviours())
                if (mb.started && Live(mb)) Call(mb, "Update");
            RunInvokes();
            RunCoroutines();
            foreach (MonoBehaviour mb in ActiveBehaviours())
                if (mb.started && Live(mb)) Call(mb, "LateUpdate");
            EndOfFrame();
        }

        internal static void EndOfFrame()
        {
            foreach (var p in pendingDestroy.ToArray())
                if (p.time <= Time.time)
                {
                    pendingDestroy.Remove(p);
                    DestroyNow(p.obj);
                }
            SceneManagement.SceneManager.FinishLoad();
        }

        /// <summary>Drops every object at once, with no callbacks: the host's clean slate.</summary>
        internal static void Clear(bool keepDontDestroy)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (keepDontDestroy && (!go.inScene || go.transform.root.gameObject.dontDestroyOnLoad)) continue;
                if (!keepDontDestroy) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; objects.Remove(go); }
                else if (go.transform.parentValue == null) DestroyNow(go);
            }
            invokes.RemoveAll(i => !i.owner);
            coroutines.RemoveAll(c => !c.owner);
            pendingDestroy.RemoveAll(p => !p.obj);
            if (!keepDontDestroy) { invokes.Clear(); coroutines.Clear(); pendingDestroy.Clear(); }
        }
    }
}
