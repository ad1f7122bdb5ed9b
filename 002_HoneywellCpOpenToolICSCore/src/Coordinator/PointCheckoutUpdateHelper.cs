using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CpOpen.Tool.ICS.Core.Coordinator
{
    /// <summary>
    /// Sends each written point property to where it is kept. While the controller is offline,
    /// and for values that are not BACnet properties (test history, recorded value), only the
    /// database is written. Online, the run-time state of the object (present value, out of
    /// service, priority array) goes to the controller only, and every other BACnet property
    /// goes to the controller and, once the controller accepts it, to the database. Every result
    /// is raised through PointPropertyUpdated.
    /// </summary>
    public class PointCheckoutUpdateHelper<T> : IPointCheckoutUpdateHelper<T> where T : PointCheckoutCoreModelBase
    {
        private static readonly int[] ControllerOnlyPropertyIds = { Constants.P_PresentValue, Constants.P_OutOfService, Constants.P_PriorityArray };

        private readonly PointPropertiesUpdaterToDatabase<T> _pointPropertiesUpdaterToDatabase;
        private readonly PointPropertiesUpdaterToController _pointPropertiesUpdaterToController;
        private readonly PointPropertiesUpdaterToBoth<T> _pointPropertiesUpdaterToBoth;

        /// <summary>
        /// The controller acknowledges writes without naming the property, so each controller
        /// write still awaiting its acknowledgement is kept here, in call order.
        /// </summary>
        private readonly Queue<EntityPropertyModel> _pendingControllerProperties = new Queue<EntityPropertyModel>();

        public event EventHandler<EventArgs<WriteResult>> PointPropertyUpdated;

        public PointCheckoutUpdateHelper(IPointCheckoutService<T> pointCheckoutService, IPointCheckoutBacnetHandler pointCheckoutBacnetHandler)
        {
            _pointPropertiesUpdaterToDatabase = new PointPropertiesUpdaterToDatabase<T>(pointCheckoutService);
            _pointPropertiesUpdaterToController = new PointPropertiesUpdaterToController(pointCheckoutBacnetHandler);
            _pointPropertiesUpdaterToBoth = new PointPropertiesUpdaterToBoth<T>(_pointPropertiesUpdaterToDatabase, _pointPropertiesUpdaterToController);
            // The updater to both would write the database after every acknowledgement; it is
            // handed only the acknowledgements of writes to both.
            _pointPropertiesUpdaterToController.ControllerWriteCompleted -= _pointPropertiesUpdaterToBoth.ControllerWriteCompletedHandler;
            _pointPropertiesUpdaterToController.ControllerWriteCompleted += OnControllerWriteCompleted;
            _pointPropertiesUpdaterToBoth.UpdatedBoth += OnPointPropertyUpdated;
        }

        /// <summary>
        /// Writes each property of the model in turn. Returns the result of the last property
        /// when it was written to the database only; when it went to the controller the result is
        /// not known yet, null is returned, and the result follows through PointPropertyUpdated.
        /// </summary>
        public WriteResult UpdatePointCheckoutProperty(PointEntityModel pointEntityModel, bool isControllerOnline)
        {
            if (pointEntityModel == null)
            {
                throw new ArgumentNullException("pointEntityModel");
            }

            WriteResult writeResult = null;
            foreach (var entityPropertyModel in pointEntityModel.ListOfPropertyDetailsModel)
            {
                writeResult = UpdateProperty(pointEntityModel.PointEntityCommonData, entityPropertyModel, isControllerOnline);
            }
            return writeResult;
        }

        private WriteResult UpdateProperty(PointEntityCommon pointEntityCommon, EntityPropertyModel entityPropertyModel, bool isControllerOnline)
        {
            SetBacnetAddressFromModel(entityPropertyModel);

            if (!isControllerOnline || entityPropertyModel.BacnetPropertyId < 0)
            {
                var writeResult = _pointPropertiesUpdaterToDatabase.Update(pointEntityCommon, entityPropertyModel);
                OnPointPropertyUpdated(this, new EventArgs<WriteResult>(writeResult));
                return writeResult;
            }

            lock (_pendingControllerProperties)
            {
                _pendingControllerProperties.Enqueue(entityPropertyModel);
            }
            if (!ControllerOnlyPropertyIds.Contains(entityPropertyModel.BacnetPropertyId))
            {
                _pointPropertiesUpdaterToBoth.Update(pointEntityCommon, entityPropertyModel);
            }
            else
            {
                _pointPropertiesUpdaterToController.Update(pointEntityCommon, entityPropertyModel);
            }
            return null;
        }

        /// <summary>
        /// Takes the BACnet property id and array index from the PropertyDetails attribute of the
        /// property of that name on T, so a property passed by name alone is written to the right
        /// BACnet property. A name T does not describe keeps the values it came with.
        /// </summary>
        private static void SetBacnetAddressFromModel(EntityPropertyModel entityPropertyModel)
        {
            var propertyDetails = typeof(T).GetProperties()
                .Where(p => p.Name == entityPropertyModel.Name)
                .Select(p => p.GetCustomAttribute<PropertyDetailsAttribute>(true))
                .FirstOrDefault(a => a != null);
            if (propertyDetails != null)
            {
                entityPropertyModel.BacnetPropertyId = propertyDetails.BacnetPropertyId;
                entityPropertyModel.ArrayIndex = propertyDetails.ArrayIndex;
            }
        }

        /// <summary>
        /// A write to both goes on to the database and is reported by UpdatedBoth; a
        /// controller-only write is reported here. The controller names the property only on
        /// failure, so on success the written property is added to the result.
        /// </summary>
        private void OnControllerWriteCompleted(object sender, EventArgs<WriteResult> e)
        {
            EntityPropertyModel pendingControllerProperty;
            lock (_pendingControllerProperties)
            {
                if (_pendingControllerProperties.Count == 0)
                {
                    return;
                }
                pendingControllerProperty = _pendingControllerProperties.Dequeue();
            }
            if (!ControllerOnlyPropertyIds.Contains(pendingControllerProperty.BacnetPropertyId))
            {
                _pointPropertiesUpdaterToBoth.ControllerWriteCompletedHandler(sender, e);
                return;
            }

            var writeResult = new WriteResult
            {
                WriteStatusData = e.Value.WriteStatusData,
                EntityPropertyModel = e.Value.EntityPropertyModel ?? pendingControllerProperty
            };
            OnPointPropertyUpdated(this, new EventArgs<WriteResult>(writeResult));
        }

        private void OnPointPropertyUpdated(object sender, EventArgs<WriteResult> e)
        {
            if (PointPropertyUpdated != null)
            {
                PointPropertyUpdated(this, e);
            }
        }
    }
}
