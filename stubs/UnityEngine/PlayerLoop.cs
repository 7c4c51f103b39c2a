// Stand-in for UnityEngine (Unity 4 engine API): the player loop (host API: RunFrame, SceneBuilder, Log, Reset) and object lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public static class PlayerLoop {
        public static Action<string> SceneBuilder;
        public static readonly List<string> Log = new List<string>();
        public static event Action<string> Logged;
        public static int FrameCount { get; private set; }

        internal static bool inFrame;
        internal static double time;
        internal static float deltaTime, unscaledDeltaTime, timeScale = 1f;

        // Flat lists of live scene things; destroyed entries are dropped at the end of each frame.
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static readonly List<Animation> animations = new List<Animation>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        static string pendingLevel;

        sealed class InvokeCall {
            public MonoBehaviour target; public string name; public MethodInfo method;
            public double due; public float rate; public int frame; public bool cancelled;
        }
        struct PendingDestroy { public Object obj; public double due; public int frame; }

        public static void RunFrame(float seconds) {
            if (inFrame) throw new InvalidOperationException("PlayerLoop.RunFrame called during a frame");
            inFrame = true;
            try {
                FrameCount++;
                unscaledDeltaTime = seconds;
                deltaTime = seconds * timeScale;
                time += deltaTime;
                Input.BeginFrame();
                ProcessDestroys(true);

                MonoBehaviour[] snap = behaviours.ToArray();
                foreach (MonoBehaviour b in snap)
                    if (!b.ueStarted && !b.ueDestroyed && b.isActiveAndEnabled) { b.ueStarted = true; Message(b, b.ueMsgs.Start, null); }
                foreach (MonoBehaviour b in snap)
                    if (b.ueStarted && b.ueMsgs.Update != null && !b.ueDestroyed && b.isActiveAndEnabled) Message(b, b.ueMsgs.Update, null);

                RunInvokes();
                RunCoroutines();
                foreach (Animation a in animations.ToArray())
                    if (!a.ueDestroyed && a.isActiveAndEnabled) a.Advance(deltaTime);
                foreach (MonoBehaviour b in snap)
                    if (b.ueStarted && b.ueMsgs.LateUpdate != null && !b.ueDestroyed && b.isActiveAndEnabled) Message(b, b.ueMsgs.LateUpdate, null);
                // Physics runs here as a single step per frame, after LateUpdate, using the
                // frame's scaled delta. Unity instead steps physics in fixed-size steps before
                // Update, running zero or more of them per frame.
                Physics2D.Step(deltaTime);

                ProcessDestroys(false);
                Compact();
                if (pendingLevel != null) { string level = pendingLevel; pendingLevel = null; DoLoadLevel(level); }
            } finally {
                inFrame = false;
                Input.EndFrame();
            }
        }

        public static void SendApplicationPause(bool paused) {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.ueDestroyed && b.isActiveAndEnabled) Message(b, b.ueMsgs.OnApplicationPause, paused);
        }

        // For tests: everything goes at once, without messages.
        public static void Reset() {
            foreach (GameObject go in objects) MarkDestroyed(go);
            objects.Clear(); behaviours.Clear(); colliders.Clear(); bodies.Clear(); animations.Clear();
            coroutines.Clear(); invokes.Clear(); destroys.Clear();
            pendingLevel = null;
            time = 0; deltaTime = unscaledDeltaTime = 0; timeScale = 1f;
            FrameCount = 0;
            lock (Log) Log.Clear();
            Input.Reset();
            Application.loadedLevelName = "";
            Physics2D.Reset();
            Resources.ClearCache();
        }

        internal static void AddLog(string line) {
            lock (Log) Log.Add(line);
            Action<string> h = Logged;
            if (h != null) { try { h(line); } catch { } }
        }

        // --- calling game code: every exception is logged and the frame goes on ---
        internal static object Call(object target, MethodInfo m, object[] args) {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }
        internal static void Message(MonoBehaviour b, MessageTable.Msg msg, object arg) {
            if (msg == null) return;
            object r = Call(b, msg.method, msg.takesArg ? new[] { arg } : null);
            if (r is IEnumerator e) StartCoroutine(b, e, null);
        }
        internal static bool SendToObject(GameObject go, string name, object value) {
            bool any = false;
            foreach (Component c in go.components.ToArray()) {
                if (!(c is MonoBehaviour b) || b.ueDestroyed) continue;
                MethodInfo m = MessageTable.Pick(b.GetType(), name, value);
                if (m == null) continue;
                any = true;
                object r = Call(b, m, m.GetParameters().Length == 0 ? null : new[] { value });
                if (r is IEnumerator e) StartCoroutine(b, e, null);
            }
            return any;
        }
        internal static void SendCollisionMessage(GameObject go, Func<MessageTable, MessageTable.Msg> pick, object arg) {
            if (go.ueDestroyed) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.ueDestroyed) Message(b, pick(b.ueMsgs), arg);
        }

        // --- lifecycle ---
        internal static void Register(Component c) {
            if (c is MonoBehaviour b) behaviours.Add(b);
            else if (c is Collider2D col) colliders.Add(col);
            else if (c is Rigidbody2D rb) bodies.Add(rb);
            else if (c is Animation an) animations.Add(an);
        }

        // Puts a built (template-like) hierarchy into the scene, then Awake/OnEnable on the active ones.
        internal static void AddToScene(GameObject root) {
            MarkInScene(root);
            if (root.activeInHierarchy) Activate(root);
        }
        static void MarkInScene(GameObject go) {
            go.ueInScene = true;
            objects.Add(go);
            foreach (Component c in go.components) if (!(c is Transform)) Register(c);
            foreach (Transform ch in go.transform.children) MarkInScene(ch.gameObject);
        }

        internal static void ActivateComponent(Component c) {
            if (c is MonoBehaviour b) {
                if (!b.ueAwoken) { b.ueAwoken = true; Message(b, b.ueMsgs.Awake, null); }
                if (b.ueEnabled && !b.ueEnableCalled && !b.ueDestroyed && b.gameObject.activeInHierarchy) {
                    b.ueEnableCalled = true;
                    Message(b, b.ueMsgs.OnEnable, null);
                }
            } else if (!(c is Behaviour bh) || bh.ueEnabled) {
                c.OnEngineEnable();
            }
        }

        internal static void Activate(GameObject go) {
            foreach (Component c in go.components.ToArray()) {
                if (go.ueDestroyed || !go.activeInHierarchy) return;
                if (!c.ueDestroyed) ActivateComponent(c);
            }
            foreach (Transform ch in go.transform.children.ToArray())
                if (go.activeInHierarchy && ch.gameObject.activeSelf && !ch.gameObject.ueDestroyed) Activate(ch.gameObject);
        }

        // OnDisable on the enabled behaviours of a hierarchy going inactive; its coroutines stop.
        internal static void Deactivate(GameObject go) {
            foreach (Component c in go.components.ToArray()) {
                if (!(c is MonoBehaviour b)) continue;
                StopCoroutines(b, x => true);
                if (b.ueEnableCalled) { b.ueEnableCalled = false; Message(b, b.ueMsgs.OnDisable, null); }
            }
            foreach (Transform ch in go.transform.children.ToArray())
                if (ch.gameObject.activeSelf) Deactivate(ch.gameObject);
        }

        internal static void EnabledChanged(Behaviour bh, bool value) {
            if (!(bh is MonoBehaviour b)) { if (value) bh.OnEngineEnable(); return; }
            if (!b.ueAwoken) return;
            if (value && !b.ueEnableCalled) { b.ueEnableCalled = true; Message(b, b.ueMsgs.OnEnable, null); }
            else if (!value && b.ueEnableCalled) { b.ueEnableCalled = false; Message(b, b.ueMsgs.OnDisable, null); }
        }

        // --- destroy ---
        internal static void QueueDestroy(Object obj, float delay) {
            if (obj is null || obj.ueDestroyed) return;
            destroys.Add(new PendingDestroy { obj = obj, due = time + delay, frame = delay > 0 ? int.MaxValue : FrameCount });
        }
        // At the end of a frame: the zero-delay ones and those due; at the start: those queued outside a frame.
        static void ProcessDestroys(bool startOfFrame) {
            if (destroys.Count == 0) return;
            PendingDestroy[] list = destroys.ToArray();
            destroys.Clear();
            foreach (PendingDestroy d in list) {
                bool now = startOfFrame ? d.frame < FrameCount : (d.frame != int.MaxValue || time + 1e-6 >= d.due);
                if (now) DestroyNow(d.obj);
                else if (!d.obj.ueDestroyed) destroys.Add(d);
            }
        }

        internal static void DestroyNow(Object obj) {
            if (obj is null || obj.ueDestroyed) return;
            if (obj is GameObject go) {
                if (go.ueInScene && go.activeInHierarchy) Deactivate(go);
                CallOnDestroy(go);
                go.transform.AttachRaw(null);
                MarkDestroyed(go);
            } else if (obj is Transform) {
                Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
            } else if (obj is Component c) {
                if (c is MonoBehaviour b) {
                    StopCoroutines(b, x => true);
                    CancelInvokes(b, null);
                    if (b.ueEnableCalled) { b.ueEnableCalled = false; Message(b, b.ueMsgs.OnDisable, null); }
                    if (b.ueAwoken) Message(b, b.ueMsgs.OnDestroy, null);
                }
                c.ueDestroyed = true;
                c.gameObject?.components.Remove(c);
            } else {
                obj.ueDestroyed = true;
            }
        }
        static void CallOnDestroy(GameObject go) {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && b.ueAwoken && !b.ueDestroyed) Message(b, b.ueMsgs.OnDestroy, null);
            foreach (Transform ch in go.transform.children.ToArray()) CallOnDestroy(ch.gameObject);
        }
        static void MarkDestroyed(GameObject go) {
            go.ueDestroyed = true;
            foreach (Component c in go.components) {
                c.ueDestroyed = true;
                if (c is MonoBehaviour b) { StopCoroutines(b, x => true); CancelInvokes(b, null); }
            }
            foreach (Transform ch in go.transform.children) MarkDestroyed(ch.gameObject);
        }
        static void Compact() {
            objects.RemoveAll(o => o.ueDestroyed);
            behaviours.RemoveAll(o => o.ueDestroyed);
            colliders.RemoveAll(o => o.ueDestroyed);
            bodies.RemoveAll(o => o.ueDestroyed);
            animations.RemoveAll(o => o.ueDestroyed);
        }

        // --- levels ---
        internal static void LoadLevel(string name) {
            // As Unity: the level is loaded at the end of the frame (the next one, when a host call comes between frames).
            pendingLevel = name;
        }
        static void DoLoadLevel(string name) {
            foreach (GameObject go in objects.ToArray())
                if (!go.ueDestroyed && go.transform.parent is null && !go.dontDestroyOnLoad) DestroyNow(go);
            Compact();
            Application.loadedLevelName = name;
            if (SceneBuilder == null) { Debug.LogWarning("Application.LoadLevel(\"" + name + "\"): no PlayerLoop.SceneBuilder"); return; }
            try { SceneBuilder(name); } catch (Exception e) { Debug.LogException(e); }
        }

        // --- coroutines ---
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
            if (routine == null) return null;
            if (owner.ueDestroyed || (owner.gameObject.ueInScene && !owner.gameObject.activeInHierarchy)) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which) {
            foreach (Coroutine c in coroutines)
                if (!c.done && ReferenceEquals(c.owner, owner) && which(c)) c.done = true;
        }
        static void RunCoroutines() {
            foreach (Coroutine c in coroutines.ToArray()) {
                if (c.done) continue;
                if (c.owner.ueDestroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.Ready()) { c.Step(); if (c.done) ResumeWaiters(c); }
            }
            coroutines.RemoveAll(c => c.done);
        }
        // A coroutine waiting on one that just ended goes on in the same frame.
        static void ResumeWaiters(Coroutine finished) {
            foreach (Coroutine w in coroutines.ToArray())
                if (!w.done && ReferenceEquals(w.waitOn, finished)) { w.Step(); if (w.done) ResumeWaiters(w); }
        }

        // --- Invoke (scaled time; keeps running on disabled behaviours, stops with the object) ---
        internal static void AddInvoke(MonoBehaviour target, string name, float delay, float rate) {
            MethodInfo m = MessageTable.Pick(target.GetType(), name, null);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called."); return; }
            invokes.Add(new InvokeCall { target = target, name = name, method = m, due = time + delay, rate = rate, frame = FrameCount });
        }
        internal static void CancelInvokes(MonoBehaviour target, string name) {
            foreach (InvokeCall i in invokes)
                if (ReferenceEquals(i.target, target) && (name == null || i.name == name)) i.cancelled = true;
        }
        static void RunInvokes() {
            foreach (InvokeCall i in invokes.ToArray()) {
                if (i.cancelled || i.target.ueDestroyed) { i.cancelled = true; continue; }
                if (i.frame >= FrameCount || time + 1e-6 < i.due) continue;
                if (i.rate < 0) i.cancelled = true;
                else { i.due += i.rate; i.frame = FrameCount; }
                object r = Call(i.target, i.method, null);
                if (r is IEnumerator e && !i.target.ueDestroyed) StartCoroutine(i.target, e, null);
            }
            invokes.RemoveAll(i => i.cancelled);
        }
    }
}
