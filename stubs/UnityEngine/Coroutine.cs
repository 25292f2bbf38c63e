// Stand-in for Unity's coroutines and yield instructions, resumed by the stand-in frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waiting;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

        internal static void TickAll(bool endOfFrame)
        {
            foreach (var c in all.ToArray())
                if (!c.done && (c.waiting is WaitForEndOfFrame) == endOfFrame) c.Advance();
            all.RemoveAll(c => c.done);
        }

        bool Ready()
        {
            switch (waiting)
            {
                case null: return true;
                case WaitForEndOfFrame _: return true;
                case WaitForSeconds w: return Time.time >= w.until;
                case WaitForSecondsRealtime r: return !r.keepWaiting;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                // Unity has no special case for a Task and resumes after one frame; here the
                // coroutine waits until the task completes.
                case System.Threading.Tasks.Task t: return t.IsCompleted;
                default: return true;
            }
        }

        internal void Advance()
        {
            if (done) return;
            if (owner == null || owner.gameObject == null || !owner.gameObject.activeInHierarchy) { done = true; return; }
            if (!Ready()) return;
            waiting = null;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!moved) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is WaitForSeconds w) w.until = Time.time + w.seconds;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction cy && !cy.keepWaiting)) { stack.Push(nested); continue; }
                waiting = y;
                return;
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        /// <summary>
        /// Unlike Unity's, this class has no constructor taking seconds, and until is never
        /// assigned, so it keeps its default of zero.
        /// </summary>
        readonly float until;
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        bool doneField;
        public bool isDone => doneField;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (doneField) value(this); else onCompleted += value; }
            remove => onCompleted -= value;
        }
        Action<AsyncOperation> onCompleted;
        /// <summary>
        /// Public here, so the caller finishes the operation; in Unity the engine completes it and
        /// there is no such method.
        /// </summary>
        public void Complete()
        {
            if (doneField) return;
            doneField = true;
            onCompleted?.Invoke(this);
        }
    }
}
