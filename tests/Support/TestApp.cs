using System;
using System.Globalization;
using System.IO;
using Android.App;
using Android.Runtime;
using Honeywell.CpOpen.Tool.ICS.Android.Init;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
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
    /// Starts the app's layers once per test run with the phone's InitializerFactory on the
    /// Android stand-in, its folders and preferences in a temporary folder.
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
            // Numbers are formatted with '.', as the app's Application class sets; the assets
            // folder is where the bundled Master.db lies.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            Device.AssetsDirectory = AppContext.BaseDirectory;
            new InitializerFactory(Application.Context).Build().Initialize();
            return true;
        });

        /// <summary>
        /// The app's context once the app has started.
        /// </summary>
        public static Android.Content.Context Context
        {
            get
            {
                _ = Started.Value;
                return Application.Context;
            }
        }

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
    }
}
