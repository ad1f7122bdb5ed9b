/*
 * Runs queued work one item at a time on a single long-running background loop that takes items
 * from a priority queue. Each Execute overload wraps the delegate in an unstarted Task, queues it
 * and returns a wrapper exposing GetAwaiter so the caller can await it. The loop dequeues, starts
 * and waits on each task, logs failures, and polls every 10 ms while the queue is empty.
 * StopWorking and StartWorking toggle the shared _run flag, which the loop checks before each
 * item.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Utilities;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Honeywell.CPOpen.Tool.ICS.Core
{
    public static class BackgroundTaskExecutor
    {
        public enum TaskPriority
        {
            High, Normal, Low
        }
        internal static ConcurrentPriorityQueue<TaskPriority, Task> _queue = new ConcurrentPriorityQueue<TaskPriority, Task>();
        internal static bool _isRunning = false;
        internal static bool _run = false;
                

        private static object _lockObj = new object();
        internal static Task _mainTask = null;
        /// <summary>
        /// Incremented before each dequeue attempt and decremented on every path, so it is 1 while
        /// a task runs and also briefly during an empty poll.
        /// </summary>
        private static int _taskRunning = 0;

        /// <summary>
        /// The task is created but not started; it runs only when the loop reaches it, so an await
        /// on the result while the loop is stopped waits until StartWorking is called again.
        /// </summary>
        public static TaskAwaiterProvider<T> Execute<T>(Func<T> task)
        {
            Task<T> t = new Task<T>(task);
            _queue.Enqueue(t);
            return new TaskAwaiterProvider<T>(t);
        }
        public static int PendingTasksCount { get { return _queue.Count; } }
        public static bool IsTaskRunning
        {
            get
            {
                return _taskRunning > 0;
            }
        }
        public static TaskAwaiterProvider<T> Execute<T>(Func<T> task, TaskPriority priority)
        {
            Task<T> t = new Task<T>(task);
            _queue.Enqueue(t, priority);
            return new TaskAwaiterProvider<T>(t);
        }
        public static TaskAwaiterProvider Execute(Action task)
        {
            Task t = new Task(task);
            _queue.Enqueue(t);
            return new TaskAwaiterProvider(t);
        }
        public static TaskAwaiterProvider Execute(Action task, TaskPriority priority)
        {
            Task t = new Task(task);
            _queue.Enqueue(t, priority);
            return new TaskAwaiterProvider(t);
        }
        /// <summary>
        /// Runs on first use of the class, so the loop is already started before the first task can
        /// be queued.
        /// </summary>
        static BackgroundTaskExecutor()
        {
            _queue.DefaultPriority = TaskPriority.Normal;
            StartWorking();
        }
        /// <summary>
        /// Returns at once if the loop is already flagged to run; otherwise it waits for a previous
        /// loop to finish before starting a new one.
        /// </summary>
        public static void StartWorking()
        {
            lock (_lockObj)
            {
                if (_run)
                    return;
            }
            _mainTask?.Wait();
            lock (_lockObj)
            {
                _run = true;
            }
            _mainTask = Task.Factory.StartNew(() =>
            {
                Task t = null;
                _isRunning = true;
                while (true)
                {
                    lock (_lockObj)
                    {
                        if (!_run)
                            break;
                    }

                    Interlocked.Increment(ref _taskRunning);
                    // A faulted or canceled task makes Wait throw, so its exception is logged in
                    // the catch and the loop moves on to the next item without delaying.
                    if (_queue.TryDequeue(out t))
                    {
                        try
                        {
                            t.Start();
                            t.Wait();

                            Interlocked.Decrement(ref _taskRunning);
                            if (t.Exception != null)
                                throw t.Exception;
                            continue;
                        }
                        catch (Exception ex)
                        {
                            Interlocked.Decrement(ref _taskRunning);
                            Logger.Error("Exception", () => ex.Message);
                            Logger.Trace("Exception", () => ex.StackTrace);
                            continue; //may be null ref exception or InvalidOperation, we can safely continue
                        }
                    }
                    else
                        Interlocked.Decrement(ref _taskRunning);
                    // Reached only when the queue was empty, which gives a 10 ms polling interval.
                    Task.Delay(10).Wait();
                }
                _isRunning = false;
                _mainTask = null;
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// The loop sees the flag before its next item, so a task already running finishes, and
        /// queued tasks stay in the queue.
        /// </summary>
        public static void StopWorking()
        {
            lock (_lockObj)
            {
                _run = false;
            }
        }
        /// <summary>
        /// Makes the return value awaitable: the await pattern needs only a GetAwaiter method, and
        /// this one forwards to the wrapped task's awaiter.
        /// </summary>
        public class TaskAwaiterProvider<T>
        {
            private System.Runtime.CompilerServices.TaskAwaiter<T> _awaiter;
            public TaskAwaiterProvider(Task<T> task) { _awaiter = task.GetAwaiter(); }
            public System.Runtime.CompilerServices.TaskAwaiter<T> GetAwaiter() { return _awaiter; }
        }
        public class TaskAwaiterProvider
        {
            private System.Runtime.CompilerServices.TaskAwaiter _awaiter;
            public TaskAwaiterProvider(Task task) { _awaiter = task.GetAwaiter(); }
            public System.Runtime.CompilerServices.TaskAwaiter GetAwaiter() { return _awaiter; }
        }
    }
}
