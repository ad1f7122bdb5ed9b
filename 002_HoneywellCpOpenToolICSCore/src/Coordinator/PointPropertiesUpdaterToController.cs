using System;
using System.Collections.Generic;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;

namespace Honeywell.CpOpen.Tool.ICS.Core.Coordinator
{
    /// <summary>
    /// Defines the methods that sends properties to bacnet layer
    /// </summary>
    public class PointPropertiesUpdaterToController
    {
        /// <summary>
        /// Writes go through the BACnet handler; the results come back only through its
        /// acknowledgement event.
        /// </summary>
        private readonly IPointCheckoutBacnetHandler _pointCheckoutBacnetHandler;

        /// <summary>
        /// Event triggered after the write property is completed to bacnet device.
        /// </summary>
        public event EventHandler<EventArgs<WriteResult>> ControllerWriteCompleted;

        public PointPropertiesUpdaterToController(IPointCheckoutBacnetHandler pointCheckoutBacnetHandler)
        {
            _pointCheckoutBacnetHandler = pointCheckoutBacnetHandler;
            // Each acknowledgement from the handler becomes a ControllerWriteCompleted event,
            // including those for writes not started through this instance.
            _pointCheckoutBacnetHandler.OnWriteAcknowledgementReceived += OnWriteAcknowledgementReceivedHandler;
        }

        /// <summary>
        /// Handler called once the write acknowledgement is received from the controller
        /// </summary>
        /// <param name="sender">sender - the system</param>
        /// <param name="e">Event arguments parameter which holds the write result</param>
        internal void OnWriteAcknowledgementReceivedHandler(object sender, EventArgs<WriteResult> e)
        {
            // Without a subscriber the acknowledgement is dropped.
            if (ControllerWriteCompleted != null)
            {
                ControllerWriteCompleted(this, new EventArgs<WriteResult>(e.Value));
            }
        }

        /// <summary>
        /// Defines the method to update the point entity properties to bacnet
        /// </summary>
        /// <param name="pointEntityCommon">point entity common object</param>
        /// <param name="entityPropertyModelToBeUpdated">Entity property model To Be Updated</param>
        public void Update(PointEntityCommon pointEntityCommon, EntityPropertyModel entityPropertyModelToBeUpdated)
        {
            // A single property is wrapped into a one-item model because the handler writes whole
            // point models.
            var pointEntityModel = new PointEntityModel
            {
                PointEntityCommonData = pointEntityCommon,
                ListOfPropertyDetailsModel = new List<EntityPropertyModel> {entityPropertyModelToBeUpdated}
            };
            // Returns before the device answers; the result arrives through
            // ControllerWriteCompleted.
            _pointCheckoutBacnetHandler.UpdatePointCheckoutProperty(pointEntityModel);
        }

    }
}
