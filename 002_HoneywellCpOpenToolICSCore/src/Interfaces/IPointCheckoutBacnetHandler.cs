/*
 * Declares a handler that reads and writes the checkout properties of a point entity. Every
 * request method returns void, so read data and write acknowledgements come back only through the
 * two events.
 */
using System;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    public interface IPointCheckoutBacnetHandler
    {
        void ReadPointCheckoutPropertiesFromController(PointEntityModel pointEntityModel);
        void UpdatePointCheckoutProperty(PointEntityModel pointEntityModel);
        /// <summary>
        /// This event is the only way read data comes back through this interface, because
        /// ReadPointCheckoutPropertiesFromController returns void.
        /// </summary>
        event EventHandler<EventArgs<PointEntityModel>> PointCheckoutPropertiesReceived;
        event EventHandler<EventArgs<WriteResult>> OnWriteAcknowledgementReceived;
        void Clear();
        void RefreshPointPropertiesOnlyIfPreviousRequestIsAcknowledged(PointEntityModel pointEntityModel);
    }
}
