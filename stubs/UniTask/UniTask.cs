// Stand-in for UniTask (Cysharp.Threading.Tasks): awaitable task structs, their sources and async method builders.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum UniTaskStatus { Pending, Succeeded, Faulted, Canceled }

    public static class UniTaskStatusExtensions
    {
        public static bool IsCompleted(this UniTaskStatus status) => status != UniTaskStatus.Pending;
    }

    public interface IUniTaskSource
    {
        UniTaskStatus GetStatus(short token);
        void OnCompleted(Action<object> continuation, object state, short token);
        void GetResult(short token);
        UniTaskStatus UnsafeGetStatus();
    }

    public interface IUniTaskSource<out T> : IUniTaskSource
    {
        new T GetResult(short token);
    }

    public struct UniTaskCompletionSourceCore<TResult>
    {
        TResult result;
        Exception error;
        bool completed;
        short version;
        Action<object> continuation;
        object state;

        public short Version => version;

        public void Reset()
        {
            version++;
            completed = false;
            result = default;
            error = null;
            continuation = null;
            state = null;
        }

        public bool TrySetResult(TResult value) => Finish(value, null);
        public bool TrySetException(Exception e) => Finish(default, e);
        public bool TrySetCanceled(CancellationToken cancellationToken = default) => Finish(default, new OperationCanceledException(cancellationToken));

        bool Finish(TResult value, Exception e)
        {
            if (completed) return false;
            completed = true;
            result = value;
            error = e;
            var c = continuation;
            continuation = null;
            c?.Invoke(state);
            return true;
        }

        public UniTaskStatus GetStatus(short token) { Validate(token); return UnsafeGetStatus(); }

        public UniTaskStatus UnsafeGetStatus() => !completed ? UniTaskStatus.Pending
            : error == null ? UniTaskStatus.Succeeded
            : error is OperationCanceledException ? UniTaskStatus.Canceled : UniTaskStatus.Faulted;

        public TResult GetResult(short token)
        {
            Validate(token);
            if (!completed) throw new InvalidOperationException("The task has not completed yet.");
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public void OnCompleted(Action<object> continuation, object state, short token)
        {
            Validate(token);
            if (completed) { continuation(state); return; }
            // A second registration silently replaces the first continuation, which then never
            // runs; UniTask's core throws InvalidOperationException when a continuation is already
            // registered.
            this.state = state;
            this.continuation = continuation;
        }

        void Validate(short token)
        {
            if (token != version) throw new InvalidOperationException("The task was already awaited or its source reused.");
        }
    }

    internal class Promise<T> : IUniTaskSource<T>
    {
        internal UniTaskCompletionSourceCore<T> core;
        Action moveNext;

        internal Action Continuation<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
            => moveNext ??= ((IAsyncStateMachine)stateMachine).MoveNext;

        public UniTaskStatus GetStatus(short token) => core.GetStatus(token);
        public UniTaskStatus UnsafeGetStatus() => core.UnsafeGetStatus();
        public void OnCompleted(Action<object> continuation, object state, short token) => core.OnCompleted(continuation, state, token);
        public T GetResult(short token) => core.GetResult(token);
        void IUniTaskSource.GetResult(short token) => core.GetResult(token);
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly partial struct UniTask
    {
        readonly IUniTaskSource source;
        readonly short token;

        public UniTask(IUniTaskSource source, short token) { this.source = source; this.token = token; }

        public static readonly UniTask CompletedTask = default;
        internal static readonly Action<object> InvokeAction = s => ((Action)s)();

        public UniTaskStatus Status => source == null ? UniTaskStatus.Succeeded : source.GetStatus(token);
        public Awaiter GetAwaiter() => new Awaiter(this);

        internal static UniTask FromCanceled(CancellationToken ct)
            => new UniTask(AutoResetUniTaskCompletionSource.CreateFromCanceled(ct, out var t), t);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask task;
            public Awaiter(UniTask task) { this.task = task; }
            public bool IsCompleted => task.Status != UniTaskStatus.Pending;
            public void GetResult() => task.source?.GetResult(task.token);
            public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);
            /// <summary>
            /// On a default UniTask the source is null and this throws NullReferenceException,
            /// where UniTask runs the continuation at once; await itself never gets here because
            /// IsCompleted is true.
            /// </summary>
            public void UnsafeOnCompleted(Action continuation) => task.source.OnCompleted(InvokeAction, continuation, task.token);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly IUniTaskSource<T> source;
        readonly short token;

        public UniTask(IUniTaskSource<T> source, short token) { this.source = source; this.token = token; }

        public UniTaskStatus Status => source == null ? UniTaskStatus.Succeeded : source.GetStatus(token);
        public Awaiter GetAwaiter() => new Awaiter(this);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask<T> task;
            public Awaiter(UniTask<T> task) { this.task = task; }
            public bool IsCompleted => task.Status != UniTaskStatus.Pending;
            public T GetResult() => task.source == null ? default : task.source.GetResult(task.token);
            public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);
            /// <summary>
            /// On a default UniTask&lt;T&gt; the source is null and this throws
            /// NullReferenceException, where UniTask runs the continuation at once.
            /// </summary>
            public void UnsafeOnCompleted(Action continuation) => task.source.OnCompleted(UniTask.InvokeAction, continuation, task.token);
        }
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid { }

    public struct AsyncUniTaskMethodBuilder
    {
        Promise<object> p;
        /// <summary>
        /// Each call gets a fresh Promise that is never reset or pooled, so its version never
        /// changes and the task can be awaited or read more than once; UniTask's pooled sources
        /// throw on a second await.
        /// </summary>
        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { p = new Promise<object>() };
        public UniTask Task => new UniTask(p, p.core.Version);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() => p.core.TrySetResult(null);
        public void SetException(Exception e) => p.core.TrySetException(e);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => awaiter.OnCompleted(p.Continuation(ref stateMachine));
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => awaiter.UnsafeOnCompleted(p.Continuation(ref stateMachine));
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        Promise<T> p;
        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { p = new Promise<T>() };
        public UniTask<T> Task => new UniTask<T>(p, p.core.Version);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult(T result) => p.core.TrySetResult(result);
        public void SetException(Exception e) => p.core.TrySetException(e);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => awaiter.OnCompleted(p.Continuation(ref stateMachine));
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => awaiter.UnsafeOnCompleted(p.Continuation(ref stateMachine));
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        Promise<object> p;
        public static AsyncUniTaskVoidMethodBuilder Create() => new AsyncUniTaskVoidMethodBuilder { p = new Promise<object>() };
        public UniTaskVoid Task => default;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() { }
        /// <summary>
        /// Exceptions other than cancellation always go to Debug.LogException; there is no
        /// UniTaskScheduler hook here to redirect or silence them, as UniTask offers.
        /// </summary>
        public void SetException(Exception e) { if (!(e is OperationCanceledException)) Debug.LogException(e); }
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => awaiter.OnCompleted(p.Continuation(ref stateMachine));
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => awaiter.UnsafeOnCompleted(p.Continuation(ref stateMachine));
    }

    public static class AutoResetUniTaskCompletionSource
    {
        public static IUniTaskSource CreateFromCanceled(CancellationToken cancellationToken, out short token)
        {
            var p = new Promise<object>();
            p.core.TrySetCanceled(cancellationToken);
            token = p.core.Version;
            return p;
        }
    }

    public class UniTaskCompletionSource<T> : IUniTaskSource<T>
    {
        UniTaskStatus status;
        T result;
        Exception error;
        List<(Action<object> call, object state)> waiters;

        public UniTask<T> Task => new UniTask<T>(this, 0);

        public bool TrySetResult(T value) => Finish(UniTaskStatus.Succeeded, value, null);
        public bool TrySetCanceled(CancellationToken cancellationToken = default) => Finish(UniTaskStatus.Canceled, default, new OperationCanceledException(cancellationToken));
        public bool TrySetException(Exception e) => Finish(e is OperationCanceledException ? UniTaskStatus.Canceled : UniTaskStatus.Faulted, default, e);

        bool Finish(UniTaskStatus s, T value, Exception e)
        {
            if (status != UniTaskStatus.Pending) return false;
            status = s;
            result = value;
            error = e;
            var w = waiters;
            waiters = null;
            if (w != null) foreach (var (call, state) in w) call(state);
            return true;
        }

        public UniTaskStatus GetStatus(short token) => status;
        public UniTaskStatus UnsafeGetStatus() => status;

        public void OnCompleted(Action<object> continuation, object state, short token)
        {
            if (status != UniTaskStatus.Pending) continuation(state);
            else (waiters ??= new List<(Action<object>, object)>()).Add((continuation, state));
        }

        public T GetResult(short token)
        {
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            if (status == UniTaskStatus.Pending) throw new InvalidOperationException("The task has not completed yet.");
            return result;
        }

        void IUniTaskSource.GetResult(short token) => GetResult(token);
    }

    public class UniTaskCompletionSource : UniTaskCompletionSource<object>
    {
        public new UniTask Task => new UniTask(this, 0);
        public bool TrySetResult() => TrySetResult(null);
    }
}
