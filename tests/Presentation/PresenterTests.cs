using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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
    /// Presenters over the sample project, imported from the cloud server, and its simulated controllers.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class PresenterTests : IClassFixture<TestServers>, IDisposable
    {
        private const uint Address = 0x0100007F, Mask = 0x00FFFFFF;
        private const ushort Port = 47808;
        private static readonly Guid SampleProject = Guid.Parse("9ea57b83-f704-53a0-866f-2938fb20db14");
        private static readonly string[] AllControllers = { "AHU-1 Controller", "VAV-1", "VAV-2", "Boiler Controller", "FCU-1" };

        private readonly ISharedNetworkPresenter _network;
        private readonly Guid _subscriber;

        public PresenterTests(TestServers servers)
        {
            // The screens' UI thread: posted work runs at once.
            UITaskExecutor.SetRunner(action => action());
            ((SimulatedBacnetNetwork)TestApp.Create<IBacnetCommunicationInitializer>()).DevicesFilePath = Path.Combine(AppContext.BaseDirectory, "devices.json");
            TestApp.OpenNewDatabase();
            var token = (string)servers.SignIn("technician@example.com")["access_token"];
            var import = TestApp.Create<ICloudSyncCoordinator>().DownloadAllFromCloud(servers.CloudUrl, token, SampleProject);
            Assert.True(import.IsCompleted, string.Join("; ", import.ErrorMessages));
            // Opening a project, as the home screen does.
            TestApp.Create<IOpenProjectManager>().SetProjectId(import.Id);
            _network = TestApp.Create<ISharedNetworkPresenter>();
            _network.LoadData();
            _subscriber = _network.Register();
        }

        [Fact]
        public void Discovery_reports_the_controllers_that_answer_to_the_registered_screens_only()
        {
            var online = new ConcurrentDictionary<int, bool>();
            var left = new ConcurrentBag<int>();
            var gone = _network.Register();
            _network.SetEventHanders(_subscriber, null, (s, e) => online[e.Value] = true);
            _network.SetEventHanders(gone, null, (s, e) => left.Add(e.Value));
            _network.Unregister(gone);

            var noWifi = _network.Reconnect(0, Mask, Port);
            Assert.False(noWifi.IsCompleted);
            Assert.Equal("Please check if wifi is enabled.", Assert.Single(noWifi.ErrorMessages));

            Assert.True(_network.Reconnect(Address, Mask, Port).IsCompleted);
            _network.Discover();

            Assert.True(TestApp.WaitUntil(() => online.Count == 4));
            Assert.Equal(new[] { 1001, 1002, 2001, 2002 }, online.Keys.OrderBy(i => i));
            Assert.Empty(left);
        }

        [Fact]
        public void Controller_filters_narrow_the_network_only_while_activated_and_reset_to_all()
        {
            var filters = new ControllerFiltersPresenter();
            var boiler = filters.GetFilterDictionary()[(int)FilterLevel.PlantLevel].Single(f => f.Name == "Boiler Controller");
            Action apply = () => _network.SetFilter(filters.GetNetworkFilter(), _subscriber);

            filters.ApplyFilter((int)FilterLevel.PlantLevel, boiler, true);
            apply();
            Assert.Equal(AllControllers, Names());

            filters.IsActivated = true;
            filters.CacheFilters();
            apply();
            Assert.Equal(new[] { "Boiler Controller", "FCU-1" }, Names());

            // A search keeps a matching plant controller's channel whole, else the matching unitary controllers.
            _network.SetFilter(new MultiselectNetworkFilter { SearchString = "vav-2" }, _subscriber);
            Assert.Equal(new[] { "AHU-1 Controller", "VAV-2" }, Names());
            _network.SetFilter(new MultiselectNetworkFilter { SearchString = "BOILER" }, _subscriber);
            Assert.Equal(new[] { "Boiler Controller", "FCU-1" }, Names());

            // Leaving the filter screen without setting restores the cached selection.
            filters.ApplyFilter((int)FilterLevel.PlantLevel, boiler, false);
            filters.ResetToCachedFilters();
            apply();
            Assert.Equal(new[] { "Boiler Controller", "FCU-1" }, Names());

            filters.ResetFilter();
            apply();
            Assert.Equal(AllControllers, Names());
        }

        [Fact]
        public void Point_filters_narrow_a_controllers_point_list_by_type_and_name_and_reset_to_all()
        {
            var ahu = Controllers().Single(c => c.InstanceNumber == 1001).ControllerId;
            var filters = new PointFiltersPresenter(ahu);
            var summary = TestApp.Create<IPointSummaryPresenter>();
            Func<string, string[]> load = text =>
            {
                var loaded = new ManualResetEventSlim();
                summary.LoadData(filters.GetPointSummaryContext(ahu, text), loaded.Set);
                Assert.True(loaded.Wait(5000));
                return summary.PointViewModels.Select(p => p.DataPointName).ToArray();
            };
            var all = load(null);
            Assert.Equal(17, all.Length);

            filters.ApplyFilter(2, new FilterData((int)DbPointType.AnalogOutput, null), true);
            filters.IsActivated = true;
            Assert.Equal(new[] { "Cooling Valve", "Heating Valve" }, load(null));
            Assert.Equal(new[] { "Cooling Valve" }, load("Cool"));

            filters.ResetFilter();
            Assert.Equal(all, load(null));
        }

        [Fact]
        public void A_point_checkout_writes_a_value_to_the_controller_and_relinquishes_it()
        {
            Assert.True(_network.Reconnect(Address, Mask, Port).IsCompleted);
            var ahu = Controllers().Single(c => c.InstanceNumber == 1001).ControllerId;
            var point = TestApp.Create<IDataPointService>().GetAll()
                .Single(p => p.ControllerId == ahu && p.PointTypeId == (int)DbPointType.AnalogOutput && p.InstanceId == 1);
            var presenter = TestApp.Create<IPointCheckoutPresenter<AoPointCheckoutViewModel>>();
            var view = presenter.PointCheckoutViewModel;
            var writes = new BlockingCollection<WriteResult>();
            presenter.PointPropertyUpdated += (s, e) => writes.Add(e.Value);
            // As the checkout screen does: write the present value, then read it back with the priority array.
            Action<object> write = value =>
            {
                presenter.UpdatePointCheckoutProperties(Data(point.Id, ("PresentValue", value)), true);
                Assert.True(writes.TryTake(out var result, 5000));
                Assert.Equal(WriteStatus.Success, result.WriteStatusData);
                presenter.FillSpecificPointCheckOutProperties(Data(point.Id, ("PresentValue", ""), ("PriorityArray", "")), true);
            };

            presenter.FillPointCheckoutProperties(point.Id, CheckoutType.None, true);
            Assert.True(TestApp.WaitUntil(() => view.PointName == "Cooling Valve" && view.Mode == "Auto"), view.Mode);

            write("42");
            Assert.True(TestApp.WaitUntil(() => view.Mode == "Manual" && view.PresentValue == "42"), view.Mode + " " + view.PresentValue);

            write("Null");
            Assert.True(TestApp.WaitUntil(() => view.Mode == "Auto" && view.PresentValue == "0"), view.Mode + " " + view.PresentValue);
            presenter.Clear();
        }

        public void Dispose()
        {
            _network.Unregister(_subscriber);
            UITaskExecutor.SetRunner(null);
        }

        private List<ControllerViewModel> Controllers()
        {
            return _network.GetData(_subscriber).SelectMany(c => new[] { c.PlantControllerViewModel }.Concat(c.UnitaryControllerList)).ToList();
        }

        private string[] Names()
        {
            return Controllers().Select(c => c.ControllerName).ToArray();
        }

        private static ParameterDataForUpdate Data(int pointId, params (string Name, object Value)[] values)
        {
            return new ParameterDataForUpdate
            {
                PointId = pointId, ListOfUpdatedData = values.Select(v => new UpdatedData { PropertyName = v.Name, Value = v.Value }).ToList()
            };
        }
    }
}
