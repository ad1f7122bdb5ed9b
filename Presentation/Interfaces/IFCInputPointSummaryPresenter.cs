using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces
{
    /// <summary>
    /// The inputs and parameters of an output point in functional checkout.
    /// </summary>
    public interface IFCInputPointSummaryPresenter
    {
        /// <summary>
        /// Raised with the result of each present value write.
        /// </summary>
        event EventHandler<EventArgs<WriteResult>> UpdatePresentValueCompleted;

        /// <summary>
        /// The input points; the same list object throughout, refilled by LoadData.
        /// </summary>
        List<FCPointSummaryViewModel> PointViewModels { get; }

        /// <summary>
        /// The input parameters; the same list object throughout, refilled by LoadData.
        /// </summary>
        List<FCPointSummaryViewModel> ParameterViewModels { get; }

        /// <summary>
        /// Reads the lists off the calling thread; onLoaded runs on the UI thread.
        /// </summary>
        void LoadData(int controllerId, int plantId, int outputPointId, Action onLoaded);

        void UpdatePresentValue(FCPointSummaryViewModel viewModel, string value, bool isControllerOnline);

        void RefreshValues(List<FCPointSummaryViewModel> viewModels, bool isControllerOnline);

        /// <summary>
        /// Stores the view model's IsPinned; done gets whether it was stored.
        /// </summary>
        void UpdatePinStatus(int projectId, FCPointSummaryViewModel viewModel, Action<bool> done);
    }
}
