/*
 * Checks start-up initialisation. Initializer runs its added BaseInitializer steps in order and
 * passes over a null step. It wraps the first failure in a BaseException that carries the step's
 * message and a fixed user message, and runs no later step. CoreApplication gets its Initializer
 * from an AbstractInitializerFactory and is expected to swallow such a failure instead of
 * rethrowing it. Step and Factory are minimal doubles that run a delegate and return a prepared
 * Initializer.
 */
using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Init;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Xunit;

namespace Tests
{
    public class StartupTests
    {
        private class Step : BaseInitializer
        {
            private readonly Action _action;
            public Step(Action action) { _action = action; }
            public override void Initialize() { _action(); }
        }

        private class Factory : AbstractInitializerFactory
        {
            private readonly Initializer _initializer;
            public Factory(Initializer initializer) { _initializer = initializer; }
            public override Initializer Build() { return _initializer; }
        }

        [Fact]
        public void A_failing_step_is_wrapped_and_stops_the_steps_after_it()
        {
            var ran = new List<int>();
            var initializer = new Initializer();
            initializer.Add(new Step(() => ran.Add(1)));
            // The null step must not end the run by itself; the exception's message comes from the
            // step after it.
            initializer.Add(null);
            initializer.Add(new Step(() => throw new InvalidOperationException("step failed")));
            initializer.Add(new Step(() => ran.Add(3)));

            var ex = Assert.Throws<BaseException>(() => initializer.Initialize());

            Assert.Equal("step failed", ex.Message);
            Assert.Equal("Application initialization failed.", ex.UserMessage);
            // Only the first step's 1 was recorded; the step that would add 3 never ran.
            Assert.Equal(new[] { 1 }, ran);
        }

        [Fact]
        public void CoreApplication_logs_a_startup_failure_instead_of_throwing()
        {
            var ran = new List<int>();
            var initializer = new Initializer();
            initializer.Add(new Step(() => throw new Exception("no database")));
            initializer.Add(new Step(() => ran.Add(2)));

            // No exception may escape here, and the empty list shows the step after the failure
            // did not run.
            new CoreApplication(new Factory(initializer)).Initialize();

            Assert.Empty(ran);
        }
    }
}
