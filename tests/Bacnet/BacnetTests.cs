using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Simulation;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Tests.Support;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests in this collection never run in parallel with each other, so they do not race over the
    /// shared application and database.
    /// </summary>
    [Collection(AppCollection.Name)]
    public class BacnetTests
    {
        private const uint Address = 0x0100007F, Mask = 0x00FFFFFF;
        private const ushort Port = 47808;

        [Fact]
        public void An_unknown_object_or_device_takes_the_error_path()
        {
            // A new devices file starts the simulated controllers afresh.
            ((SimulatedBacnetNetwork)TestApp.Create<IBacnetCommunicationInitializer>()).DevicesFilePath = Path.Combine(AppContext.BaseDirectory, "devices.json");
            Assert.True(TestApp.Create<IControllerSummaryCoordinator>().Connect(Address, Mask, Port));
            var checkout = TestApp.Create<IPointCheckoutBacnetHandler>();
            var reads = new BlockingCollection<PointEntityModel>();
            checkout.PointCheckoutPropertiesReceived += (s, e) => reads.Add(e.Value);

            // Instance 99 is the unknown object. The handler still raises its event, and the error
            // is carried in the property.
            checkout.ReadPointCheckoutPropertiesFromController(Point(1001, 99));

            // The event can arrive on another thread, so this waits up to 5 s; false means no
            // reply came at all.
            Assert.True(reads.TryTake(out var answer, 5000));
            var property = Assert.Single(answer.ListOfPropertyDetailsModel);
            Assert.True(property.IsError);
            Assert.Equal(BacNetErrorCodes.GetErrorString(1, 31), property.Value);
            // 4242 is the unknown device. The summary read reports it by returning false rather
            // than throwing.
            Assert.False(TestApp.Create<IPointSummaryBacnetHandler>().ReadPointSummaryPropertiesForPoints(new List<PointEntityModel> { Point(4242, 1) }));
        }

        /// <summary>
        /// The present value of an analog input of a controller.
        /// </summary>
        private static PointEntityModel Point(int controller, int instance)
        {
            // Only the present value from the controller is asked for, so a reply holds a single
            // property.
            return new PointEntityModel
            {
                PointEntityCommonData = new PointEntityCommon { ControllerInstanceNumber = controller, PointType = BacnetObjectType.ObjectAnalogInput, PointInstanceId = instance },
                ListOfPropertyDetailsModel = new List<EntityPropertyModel> { new EntityPropertyModel { BacnetPropertyId = Constants.P_PresentValue, Source = Source.Controller } }
            };
        }
    }
}
