/*
 * Declares a narrower write-only contract with the same UpdatePointCheckoutProperty signature and
 * PointPropertyUpdated event as the checkout coordinator, generic over the same model base.
 */
using System;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    public interface IPointCheckoutUpdateHelper<T> where T : PointCheckoutCoreModelBase
    {
        WriteResult UpdatePointCheckoutProperty(PointEntityModel pointEntityModel, bool isControllerOnline);
        event EventHandler<EventArgs<WriteResult>> PointPropertyUpdated;
    }
}
