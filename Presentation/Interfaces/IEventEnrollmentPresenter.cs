using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces
{
    /// <summary>
    /// One event enrollment object of a point, read from the controller. Screens call it through
    /// dynamic.
    /// </summary>
    public interface IEventEnrollmentPresenter<T> where T : EventEnrollmentBase
    {
        T PointCheckoutViewModel { get; }

        /// <summary>
        /// objectId is the packed object identifier of the event enrollment; the values follow
        /// when the controller is online.
        /// </summary>
        void FillPointCheckoutProperties(int pointId, CheckoutType checkoutType, bool isControllerOnline, uint objectId);
    }
}
