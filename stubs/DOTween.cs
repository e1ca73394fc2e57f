// Stand-in for DOTween (DG.Tweening): tweens that run over the host's frames (EngineHost.Tick) with eases, delays and completion callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, OutQuad, InCirc, InExpo, OutBounce }

    public class Tween
    {
        private static readonly List<Tween> Active = new List<Tween>();
        internal object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal Action begin;
        internal Action<float> apply;
        private bool _started, _done;

        static Tween()
        {
            EngineHost.Tick += () =>
            {
                foreach (var t in Active.ToArray()) t.Advance(Time.deltaTime);
            };
            EngineHost.Resetting += () => Active.Clear();
        }

        internal Tween(object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
            Active.Add(this);
        }

        internal void Kill(bool complete = false)
        {
            if (complete) Complete();
            _done = true;
            Active.Remove(this);
        }

        internal void Complete()
        {
            if (!_done) Finish();
        }

        private bool TargetGone => target is UnityEngine.Object o && o == null;

        private void Advance(float dt)
        {
            if (_done) return;
            if (TargetGone) { Kill(); return; }
            elapsed += dt;
            if (elapsed < delay) return;
            if (elapsed - delay >= duration) { Finish(); return; }
            Start();
            apply(Evaluate(ease, (elapsed - delay) / duration));
        }

        private void Start()
        {
            if (_started) return;
            _started = true;
            begin();
        }

        private void Finish()
        {
            Kill();
            if (TargetGone) return;
            Start();
            apply(1f);
            if (onComplete == null) return;
            try { onComplete(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static int ForTarget(object target, Action<Tween> action)
        {
            var n = 0;
            foreach (var t in Active.ToArray())
            {
                if (!ReferenceEquals(t.target, target) || t._done) continue;
                action(t);
                n++;
            }
            return n;
        }

        private static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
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

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration, Action begin, Action<float> apply) : base(target, duration, begin, apply) { }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease == Ease.Unset ? Ease.OutQuad : ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
    }

    public static class ShortcutExtensions
    {
        private static Tweener To(object target, float duration, Func<float> get, Action<float> set, float end)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = get(), e => set(e >= 1f ? end : start + (end - start) * e));
        }

        private static Tweener To(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            var start = Vector3.zero;
            return new Tweener(target, duration, () => start = get(), e => set(e >= 1f ? end : Vector3.LerpUnclamped(start, end, e)));
        }

        public static Tweener DOMove(this Transform t, Vector3 end, float duration) =>
            To(t, duration, () => t.position, v => t.position = v, end);

        public static Tweener DOMoveX(this Transform t, float end, float duration) =>
            To(t, duration, () => t.position.x, x => { var p = t.position; p.x = x; t.position = p; }, end);

        public static Tweener DOMoveY(this Transform t, float end, float duration) =>
            To(t, duration, () => t.position.y, y => { var p = t.position; p.y = y; t.position = p; }, end);

        public static Tweener DOLocalMoveX(this Transform t, float end, float duration) =>
            To(t, duration, () => t.localPosition.x, x => { var p = t.localPosition; p.x = x; t.localPosition = p; }, end);

        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            To(t, duration, () => t.localScale, v => t.localScale = v, end);

        public static Tweener DOScale(this Transform t, float end, float duration) => DOScale(t, new Vector3(end, end, end), duration);

        public static Tweener DOColor(this Graphic g, Color end, float duration)
        {
            var start = Color.white;
            return new Tweener(g, duration, () => start = g.color, e => g.color = e >= 1f ? end : start + (end - start) * e);
        }

        public static Tweener DOFade(this CanvasGroup g, float end, float duration) =>
            To(g, duration, () => g.alpha, a => g.alpha = a, end);

        public static int DOKill(this Component target, bool complete = false) =>
            Tween.ForTarget(target, t => t.Kill(complete));

        public static int DOComplete(this Component target, bool withCallbacks = false) =>
            Tween.ForTarget(target, t => t.Complete());
    }
}
