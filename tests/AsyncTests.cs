using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// The frame-driven waiting, tweens and atoms that the game's own helpers rest on.
    public class AsyncTests : EngineTest
    {
        static UniTask.Awaiter Run(UniTask task) => task.GetAwaiter();

        [Fact]
        public void DelayFinishesAfterItsGameTimeAndHoldsWhilePaused()
        {
            var pause = new PauseTokenSource();
            var delay = Run(AsyncUtil.Delay(0.1f, default, pause.Token));
            Step(4);
            Assert.False(delay.IsCompleted);
            pause.Pause();
            Step(30);
            Assert.False(delay.IsCompleted);
            pause.Resume();
            Assert.True(WaitUntil(() => delay.IsCompleted, 0.1f));
        }

        [Fact]
        public void CancellingADelayFaultsItWithCancellation()
        {
            var cts = new CancellationTokenSource();
            var delay = AsyncUtil.Delay(5f, cts.Token).SuppressCancellationThrow().GetAwaiter();
            Step(2);
            cts.Cancel();
            Step(2);
            Assert.True(delay.IsCompleted);
            Assert.True(delay.GetResult());
        }

        [Fact]
        public void ShowAndHideFadeTheSpriteThroughItsTween()
        {
            var go = new GameObject("sprite");
            var sprite = go.AddComponent<SpriteRenderer>();
            sprite.color = new Color(1, 1, 1, 0);
            var fade = go.AddComponent<ShowHideSprite>();
            var show = Run(fade.ShowAsync());
            Step(6);
            Assert.InRange(sprite.color.a, 0.05f, 0.95f);
            Assert.True(WaitUntil(() => show.IsCompleted, 1f));
            Assert.Equal(1f, sprite.color.a, 3);
            var hide = Run(fade.HideAsync());
            Assert.True(WaitUntil(() => hide.IsCompleted, 1f));
            Assert.Equal(0f, sprite.color.a, 3);
            Assert.False(go.activeSelf);
        }

        [Fact]
        public void TheDifficultyVariableRaisesChangedOncePerChange()
        {
            int changes = 0;
            var balance = SingletonSO<GameBalance>.I;
            balance.difficulty.Changed.Register(_ => changes++);
            balance.SetDifficulty(2);
            balance.SetDifficulty(2);
            balance.SetDifficulty(0);
            Assert.Equal(2, changes);
        }
    }
}
