// Stand-in for DOTween (Demigiant): Tween, Tweener, TweenerCore, the getter/setter delegates and the option structs.
using System;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening {
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    // A running tween. It is advanced by the hidden runner (DOTween.Step) with scaled time.
    // The chained settings are instance methods (GAPS N1: two files chain them without the using).
    public abstract class Tween {
        internal object id;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;                 // -1 = infinite
        internal LoopType loopType = LoopType.Restart;
        internal float delay;
        internal float duration;
        internal TweenCallback onComplete;
        internal Action startup;                // reads the getter when the tween starts (after its delay)
        internal Action<float> apply;           // sets the value for a lerp parameter (may exceed 1 for Incremental)
        internal bool started;
        internal bool killed;
        float delayDone;
        float elapsed;
        int loop;

        public Tween SetEase(Ease ease) { this.ease = ease; return this; }
        public Tween SetLoops(int loops) { this.loops = loops < 0 ? -1 : Math.Max(loops, 1); return this; }
        public Tween SetLoops(int loops, LoopType loopType) { SetLoops(loops); this.loopType = loopType; return this; }
        public Tween SetDelay(float delay) { this.delay = delay; return this; }
        public Tween SetId(object id) { this.id = id; return this; }
        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }

        // Kill now; with complete, jump to the end first and call OnComplete.
        public void Kill(bool complete = false) {
            if (killed) return;
            if (complete) Complete();
            else killed = true;
        }

        public void Complete() {
            if (killed) return;
            if (!started) {
                started = true;
                if (!Run(startup)) return;
            }
            Finish();
        }

        internal void Advance(float dt) {
            if (killed) return;
            if (delayDone < delay) {
                delayDone += dt;
                if (delayDone < delay) return;
                dt = delayDone - delay;
                delayDone = delay;
            }
            if (!started) {
                started = true;
                if (!Run(startup)) return;
            }
            elapsed += dt;
            if (duration <= 0f) { Finish(); return; }
            while (elapsed >= duration) {
                if (loops >= 0 && loop >= loops - 1) { Finish(); return; }
                elapsed -= duration;
                loop++;
            }
            Set(loop, elapsed / duration);
        }

        void Finish() {
            int last = loops < 0 ? loop : loops - 1;
            if (!Set(last, 1f)) return;
            killed = true;
            if (onComplete != null) Run(() => onComplete());
        }

        bool Set(int l, float t) {
            if (loopType == LoopType.Yoyo && l % 2 == 1) t = 1f - t;
            float e = Easing.Evaluate(ease, t);
            float p = loopType == LoopType.Incremental ? l + e : e;
            return Run(() => apply(p));
        }

        // Setter and callbacks run guarded, as in DOTween's default safe mode: a failure (e.g. the
        // object driven went with its scene) kills this tween only, with a warning.
        bool Run(Action action) {
            if (action == null) return true;
            try {
                action();
                return true;
            } catch (Exception e) {
                Debug.LogWarning("DOTween safe mode: a tween was killed after " + e.GetType().Name + ": " + e.Message);
                killed = true;
                return false;
            }
        }
    }

    public abstract class Tweener : Tween { }
}

namespace DG.Tweening.Core {
    public delegate T DOGetter<T>();
    public delegate void DOSetter<T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct {
        internal TweenerCore(float duration) { this.duration = duration; }

        public new TweenerCore<T1, T2, TPlugOptions> SetEase(Ease ease) { base.SetEase(ease); return this; }
        public new TweenerCore<T1, T2, TPlugOptions> SetLoops(int loops) { base.SetLoops(loops); return this; }
        public new TweenerCore<T1, T2, TPlugOptions> SetLoops(int loops, LoopType loopType) { base.SetLoops(loops, loopType); return this; }
        public new TweenerCore<T1, T2, TPlugOptions> SetDelay(float delay) { base.SetDelay(delay); return this; }
        public new TweenerCore<T1, T2, TPlugOptions> SetId(object id) { base.SetId(id); return this; }
        public new TweenerCore<T1, T2, TPlugOptions> OnComplete(TweenCallback action) { base.OnComplete(action); return this; }
        public TweenerCore<T1, T2, TPlugOptions> Play() { return this; }   // tweens start on creation (autoPlay)

        // Quaternion tweens: the shortest-route flag only changes the turning direction; euler
        // angles are always interpolated as given (0 -> 360 is a full turn).
        public TweenerCore<T1, T2, TPlugOptions> SetOptions(bool useShortest360Route = true) { return this; }
    }
}

namespace DG.Tweening.Plugins.Options {
    public struct NoOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
    public struct Vector3ArrayOptions { }
}
