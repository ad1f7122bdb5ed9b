using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces
{
    /// <summary>
    /// The point list of a controller with its live values, and relinquishing every commanded
    /// point of the controller.
    /// </summary>
    public interface IPointSummaryPresenter
    {
        /// <summary>
        /// Raised on the UI thread after values read from the controller went into the view models.
        /// </summary>
        event EventHandler PointValuesChanged;

        /// <summary>
        /// The list that LoadData fills; the same list object throughout.
        /// </summary>
        List<PointSummaryViewModel> PointViewModels { get; }

        /// <summary>
        /// Reads the points that the context selects (for example from
        /// PointFiltersPresenter.GetPointSummaryContext) off the calling thread; onLoaded runs on
        /// the UI thread.
        /// </summary>
        void LoadData(PointSummaryContext context, Action onLoaded);

        /// <summary>
        /// Asks the controller for the current values of the listed points.
        /// </summary>
        void RefreshValues(bool isControllerOnline);

        /// <summary>
        /// Reads which points of the controller are commanded and releases them; onCompleted gets
        /// false when the controller did not answer in time.
        /// </summary>
        void RelinquishAllPoints(int controllerId, Action<bool> onCompleted);
    }
}
