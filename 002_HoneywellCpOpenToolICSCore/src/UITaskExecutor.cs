/*
 * Routes actions to the UI thread. Execute runs an action inline when already on the UI thread and
 * otherwise queues it. A background loop started by the static constructor hands each queued
 * action to the runner set through SetRunner, polling every 10 ms until StopWorking is called.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Honeywell.CPOpen.Tool.ICS.Core
{
    public static class UITaskExecutor
    {
        public delegate void UIRunner(Action ac);

        private static ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();
        private static bool _isRunning = true;
        private static object _lockObj = new object();
        private static UIRunner _runner;
        private static IUIThreadChecker _checker;

        public static void SetRunner(UIRunner runner)
        {
            lock (_lockObj)
            {
                _runner = runner;
            }
        }

        /// <summary>
        /// The checker is resolved in the static constructor, which runs before this body, so
        /// IUIThreadChecker must be registered in the container first.
        /// </summary>
        public static void Execute(Action task)
        {
            if (!_checker.IsUIThread)
            {
                _queue.Enqueue(task);
            }
            else
                task();
        }

        static UITaskExecutor()
        {
            _checker = InversionOfControlWrapper.GetInstance().Create<IUIThreadChecker>();
            Task.Factory.StartNew(() =>
            {
                Action act = null;
                bool isDequeued = false;
                while (true)
                {
                    lock (_lockObj)
                    {
                        if (!_isRunning)
                            break;
                    }
                    // An action taken from the queue is held across iterations until a runner
                    // exists, so actions queued before SetRunner wait rather than being lost.
                    if (!isDequeued)
                        isDequeued = _queue.TryDequeue(out act);
                    if (isDequeued && _runner != null)
                    {
                        try
                        {
                            _runner(act);
                            isDequeued = false;
                            continue;
                        }
                        catch (Exception ex)
                        {
                            // A runner that throws drops that action after logging, and the loop
                            // moves on to the next one.
                            Logger.Error("Exception", () => ex.Message);
                            Logger.Trace("Exception", () => ex.StackTrace);
                            isDequeued = false;
                            continue; //may be null ref exception or InvalidOperation, we can safely continue
                        }
                    }
                    Task.Delay(10).Wait();
                }
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// The loop exits, and the static constructor, the only place that starts it, does not run
        /// again, so actions queued later are not run.
        /// </summary>
        public static void StopWorking()
        {
            lock (_lockObj)
            {
                _isRunning = false;
            }
        }
    }
}
