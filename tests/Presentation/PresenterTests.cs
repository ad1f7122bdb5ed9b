/*
 * Exercises the screens' presenters against a project imported from the test cloud server. For
 * each test the constructor makes posted UI work run inline and points the simulated BACnet
 * network at devices.json. It then opens a fresh database, signs in, downloads the sample project
 * and opens it. Last, it loads the shared network presenter and registers as its subscriber.
 * Dispose undoes the subscription and the inline runner. The filter test looks up a controller
 * through the network presenter and reads point lists through the point summary presenter.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Simulation;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Presentation.Common;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.Presenters.Filters;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Tests.Support;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Presenters over the sample project, imported from the cloud server.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class PresenterTests : IClassFixture<TestServers>, IDisposable
    {
        /// <summary>
        /// The project the test cloud server serves; ServerTests uses the same id.
        /// </summary>
        private static readonly Guid SampleProject = Guid.Parse("9ea57b83-f704-53a0-866f-2938fb20db14");

        private readonly ISharedNetworkPresenter _network;
        /// <summary>
        /// The id that Register returns; GetData and Unregister both need it.
        /// </summary>
        private readonly Guid _subscriber;

        public PresenterTests(TestServers servers)
        {
            // The screens' UI thread: posted work runs at once.
            UITaskExecutor.SetRunner(action => action());
            ((SimulatedBacnetNetwork)TestApp.Create<IBacnetCommunicationInitializer>()).DevicesFilePath = Path.Combine(AppContext.BaseDirectory, "devices.json");
            // xUnit builds a new instance for each test, so each test gets its own database and
            // import.
            TestApp.OpenNewDatabase();
            var token = (string)servers.SignIn("technician@example.com")["access_token"];
            var import = TestApp.Create<ICloudSyncCoordinator>().DownloadAllFromCloud(servers.CloudUrl, token, SampleProject);
            // On failure the import's error messages become the assertion message.
            Assert.True(import.IsCompleted, string.Join("; ", import.ErrorMessages));
            // Opening a project, as the home screen does.
            TestApp.Create<IOpenProjectManager>().SetProjectId(import.Id);
            _network = TestApp.Create<ISharedNetworkPresenter>();
            _network.LoadData();
            _subscriber = _network.Register();
        }

        [Fact]
        public void Point_filters_narrow_a_controllers_point_list_by_type_and_name_and_reset_to_all()
        {
            // Single throws unless exactly one controller in the sample project has instance
            // number 1001.
            var ahu = _network.GetData(_subscriber).Select(c => c.PlantControllerViewModel).Single(c => c.InstanceNumber == 1001).ControllerId;
            var filters = new PointFiltersPresenter(ahu);
            var summary = TestApp.Create<IPointSummaryPresenter>();
            // LoadData reports completion through its callback, so each load waits up to five
            // seconds for that signal before reading the names; the text is the search text, and
            // null means none.
            Func<string, string[]> load = text =>
            {
                var loaded = new ManualResetEventSlim();
                summary.LoadData(filters.GetPointSummaryContext(ahu, text), loaded.Set);
                Assert.True(loaded.Wait(5000));
                return summary.PointViewModels.Select(p => p.DataPointName).ToArray();
            };
            // The unfiltered list is the baseline: 17 points.
            var all = load(null);
            Assert.Equal(17, all.Length);

            // Filter 2 is given the analog-output point type with no second value, and the filters
            // are marked active before the next load builds its context.
            filters.ApplyFilter(2, new FilterData((int)DbPointType.AnalogOutput, null), true);
            filters.IsActivated = true;
            Assert.Equal(new[] { "Cooling Valve", "Heating Valve" }, load(null));
            // Type and text combine: of the two analog outputs, only the name containing "Cool" is
            // left.
            Assert.Equal(new[] { "Cooling Valve" }, load("Cool"));

            filters.ResetFilter();
            // After the reset the list matches the baseline, in the same order.
            Assert.Equal(all, load(null));
        }

        public void Dispose()
        {
            // Unregistering stops the shared presenter from keeping this test's subscriber.
            _network.Unregister(_subscriber);
            // Clearing the runner keeps later tests from inheriting the inline runner.
            UITaskExecutor.SetRunner(null);
        }
    }
}
