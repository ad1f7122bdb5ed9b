using System;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    /// <summary>
    /// Queues data items and hands each one, in arrival order, to the registered actions on a
    /// background task.
    /// </summary>
    public interface IQueuedProcessor<T>
    {
        void AddActionToPerform(Action<T> action);
        void AddDataItemtoQueue(T dataItem);
        /// <summary>
        /// Drops the items that are still waiting; an item already being processed completes.
        /// </summary>
        void RemoveAll();
    }

    /// <summary>
    /// Creates a new, independent queued processor for each call.
    /// </summary>
    public interface IQueuedProcessorfactory
    {
        IQueuedProcessor<T> Create<T>();
    }
}
