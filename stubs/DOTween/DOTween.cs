// Stand-in for DOTween (not DOTween's code): tweens, sequences, eases and loops as the CraftCards scripts call them,
// advanced each frame by an updater component that survives scene loads. A tween takes its start value when it starts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad, InOutSine, OutCubic, InBack, OutBack, OutElastic }
    public enum LoopType { Restart, Yoyo }

    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public abstract class Tween
    {
        internal object target, id;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal int loops = 1;
        internal LoopType loopType;
        internal float duration;
        internal TweenCallback onComplete, onKill;
        internal Sequence owner;
        internal bool active = true, paused, completed;
        internal float elapsed;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        /// <summary>Moves to time t of its whole run; OnComplete the first time it reaches the end.</summary>
        internal void Goto(float t)
        {
            elapsed = t;
            Render(t);
            if (t >= FullDuration && !completed)
            {
                completed = true;
                onComplete?.Invoke();
            }
        }

        internal abstract void Render(float t);

        internal void Update(float deltaTime)
        {
            if (!active || paused) return;
            if (target is UnityEngine.Object o && !o) { Kill(); return; }
            Goto(Math.Min(elapsed + deltaTime, FullDuration));
            if (completed) Kill();
        }

        public void Pause() => paused = true;

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete && !completed) Goto(FullDuration);
            active = false;
            DOTween.tweens.Remove(this);
            (this as Sequence)?.children.ForEach(c => c.tween.active = false);
            onKill?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        private readonly Action _startup;
        private readonly Action<float> _apply;
        private bool _started;

        internal Tweener(Action startup, Action<float> apply, float duration)
        {
            _startup = startup;
            _apply = apply;
            this.duration = duration;
        }

        internal override void Render(float t)
        {
            if (!_started) { _started = true; _startup(); }
            float progress = 1f;
            if (duration > 0f && t < FullDuration)
            {
                int loop = (int)(t / duration);
                progress = t / duration - loop;
                if (loopType == LoopType.Yoyo && loop % 2 == 1) progress = 1f - progress;
            }
            else if (loopType == LoopType.Yoyo && loops % 2 == 0) progress = 0f;
            _apply(curve != null ? curve.Evaluate(progress) : Eases.Evaluate(ease, progress));
        }

        internal static Tweener Of<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            return DOTween.Add(new Tweener(() => start = getter(), p => setter(lerp(start, endValue, p)), duration));
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float start, Tween tween)> children = new List<(float, Tween)>();
        internal float lastStart;

        internal Sequence() { ease = Ease.Linear; }

        internal Sequence Place(float start, Tween tween)
        {
            DOTween.tweens.Remove(tween);
            tween.owner = this;
            children.Add((start, tween));
            lastStart = start;
            duration = Math.Max(duration, start + tween.FullDuration);
            return this;
        }

        /// <summary>
        /// In this stub, a sequence hands its children the raw time, so its own ease or curve is
        /// never applied and its loops do not replay the children. DOTween eases a sequence's whole
        /// timeline and repeats it for each loop.
        /// </summary>
        internal override void Render(float t)
        {
            foreach (var (start, tween) in children.ToArray())
                if (tween.active && t >= start) tween.Goto(Math.Min(t - start, tween.FullDuration));
        }
    }

    internal static class Eases
    {
        private const float Back = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InOutSine: return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InBack: return t * t * ((Back + 1f) * t - Back);
                case Ease.OutBack: { float u = t - 1f; return 1f + u * u * ((Back + 1f) * u + Back); }
                case Ease.OutElastic:
                    return t <= 0f || t >= 1f ? t : MathF.Pow(2f, -10f * t) * Mathf.Sin((10f * t - 0.75f) * 2f * Mathf.PI / 3f) + 1f;
                default: return t;
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenUpdater _updater;

        internal static T Add<T>(T tween) where T : Tween
        {
            if (!_updater)
            {
                _updater = new GameObject("[DOTween]").AddComponent<DOTweenUpdater>();
                UnityEngine.Object.DontDestroyOnLoad(_updater);
            }
            tweens.Add(tween);
            return tween;
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in tweens.ToArray()) tween.Update(deltaTime);
        }

        public static Sequence Sequence() => Add(new Sequence());

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Tweener.Of(getter, setter, endValue, duration, Mathf.LerpUnclamped);

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            Tweener.Of(getter, setter, endValue, duration, Vector2.LerpUnclamped);

        /// <summary>Kills the running tweens whose target or id is the given one; a sequence's tweens die with it.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var killed = tweens.Where(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId)).ToArray();
            foreach (var tween in killed) tween.Kill(complete);
            return killed.Length;
        }
    }

    /// <summary>Advances the tweens once a frame.</summary>
    public sealed class DOTweenUpdater : MonoBehaviour
    {
        private void Update() => DOTween.Update(Time.deltaTime);
    }

    public static class DOVirtual
    {
        /// <summary>
        /// In this stub, ignoreTimeScale is ignored and the delay runs on the frame's delta time.
        /// In DOTween, a true value makes the call run on unscaled time.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            DOTween.Add(new Tweener(() => { }, _ => { }, delay) { onComplete = callback, ease = Ease.Linear });
    }

    public static class ShortcutExtensions
    {
        private static Tweener On(Transform target, Tweener tween) { tween.target = target; return tween; }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            On(target, Tweener.Of(() => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped));

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            On(target, Tweener.Of(() => target.localPosition, v => target.localPosition = v, endValue, duration, Vector3.LerpUnclamped));

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            On(target, Tweener.Of(() => target.localPosition.y,
                y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z),
                endValue, duration, Mathf.LerpUnclamped));

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            On(target, Tweener.Of(() => target.localRotation, q => target.localRotation = q, endValue, duration, Quaternion.SlerpUnclamped));

        /// <summary>Swings the scale out by punch and back, vibrato times, ending where it began.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            On(target, Tweener.Of(() => target.localScale, v => target.localScale = v, punch, duration, (start, p, t) =>
            {
                float wave = Mathf.Sin(t * Mathf.PI * Math.Max(1, vibrato)) * (vibrato > 1 ? 1f - t : 1f);
                return start + p * (wave < 0f ? wave * elasticity : wave);
            }).SetEase(Ease.Linear));
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.curve = curve; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        /// <summary>Time scale plays no part here: tweens always run on the frame's delta time.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween => t;
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) => s.Place(s.duration, t);
        public static Sequence Join(this Sequence s, Tween t) => s.Place(s.lastStart, t);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s.Place(atPosition, t);
    }
}
