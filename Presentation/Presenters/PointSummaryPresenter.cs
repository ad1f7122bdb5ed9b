/*
 * Fills the point list of one controller from the coordinator off the UI thread and keeps the rows
 * current from the controller's answers. It also releases every commanded point in two steps.
 * RelinquishAllPoints stores its callback and asks for the points' modes, and OnModeDataReceived
 * then requests the release. The callback runs once with the outcome, which comes from the
 * completion event, a timeout or a request that could not be sent. Row updates are applied on the
 * UI thread and are followed by PointValuesChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters
{
    public class PointSummaryPresenter : IPointSummaryPresenter
    {
        private readonly IPointSummaryCoordinator _pointSummaryCoordinator;
        /// <summary>
        /// Callback of the running relinquish, or null when none is running, which makes late
        /// completion events do nothing. A second RelinquishAllPoints replaces the first callback,
        /// so the first one is not called.
        /// </summary>
        private Action<bool> _relinquishCompleted;

        public event EventHandler PointValuesChanged;

        public PointSummaryPresenter(IPointSummaryCoordinator pointSummaryCoordinator)
        {
            _pointSummaryCoordinator = pointSummaryCoordinator;
            PointViewModels = new List<PointSummaryViewModel>();
            _pointSummaryCoordinator.PointPropertiesReceieved += OnPointPropertiesReceived;
            _pointSummaryCoordinator.ModeDataReceived += OnModeDataReceived;
            // The completion event and both timeouts end the relinquish through
            // CompleteRelinquish, and the timeouts report false.
            _pointSummaryCoordinator.RefershModeRequestTimedOut += (sender, e) => CompleteRelinquish(false);
            _pointSummaryCoordinator.RelinquishControlCompleted += (sender, e) => CompleteRelinquish(e.Value);
            _pointSummaryCoordinator.RelinquishControlRequestTimedOut += (sender, e) => CompleteRelinquish(false);
        }

        public List<PointSummaryViewModel> PointViewModels { get; }

        public void LoadData(PointSummaryContext context, Action onLoaded)
        {
            BackgroundTaskExecutor.Execute(() =>
            {
                List<PointSummaryViewModel> points = _pointSummaryCoordinator.GetListofPointSummaryEntityModel(context).Select(PointSummaryViewModel.From).ToList();
                UITaskExecutor.Execute(() =>
                {
                    PointViewModels.Clear();
                    PointViewModels.AddRange(points);
                    onLoaded?.Invoke();
                });
            });
        }

        public void RefreshValues(bool isControllerOnline)
        {
            if (isControllerOnline)
            {
                // Requests values only for the rows loaded now, so rows loaded later need another
                // call.
                _pointSummaryCoordinator.RefreshValuesFromController(PointViewModels.Select(point => point.DataPointId).ToList());
            }
        }

        public void RelinquishAllPoints(int controllerId, Action<bool> onCompleted)
        {
            _relinquishCompleted = onCompleted;
            // If the mode request could not be sent, the relinquish ends at once with false.
            if (!_pointSummaryCoordinator.RequestModeDataForDatapoints(controllerId))
            {
                CompleteRelinquish(false);
            }
        }

        /// <summary>
        /// With the modes known, releases the commanded points; when none is commanded there is
        /// nothing to wait for.
        /// </summary>
        private void OnModeDataReceived(object sender, EventArgs<List<PointEntityModel>> e)
        {
            // Mode data that does not follow a RelinquishAllPoints call is ignored.
            if (_relinquishCompleted != null && !_pointSummaryCoordinator.RequestRelinquishControlForAllPoints())
            {
                CompleteRelinquish(true);
            }
        }

        private void CompleteRelinquish(bool relinquished)
        {
            // The field is cleared before the callback is invoked, so the callback runs at most
            // once, even if another event arrives or the callback starts a new relinquish.
            Action<bool> completed = _relinquishCompleted;
            _relinquishCompleted = null;
            completed?.Invoke(relinquished);
        }

        private void OnPointPropertiesReceived(object sender, EventArgs<PointEntityModel> e)
        {
            UITaskExecutor.Execute(() =>
            {
                foreach (PointSummaryViewModel point in PointViewModels.Where(p => p.DataPointId == e.Value.PointEntityCommonData.PointId))
                {
                    point.Update(e.Value);
                }

                // Raised after each answer, even when no row matched.
                PointValuesChanged?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
