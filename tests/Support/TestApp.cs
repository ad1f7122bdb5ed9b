using System;
using System.IO;
using Android.Runtime;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Init;
using Honeywell.CPOpen.Tool.ICS.Core.Init;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Init;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Xunit;

namespace Tests.Support
{
    /// <summary>
    /// Tests that use the process-wide container and the open database run one at a time.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AppCollection
    {
        public const string Name = "App";
    }

    /// <summary>
    /// Starts the app's layers once per test run in the start-up order of the phone's
    /// InitializerFactory, with the test platform step in place of the Android ones.
    /// </summary>
    public static class TestApp
    {
        private static readonly string TempRoot = Path.Combine(Path.GetTempPath(), "ics-tests", Guid.NewGuid().ToString("N"));

        private static readonly Lazy<bool> Started = new Lazy<bool>(() =>
        {
            // The app's folders (files, documents, logs) lie in this run's temporary folder, which
            // is removed when the run ends.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(TempRoot, true);
            Device.DataDirectory = NewTempDirectory();
            var home = NewTempDirectory();
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            FileLogger.LogDirectory = NewTempDirectory();
            var builder = new ApplicationBuilderBase();
            var initializer = new Initializer();
            initializer.Add(new TestPlatformInitializer());
            builder.BuildLogger(initializer);
            builder.BuildDatabaseDependencies(initializer);
            initializer.Add(new BacnetInitializer());
            builder.BuildCommonDependencies(initializer);
            initializer.Initialize();
            return true;
        });

        public static string MasterDb => Path.Combine(AppContext.BaseDirectory, "Master.db");

        public static T Create<T>()
        {
            _ = Started.Value;
            return InversionOfControlWrapper.GetInstance().Create<T>();
        }

        /// <summary>
        /// Opens a new copy of the bundled database as the app's database, as a first run does.
        /// </summary>
        public static string OpenNewDatabase()
        {
            var path = Path.Combine(NewTempDirectory(), "Master.db");
            File.Copy(MasterDb, path);
            Assert.True(Create<IDatabaseSetupHandler>().Initialise(path));
            return path;
        }

        public static string NewTempDirectory()
        {
            var path = Path.Combine(TempRoot, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Polls until the condition holds or the time is up; returns the condition's last value.
        /// </summary>
        public static bool WaitUntil(Func<bool> condition, int milliseconds = 5000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.UtcNow < end)
            {
                System.Threading.Thread.Sleep(10);
            }

            return condition();
        }
    }
}
