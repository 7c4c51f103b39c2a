// Stand-in for Spine runtime (Esoteric Software, spine-csharp 2.x): AnimationState, TrackEntry, Event, EventData.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine {
    public class EventData {
        public string Name { get; private set; }

        public EventData(string name) {
            Name = name;
        }

        public override string ToString() {
            return Name;
        }
    }

    public class Event {
        public EventData Data { get; private set; }

        public Event(EventData data) {
            Data = data;
        }
    }

    /// <summary>One animation as the placeholder table describes it: a length, a loop flag, timed events.</summary>
    public class SpineAnimation {
        public readonly string Name;
        public readonly float Duration;
        public readonly bool Loop;
        public readonly List<KeyValuePair<float, EventData>> Events = new List<KeyValuePair<float, EventData>>();

        public SpineAnimation(string name, float duration, bool loop) {
            Name = name;
            Duration = duration;
            Loop = loop;
        }
    }

    /// <summary>An animation playing (or queued) on a track.</summary>
    public class TrackEntry {
        public SpineAnimation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        public float Delay { get; internal set; }
        internal float elapsed;
        internal bool started;
    }

    /// <summary>
    /// Plays one animation at a time: Update advances it, raises each event whose time is crossed
    /// through Event, loops, or moves on to the next AddAnimation entry. ToString is the current
    /// animation's name ("" when none).
    /// </summary>
    public class AnimationState {
        public delegate void EventDelegate(AnimationState state, int trackIndex, Spine.Event e);

        public event EventDelegate Event;

        internal readonly SkeletonAnimation owner;
        private TrackEntry current;
        private readonly List<TrackEntry> queue = new List<TrackEntry>();

        internal AnimationState(SkeletonAnimation owner) {
            this.owner = owner;
        }

        private SpineAnimation Find(string name) {
            SkeletonDataAsset asset = owner.skeleton.Data;
            return asset != null ? asset.FindAnimation(name) : SkeletonDataAsset.Unknown(name);
        }

        /// <summary>Starts the animation from time 0 and drops anything queued.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) {
            queue.Clear();
            current = NewEntry(trackIndex, animationName, loop, 0);
            return current;
        }

        /// <summary>Queues an animation: delay &lt;= 0 starts it when the one before ends (plus delay),
        /// a positive delay that many seconds after the one before started.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) {
            TrackEntry entry = NewEntry(trackIndex, animationName, loop, delay);
            if (current == null)
                current = entry;
            else
                queue.Add(entry);
            return entry;
        }

        public void ClearTrack(int trackIndex) {
            ClearTracks();
        }

        public void ClearTracks() {
            current = null;
            queue.Clear();
        }

        private TrackEntry NewEntry(int trackIndex, string animationName, bool loop, float delay) {
            TrackEntry entry = new TrackEntry();
            entry.Animation = Find(animationName);
            entry.TrackIndex = trackIndex;
            entry.Loop = loop || entry.Animation.Loop;
            entry.Delay = delay;
            return entry;
        }

        private static float StartTime(TrackEntry before, TrackEntry next) {
            return next.Delay > 0 ? next.Delay : Math.Max(0, before.Animation.Duration + next.Delay);
        }

        public void Update(float delta) {
            for (int guard = 0; guard < 64 && current != null; guard++) {
                TrackEntry e = current;
                float from = e.started ? e.elapsed : -1f;
                e.started = true;
                float to = e.elapsed + Math.Max(0, delta);
                TrackEntry next = queue.Count > 0 ? queue[0] : null;
                if (next != null && to >= StartTime(e, next)) {
                    float at = StartTime(e, next);
                    Fire(e, from, at);
                    if (current != e)
                        return;
                    queue.RemoveAt(0);
                    delta = to - Math.Max(at, e.elapsed);
                    current = next;
                    continue;
                }
                if (!e.Loop)
                    to = Math.Min(to, e.Animation.Duration);
                Fire(e, from, to);
                if (current == e)
                    e.elapsed = to;
                return;
            }
        }

        // Raises the events of e whose time lies in (from, to], counted from e's start (loops unrolled).
        private void Fire(TrackEntry e, float from, float to) {
            List<KeyValuePair<float, EventData>> events = e.Animation.Events;
            if (events.Count == 0 || to <= from)
                return;
            float len = Math.Max(e.Animation.Duration, 0.001f);
            int first = e.Loop && from > 0 ? (int)Math.Floor(from / len) : 0;
            int last = e.Loop ? Math.Min((int)Math.Floor(to / len), first + 100) : 0;
            for (int k = first; k <= last; k++) {
                foreach (KeyValuePair<float, EventData> ev in events) {
                    float t = k * len + ev.Key;
                    if (t <= from || t > to)
                        continue;
                    Raise(e, new Spine.Event(ev.Value));
                    if (current != e)
                        return;
                }
            }
        }

        private void Raise(TrackEntry e, Spine.Event ev) {
            EventDelegate handlers = Event;
            if (handlers == null)
                return;
            foreach (EventDelegate handler in handlers.GetInvocationList()) {
                try {
                    handler(this, e.TrackIndex, ev);
                } catch (Exception ex) {
                    Debug.LogException(ex);
                }
            }
        }

        public override string ToString() {
            return current == null ? "" : current.Animation.Name;
        }
    }
}
