using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;

namespace Honeywell.CPOpen.Tool.ICS.Core.Utilities
{
    /// <summary>
    /// A queue drained by at most one background task at a time, so items are processed one by
    /// one in the order they were added. The task starts when an item arrives on an idle queue
    /// and ends when the queue is empty.
    /// </summary>
    public class QueuedProcessor<T> : IQueuedProcessor<T>
    {
        private readonly Queue<T> _queue = new Queue<T>();
        private readonly List<Action<T>> _actions = new List<Action<T>>();
        private readonly object _lockObject = new object();
        private bool _isProcessing;

        public void AddActionToPerform(Action<T> action)
        {
            lock (_lockObject)
            {
                _actions.Add(action);
            }
        }

        public void AddDataItemtoQueue(T dataItem)
        {
            lock (_lockObject)
            {
                _queue.Enqueue(dataItem);
                if (_isProcessing)
                {
                    return;
                }
                _isProcessing = true;
            }
            Task.Run(() => ProcessQueue());
        }

        public void RemoveAll()
        {
            lock (_lockObject)
            {
                _queue.Clear();
            }
        }

        private void ProcessQueue()
        {
            while (true)
            {
                T dataItem;
                Action<T>[] actions;
                lock (_lockObject)
                {
                    if (_queue.Count == 0)
                    {
                        _isProcessing = false;
                        return;
                    }
                    dataItem = _queue.Dequeue();
                    actions = _actions.ToArray();
                }

                foreach (var action in actions)
                {
                    // A failing action is logged and the queue moves on to the next item.
                    try
                    {
                        action(dataItem);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("QueuedProcessor", () => string.Format("Message: {0}\n Stacktrace: {1}", ex.Message, ex.StackTrace));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates a new QueuedProcessor for each call.
    /// </summary>
    public class QueuedProcessorfactory : IQueuedProcessorfactory
    {
        public IQueuedProcessor<T> Create<T>()
        {
            return new QueuedProcessor<T>();
        }
    }
}
