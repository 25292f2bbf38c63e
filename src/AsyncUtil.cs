using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public static class AsyncUtil
{
    /// <summary>
    /// Completes on the event's next invoke and then stops listening; cancellation also stops
    /// listening and cancels the task.
    /// </summary>
    public static UniTask ToUniTask(this UnityEvent unityEvent, CancellationToken ct = default)
    {
        return unityEvent.OnInvokeAsync(ct);
    }

    public static UniTask<T> ToUniTask<T>(this UnityEvent<T> unityEvent, CancellationToken ct = default)
    {
        var source = new UniTaskCompletionSource<T>();
        UnityAction<T> handler = null;
        var registration = ct.Register(() =>
        {
            unityEvent.RemoveListener(handler);
            source.TrySetCanceled(ct);
        });
        handler = value =>
        {
            unityEvent.RemoveListener(handler);
            registration.Dispose();
            source.TrySetResult(value);
        };
        unityEvent.AddListener(handler);
        return source.Task;
    }

    public static UniTask<(T0, T1)> ToUniTask<T0, T1>(this UnityEvent<T0, T1> unityEvent, CancellationToken ct = default)
    {
        var source = new UniTaskCompletionSource<(T0, T1)>();
        UnityAction<T0, T1> handler = null;
        var registration = ct.Register(() =>
        {
            unityEvent.RemoveListener(handler);
            source.TrySetCanceled(ct);
        });
        handler = (value0, value1) =>
        {
            unityEvent.RemoveListener(handler);
            registration.Dispose();
            source.TrySetResult((value0, value1));
        };
        unityEvent.AddListener(handler);
        return source.Task;
    }

    /// <summary>
    /// Cancelled as soon as either token is.
    /// </summary>
    public static CancellationToken Combine(CancellationToken a, CancellationToken b)
    {
        return CancellationTokenSource.CreateLinkedTokenSource(a, b).Token;
    }

    /// <summary>
    /// Awaits what a reflected call returned when it is awaitable (a UniTask, a UniTask&lt;T&gt; or
    /// a Task) and gives its result, null for one without a result; anything else is the result
    /// itself.
    /// </summary>
    public static async UniTask<object> AwaitableWrapper(object result)
    {
        var getAwaiter = result?.GetType().GetMethod("GetAwaiter");
        if (getAwaiter == null)
        {
            return result;
        }
        if (getAwaiter.ReturnType.GetMethod("GetResult").ReturnType == typeof(void))
        {
            await (dynamic)result;
            return null;
        }
        return await (dynamic)result;
    }

    /// <summary>
    /// Waits the given seconds of game time; time spent paused on the pause token doesn't count.
    /// </summary>
    public static UniTask Delay(float seconds, CancellationToken ct = default, PauseToken pauseToken = default)
    {
        var source = DelayPromiseModif.Create(System.TimeSpan.FromSeconds(seconds), PlayerLoopTiming.Update, ct, pauseToken, out var token);
        return new UniTask(source, token);
    }

    /// <summary>
    /// Counts restaurant time: it stands still while paused and follows the time scale.
    /// </summary>
    public static async UniTask WaitRestaurantTime(float seconds, CancellationToken ct)
    {
        while (seconds > 0)
        {
            await UniTask.Yield(ct);
            if (!SingletonSO<GlobalRef>.I.isPaused.Value)
                seconds -= Time.deltaTime * SingletonMB<RestaurantManager>.I.GetTimeScale();
        }
    }

    /// <summary>
    /// Awaits the tween; when the token is cancelled first, the tween is completed at once so its
    /// end state is always reached.
    /// </summary>
    public static async UniTask MustComplete(this Tween tween, CancellationToken ct)
    {
        using (ct.Register(() => tween.Kill(true)))
        {
            await tween.ToUniTask();
        }
    }
}
