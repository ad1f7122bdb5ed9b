using System;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Common;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces
{
    /// <summary>
    /// Checkout of one point: its view model, filled from the database and then from the
    /// controller, property writes and the checkout status. Screens also call it through dynamic.
    /// </summary>
    public interface IPointCheckoutPresenter<T> where T : PointCheckoutBase
    {
        /// <summary>
        /// Raised with the result of each property write, when it is done.
        /// </summary>
        event EventHandler<EventArgs<WriteResult>> PointPropertyUpdated;

        T PointCheckoutViewModel { get; }

        /// <summary>
        /// Fills the view model from the database and, when online, asks the controller for the
        /// live values, which follow.
        /// </summary>
        void FillPointCheckoutProperties(int pointId, CheckoutType checkoutType, bool isControllerOnline);

        /// <summary>
        /// Asks the controller again for the named properties of the point.
        /// </summary>
        void FillSpecificPointCheckOutProperties(ParameterDataForUpdate parameterData, bool isControllerOnline);

        /// <summary>
        /// Writes the named properties: to the controller when online and the property lives
        /// there, otherwise to the database.
        /// </summary>
        void UpdatePointCheckoutProperties(ParameterDataForUpdate parameterData, bool isControllerOnline);

        bool SetCheckoutStatus(PointCheckoutStatus checkoutStatus, bool isWiring);

        CheckoutInfo GetCheckoutInfo(CheckoutType checkoutType);

        /// <summary>
        /// Reads the point from the controller again unless an earlier read is still unanswered.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Stops following the point's controller answers.
        /// </summary>
        void Clear();
    }
}
