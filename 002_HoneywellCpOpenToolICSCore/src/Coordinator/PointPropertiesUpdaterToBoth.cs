using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CpOpen.Tool.ICS.Core.Coordinator
{
    /// <summary>
    /// Defines the methods that send properties to both bacnet and Database
    /// </summary>
    public class PointPropertiesUpdaterToBoth<T> where T : PointCheckoutCoreModelBase
    {
        /// <summary>
        /// Composes the two updaters: the device is written first and the database only after the
        /// device acknowledges.
        /// </summary>
        private readonly PointPropertiesUpdaterToDatabase<T> _pointPropertiesUpdaterToDatabase;
        private readonly PointPropertiesUpdaterToController _pointPropertiesUpdaterToController;

        /// <summary>
        /// Event triggerred after both bacnet and database update
        /// sends the bacnet write result status.
        /// </summary>
        public event EventHandler<EventArgs<WriteResult>> UpdatedBoth;

        /// <summary>
        /// The point and property of the latest Update call are kept here because the write result
        /// arrives later through an event that does not carry them.
        /// </summary>
        private PointEntityCommon _pointEntityCommon;
        private EntityPropertyModel _entityPropertyModel;

        /// <summary>
        /// Point and property of each Update call still awaiting its controller write result, in call order.
        /// </summary>
        private readonly Queue<Tuple<PointEntityCommon, EntityPropertyModel>> _pendingUpdates = new Queue<Tuple<PointEntityCommon, EntityPropertyModel>>();

        public PointPropertiesUpdaterToBoth(PointPropertiesUpdaterToDatabase<T> pointPropertiesUpdaterToDatabase, PointPropertiesUpdaterToController pointPropertiesUpdaterToController)
        {
            _pointPropertiesUpdaterToDatabase = pointPropertiesUpdaterToDatabase;
            _pointPropertiesUpdaterToController = pointPropertiesUpdaterToController;
            // Database writes are driven from the controller's completion event, not from Update.
            _pointPropertiesUpdaterToController.ControllerWriteCompleted += ControllerWriteCompletedHandler;            
        }

        /// <summary>
        /// Handler called once the write to the controller is completed
        /// </summary>
        /// <param name="sender">sender - the system</param>
        /// <param name="e">Event arguments parameter which holds the controller write result</param>
        internal void ControllerWriteCompletedHandler(object sender, EventArgs<WriteResult> e)
        {
            var writeResult = new WriteResult();
            var pointEntityCommon = _pointEntityCommon;
            var entityPropertyModel = _entityPropertyModel;
            lock (_pendingUpdates)
            {
                if (_pendingUpdates.Count > 0)
                {
                    var pending = _pendingUpdates.Dequeue();
                    pointEntityCommon = pending.Item1;
                    entityPropertyModel = pending.Item2;
                }
            }
            // The database is only changed when the device reports success, so the database does
            // not show a value the device rejected.
            if (e.Value.WriteStatusData == WriteStatus.Success)
            {
                // Uses the values kept by the Update call this result belongs to, and its result replaces the
                // device result that is raised.
                writeResult = _pointPropertiesUpdaterToDatabase.Update(pointEntityCommon, entityPropertyModel);
            }
            else
            {
                // On a device failure the device's result is raised unchanged.
                writeResult = e.Value;
            }
            
            if (UpdatedBoth != null)
            {
                UpdatedBoth(this, new EventArgs<WriteResult>(writeResult));
            }
        }

        /// <summary>
        /// Defines the method to update the point checkout properties to bacnet and database
        /// </summary>
        /// <param name="pointEntityCommon">point entity common object</param>
        /// <param name="entityPropertyModelToBeUpdated">Entity property model To Be Updated</param>
        public void Update(PointEntityCommon pointEntityCommon, EntityPropertyModel entityPropertyModelToBeUpdated)
        {
            // Stored before the device write starts, so they are in place when the completion
            // event fires.
            lock (_pendingUpdates)
            {
                _pointEntityCommon = pointEntityCommon;
                _entityPropertyModel = entityPropertyModelToBeUpdated;
                _pendingUpdates.Enqueue(Tuple.Create(pointEntityCommon, entityPropertyModelToBeUpdated));
            }
            _pointPropertiesUpdaterToController.Update(pointEntityCommon, entityPropertyModelToBeUpdated);
        }
    }
}
