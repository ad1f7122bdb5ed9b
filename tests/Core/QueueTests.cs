/*
 * Checks the priority queue that holds background work and the BackgroundTaskExecutor that drains
 * it. ConcurrentPriorityQueue orders items by priority, then by the order they were added within a
 * priority. The executor test blocks the worker behind a gate so that later submissions queue up,
 * then checks that they run by priority once released. A task that throws surfaces its exception
 * through its own task without stopping the tasks queued after it.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Utilities;
using Xunit;

namespace Tests
{
    public class QueueTests
    {
        [Fact]
        public void ConcurrentPriorityQueue_dequeues_by_priority_then_in_order_added()
        {
            var queue = new ConcurrentPriorityQueue<BackgroundTaskExecutor.TaskPriority, string>();
            // Enqueue without a priority falls back to DefaultPriority, so "normal 1" and "normal
            // 2" go in as Normal.
            queue.DefaultPriority = BackgroundTaskExecutor.TaskPriority.Normal;
            queue.Enqueue("low", BackgroundTaskExecutor.TaskPriority.Low);
            queue.Enqueue("normal 1");
            queue.Enqueue("high", BackgroundTaskExecutor.TaskPriority.High);
            queue.Enqueue("normal 2");

            Assert.Equal(4, queue.Count);
            Assert.Equal(new[] { "high", "normal 1", "normal 2", "low" }, queue.ToArray());
            Assert.True(queue.TryTake(out var taken));
            Assert.Equal("normal 1", taken);
            Assert.True(queue.TryDequeue(out var first));
            Assert.Equal("high", first);
        }

        [Fact]
        public async Task BackgroundTaskExecutor_runs_queued_work_one_at_a_time_and_survives_a_failure()
        {
            var order = new ConcurrentQueue<int>();
            var gate = new ManualResetEventSlim();
            // The gate holds the worker for up to 5 s, so the three later tasks are all queued
            // before any of them runs.
            var blocker = BackgroundTaskExecutor.Execute(() => gate.Wait(5000));
            var failing = BackgroundTaskExecutor.Execute(() => throw new InvalidOperationException("boom"), BackgroundTaskExecutor.TaskPriority.Low);
            var low = BackgroundTaskExecutor.Execute(() => { order.Enqueue(3); return 3; }, BackgroundTaskExecutor.TaskPriority.Low);
            var high = BackgroundTaskExecutor.Execute(() => { order.Enqueue(1); return 1; }, BackgroundTaskExecutor.TaskPriority.High);
            gate.Set();

            Assert.Equal(3, await low);
            Assert.Equal(1, await high);
            await Assert.ThrowsAsync<InvalidOperationException>(async () => await failing);
            // The High task ran before the Low one even though it was queued after it. The failing
            // Low task added nothing and did not stop the Low task behind it.
            Assert.Equal(new[] { 1, 3 }, order.ToArray());
        }
    }
}
