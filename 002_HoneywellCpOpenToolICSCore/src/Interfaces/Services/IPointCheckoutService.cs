/*
 * Declares the per-point checkout service, generic over a model derived from
 * PointCheckoutCoreModelBase. It reads properties per checkout type, writes updates, sets status,
 * stores values read from the controller, and fetches the latest checkout info.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public interface IPointCheckoutService<T> : IService<T> where T: PointCheckoutCoreModelBase
    {
        T GetPointCheckoutProperties(int pointId, CheckoutType checkoutType);

        WriteResult UpdatePointCheckoutProperty(PointEntityModel pointEntityModel);

        bool SetCheckoutStatus(int pointId, PointCheckoutStatus checkoutStatus, bool isWiring);

        /// <summary>
        /// Returns void, so the caller gets no outcome back from storing the values.
        /// </summary>
        void UpdateControllerValuesToDb(PointEntityModel pointEntityModel);

        CheckoutInfo GetLatestPointCheckoutInfo(int pointId, CheckoutType checkoutType);
    }
}
