using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.Application;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.File;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Simulation;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Tests.Support;
using Xunit;

namespace Tests
{
    [Collection(AppCollection.Name)]
    public class BacnetTests
    {
        private const uint Address = 0x0100007F, Mask = 0x00FFFFFF;
        private const ushort Port = 47808;

        /// <summary>
        /// An air handler with an input and a commandable output, a fan-coil controller whose
        /// status refuses downloads, and a controller that is switched off.
        /// </summary>
        private const string Devices = @"{""devices"": [
  {""instance"": 1001, ""properties"": {""70"": ""CP-IPC"", ""77"": ""AHU-1"", ""372"": ""SN-1001"", ""44"": ""CP-IPC 2.1.0"", ""112"": ""0""}, ""objects"": [
    {""type"": ""ObjectAnalogInput"", ""instance"": 1, ""properties"": {""77"": ""Supply Air Temp"", ""85"": ""18.5"", ""81"": ""False""}},
    {""type"": ""ObjectAnalogOutput"", ""instance"": 1, ""properties"": {""77"": ""Cooling Valve"", ""104"": ""10""}}]},
  {""instance"": 2002, ""properties"": {""70"": ""CP-SPC"", ""77"": ""FCU-1"", ""372"": ""SN-2002"", ""44"": ""v2.5.1"", ""112"": ""2""}},
  {""instance"": 2003, ""online"": false, ""properties"": {""70"": ""CPO-VAV2A"", ""77"": ""VAV-2"", ""372"": ""SN-2003""}}]}";

        private static readonly Lazy<string> DevicesFile = new Lazy<string>(() =>
        {
            var path = Path.Combine(TestApp.NewTempDirectory(), "devices.json");
            File.WriteAllText(path, Devices);
            return path;
        });

        private readonly IControllerSummaryCoordinator _network;

        public BacnetTests()
        {
            // A new devices file starts the simulated controllers afresh.
            ((SimulatedBacnetNetwork)TestApp.Create<IBacnetCommunicationInitializer>()).DevicesFilePath = DevicesFile.Value;
            _network = TestApp.Create<IControllerSummaryCoordinator>();
        }

        [Fact]
        public void Discovery_finds_the_controllers_that_answer_with_their_names_and_serials()
        {
            var found = new ConcurrentDictionary<int, ControllerCoreModel>();
            // The coordinator reads a controller's properties only while its I-Am has a listener.
            _network.IamResponseReceived += (s, e) => { };
            _network.DevicePropertyReceived += (s, e) => found[e.Value.InstanceNumber] = e.Value;

            Assert.True(_network.DiscoverOnlineControllers(Address, Mask, Port, DbControllerType.None).IsCompleted);

            Assert.True(TestApp.WaitUntil(() => found.Count == 2 && found.Values.All(c => c.UniqueId != null && c.ControllerName != null)));
            Assert.Equal(new[] { "1001 AHU-1 SN-1001 CP_IPC", "2002 FCU-1 SN-2002 CP_SPC" },
                found.Values.OrderBy(c => c.InstanceNumber).Select(c => $"{c.InstanceNumber} {c.ControllerName} {c.UniqueId} {(DbControllerType)c.ControllerTypeId}"));
        }

        [Fact]
        public void The_point_summary_reads_the_values_of_each_point()
        {
            Assert.True(_network.Connect(Address, Mask, Port));
            _network.SetRpmFlag((int)DbControllerType.CP_IPC, 1001);
            var handler = TestApp.Create<IPointSummaryBacnetHandler>();
            var received = new ConcurrentDictionary<BacnetObjectType, PointEntityModel>();
            handler.PointPropertiesReceieved += (s, e) => received[e.Value.PointEntityCommonData.PointType] = e.Value;

            handler.ReadPointSummaryProperties(new List<PointEntityModel>
            {
                Point(1001, BacnetObjectType.ObjectAnalogInput, 1, null, Constants.P_PresentValue, Constants.P_OutOfService),
                Point(1001, BacnetObjectType.ObjectAnalogOutput, 1, null, Constants.P_PresentValue)
            });

            Assert.True(TestApp.WaitUntil(() => received.Count == 2));
            Assert.Equal(new object[] { "18.5", "False" }, received[BacnetObjectType.ObjectAnalogInput].ListOfPropertyDetailsModel.Select(p => p.Value));
            Assert.Equal("10", received[BacnetObjectType.ObjectAnalogOutput].ListOfPropertyDetailsModel.Single().Value);
        }

        [Fact]
        public void A_checkout_write_overrides_the_present_value_and_a_relinquish_restores_the_default()
        {
            Assert.True(_network.Connect(Address, Mask, Port));
            var handler = TestApp.Create<IPointCheckoutBacnetHandler>();
            var reads = new BlockingCollection<PointEntityModel>();
            var writes = new BlockingCollection<WriteResult>();
            handler.PointCheckoutPropertiesReceived += (s, e) => reads.Add(e.Value);
            handler.OnWriteAcknowledgementReceived += (s, e) => writes.Add(e.Value);
            Func<object> read = () =>
            {
                handler.ReadPointCheckoutPropertiesFromController(Point(1001, BacnetObjectType.ObjectAnalogOutput, 1, null, Constants.P_PresentValue));
                Assert.True(reads.TryTake(out var answer, 5000));
                return answer.ListOfPropertyDetailsModel.Single().Value;
            };
            Action<string> write = value =>
            {
                handler.UpdatePointCheckoutProperty(Point(1001, BacnetObjectType.ObjectAnalogOutput, 1, value, Constants.P_PresentValue));
                Assert.True(writes.TryTake(out var result, 5000));
                Assert.Equal(WriteStatus.Success, result.WriteStatusData);
            };

            write("42");
            Assert.Equal("42", read());
            write("Null");
            Assert.Equal("10", read());
        }

        [Fact]
        public void An_unknown_object_or_device_takes_the_error_path()
        {
            Assert.True(_network.Connect(Address, Mask, Port));
            var checkout = TestApp.Create<IPointCheckoutBacnetHandler>();
            var reads = new BlockingCollection<PointEntityModel>();
            checkout.PointCheckoutPropertiesReceived += (s, e) => reads.Add(e.Value);

            checkout.ReadPointCheckoutPropertiesFromController(Point(1001, BacnetObjectType.ObjectAnalogInput, 99, null, Constants.P_PresentValue));

            Assert.True(reads.TryTake(out var answer, 5000));
            var property = answer.ListOfPropertyDetailsModel.Single();
            Assert.True(property.IsError);
            Assert.Equal(BacNetErrorCodes.GetErrorString(1, 31), property.Value);
            Assert.False(TestApp.Create<IPointSummaryBacnetHandler>().ReadPointSummaryPropertiesForPoints(new List<PointEntityModel>
            {
                Point(4242, BacnetObjectType.ObjectAnalogInput, 1, null, Constants.P_PresentValue)
            }));
        }

        [Fact]
        public void An_application_download_reports_progress_and_completion_and_is_refused_for_a_busy_controller()
        {
            Assert.True(_network.Connect(Address, Mask, Port));
            var binaries = TestApp.NewTempDirectory();
            File.WriteAllBytes(Path.Combine(binaries, "AHU-1.sch"), new byte[2500]);
            File.WriteAllBytes(Path.Combine(binaries, "AHU-1.pnt"), new byte[100]);
            var downloader = TestApp.Create<IApplicationDownloaderCoordinator>();
            var progress = new ConcurrentQueue<FileProgressData>();
            var results = new BlockingCollection<FileDownloadResult>();

            downloader.Download(1001, binaries, "", progress.Enqueue, results.Add);

            Assert.True(results.TryTake(out var done, 10000));
            Assert.True(done.IsDownloadComplete, done.ReasonForFailure);
            Assert.Equal(new[] { "pnt 100", "sch 41", "sch 82", "sch 100" },
                progress.Where(p => p.PercentageDownloadedRoundOff > 0).Select(p => p.FileType + " " + p.PercentageDownloadedRoundOff));

            downloader.Download(2002, binaries, "", progress.Enqueue, results.Add);

            Assert.True(results.TryTake(out var refused, 5000));
            Assert.False(refused.IsDownloadComplete);
            Assert.Equal("Unable to download the application to the device. Please check the device status", refused.ReasonForFailure);
        }

        /// <summary>
        /// A point of a controller with the properties to read, or the value of the one to write.
        /// </summary>
        private static PointEntityModel Point(int controller, BacnetObjectType type, int instance, string value, params int[] propertyIds)
        {
            return new PointEntityModel
            {
                PointEntityCommonData = new PointEntityCommon { ControllerInstanceNumber = controller, PointType = type, PointInstanceId = instance },
                ListOfPropertyDetailsModel = propertyIds.Select(id => new EntityPropertyModel { BacnetPropertyId = id, Source = Source.Controller, Value = value }).ToList()
            };
        }
    }
}
