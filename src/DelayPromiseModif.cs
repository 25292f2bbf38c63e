// ReSharper disable once CheckNamespace

using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Internal;

internal class DelayPromiseModif : IUniTaskSource, IPlayerLoopItem, ITaskPoolNode<DelayPromiseModif>
{
    /// <summary>
    /// Shared free list of finished instances, linked through nextNode.
    /// </summary>
    static TaskPool<DelayPromiseModif> pool;
    DelayPromiseModif nextNode;

    public ref DelayPromiseModif NextNode => ref nextNode;

    static DelayPromiseModif()
    {
        TaskPool.RegisterSizeGetter(typeof(DelayPromiseModif), () => pool.Size);
    }

    private DelayPromiseModif()
    {
    }

    /// <summary>
    /// Frame on which the delay was created, or -1 when it was created off the main thread, in
    /// which case the frame is not read.
    /// </summary>
    int initialFrame;
    float delayTimeSpan;
    float elapsed;
    CancellationToken cancellationToken;
    PauseToken pauseToken;

    UniTaskCompletionSourceCore<object> core;

    /// <summary>
    /// A canceled token yields an already-canceled source without touching the pool. Otherwise a
    /// pooled or new instance is reset and added to the player loop at the given timing. The token
    /// is the core's version, which ties later calls to this use.
    /// </summary>
    public static IUniTaskSource Create(TimeSpan delayTimeSpan, PlayerLoopTiming timing,
        CancellationToken cancellationToken, PauseToken pauseToken, out short token)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return AutoResetUniTaskCompletionSource.CreateFromCanceled(cancellationToken, out token);
        }

        if (!pool.TryPop(out var result))
        {
            result = new DelayPromiseModif();
        }

        result.elapsed = 0.0f;
        result.delayTimeSpan = (float)delayTimeSpan.TotalSeconds;
        result.cancellationToken = cancellationToken;
        result.pauseToken = pauseToken;
        result.initialFrame = PlayerLoopHelper.IsMainThread ? UnityEngine.Time.frameCount : -1;

        PlayerLoopHelper.AddAction(timing, result);
        token = result.core.Version;
        return result;
    }

    /// <summary>
    /// The finally block returns this instance to the pool even when getting the result throws, so
    /// the instance must not be used after one GetResult.
    /// </summary>
    public void GetResult(short token)
    {
        try
        {
            core.GetResult(token);
        }
        finally
        {
            TryReturn();
        }
    }

    public UniTaskStatus GetStatus(short token)
    {
        return core.GetStatus(token);
    }

    public UniTaskStatus UnsafeGetStatus()
    {
        return core.UnsafeGetStatus();
    }

    public void OnCompleted(Action<object> continuation, object state, short token)
    {
        core.OnCompleted(continuation, state, token);
    }

    /// <summary>
    /// Returning true keeps the item in the player loop, and false removes it. Time advances only
    /// on unpaused frames, by scaled deltaTime, and the global pause is ignored during a tutorial,
    /// so a 1 second delay at 60 fps takes about 60 such frames.
    /// </summary>
    public bool MoveNext()
    {
        if (cancellationToken.IsCancellationRequested)
        {
            core.TrySetCanceled(cancellationToken);
            return false;
        }

        // The creation frame is skipped, so the delay does not start counting in the frame it was
        // made.
        if (elapsed == 0.0f)
        {
            if (initialFrame == UnityEngine.Time.frameCount)
            {
                return true;
            }
        }
        
        if (pauseToken.IsPaused) return true;
        if (SingletonSO<GlobalRef>.I.isPaused.Value && !SingletonSO<GlobalRef>.I.isTutorial.Value) return true;

        elapsed += UnityEngine.Time.deltaTime;
        if (elapsed >= delayTimeSpan)
        {
            core.TrySetResult(null);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Resetting the core before the push lets a pooled instance serve a new awaiter.
    /// </summary>
    bool TryReturn()
    {
        core.Reset();
        delayTimeSpan = 0.0f;
        elapsed = 0.0f;
        cancellationToken = default;
        pauseToken = default;
        
        return pool.TryPush(this);
    }
}
