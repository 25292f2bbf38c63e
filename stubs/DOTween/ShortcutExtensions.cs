// Stand-in for DOTween's Transform and RectTransform shortcuts (DG.Tweening.ShortcutExtensions): tweens on the real transform values.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static TweenerCore<Vector3> V3(Component c, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, TweenOps<Vector3> ops = null)
            => new TweenerCore<Vector3>(c, get, set, end, duration, ops ?? TweenOps.Vector3);

        static TweenerCore<Vector3> Axis(Component c, Func<Vector3> get, Action<Vector3> set, int axis, float end, float duration, bool snapping = false)
        {
            var e = Vector3.zero;
            e[axis] = end;
            return new TweenerCore<Vector3>(c, get, v => { var p = get(); p[axis] = snapping ? Mathf.Round(v[axis]) : v[axis]; set(p); }, e, duration, TweenOps.Vector3)
            { merge = (a, b) => { a[axis] = b[axis]; return a; } };
        }

        static TweenerCore<Vector2> Axis(RectTransform c, int axis, float end, float duration)
        {
            var e = Vector2.zero;
            e[axis] = end;
            return new TweenerCore<Vector2>(c, () => c.anchoredPosition, v => { var p = c.anchoredPosition; p[axis] = v[axis]; c.anchoredPosition = p; }, e, duration, TweenOps.Vector2)
            { merge = (a, b) => { a[axis] = b[axis]; return a; } };
        }

        static TweenOps<Vector3> Path(Func<Vector3, Vector3, float, Vector3> lerp) => new TweenOps<Vector3>(lerp, TweenOps.Vector3.add, TweenOps.Vector3.distance);

        /// <summary>
        /// DOTween's position and scale shortcuts also take a snapping flag. Here only DOLocalMoveX
        /// takes one, and the other overloads never round.
        /// </summary>
        public static TweenerCore<Vector3> DOMove(this Transform t, Vector3 endValue, float duration)
            => V3(t, () => t.position, v => t.position = v, endValue, duration);
        public static TweenerCore<Vector3> DOMoveY(this Transform t, float endValue, float duration)
            => Axis(t, () => t.position, v => t.position = v, 1, endValue, duration);
        public static TweenerCore<Vector3> DOLocalMove(this Transform t, Vector3 endValue, float duration)
            => V3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        public static TweenerCore<Vector3> DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
            => Axis(t, () => t.localPosition, v => t.localPosition = v, 0, endValue, duration, snapping);
        public static TweenerCore<Vector3> DOLocalMoveY(this Transform t, float endValue, float duration)
            => Axis(t, () => t.localPosition, v => t.localPosition = v, 1, endValue, duration);

        public static TweenerCore<Vector3> DOScale(this Transform t, Vector3 endValue, float duration)
            => V3(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        public static TweenerCore<Vector3> DOScale(this Transform t, float endValue, float duration)
            => t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Vector3> DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var tw = V3(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration);
            if (mode == RotateMode.Fast)
                tw.merge = (a, b) => a + new Vector3(Mathf.DeltaAngle(a.x, b.x), Mathf.DeltaAngle(a.y, b.y), Mathf.DeltaAngle(a.z, b.z));
            return tw;
        }

        /// <summary>
        /// DOTween's DOJump returns a Sequence. This one is a single tweener whose path adds an arc
        /// to each of the numJumps hops. The arc peaks at jumpPower halfway through each hop, since
        /// 4·f·(1−f) is 1 at f = 0.5.
        /// </summary>
        public static TweenerCore<Vector3> DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration)
            => V3(t, () => t.position, v => t.position = v, endValue, duration, Jump(jumpPower, numJumps));
        public static TweenerCore<Vector3> DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration)
            => V3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, Jump(jumpPower, numJumps));

        static TweenOps<Vector3> Jump(float power, int jumps) => Path((s, e, k) =>
        {
            float f = k * jumps % 1f;
            return Vector3.LerpUnclamped(s, e, k) + Vector3.up * (power * 4 * f * (1 - f));
        });

        public static TweenerCore<Vector3> DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[n + 1];
            float angle = Random.Range(0f, 360f);
            for (int i = 1; i < n; i++)
            {
                angle += 180 + Random.Range(-randomness, randomness);
                float r = angle * Mathf.Deg2Rad;
                points[i] = new Vector3(Mathf.Cos(r), Mathf.Sin(r)) * (strength * (1 - (i - 1f) / n));
            }
            return V3(t, () => t.localPosition, v => t.localPosition = v, Vector3.zero, duration, Path((s, e, k) =>
            {
                float f = Mathf.Clamp01(k) * n;
                int i = Math.Min((int)f, n - 1);
                return s + Vector3.LerpUnclamped(points[i], points[i + 1], f - i);
            })).SetEase(Ease.Linear);
        }

        public static TweenerCore<Vector3> DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            return V3(t, () => t.localPosition, v => t.localPosition = v, Vector3.zero, duration, Path((s, e, k) =>
            {
                float w = Mathf.Sin(k * Mathf.PI * n) * (1 - k);
                return s + punch * (w < 0 ? w * elasticity : w);
            })).SetEase(Ease.Linear);
        }

        public static TweenerCore<Vector2> DOAnchorPos(this RectTransform t, Vector2 endValue, float duration)
            => new TweenerCore<Vector2>(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration, TweenOps.Vector2);
        public static TweenerCore<Vector2> DOAnchorPosX(this RectTransform t, float endValue, float duration) => Axis(t, 0, endValue, duration);
        public static TweenerCore<Vector2> DOAnchorPosY(this RectTransform t, float endValue, float duration) => Axis(t, 1, endValue, duration);
        public static TweenerCore<Vector2> DOSizeDelta(this RectTransform t, Vector2 endValue, float duration)
            => new TweenerCore<Vector2>(t, () => t.sizeDelta, v => t.sizeDelta = v, endValue, duration, TweenOps.Vector2);

        /// <summary>
        /// DOTween's DOKill returns the number of tweens it killed. This one returns nothing.
        /// </summary>
        public static void DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
