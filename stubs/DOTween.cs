// Stand-in for DOTween (DG.Tweening): tweens that run over the host's frames (EngineHost.Tick) with eases, delays and completion callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only four eases exist in this stub; DOTween's Ease enum has many more.
    /// </summary>
    public enum Ease { OutQuad, InCirc, InExpo, OutBounce }

    public class Tween
    {
        private static readonly List<Tween> Active = new List<Tween>();
        internal object target;
        internal float duration, delay, elapsed;
        internal Ease ease;
        internal TweenCallback onComplete;
        private readonly Func<Action<float>> _start;
        private Action<float> _apply;
        private bool _done;

        static Tween()
        {
            EngineHost.Tick += () =>
            {
                foreach (var t in Active.ToArray()) t.Advance(Time.deltaTime);
            };
            EngineHost.Resetting += () => Active.Clear();
        }

        internal Tween(object target, float duration, Func<Action<float>> start)
        {
            this.target = target;
            this.duration = duration;
            _start = start;
            Active.Add(this);
        }

        internal void Kill()
        {
            _done = true;
            Active.Remove(this);
        }

        internal void Complete()
        {
            if (_done) return;
            Kill();
            if (TargetGone) return;
            Apply(1f);
            if (onComplete == null) return;
            try { onComplete(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        private bool TargetGone => target is UnityEngine.Object o && o == null;

        private void Advance(float dt)
        {
            if (_done) return;
            if (TargetGone) { Kill(); return; }
            elapsed += dt;
            if (elapsed < delay) return;
            if (elapsed - delay >= duration) { Complete(); return; }
            Apply(Evaluate(ease, (elapsed - delay) / duration));
        }

        // The start value is read when the tween first runs.
        private void Apply(float eased)
        {
            _apply ??= _start();
            _apply(eased);
        }

        internal static void ForTarget(object target, Action<Tween> action)
        {
            foreach (var t in Active.ToArray())
                if (ReferenceEquals(t.target, target) && !t._done) action(t);
        }

        private static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InCirc: return 1f - Mathf.Sqrt(1f - t * t);
                case Ease.InExpo: return t == 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                default: return t * (2f - t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Tween OnComplete(this Tween t, TweenCallback action) { t.onComplete = action; return t; }
        public static Tween SetEase(this Tween t, Ease ease) { t.ease = ease; return t; }
        public static Tween SetDelay(this Tween t, float delay) { t.delay = delay; return t; }
    }

    public static class ShortcutExtensions
    {
        private static Tween To<T>(object target, float duration, Func<T> get, Action<T> set, T end, Func<T, T, float, T> lerp) =>
            new Tween(target, duration, () =>
            {
                var start = get();
                return e => set(e >= 1f ? end : lerp(start, end, e));
            });

        private static Tween To(object target, float duration, Func<float> get, Action<float> set, float end) =>
            To(target, duration, get, set, end, (a, b, e) => a + (b - a) * e);

        public static Tween DOMove(this Transform t, Vector3 end, float duration) =>
            To(t, duration, () => t.position, v => t.position = v, end, Vector3.LerpUnclamped);

        public static Tween DOMoveX(this Transform t, float end, float duration) =>
            To(t, duration, () => t.position.x, x => { var p = t.position; p.x = x; t.position = p; }, end);

        public static Tween DOMoveY(this Transform t, float end, float duration) =>
            To(t, duration, () => t.position.y, y => { var p = t.position; p.y = y; t.position = p; }, end);

        public static Tween DOLocalMoveX(this Transform t, float end, float duration) =>
            To(t, duration, () => t.localPosition.x, x => { var p = t.localPosition; p.x = x; t.localPosition = p; }, end);

        public static Tween DOScale(this Transform t, Vector3 end, float duration) =>
            To(t, duration, () => t.localScale, v => t.localScale = v, end, Vector3.LerpUnclamped);

        public static Tween DOScale(this Transform t, float end, float duration) => DOScale(t, new Vector3(end, end, end), duration);

        public static Tween DOColor(this Graphic g, Color end, float duration) =>
            To(g, duration, () => g.color, c => g.color = c, end, (a, b, e) => a + (b - a) * e);

        public static Tween DOFade(this CanvasGroup g, float end, float duration) =>
            To(g, duration, () => g.alpha, a => g.alpha = a, end);

        /// <summary>
        /// Returns nothing and takes no complete flag here; DOTween's DOKill takes an optional
        /// complete argument and returns how many tweens it killed.
        /// </summary>
        public static void DOKill(this Component target) => Tween.ForTarget(target, t => t.Kill());

        /// <summary>
        /// Returns nothing and takes no withCallbacks flag here, unlike DOTween's DOComplete, which
        /// returns the number of tweens it completed.
        /// </summary>
        public static void DOComplete(this Component target) => Tween.ForTarget(target, t => t.Complete());
    }
}
