// Stand-in for DG.Tweening (DOTween): a small tween runner ticked each frame by a hidden "[DOTween]" object.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // Ticks the tweens; lives on the hidden "[DOTween]" GameObject.
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            // Every tween here runs on Update with scaled Time.deltaTime. DOTween's LateUpdate,
            // FixedUpdate and unscaled update types, its DOTween.timeScale and its per-tween
            // timeScale are not in this stub.
            DOTween.Tick(Time.deltaTime);
        }

        void OnDestroy()
        {
            DOTween.Clear(this);
        }
    }

    // A tween over one value of type T; lerp takes an unclamped position (Incremental loops go past 1).
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> get;
        readonly DOSetter<T> set;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> endFrom; // adjusts the end for a start value (rotation modes)
        readonly T end;
        T from, to;
        bool isFrom;

        internal TweenerCore(DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> endFrom)
        {
            (this.get, this.set, this.end, this.duration, this.lerp, this.endFrom) = (get, set, end, duration, lerp, endFrom);
            DOTween.Add(this);
        }

        T Fix(T start, T target) => endFrom == null ? target : endFrom(start, target);

        internal override void Startup()
        {
            if (!isFrom)
            {
                from = get();
                to = Fix(from, end);
            }
        }

        internal override void Apply(float position) => set(lerp(from, to, position));

        internal override void MakeFrom()
        {
            T current = get();
            from = end;
            to = Fix(end, current);
            isFrom = true;
            set(from);
        }
    }
}

namespace DG.Tweening.Core.Easing
{
    // Ease curves: position in [0, 1] after `time` of `duration`.
    public static class EaseManager
    {
        const float C1 = 1.70158f, C2 = C1 * 1.525f, C3 = C1 + 1f, C4 = 2f * MathF.PI / 3f, C5 = 2f * MathF.PI / 4.5f;

        public static float Evaluate(Ease ease, float time, float duration)
        {
            float t = duration <= 0f ? 1f : Math.Clamp(time / duration, 0f, 1f);
            if (ease >= Ease.InQuad && ease <= Ease.InOutQuint)
            {
                int n = 2 + (ease - Ease.InQuad) / 3, kind = (ease - Ease.InQuad) % 3; // In, Out, InOut of t^n
                return kind == 0 ? MathF.Pow(t, n) : kind == 1 ? Out(t, n)
                    : t < 0.5f ? MathF.Pow(2f, n - 1) * MathF.Pow(t, n) : 1f - MathF.Pow(-2f * t + 2f, n) / 2f;
            }
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2f);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
                case Ease.InExpo: return t == 0f ? 0f : MathF.Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return t == 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
                case Ease.InOutExpo: return t == 0f || t == 1f ? t : t < 0.5f ? MathF.Pow(2f, 20f * t - 10f) / 2f : 1f - MathF.Pow(2f, -20f * t + 10f) / 2f;
                case Ease.InCirc: return 1f - MathF.Sqrt(1f - t * t);
                case Ease.OutCirc: return MathF.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc: return t < 0.5f ? (1f - MathF.Sqrt(1f - 4f * t * t)) / 2f : (MathF.Sqrt(1f - MathF.Pow(2f - 2f * t, 2f)) + 1f) / 2f;
                case Ease.InElastic: return t == 0f || t == 1f ? t : -MathF.Pow(2f, 10f * t - 10f) * MathF.Sin((10f * t - 10.75f) * C4);
                case Ease.OutElastic: return t == 0f || t == 1f ? t : MathF.Pow(2f, -10f * t) * MathF.Sin((10f * t - 0.75f) * C4) + 1f;
                case Ease.InOutElastic:
                    return t == 0f || t == 1f ? t : t < 0.5f ? -MathF.Pow(2f, 20f * t - 10f) * MathF.Sin((20f * t - 11.125f) * C5) / 2f
                        : MathF.Pow(2f, -20f * t + 10f) * MathF.Sin((20f * t - 11.125f) * C5) / 2f + 1f;
                case Ease.InBack: return C3 * t * t * t - C1 * t * t;
                case Ease.OutBack: return 1f + C3 * MathF.Pow(t - 1f, 3f) + C1 * MathF.Pow(t - 1f, 2f);
                case Ease.InOutBack:
                    return t < 0.5f ? MathF.Pow(2f * t, 2f) * ((C2 + 1f) * 2f * t - C2) / 2f
                        : (MathF.Pow(2f * t - 2f, 2f) * ((C2 + 1f) * (t * 2f - 2f) + C2) + 2f) / 2f;
                case Ease.InBounce: return 1f - Bounce(1f - t);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
                // Unset, and the Flash family, whose overshoot and period no caller here sets, run as the default ease.
                default: return ease == DOTween.defaultEaseType ? t : Evaluate(DOTween.defaultEaseType, time, duration);
            }
        }

        static float Out(float t, int n) => 1f - MathF.Pow(1f - t, n);

        static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) return n * (t -= 1.5f / d) * t + 0.75f;
            if (t < 2.5f / d) return n * (t -= 2.25f / d) * t + 0.9375f;
            return n * (t -= 2.625f / d) * t + 0.984375f;
        }
    }
}

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public enum ScrambleMode { None, All, Uppercase, Lowercase, Numerals, Custom }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        public object target;
        /// <summary>
        /// Of DOTween's callbacks, only OnUpdate and OnComplete exist in this stub; OnStart,
        /// OnPlay, OnStepComplete and OnKill do not.
        /// </summary>
        public TweenCallback onUpdate, onComplete;
        internal Ease ease = DOTween.defaultEaseType;
        internal float duration, delay, delayed;
        internal double elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool active = true, playing = true, autoKill = true, started, completed;

        internal abstract void Startup();
        internal abstract void Apply(float position);

        void Start()
        {
            if (!started)
            {
                started = true;
                Startup();
            }
        }

        // One frame: delay first, then the tween; a destroyed Unity target kills it.
        internal void Advance(float dt)
        {
            if (target is UnityEngine.Object o && o == null)
            {
                active = false;
                return;
            }
            if (completed)
            {
                return;
            }
            if (delayed < delay)
            {
                delayed += dt;
                if (delayed < delay)
                {
                    return;
                }
                dt = delayed - delay;
            }
            Start();
            elapsed += dt;
            Goto();
        }

        void Goto()
        {
            bool done = loops >= 0 && elapsed + 1e-6 >= (double)duration * loops;
            int loop = 0;
            float t = 1f;
            if (done)
            {
                loop = loops - 1;
            }
            else if (duration > 0f)
            {
                loop = (int)(elapsed / duration);
                t = (float)((elapsed - (double)loop * duration) / duration);
            }
            bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
            float e = EaseManager.Evaluate(ease, back ? 1f - t : t, 1f);
            Apply(loopType == LoopType.Incremental ? loop + e : e);
            onUpdate?.Invoke();
            if (done)
            {
                completed = true;
                playing = false;
                onComplete?.Invoke();
                if (autoKill)
                {
                    active = false;
                }
            }
        }

        // Jumps to the end and calls OnComplete (no effect with infinite loops).
        internal void Finish()
        {
            if (active && !completed && loops >= 0)
            {
                Start();
                elapsed = (double)duration * loops;
                Goto();
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void MakeFrom();
    }

    public static class DOTween
    {
        // The game's DOTween settings asset is not here; its tweens without SetEase run linear.
        public static Ease defaultEaseType = Ease.Linear;
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                Clear(runner); // tweens of a destroyed runner go with it
                runner = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
        }

        // Tweens made during a tick start on the next one.
        internal static void Tick(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && t.playing)
                {
                    try
                    {
                        t.Advance(dt);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        t.active = false; // as DOTween's safe mode: logged once, then killed
                    }
                }
            }
            tweens.RemoveAll(t => !t.active);
        }

        // The runner was destroyed (Player.Reset): its tweens go with it.
        internal static void Clear(DOTweenComponent component)
        {
            if (component == (object)runner)
            {
                tweens.ForEach(t => t.active = false);
                tweens.Clear();
            }
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, null);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            new TweenerCore<int>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * (double)t), null);

        static int Each(object target, Action<Tween> action)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && (target == null || Equals(t.target, target)))
                {
                    action(t);
                    n++;
                }
            }
            return n;
        }

        public static int KillAll(bool complete = false) => Each(null, t => t.Kill(complete));

        /// <summary>
        /// A tween matches only by its target, as this stub has no ids; DOTween's Pause also
        /// matches tweens whose id equals targetOrId.
        /// </summary>
        public static int Pause(object targetOrId) =>
            targetOrId == null ? 0 : Each(targetOrId, t => t.playing = false);
    }

    public static class TweenSettingsExtensions
    {
        internal static T Set<T>(T t, Action<T> change) where T : Tween
        {
            change(t);
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween => Set(t, x => x.ease = ease);

        // Jumps to the given end value now and tweens back to the current one.
        public static T From<T>(this T t) where T : Tweener => Set(t, x => x.MakeFrom());

        public static T SetDelay<T>(this T t, float delay) where T : Tween => Set(t, x => x.delay = delay);

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween => Set(t, x => x.autoKill = autoKillOnCompletion);

        // loops -1 = infinite (never completes); 0 counts as 1.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween =>
            Set(t, x => (x.loops, x.loopType) = (loops < 0 ? -1 : Math.Max(loops, 1), loopType));

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween => Set(t, x => x.onComplete = action);

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween => Set(t, x => x.onUpdate = action);

        public static T SetTarget<T>(this T t, object target) where T : Tween => Set(t, x => x.target = target);
    }

    public static class TweenExtensions
    {
        public static bool IsActive(this Tween t) => t != null && t.active;

        // complete: jump to the end and call OnComplete first.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete)
            {
                t.Finish();
            }
            t.active = false;
        }
    }
}
