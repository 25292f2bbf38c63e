// Stand-in for DOTween (DG.Tweening): tweens and sequences advanced by the stand-in engine's frame loop.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset = 0, Linear = 1, InOutSine = 4, InQuad = 5, OutQuad = 6, OutCubic = 9,
        InBack = 26, OutBack = 27, InBounce = 29, OutBounce = 30, Flash = 32
    }

    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal float duration, delay, overshoot = 1.70158f;
        internal double elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal bool active = true, playing = true, started, completed, speedBased, relative;
        internal Sequence parent;
        internal object target;
        internal GameObject link;
        internal Action onStart, onPlay, onUpdate, onComplete, onDone;

        protected Tween() => DOTween.tweens.Add(this);

        internal abstract void Startup();
        internal abstract void Render(int loop, float frac);

        internal void Goto(float time)
        {
            if (time < delay) return;
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
                onPlay?.Invoke();
            }
            float t = time - delay;
            bool end = loops >= 0 && t >= duration * loops;
            int loop = 0;
            float frac = 1;
            if (end) loop = loops - 1;
            else if (duration > 0) { loop = (int)(t / duration); frac = (t - loop * duration) / duration; }
            Render(loop, frac);
            onUpdate?.Invoke();
            if (!end || completed) return;
            completed = true;
            onComplete?.Invoke();
            if (parent == null) Kill();
        }

        public void Kill(bool complete = false)
        {
            if (!active || parent != null) return;
            if (complete && loops >= 0)
            {
                Goto(float.MaxValue);
                if (!active) return;
            }
            End();
        }

        internal virtual void End()
        {
            active = playing = false;
            DOTween.tweens.Remove(this);
            onDone?.Invoke();
        }

        public void Pause() => playing = false;

        public void Play()
        {
            if (!active || playing) return;
            playing = true;
            if (started && !completed) onPlay?.Invoke();
        }

        public Task AsyncWaitForCompletion()
        {
            if (!active) return Task.CompletedTask;
            var s = new TaskCompletionSource<bool>();
            onDone += () => s.TrySetResult(true);
            return s.Task;
        }
    }

    public abstract class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        sealed class Item { public float at; public Tween tween; public Action callback; public bool fired; }
        readonly List<Item> items = new List<Item>();
        float lastAt;

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t) => Add(duration, t, null);
        public Sequence Join(Tween t) => Add(lastAt, t, null);
        public Sequence AppendCallback(Action callback) => Add(duration, null, callback);

        public Sequence PrependInterval(float interval)
        {
            foreach (var it in items) it.at += interval;
            lastAt += interval;
            duration += interval;
            return this;
        }

        Sequence Add(float at, Tween t, Action callback)
        {
            if (t != null)
            {
                DOTween.tweens.Remove(t);
                t.parent = this;
                duration = Math.Max(duration, at + t.delay + t.duration * Math.Max(1, t.loops));
            }
            items.Add(new Item { at = at, tween = t, callback = callback });
            lastAt = at;
            return this;
        }

        internal override void Startup() { }

        /// <summary>
        /// Here the loop index is ignored, child tweens that have completed are not run again and
        /// each callback fires only once. So a looping sequence does not replay its contents and
        /// never runs backwards for Yoyo, unlike DOTween, which replays them on every loop.
        /// </summary>
        internal override void Render(int loop, float frac)
        {
            float time = DOTween.Evaluate(ease, frac, overshoot) * duration;
            foreach (var it in items)
            {
                if (time < it.at) continue;
                if (it.tween != null) { if (!it.tween.completed) it.tween.Goto(time - it.at); }
                else if (!it.fired) { it.fired = true; it.callback(); }
            }
        }

        internal override void End()
        {
            base.End();
            foreach (var it in items) if (it.tween != null && it.tween.active) it.tween.End();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween() => EngineLoop.OnUpdate += Update;

        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.link is not null && !t.link || t.target is UnityEngine.Object o && !o) { t.Kill(); continue; }
                if (!t.playing) continue;
                t.elapsed += Time.deltaTime;
                try { t.Goto((float)t.elapsed); }
                catch (Exception e) { Debug.LogException(e); t.Kill(); }
            }
        }

        internal static void Reset()
        {
            foreach (var t in tweens.ToArray()) t.End();
        }

        public static Sequence Sequence() => new Sequence();

        public static TweenerCore<float> To(Func<float> getter, Action<float> setter, float endValue, float duration)
            => new TweenerCore<float>(null, getter, setter, endValue, duration, TweenOps.Float);

        public static void Kill(object targetOrId, bool complete = false)
        {
            // Only tweens whose target is targetOrId are killed here, and nothing is returned;
            // DOTween also kills tweens whose id, set with SetId, matches, and it returns the
            // number of tweens it killed.
            foreach (var t in tweens.ToArray()) if (t.target == targetOrId) t.Kill(complete);
        }

        internal static float Evaluate(Ease ease, float t, float overshoot)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InBack: return t * t * ((overshoot + 1) * t - overshoot);
                case Ease.OutBack: t -= 1; return t * t * ((overshoot + 1) * t + overshoot) + 1;
                case Ease.InBounce: return 1 - Bounce(1 - t);
                case Ease.OutBounce: return Bounce(t);
                case Ease.Flash:
                    int steps = Math.Max(1, (int)MathF.Round(overshoot));
                    float s = t * steps;
                    int i = Math.Min((int)s, steps);
                    return i % 2 == 0 ? s - i : 1 - (s - i);
                default: return t * (2 - t);
            }
        }

        static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, Action<float> onVirtualUpdate)
        {
            float value = from;
            return new TweenerCore<float>(null, () => value, v => { value = v; onVirtualUpdate(v); }, to, duration, TweenOps.Float);
        }
    }

    public static class TweenExtensions
    {
        public static bool IsActive(this Tween t) => t != null && t.active;
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween { t.link = gameObject; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { t.ease = ease; t.overshoot = overshoot; return t; }
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T OnStart<T>(this T t, Action action) where T : Tween { t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, Action action) where T : Tween { t.onPlay = action; return t; }
        public static T OnUpdate<T>(this T t, Action action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }

        public static TweenerCore<Vector3> From(this TweenerCore<Vector3> t, float fromValue, bool setImmediately = true)
            => t.From(new Vector3(fromValue, fromValue, fromValue), setImmediately);
    }
}

namespace DG.Tweening.Core
{
    public sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly TweenOps<T> ops;
        readonly T endValue;
        internal Func<T, T, T> merge;
        T start, end, from;
        bool hasFrom;

        internal TweenerCore(object target, Func<T> getter, Action<T> setter, T endValue, float duration, TweenOps<T> ops)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.ops = ops;
        }

        public TweenerCore<T> From(T fromValue, bool setImmediately = true)
        {
            from = merge == null ? fromValue : merge(getter(), fromValue);
            hasFrom = true;
            if (setImmediately) setter(from);
            return this;
        }

        internal override void Startup()
        {
            start = hasFrom ? from : getter();
            var e = relative ? ops.add(start, endValue) : endValue;
            end = merge == null ? e : merge(start, e);
            if (speedBased && parent == null) duration = ops.distance(start, end) / duration;
        }

        internal override void Render(int loop, float frac)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) frac = 1 - frac;
            setter(ops.lerp(start, end, DOTween.Evaluate(ease, frac, overshoot)));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    internal sealed class TweenOps<T>
    {
        internal readonly Func<T, T, float, T> lerp;
        internal readonly Func<T, T, T> add;
        internal readonly Func<T, T, float> distance;

        internal TweenOps(Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, float> distance)
        {
            this.lerp = lerp;
            this.add = add;
            this.distance = distance;
        }
    }

    internal static class TweenOps
    {
        internal static readonly TweenOps<float> Float = new TweenOps<float>(Mathf.LerpUnclamped, (a, b) => a + b, (a, b) => Math.Abs(b - a));
        internal static readonly TweenOps<Vector2> Vector2 = new TweenOps<Vector2>(UnityEngine.Vector2.LerpUnclamped, (a, b) => a + b, (a, b) => (b - a).magnitude);
        internal static readonly TweenOps<Vector3> Vector3 = new TweenOps<Vector3>(UnityEngine.Vector3.LerpUnclamped, (a, b) => a + b, (a, b) => (b - a).magnitude);
        internal static readonly TweenOps<Color> Color = new TweenOps<Color>(UnityEngine.Color.LerpUnclamped, (a, b) => a + b, (a, b) => Math.Abs(b.r - a.r) + Math.Abs(b.g - a.g) + Math.Abs(b.b - a.b) + Math.Abs(b.a - a.a));
    }
}
