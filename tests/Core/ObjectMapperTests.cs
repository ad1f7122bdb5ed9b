/*
 * Checks the singleton ObjectMapper between the core controller model and the DAL controller row.
 * A model mapped to a row and back keeps each compared field, a null source maps to null, and a
 * pair of types with no registered mapping throws NotImplementedException. In Map the first type
 * argument is the result and the second is the source.
 */
using Honeywell.CpOpen.Tool.ICS.Core;
using Xunit;
using Core = Honeywell.CpOpen.Tool.ICS.Core.Model;
using Dal = Honeywell.CpOpen.Tool.ICS.DAL.Models;

namespace Tests
{
    public class ObjectMapperTests
    {
        [Fact]
        public void A_controller_maps_to_its_table_row_and_back_with_every_copied_field()
        {
            var model = new Core.ControllerCoreModel
            {
                Id = 7, ControllerName = "AHU-1", ControllerDescription = "roof", ControllerTypeId = 3,
                InstanceNumber = 1001, ChannelId = 2, SubnetId = null, PlantControllerId = -1, Guid = "c-guid",
                UniqueId = "SN-1", ProjectId = 4, PointCheckoutPercentage = 50, WiringCheckoutPercentage = 25,
                FunctionalCheckoutPercentage = 10, MappedDeviceInstance = 1001, LastBinaryGenerated = "01/31/2024 10:00:00",
            };
            var mapper = ObjectMapper.GetInstance();

            // The target type comes first, so this call turns the core model into a Dal.Controller
            // row.
            var row = mapper.Map<Dal.Controller, Core.ControllerCoreModel>(model);
            var back = mapper.Map<Core.ControllerCoreModel, Dal.Controller>(row);

            Assert.Equal("AHU-1", row.ControllerName);
            Assert.Equal(4, row.ProjectId);
            Assert.Null(back.SubnetId);
            // Boxing the twelve values into object arrays checks them all in one assert, with
            // element-by-element equality, so boxed ints compare by value.
            Assert.Equal(new object[] { 7, "roof", 1001, 2, -1, "c-guid", "SN-1", 50, 25, 10, 1001, "01/31/2024 10:00:00" },
                new object[] { back.Id, back.ControllerDescription, back.InstanceNumber, back.ChannelId, back.PlantControllerId, back.Guid,
                    back.UniqueId, back.PointCheckoutPercentage, back.WiringCheckoutPercentage, back.FunctionalCheckoutPercentage,
                    back.MappedDeviceInstance, back.LastBinaryGenerated });
            // The cast fixes the source type, so the null goes through the same registered pair as
            // above.
            Assert.Null(mapper.Map<Dal.Controller, Core.ControllerCoreModel>((Core.ControllerCoreModel)null));
        }

        [Fact]
        public void An_unregistered_pair_throws()
        {
            // Dal.Plant to the core controller model is not a registered pair.
            Assert.Throws<System.NotImplementedException>(() =>
                ObjectMapper.GetInstance().Map<Core.ControllerCoreModel, Dal.Plant>(new Dal.Plant()));
        }
    }
}
