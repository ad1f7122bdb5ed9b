using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces
{
    /// <summary>
    /// The project overview: controller counts and the checkout results per checkout kind.
    /// </summary>
    public interface IOverviewPresenter
    {
        OverviewHeaderViewModel GetOverviewHeaderData(int projectId);

        /// <summary>
        /// onReady gets the results on the calling thread.
        /// </summary>
        void GetOverviewData(int projectId, Action<List<OverviewItemViewModel>> onReady);
    }
}
