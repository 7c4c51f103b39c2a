// Stand-in for UnityEngine (Unity 4 engine API): MonoBehaviour (coroutines, Invoke), yield instructions, message lookup.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class MonoBehaviour : Behaviour {
        internal bool ueAwoken, ueEnableCalled, ueStarted;
        internal MessageTable ueMsgs;

        public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value) {
            MethodInfo m = MessageTable.Pick(GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object r = PlayerLoop.Call(this, m, m.GetParameters().Length == 0 ? null : new[] { value });
            return r is IEnumerator e ? PlayerLoop.StartCoroutine(this, e, methodName) : null;
        }
        public void StopCoroutine(string methodName) { PlayerLoop.StopCoroutines(this, c => c.methodName == methodName); }
        public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke(string methodName) { PlayerLoop.CancelInvokes(this, methodName); }

    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class AsyncOperation : YieldInstruction {
        /// <summary>
        /// In this stub isDone is always true, so a yielded AsyncOperation only holds the coroutine
        /// until the next frame, while in Unity it stays false until the operation has finished.
        /// </summary>
        public bool isDone { get; } = true;
    }

    // A running coroutine: a stack of iterators (a yielded IEnumerator runs nested) and what it waits for.
    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int waitFrame;         // resumes only in a later frame than this
        internal double waitUntil = -1; // scaled time, for WaitForSeconds
        internal object waitOn;         // Coroutine, WWW or AsyncOperation

        internal bool Ready() {
            if (waitOn is Coroutine c) return c.done;
            if (waitOn is WWW w) return w.isDone;
            if (waitOn is AsyncOperation op) return op.isDone && PlayerLoop.FrameCount > waitFrame;
            if (PlayerLoop.FrameCount <= waitFrame) return false;
            return waitUntil < 0 || PlayerLoop.time + 1e-6 >= waitUntil;
        }

        internal void Step() {
            waitOn = null;
            waitUntil = -1;
            while (!done) {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { done = true; Debug.LogException(e); return; }
                if (done) return;   // stopped from inside (deactivated, destroyed, StopCoroutine)
                if (!more) {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;
                }
                object y = top.Current;
                waitFrame = PlayerLoop.FrameCount;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is Coroutine co) { if (co.done) continue; waitOn = co; return; }
                if (y is WaitForSeconds ws) { waitUntil = PlayerLoop.time + ws.seconds; return; }
                if (y is WWW || y is AsyncOperation) waitOn = y;
                return;  // null and anything else: next frame
            }
        }
    }

    // Per-type cache of the engine messages a behaviour defines (public or private, inherited too).
    internal sealed class MessageTable {
        internal sealed class Msg {
            public MethodInfo method;
            public bool takesArg;
        }
        public Msg Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause,
            OnTriggerEnter2D, OnTriggerExit2D, OnCollisionEnter2D;

        static readonly Dictionary<Type, MessageTable> tables = new Dictionary<Type, MessageTable>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MessageTable For(Type t) {
            lock (tables) {
                if (tables.TryGetValue(t, out MessageTable m)) return m;
                m = new MessageTable {
                    Awake = Find(t, "Awake", null), OnEnable = Find(t, "OnEnable", null), Start = Find(t, "Start", null),
                    Update = Find(t, "Update", null), LateUpdate = Find(t, "LateUpdate", null),
                    OnDisable = Find(t, "OnDisable", null), OnDestroy = Find(t, "OnDestroy", null),
                    OnApplicationPause = Find(t, "OnApplicationPause", typeof(bool)),
                    OnTriggerEnter2D = Find(t, "OnTriggerEnter2D", typeof(Collider2D)),
                    OnTriggerExit2D = Find(t, "OnTriggerExit2D", typeof(Collider2D)),
                    OnCollisionEnter2D = Find(t, "OnCollisionEnter2D", typeof(Collision2D)),
                };
                return tables[t] = m;
            }
        }

        // A message method takes no argument, or (when argType is given) one argument of that type.
        static Msg Find(Type t, string name, Type argType) {
            foreach (MethodInfo m in Methods(t, name)) {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0 || (argType != null && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType)))
                    return new Msg { method = m, takesArg = ps.Length == 1 };
            }
            return null;
        }

        // All non-generic instance methods of that name, most derived first.
        internal static MethodInfo[] Methods(Type t, string name) {
            lock (methods) {
                if (methods.TryGetValue((t, name), out MethodInfo[] r)) return r;
                var list = new List<MethodInfo>();
                for (Type k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType)
                    foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !m.IsGenericMethodDefinition) list.Add(m);
                return methods[(t, name)] = list.ToArray();
            }
        }

        // The method a SendMessage/Invoke/StartCoroutine by name calls: one taking the value, else one taking nothing.
        internal static MethodInfo Pick(Type t, string name, object value) {
            MethodInfo none = null;
            foreach (MethodInfo m in Methods(t, name)) {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (none == null) none = m; continue; }
                if (value != null && ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value)) return m;
            }
            return none;
        }
    }
}
