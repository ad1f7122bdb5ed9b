using System;
using System.Threading.Tasks;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util
{
    public static class CustomTaskExceptionHandler
    {
        /// <summary>
        /// Waits for the task and returns the exception it failed with (the inner one when the
        /// task wraps a single exception), or null when it completed.
        /// </summary>
        public static Exception WaitWithExceptionHandling(Task task)
        {
            try
            {
                task.Wait();
                return null;
            }
            catch (AggregateException exception)
            {
                var flattened = exception.Flatten();
                return flattened.InnerExceptions.Count == 1 ? flattened.InnerExceptions[0] : flattened;
            }
        }
    }
}
