// Stand-in for DOTween (Demigiant): DOTween.To/Shake/Kill, Ease and the hidden runner that advances tweens each frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening {
    /// <summary>
    /// Only these nineteen eases are defined in this stub; DOTween's Ease also has Unset, the Circ,
    /// Elastic, Back and Flash families and more, so the enum's underlying numbers differ as well.
    /// </summary>
    public enum Ease {
        Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InExpo, OutExpo, InOutExpo, InBounce, OutBounce, InOutBounce
    }

    public static class DOTween {
        static DOTweenComponent runner;

        // The runner lives on a hidden "[DOTween]" object kept across scene loads. If that object was
        // destroyed (e.g. by a test reset), a new one starts with an empty tween list.
        static DOTweenComponent Runner {
            get {
                if (runner == null) {
                    GameObject go = new GameObject("[DOTween]");
                    runner = go.AddComponent<DOTweenComponent>();
                    UnityEngine.Object.DontDestroyOnLoad(go);
                }
                return runner;
            }
        }

        static List<Tween> Live { get { return runner == null ? null : runner.tweens; } }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) {
            var t = new TweenerCore<int, int, NoOptions>(duration);
            int s = 0;
            t.startup = () => s = getter();
            t.apply = p => setter((int)Math.Round(s + (endValue - s) * (double)p));
            return Add(t);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(duration);
            Vector3 s = default(Vector3);
            t.startup = () => s = getter();
            t.apply = p => setter(Lerp(s, endValue, p));
            return Add(t);
        }

        // The end is given as euler angles; the start is the getter's eulerAngles.
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> To(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration) {
            var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(duration);
            Vector3 s = default(Vector3);
            t.startup = () => s = getter().eulerAngles;
            t.apply = p => setter(Quaternion.Euler(Lerp(s, endValue, p)));
            return Add(t);
        }

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) {
            var t = new TweenerCore<Color, Color, ColorOptions>(duration);
            Color s = default(Color);
            t.startup = () => s = getter();
            t.apply = p => setter(new Color(s.r + (endValue.r - s.r) * p, s.g + (endValue.g - s.g) * p,
                s.b + (endValue.b - s.b) * p, s.a + (endValue.a - s.a) * p));
            return Add(t);
        }

        // Random offsets around the start value, shrinking to nothing: vibrato shakes per second, each
        // turning about 180 degrees +- randomness from the last; back at the start at the end.
        public static TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter,
                float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool ignoreZAxis = true) {
            var t = new TweenerCore<Vector3, Vector3[], Vector3ArrayOptions>(duration);
            t.ease = Ease.Linear;
            Vector3[] points = null;
            t.startup = () => points = ShakePoints(getter(), duration, strength, vibrato, randomness, ignoreZAxis);
            t.apply = p => {
                int n = points.Length - 1;
                float f = Mathf.Clamp01(p) * n;
                int i = Math.Min((int)f, n - 1);
                setter(Lerp(points[i], points[i + 1], f - i));
            };
            return Add(t);
        }

        static Vector3[] ShakePoints(Vector3 start, float duration, float strength, int vibrato, float randomness, bool ignoreZAxis) {
            int n = Math.Max(2, (int)Math.Round(vibrato * duration));
            var pts = new Vector3[n + 1];
            pts[0] = start;
            pts[n] = start;
            float angle = UnityEngine.Random.Range(0f, 360f);
            float spread = Math.Min(Math.Abs(randomness), 180f);
            for (int i = 1; i < n; i++) {
                if (i > 1) angle += 180f + UnityEngine.Random.Range(-spread, spread);
                float mag = strength * (1f - (i - 1f) / (n - 1f));
                double a = angle * Math.PI / 180.0;
                double elev = ignoreZAxis ? 0.0 : UnityEngine.Random.Range(-Math.Min(spread, 90f), Math.Min(spread, 90f)) * Math.PI / 180.0;
                pts[i] = new Vector3(start.x + (float)(Math.Cos(a) * Math.Cos(elev)) * mag,
                    start.y + (float)(Math.Sin(a) * Math.Cos(elev)) * mag,
                    start.z + (float)Math.Sin(elev) * mag);
            }
            return pts;
        }

        static Vector3 Lerp(Vector3 a, Vector3 b, float p) {
            return new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, a.z + (b.z - a.z) * p);
        }

        static T Add<T>(T t) where T : Tween {
            Runner.tweens.Add(t);
            return t;
        }

        // Kills the tweens whose id equals targetOrId; complete = true jumps them to their end and calls
        // OnComplete first. Returns how many were killed.
        public static int Kill(object targetOrId, bool complete = false) {
            List<Tween> live = Live;
            if (live == null || targetOrId == null) return 0;
            int count = 0;
            foreach (Tween t in live.ToArray()) {
                // In this stub a tween matches only by its id; DOTween's Kill also kills the
                // tweens whose target is targetOrId.
                if (t.killed || !Equals(t.id, targetOrId)) continue;
                count++;
                t.Kill(complete);
            }
            live.RemoveAll(t => t.killed);
            return count;
        }

        // One frame for every live tween; tweens created during the step start with the next one.
        internal static void Step(DOTweenComponent owner, float dt) {
            List<Tween> list = owner.tweens;
            foreach (Tween t in list.ToArray()) t.Advance(dt);
            list.RemoveAll(t => t.killed);
        }
    }

    // The hidden runner's behaviour. Not part of DOTween's public surface.
    public class DOTweenComponent : MonoBehaviour {
        internal readonly List<Tween> tweens = new List<Tween>();

        void Update() {
            DOTween.Step(this, Time.deltaTime);
        }
    }

    static class Easing {
        public static float Evaluate(Ease ease, float t) {
            switch (ease) {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (float)(1 - Math.Cos(t * Math.PI)) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - Pow(1f - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * Pow(1f - t, 3);
                case Ease.InQuart: return Pow(t, 4);
                case Ease.OutQuart: return 1f - Pow(1f - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - 8f * Pow(1f - t, 4);
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
                default: return t * (2f - t);   // OutQuad
            }
        }

        static float Pow(float x, int n) {
            float r = 1f;
            for (int i = 0; i < n; i++) r *= x;
            return r;
        }

        static float OutBounce(float t) {
            const float k = 7.5625f, d = 2.75f;
            if (t < 1f / d) return k * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
            t -= 2.625f / d;
            return k * t * t + 0.984375f;
        }
    }
}
