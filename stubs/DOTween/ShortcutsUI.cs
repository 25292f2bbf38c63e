// Stand-in for DOTween's UI and sprite shortcuts (DG.Tweening.DOTweenModuleUI/Sprite): fades, colours and fills on the real values.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutsUI
    {
        /// <summary>
        /// Fades here tween only the alpha, as a float tweener. DOTween's Graphic and
        /// SpriteRenderer fades are typed as colour tweens.
        /// </summary>
        static TweenerCore<float> Fade(object target, Func<Color> get, Action<Color> set, float endValue, float duration)
            => new TweenerCore<float>(target, () => get().a, a => { var c = get(); c.a = a; set(c); }, endValue, duration, TweenOps.Float);

        public static TweenerCore<float> DOFade(this Graphic target, float endValue, float duration)
            => Fade(target, () => target.color, c => target.color = c, endValue, duration);
        public static TweenerCore<float> DOFade(this SpriteRenderer target, float endValue, float duration)
            => Fade(target, () => target.color, c => target.color = c, endValue, duration);
        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration)
            => new TweenerCore<float>(target, () => target.alpha, a => target.alpha = a, endValue, duration, TweenOps.Float);

        public static TweenerCore<Color> DOColor(this Graphic target, Color endValue, float duration)
            => new TweenerCore<Color>(target, () => target.color, c => target.color = c, endValue, duration, TweenOps.Color);

        public static TweenerCore<float> DOFillAmount(this Image target, float endValue, float duration)
            => new TweenerCore<float>(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration, TweenOps.Float);
    }
}
