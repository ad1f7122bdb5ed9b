/*
 * Declares a lookup of a point's event enrollment properties for checkout models. The lookup
 * returns a PointEntityModel and also declares an event that carries one.
 */
using System;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    /// <summary>
    /// Reads the event enrollment properties of a point.
    /// </summary>
    public interface IEventEnrollmentCoordinator<T> where T : PointCheckoutCoreModelBase
    {
        event EventHandler<EventArgs<PointEntityModel>> PointCheckoutPropertiesRecieved;
        PointEntityModel GetPointCheckoutProperties(int pointId, CheckoutType checkoutType, bool isControllerOnline, uint objectId);
    }
}
