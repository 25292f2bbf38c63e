/*
 * Runs queued async jobs one at a time in list order. Each job gets its own cancellation token,
 * and the caller gets a task that completes, faults or cancels with that job. Every enqueue or
 * insert call adds a node and then calls TryProcessQueue. TryProcessQueue drains the list while
 * the _isProcessing flag is set. Further calls made during that time only add nodes, and the
 * running loop picks them up. While the queue is processing, the head node is the running job.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;


public class AsyncQueue
{
    /// <summary>
    /// The head stays in the list until its job ends, so list.First is the current job while
    /// processing.
    /// </summary>
    private LinkedList<QueueItem> list = new LinkedList<QueueItem>();

    public class QueueItem
    {
        public Func<CancellationToken, UniTask> taskFunc;

        /// <summary>
        /// Callers await this task, not the job itself; it is settled only by TryProcessQueue or
        /// Cancel.
        /// </summary>
        public UniTask task
            => completionSource.Task;

        public UniTaskCompletionSource completionSource = new UniTaskCompletionSource();

        public QueueItem(Func<UniTask> taskFunc)
        {
            // The token is dropped, so a job queued this way never sees CancelCurrentTask.
            this.taskFunc = (ct) => taskFunc();
        }

        public QueueItem(Func<CancellationToken, UniTask> taskFunc)
        {
            this.taskFunc = taskFunc;
        }
        
        public void Cancel()
        {
            if (task.Status.IsCompleted())
                return;
            
            //we directly cancel all the tasks
            
            //bc this cancel func is only called by this CancelAllTasks func which
            //cancel everything when cancel
            completionSource.TrySetCanceled();
        }
    }
    
    CancellationTokenSource _currentCts;
    bool _isProcessing = false;

    public bool isProcessing => _isProcessing;

    /// <summary>
    /// Add a task to list tail
    /// </summary>
    public UniTask Queue(Func<UniTask> task)
    {
        var node = QueueNode(task);
        TryProcessQueue();
        return node.Value.task;
    }

    /// <summary>
    /// Add a task to list tail
    /// </summary>
    public UniTask Queue(Func<CancellationToken, UniTask> task)
    {
        var node = QueueNode(task);
        TryProcessQueue();
        return node.Value.task;
    }

    /// <summary>
    /// Add a task after the current node
    /// </summary>
    public UniTask InsertAfter(LinkedListNode<QueueItem> node, Func<UniTask> task)
    {
        var newNode = InsertAfterNode(node, task);
        TryProcessQueue();
        return newNode.Value.task;
    }

    /// <summary>
    /// Add a task after the current node
    /// </summary>
    public UniTask InsertAfter(LinkedListNode<QueueItem> node, Func<CancellationToken, UniTask> task)
    {
        var newNode = InsertAfterNode(node, task);
        TryProcessQueue();
        return newNode.Value.task;
    }

    /// <summary>
    /// Add a task after the current node
    /// </summary>
    public UniTask InsertAfterCurrent(Func<UniTask> task)
    {
        var newNode = InsertAfterCurrentNode(task);
        TryProcessQueue();
        return newNode.Value.task;
    }

    /// <summary>
    /// Add a task after the current node
    /// </summary>
    public UniTask InsertAfterCurrent(Func<CancellationToken, UniTask> task)
    {
        var newNode = InsertAfterCurrentNode(task);
        TryProcessQueue();
        return newNode.Value.task;
    }



    public LinkedListNode<QueueItem> QueueNode(Func<UniTask> task)
    {
        return list.AddLast(new QueueItem(task));
    }

    public LinkedListNode<QueueItem> QueueNode(Func<CancellationToken, UniTask> task)
    {
        return list.AddLast(new QueueItem(task));
    }

    public LinkedListNode<QueueItem> InsertAfterNode(LinkedListNode<QueueItem> node, Func<UniTask> task)
    {
        var queueItem = new QueueItem(task);
        return list.AddAfter(node, queueItem);
    }

    public LinkedListNode<QueueItem> InsertAfterNode(LinkedListNode<QueueItem> node, Func<CancellationToken, UniTask> task)
    {
        var queueItem = new QueueItem(task);
        return list.AddAfter(node, queueItem);
    }

    /// <summary>
    /// During processing the head is the running job, so the new item runs right after it. On an
    /// empty list it becomes the only item.
    /// </summary>
    public LinkedListNode<QueueItem> InsertAfterCurrentNode(Func<UniTask> task)
    {
        if (list.First == null)
            return list.AddLast(new QueueItem(task));

        return list.AddAfter(list.First, new QueueItem(task));
    }

    public LinkedListNode<QueueItem> InsertAfterCurrentNode(Func<CancellationToken, UniTask> task)
    {
        if (list.First == null)
            return list.AddLast(new QueueItem(task));

        return list.AddAfter(list.First, new QueueItem(task));
    }



    public void CancelCurrentTask()
    {
        // Signals only the token handed to the running job; the job ends early only if it observes
        // that token.
        _currentCts?.Cancel();
    }

    public void CancelAllTasks()
    {
        // Stops at one item, leaving the head for CancelCurrentTask. For example, with A running
        // and B and C waiting, C and then B are removed and their tasks are set to canceled, and
        // A's token is signalled.
        while (list.Count > 1)
        {
            list.Last.Value.Cancel();
            list.RemoveLast();
        }

        CancelCurrentTask();
    }

    /// <summary>
    /// With jobs A and B queued, A is started and B waits. The first await returns control to the
    /// caller, and B starts only after A's task settles. A second call made meanwhile returns at
    /// the _isProcessing guard.
    /// </summary>
    public async void TryProcessQueue()
    {
        if (_isProcessing)
            return;

        _isProcessing = true;

        try
        {
            while (HasNext())
            {
                // A fresh source per job, so cancelling one job does not affect the next.
                _currentCts = new CancellationTokenSource();
                QueueItem currentItem = list.First();

                try
                {
                    await currentItem.taskFunc(_currentCts.Token);
                    // The head is removed only after the await, so it stays First while running.
                    // The check skips removal if the list was emptied meanwhile.
                    if (list.First != null)
                        list.RemoveFirst();
                    currentItem.completionSource.TrySetResult();
                }
                catch (OperationCanceledException) // Handle cancellation
                {
                    if (list.First != null)
                        list.RemoveFirst();
                    currentItem.completionSource.TrySetCanceled();
                }
                catch (Exception e)
                {
                    if (list.First != null)
                        list.RemoveFirst();
                    currentItem.completionSource.TrySetException(e);
                }
            }
        }
        finally
        {
            _isProcessing = false;
        }
    }

    public bool HasNext()
    {
        return list.Count > 0;
    }
}
