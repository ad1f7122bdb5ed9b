using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CpOpen.Tool.ICS.Core.Coordinator
{
    /// <summary>
    /// Defines the methods that updates properties to database
    /// </summary>
    public class PointPropertiesUpdaterToDatabase<T> where T : PointCheckoutCoreModelBase
    {
        /// <summary>
        /// Database only; nothing here talks to the device.
        /// </summary>
        private readonly IPointCheckoutService<T> _pointCheckoutDbHandler;

        public PointPropertiesUpdaterToDatabase(IPointCheckoutService<T> pointCheckoutDbHandler)
        {
            _pointCheckoutDbHandler = pointCheckoutDbHandler;
        }

        /// <summary>
        /// Defines the method to update the point entity properties to database
        /// </summary>
        /// <param name="pointEntityCommon">point entity common object</param>
        /// <param name="entityPropertyModelToBeUpdated">Entity property model To Be Updated</param>
        public WriteResult Update(PointEntityCommon pointEntityCommon, EntityPropertyModel entityPropertyModelToBeUpdated)
        {
            // Wraps a single property the same way as the controller updater, so both paths hand
            // over the same model shape.
            var pointEntityModel = new PointEntityModel
            {
                PointEntityCommonData = pointEntityCommon,
                ListOfPropertyDetailsModel = new List<EntityPropertyModel> { entityPropertyModelToBeUpdated }
            };
            // Unlike the controller path, the result is returned right away.
            return _pointCheckoutDbHandler.UpdatePointCheckoutProperty(pointEntityModel);
        }
    }
}
