using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces
{
    /// <summary>
    /// The output points of a plant in functional checkout.
    /// </summary>
    public interface IFCOutputPointSummaryPresenter
    {
        /// <summary>
        /// The output points; the same list object throughout, refilled by LoadData.
        /// </summary>
        List<FCPointSummaryViewModel> PointViewModels { get; }

        /// <summary>
        /// Reads the list off the calling thread; onLoaded runs on the UI thread.
        /// </summary>
        void LoadData(int controllerId, int plantId, Action onLoaded);

        void UpdatePresentValue(int dataPointId, string value, bool isControllerOnline);

        void RefreshValues(List<int> dataPointIds, bool isControllerOnline);

        /// <summary>
        /// Stores the view model's IsPinned; done gets whether it was stored.
        /// </summary>
        void UpdatePinStatus(int projectId, FCPointSummaryViewModel viewModel, Action<bool> done);
    }
}
