// Stand-in for UniTask (Cysharp.Threading.Tasks): waits, combinators and extensions run on the stand-in engine's frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks.Internal;
using UnityEngine;
using UnityEngine.Events;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Only five timings exist here; UniTask's enum has many more, such as Initialization,
    /// EarlyUpdate, PreUpdate, PreLateUpdate and TimeUpdate.
    /// </summary>
    public enum PlayerLoopTiming { FixedUpdate, Update, LastUpdate, PostLateUpdate, LastPostLateUpdate }

    public static class PlayerLoopHelper
    {
        static readonly List<IPlayerLoopItem>[] runners = { new List<IPlayerLoopItem>(), new List<IPlayerLoopItem>(), new List<IPlayerLoopItem>() };
        static readonly Dictionary<MonoBehaviour, CancellationTokenSource> destroyTokens = new Dictionary<MonoBehaviour, CancellationTokenSource>(ReferenceEqualityComparer.Instance);
        static int mainThreadId = Environment.CurrentManagedThreadId;

        static PlayerLoopHelper()
        {
            EngineLoop.OnBeginFrame += () =>
            {
                mainThreadId = Environment.CurrentManagedThreadId;
                Run(runners[0]);
            };
            EngineLoop.OnEndOfFrame += () =>
            {
                // Destroyed behaviours are found only at the end of a frame here, so their tokens
                // cancel then; UniTask cancels the token from the object's OnDestroy.
                foreach (var pair in destroyTokens.Where(p => p.Key == null).ToArray())
                {
                    destroyTokens.Remove(pair.Key);
                    try { pair.Value.Cancel(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            };
            EngineLoop.OnUpdate += () => Run(runners[1]);
            EngineLoop.OnLateUpdate += () => Run(runners[2]);
        }

        public static bool IsMainThread => Environment.CurrentManagedThreadId == mainThreadId;

        /// <summary>
        /// Timings share three lists here: FixedUpdate runs at the start of each frame, Update and
        /// LastUpdate in the update pass, and both PostLateUpdate timings in the late update pass,
        /// whereas UniTask gives each timing its own place in the player loop.
        /// </summary>
        public static void AddAction(PlayerLoopTiming timing, IPlayerLoopItem action)
            => runners[timing == PlayerLoopTiming.FixedUpdate ? 0 : timing >= PlayerLoopTiming.PostLateUpdate ? 2 : 1].Add(action);

        static void Run(List<IPlayerLoopItem> items)
        {
            int n = items.Count, kept = 0;
            for (int i = 0; i < n; i++)
            {
                var item = items[i];
                bool more;
                try { more = item.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (more) items[kept++] = item;
            }
            items.RemoveRange(kept, n - kept);
        }

        internal static CancellationToken DestroyToken(MonoBehaviour mb)
        {
            if (mb == null) return new CancellationToken(true);
            if (!destroyTokens.TryGetValue(mb, out var cts)) destroyTokens[mb] = cts = new CancellationTokenSource();
            return cts.Token;
        }

        internal static void Reset()
        {
            foreach (var r in runners) r.Clear();
            destroyTokens.Clear();
        }
    }

    sealed class FramePromise : Promise<object>, IPlayerLoopItem
    {
        Func<bool> done;
        CancellationToken ct;

        internal static UniTask Create(PlayerLoopTiming timing, CancellationToken ct, Func<bool> done)
        {
            if (ct.IsCancellationRequested) return UniTask.FromCanceled(ct);
            var p = new FramePromise { done = done, ct = ct };
            PlayerLoopHelper.AddAction(timing, p);
            return new UniTask(p, p.core.Version);
        }

        public bool MoveNext()
        {
            if (ct.IsCancellationRequested) { core.TrySetCanceled(ct); return false; }
            try { if (!done()) return true; }
            catch (Exception e) { core.TrySetException(e); return false; }
            core.TrySetResult(null);
            return false;
        }
    }

    public readonly partial struct UniTask
    {
        public static UniTask Yield(PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => FramePromise.Create(timing, cancellationToken, () => true);
        public static UniTask Yield(CancellationToken cancellationToken) => Yield(PlayerLoopTiming.Update, cancellationToken);
        /// <summary>
        /// Waits for the next start-of-frame pass, once per frame, rather than for a physics step
        /// as in UniTask.
        /// </summary>
        public static UniTask WaitForFixedUpdate(CancellationToken cancellationToken = default) => Yield(PlayerLoopTiming.FixedUpdate, cancellationToken);

        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => FramePromise.Create(timing, cancellationToken, predicate);

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale, delayTiming, cancellationToken);

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            int frame = Time.frameCount;
            double elapsed = 0, seconds = delayTimeSpan.TotalSeconds;
            return FramePromise.Create(delayTiming, cancellationToken, () =>
            {
                if (Time.frameCount == frame) return false;
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                return elapsed >= seconds;
            });
        }

        public static UniTask WhenAll(params UniTask[] tasks)
        {
            var s = new UniTaskCompletionSource();
            int left = tasks.Length;
            if (left == 0) s.TrySetResult();
            foreach (var t in tasks)
                UniTaskExtensions.OnDone(t, e => { if (e != null) s.TrySetException(e); else if (--left == 0) s.TrySetResult(); });
            return s.Task;
        }

        public static UniTask<int> WhenAny(params UniTask[] tasks)
        {
            var s = new UniTaskCompletionSource<int>();
            for (int i = 0; i < tasks.Length; i++)
            {
                int index = i;
                UniTaskExtensions.OnDone(tasks[i], e => { if (e != null) s.TrySetException(e); else s.TrySetResult(index); });
            }
            return s.Task;
        }
    }

    public static class UniTaskExtensions
    {
        public static void Forget(this UniTask task) => OnDone(task, LogError);
        public static void Forget<T>(this UniTask<T> task) => OnDone(task, (_, e) => LogError(e));

        static void LogError(Exception e)
        {
            if (e != null && !(e is OperationCanceledException)) Debug.LogException(e);
        }

        internal static void OnDone(UniTask task, Action<Exception> done)
        {
            var a = task.GetAwaiter();
            if (a.IsCompleted) Finish(); else a.OnCompleted(Finish);
            void Finish()
            {
                try { a.GetResult(); }
                catch (Exception e) { done(e); return; }
                done(null);
            }
        }

        static void OnDone<T>(UniTask<T> task, Action<T, Exception> done)
        {
            var a = task.GetAwaiter();
            if (a.IsCompleted) Finish(); else a.OnCompleted(Finish);
            void Finish()
            {
                T r;
                try { r = a.GetResult(); }
                catch (Exception e) { done(default, e); return; }
                done(r, null);
            }
        }

        public static UniTask<bool> SuppressCancellationThrow(this UniTask task)
        {
            var s = new UniTaskCompletionSource<bool>();
            OnDone(task, e =>
            {
                if (e == null || e is OperationCanceledException) s.TrySetResult(e != null);
                else s.TrySetException(e);
            });
            return s.Task;
        }

        public static UniTask AttachExternalCancellation(this UniTask task, CancellationToken cancellationToken)
        {
            if (!cancellationToken.CanBeCanceled) return task;
            var s = new UniTaskCompletionSource();
            var reg = cancellationToken.Register(() => s.TrySetCanceled(cancellationToken));
            OnDone(task, e =>
            {
                reg.Dispose();
                if (e != null) s.TrySetException(e); else s.TrySetResult();
            });
            return s.Task;
        }

        public static UniTask<T> AttachExternalCancellation<T>(this UniTask<T> task, CancellationToken cancellationToken)
        {
            if (!cancellationToken.CanBeCanceled) return task;
            var s = new UniTaskCompletionSource<T>();
            var reg = cancellationToken.Register(() => s.TrySetCanceled(cancellationToken));
            OnDone(task, (r, e) =>
            {
                reg.Dispose();
                if (e != null) s.TrySetException(e); else s.TrySetResult(r);
            });
            return s.Task;
        }

        public static CancellationToken GetCancellationTokenOnDestroy(this MonoBehaviour monoBehaviour) => PlayerLoopHelper.DestroyToken(monoBehaviour);

        public static UniTask OnInvokeAsync(this UnityEvent unityEvent, CancellationToken cancellationToken)
        {
            var s = new UniTaskCompletionSource();
            UnityAction call = null;
            CancellationTokenRegistration reg = default;
            call = () => { unityEvent.RemoveListener(call); reg.Dispose(); s.TrySetResult(); };
            unityEvent.AddListener(call);
            reg = cancellationToken.Register(() => { unityEvent.RemoveListener(call); s.TrySetCanceled(cancellationToken); });
            return s.Task;
        }

        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation)
        {
            if (asyncOperation.isDone) return UniTask.CompletedTask.GetAwaiter();
            var s = new UniTaskCompletionSource();
            asyncOperation.completed += _ => s.TrySetResult();
            return s.Task.GetAwaiter();
        }
    }
}

namespace Cysharp.Threading.Tasks.Internal
{
    public interface IPlayerLoopItem
    {
        bool MoveNext();
    }

    public interface ITaskPoolNode<T>
    {
        ref T NextNode { get; }
    }

    public static class TaskPool
    {
        static readonly Dictionary<Type, Func<int>> sizeGetters = new Dictionary<Type, Func<int>>();
        public static void RegisterSizeGetter(Type type, Func<int> getSize) => sizeGetters[type] = getSize;
    }

    public struct TaskPool<T> where T : class, ITaskPoolNode<T>
    {
        T root;
        int size;

        public int Size => size;

        public bool TryPop(out T result)
        {
            result = root;
            if (result == null) return false;
            root = result.NextNode;
            result.NextNode = null;
            size--;
            return true;
        }

        /// <summary>
        /// Always accepts and takes no lock here; UniTask's pool guards both methods with a gate
        /// and returns false when the gate is busy or the pool already holds TaskPool.MaxPoolSize
        /// items.
        /// </summary>
        public bool TryPush(T item)
        {
            item.NextNode = root;
            root = item;
            size++;
            return true;
        }
    }
}
