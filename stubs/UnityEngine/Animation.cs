// Stand-in for UnityEngine (Unity 4 engine API): legacy Animation, AnimationClip, AnimationState, AnimationEvent.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public sealed class AnimationEvent {
        public float time;
        public string functionName = "";
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
        // Prefab JSON writes the name as "function".
        public string function { get { return functionName; } set { functionName = value; } }
    }

    /// <summary>
    /// The stub clip holds only a length, a loop flag and events and has no curves, so playing it
    /// moves no properties; only its time and events advance.
    /// </summary>
    public sealed class AnimationClip : Object {
        public float length;
        public bool loop;
        public List<AnimationEvent> events = new List<AnimationEvent>();
    }

    /// <summary>
    /// Holds only clip, speed and time, with no weight, wrapMode, enabled or normalizedTime as
    /// Unity's AnimationState has.
    /// </summary>
    public sealed class AnimationState {
        internal bool playing, fresh;
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
    }

    // Named clips advanced with scaled time * speed; events crossed are sent with SendMessage to the
    // object; a clip that does not loop stops at its end.
    public sealed class Animation : Behaviour {
        public List<AnimationClip> clips = new List<AnimationClip>();
        public AnimationClip clip;
        public bool playAutomatically = true;
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        int generation;

        AnimationState State(string name) {
            if (name == null) return null;
            if (states.TryGetValue(name, out AnimationState s)) return s;
            AnimationClip c = GetClip(name);
            if (c is null) return null;
            return states[name] = new AnimationState { clip = c };
        }
        public AnimationState this[string name] { get { return State(name); } }
        public AnimationClip GetClip(string name) {
            foreach (AnimationClip c in clips) if (!(c is null) && c.name == name) return c;
            return !(clip is null) && clip.name == name ? clip : null;
        }

        public bool IsPlaying(string name) { return states.TryGetValue(name, out AnimationState s) && s.playing; }

        // Stops the others; a clip already playing goes on from where it is.
        public bool Play(string animation) {
            AnimationState st = State(animation);
            if (st == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (AnimationState s in states.Values) if (s != st) s.playing = false;
            if (!st.playing) { st.playing = true; st.fresh = true; st.time = 0f; }
            generation++;
            return true;
        }
        public void Stop() { foreach (AnimationState s in states.Values) { s.playing = false; s.time = 0f; } generation++; }

        internal override void OnEngineEnable() { if (playAutomatically && !(clip is null)) Play(clip.name); }

        internal void Advance(float dt) {
            foreach (AnimationState st in new List<AnimationState>(states.Values))
                if (st.playing) Run(st, dt);
        }

        void Run(AnimationState st, float dt) {
            float len = st.clip.length, t0 = st.time, t1 = t0 + dt * st.speed;
            bool inclusive = st.fresh;
            st.fresh = false;
            if (t1 <= t0 && !inclusive) return;
            if (len <= 0f) {
                Fire(st, t0, t1, inclusive);
                if (!st.clip.loop) { st.playing = false; st.time = 0f; }
                return;
            }
            for (int guard = 0; guard < 1000; guard++) {
                bool atEnd = t1 >= len;
                st.time = atEnd ? len : t1;
                int gen = generation;
                if (!Fire(st, t0, atEnd ? len : t1, inclusive) || gen != generation || !st.playing) return;
                if (!atEnd) return;
                if (!st.clip.loop) { st.playing = false; st.time = 0f; return; }
                t1 -= len; t0 = 0f; inclusive = true;
                st.time = t1;
                if (t1 <= 0f) return;
            }
        }

        // Sends the events in (from, to] ([from, to] when inclusive); false if the object went away.
        bool Fire(AnimationState st, float from, float to, bool inclusive) {
            List<AnimationEvent> evs = st.clip.events;
            if (evs == null || evs.Count == 0) return true;
            var sorted = new List<AnimationEvent>(evs);
            sorted.Sort((a, b) => a.time.CompareTo(b.time));
            int gen = generation;
            foreach (AnimationEvent e in sorted) {
                if (!(inclusive ? e.time >= from : e.time > from) || e.time > to) continue;
                Send(e);
                if (ueDestroyed || !ueGo.activeInHierarchy || gen != generation || !st.playing) return false;
            }
            return true;
        }

        // The argument follows the receiver's parameter type, as Unity's animation events do.
        void Send(AnimationEvent e) {
            bool any = false;
            foreach (Component c in ueGo.components.ToArray()) {
                if (!(c is MonoBehaviour b) || b.ueDestroyed) continue;
                foreach (MethodInfo m in MessageTable.Methods(b.GetType(), e.functionName)) {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length > 1) continue;
                    object[] args = null;
                    if (ps.Length == 1) {
                        Type pt = ps[0].ParameterType;
                        if (pt == typeof(string)) args = new object[] { e.stringParameter };
                        else if (pt == typeof(float)) args = new object[] { e.floatParameter };
                        else if (pt == typeof(int)) args = new object[] { e.intParameter };
                        else if (pt == typeof(AnimationEvent)) args = new object[] { e };
                        else if (typeof(Object).IsAssignableFrom(pt)) args = new object[] { e.objectReferenceParameter };
                        else continue;
                    }
                    any = true;
                    object r = PlayerLoop.Call(b, m, args);
                    if (r is System.Collections.IEnumerator en) PlayerLoop.StartCoroutine(b, en, null);
                    break;
                }
            }
            if (!any) Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver! (on " + ueGo.name + ")");
        }
    }
}
