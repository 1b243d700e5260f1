// Stand-in for the Unity engine (UnityEngine): plain working replacement, not Unity's code.
// The frame loop: lifecycle messages found by name, coroutines, invokes, destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static bool InFixed;
        static readonly List<Behaviour> s_live = new List<Behaviour>();
        static readonly List<Coroutine> s_routines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string name, float due)> s_invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float due)> s_doomed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> s_methods = new Dictionary<(Type, string, bool), MethodInfo>();

        /// <summary>
        /// The message method of the most derived class declaring it, any visibility; with allowArg
        /// a one-parameter overload is preferred, else only a parameterless one is taken.
        /// </summary>
        internal static MethodInfo FindMethod(Type type, string name, bool allowArg)
        {
            if (s_methods.TryGetValue((type, name, allowArg), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public |
                                                      BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0 && found == null) found = m;
                    else if (n == 1 && allowArg)
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_methods[(type, name, allowArg)] = found;
            return found;
        }

        // Runs a message; an exception is logged as Unity does, and an IEnumerator result runs as a coroutine.
        static void Run(Object target, MethodInfo m, object arg)
        {
            try
            {
                object r = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                // Any message that returns an IEnumerator starts a coroutine here, Awake and
                // Update included, whereas Unity runs only some messages, such as Start, as
                // coroutines.
                if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
            }
            catch (ArgumentException ex)
            {
                Debug.LogException(ex);
            }
        }

        internal static void Call(Behaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, false);
            if (m != null) Run(b, m, null);
        }

        internal static void AwakeAndEnable(Behaviour b)
        {
            if (!b.m_awoken)
            {
                b.m_awoken = true;
                s_live.Add(b);
                Call(b, "Awake");
            }
            if (b.m_destroyed || !b.enabled || b.m_onEnabled || !b.gameObject.activeInHierarchy) return;
            b.m_onEnabled = true;
            Call(b, "OnEnable");
        }

        /// <summary>Awake and OnEnable through a subtree that became active.</summary>
        internal static void Activate(GameObject go)
        {
            if (go.m_destroyed || go.m_inert || !go.activeInHierarchy) return;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is Behaviour b && !b.m_destroyed) AwakeAndEnable(b);
            }
            foreach (Transform child in go.transform.m_children.ToArray()) Activate(child.gameObject);
        }

        /// <summary>OnDisable through a subtree that became inactive; its coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is Behaviour b)) continue;
                if (b is MonoBehaviour mb) StopCoroutines(mb, null);
                Disable(b);
            }
            foreach (Transform child in go.transform.m_children.ToArray()) Deactivate(child.gameObject);
        }

        /// <summary>After go's own active state or its parent changed: Activate or Deactivate as it turned.</summary>
        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (go.m_inert || go.m_destroyed) return;
            bool now = go.activeInHierarchy;
            if (now && !was) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.m_onEnabled) return;
            b.m_onEnabled = false;
            Call(b, "OnDisable");
        }

        /// <summary>A hidden object kept across scenes, holding a runner of the engine's own.</summary>
        internal static T HiddenRunner<T>(string name) where T : MonoBehaviour
        {
            var go = new GameObject(name);
            go.hideFlags = HideFlags.HideAndDontSave;
            Object.DontDestroyOnLoad(go);
            return go.AddComponent<T>();
        }

        internal static void Broadcast(string name, object arg)
        {
            foreach (Behaviour b in s_live.ToArray())
            {
                if (b.m_destroyed || !b.gameObject.activeInHierarchy) continue;
                MethodInfo m = FindMethod(b.GetType(), name, true);
                if (m != null) Run(b, m, arg);
            }
        }

        internal static void SendMessage(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                MethodInfo m = FindMethod(c.GetType(), name, true);
                if (m == null) continue;
                received = true;
                Run(c, m, value);
            }
            if (!received)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- destroying

        internal static void QueueDestroy(Object obj, float t) => s_doomed.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
                    break;
                case Component c:
                    if (c is Behaviour b) TearDown(b);
                    c.m_destroyed = true;
                    c.gameObject.m_components.Remove(c);
                    break;
                default:
                    obj.m_destroyed = true;
                    break;
            }
        }

        static void TearDown(Behaviour b)
        {
            Disable(b);
            if (b.m_awoken)
            {
                b.m_awoken = false;
                Call(b, "OnDestroy");
            }
            s_live.Remove(b);
            if (b is MonoBehaviour mb)
            {
                StopCoroutines(mb, null);
                CancelInvoke(mb, null);
            }
        }

        static void DestroyObject(GameObject go)
        {
            if (go.m_dying) return;
            var all = new List<GameObject>();
            CollectTree(go, all);
            foreach (GameObject g in all) g.m_dying = true;
            foreach (GameObject g in all)
                foreach (Component c in g.m_components.ToArray())
                    if (c is Behaviour b) Disable(b);
            foreach (GameObject g in all)
                foreach (Component c in g.m_components.ToArray())
                    if (c is Behaviour b) TearDown(b);
            Transform t = go.transform;
            if (t.m_parent != null) t.m_parent.m_children.Remove(t);
            else Roots.Remove(go);
            foreach (GameObject g in all)
            {
                g.m_destroyed = true;
                foreach (Component c in g.m_components) c.m_destroyed = true;
            }
        }

        static void CollectTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.m_children) CollectTree(child.gameObject, all);
        }

        // ---- coroutines and invokes

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_destroyed || owner.gameObject.m_inert || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            s_routines.Add(co);
            Advance(co);
            return co;
        }

        // Runs a coroutine to its next yield; a nested IEnumerator (or CustomYieldInstruction) runs inside it.
        static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(co);
                    return;
                }
                if (co.m_done) return;
                if (!more)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) StopCoroutine(co);
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.m_stack.Push(nested);
                    continue;
                }
                co.m_wait = y;
                co.m_frame = Time.frameCount;
                co.m_until = y is WaitForSeconds w ? Time.time + w.m_seconds : 0;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.m_wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= co.m_frame) return false;
            switch (co.m_wait)
            {
                case WaitForSeconds _: return Time.time >= co.m_until;
                case Coroutine c: return c.m_done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_routines.ToArray())
            {
                if (co.m_done) continue;
                if (co.m_owner.m_destroyed || !co.m_owner.gameObject.activeInHierarchy) StopCoroutine(co);
                else if (Ready(co, endOfFrame)) Advance(co);
            }
        }

        internal static void StopCoroutine(Coroutine co)
        {
            co.m_done = true;
            s_routines.Remove(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_routines.ToArray())
                if (ReferenceEquals(co.m_owner, owner) && (routine == null || co.m_root == routine)) StopCoroutine(co);
        }

        internal static void Invoke(MonoBehaviour owner, string name, float time) => s_invokes.Add((owner, name, Time.time + time));

        internal static void CancelInvoke(MonoBehaviour owner, string name) =>
            s_invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (name == null || i.name == name));

        static void RunInvokes()
        {
            foreach (var inv in s_invokes.ToArray())
            {
                if (inv.due > Time.time || !s_invokes.Remove(inv) || inv.owner.m_destroyed) continue;
                MethodInfo m = FindMethod(inv.owner.GetType(), inv.name, false);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.name + " couldn't be called.");
                else
                    Run(inv.owner, m, null);
            }
        }

        // ---- the frame

        static void RunStarts()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (Behaviour b in s_live.ToArray())
                {
                    if (b.m_started || !b.m_onEnabled || b.m_destroyed) continue;
                    b.m_started = true;
                    any = true;
                    Call(b, "Start");
                }
            }
        }

        static void Pass(string name)
        {
            foreach (Behaviour b in s_live.ToArray())
                if (b.m_started && b.m_onEnabled && !b.m_destroyed) Call(b, name);
        }

        internal static void Step(float dt)
        {
            Time.s_frameCount++;
            Time.s_deltaTime = dt;
            Time.s_time += dt;
            RunStarts();
            // Every fixed step that the elapsed time covers runs in this frame, with no cap like
            // Unity's Time.maximumDeltaTime, so one large dt can run FixedUpdate many times.
            while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time + 1e-6)
            {
                Time.s_fixedTime += Time.fixedDeltaTime;
                InFixed = true;
                try
                {
                    Pass("FixedUpdate");
                }
                finally
                {
                    InFixed = false;
                }
            }
            Pass("Update");
            RunRoutines(false);
            RunInvokes();
            Pass("LateUpdate");
            RunRoutines(true);
            for (int i = 0; i < s_doomed.Count;)
            {
                var (obj, due) = s_doomed[i];
                if (due > Time.time)
                {
                    i++;
                    continue;
                }
                s_doomed.RemoveAt(i);
                DestroyNow(obj);
            }
            SceneManager.RunLoads();
        }

        /// <summary>Destroys every object (OnDisable, OnDestroy) and forgets all frame state.</summary>
        internal static void Reset()
        {
            for (int i = 0; i < 10 && Roots.Count > 0; i++)
                foreach (GameObject go in Roots.ToArray()) DestroyNow(go);
            foreach (Coroutine co in s_routines) co.m_done = true;
            Roots.Clear();
            s_live.Clear();
            s_routines.Clear();
            s_invokes.Clear();
            s_doomed.Clear();
            InFixed = false;
            Time.s_frameCount = 0;
            Time.s_deltaTime = 0;
            Time.s_time = Time.s_fixedTime = 0;
            Time.fixedDeltaTime = 0.02f;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal int m_frame;
        internal float m_until;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_root = routine;
            m_stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Waits while keepWaiting is true; runs as a nested enumerator of the coroutine.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }

        public override bool keepWaiting => !m_predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal AsyncOperation() { }

        /// <summary>
        /// Only isDone is kept, whereas Unity's AsyncOperation also has progress, priority,
        /// allowSceneActivation and a completed event.
        /// </summary>
        public bool isDone { get; internal set; }
    }
}
