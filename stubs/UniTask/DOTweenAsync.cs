// Stand-in for UniTask's DOTween support (Cysharp.Threading.Tasks): awaiting a tween until it completes or is killed.
using System.Threading;
using DG.Tweening;

namespace Cysharp.Threading.Tasks
{
    public static class DOTweenAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this Tween tween) => tween.ToUniTask().GetAwaiter();
        /// <summary>
        /// UniTask's ToUniTask also takes a TweenCancelBehaviour; this stub has none, so
        /// cancellation always cancels the await and kills the tween.
        /// </summary>
        public static UniTask ToUniTask(this Tween tween) => tween.WithCancellation(default);

        public static UniTask WithCancellation(this Tween tween, CancellationToken cancellationToken)
        {
            if (!tween.active) return UniTask.CompletedTask;
            var s = new UniTaskCompletionSource();
            var reg = cancellationToken.Register(() =>
            {
                s.TrySetCanceled(cancellationToken);
                tween.Kill();
            });
            tween.onDone += () =>
            {
                reg.Dispose();
                s.TrySetResult();
            };
            return s.Task;
        }
    }
}
