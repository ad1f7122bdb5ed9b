/*
 * Keeps two row lists for one side of a plant's checkout, points and parameters. A derived
 * presenter fills them by calling Load with its own read functions. Load also records the
 * controller and plant ids that UpdatePinStatus sends later, so a pin set before the first Load
 * sends zero for both ids. Answers from the coordinator's PointPropertiesReceieved event go to the
 * parameter list or the point list according to the point's database type. This class changes the
 * lists only inside UITaskExecutor callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Common;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters
{
    /// <summary>
    /// Point rows of one side (inputs or outputs) of a plant's functional checkout. Values read
    /// from the controller go into the rows of the same point; the screens redraw on a timer.
    /// </summary>
    public abstract class FCPointSummaryPresenterBase
    {
        /// <summary>
        /// Output or input, fixed at construction. It is sent with every pin update so the stored
        /// pin belongs to the right side.
        /// </summary>
        private readonly PositionType _positionType;

        protected FCPointSummaryPresenterBase(IFCPointSummaryCoordinator coordinator, PositionType positionType)
        {
            Coordinator = coordinator;
            _positionType = positionType;
            PointViewModels = new List<FCPointSummaryViewModel>();
            ParameterViewModels = new List<FCPointSummaryViewModel>();
            // The handler is attached once, here. Answers for rows that are not loaded yet match
            // nothing and are lost.
            Coordinator.PointPropertiesReceieved += OnPointPropertiesReceived;
        }

        public List<FCPointSummaryViewModel> PointViewModels { get; }

        public List<FCPointSummaryViewModel> ParameterViewModels { get; }

        protected IFCPointSummaryCoordinator Coordinator { get; }

        protected int ControllerId { get; private set; }

        protected int PlantId { get; private set; }

        public void UpdatePinStatus(int projectId, FCPointSummaryViewModel viewModel, Action<bool> done)
        {
            // A parameter row sends its id in the parameter slot and null as the data point id,
            // and a point row does the reverse, so exactly one of the two ids is set.
            bool isParameter = viewModel.DataPointType == FunctionalCheckOutPointTypeAnalogOrBinary.ParameterObject;
            bool updated = Coordinator.UpdateFunctionalCheckoutPinProperty(PlantId, ControllerId, projectId,
                isParameter ? (int?)null : viewModel.DataPointId, isParameter ? viewModel.DataPointId : (int?)null, _positionType, viewModel.IsPinned);
            // done receives whether the coordinator stored the pin, and it runs on the calling
            // thread.
            done?.Invoke(updated);
        }

        /// <summary>
        /// Reads the rows off the calling thread and puts them in the lists on the UI thread,
        /// then calls onLoaded there.
        /// </summary>
        protected void Load(int controllerId, int plantId, Func<IEnumerable<PointEntityModel>> readPoints, Func<IEnumerable<PointEntityModel>> readParameters, Action onLoaded)
        {
            ControllerId = controllerId;
            PlantId = plantId;
            // Both reads finish on the background task before the UI step runs, so the two lists
            // are replaced together and never show new points beside old parameters.
            BackgroundTaskExecutor.Execute(() =>
            {
                List<FCPointSummaryViewModel> points = readPoints().Select(FCPointSummaryViewModel.From).ToList();
                List<FCPointSummaryViewModel> parameters = readParameters().Select(FCPointSummaryViewModel.From).ToList();
                UITaskExecutor.Execute(() =>
                {
                    PointViewModels.Clear();
                    PointViewModels.AddRange(points);
                    ParameterViewModels.Clear();
                    ParameterViewModels.AddRange(parameters);
                    onLoaded?.Invoke();
                });
            });
        }

        private void OnPointPropertiesReceived(object sender, EventArgs<PointEntityModel> e)
        {
            PointEntityCommon common = e.Value.PointEntityCommonData;
            // The point type is mapped to its database type id. Only InputParameter selects the
            // parameter list, and every other type selects the point list.
            bool isParameter = PointDataConverter.GetDbPointTypeId((int)common.PointType) == (int)DbPointType.InputParameter;
            // The list object is chosen now, but Load clears and refills that same object, so the
            // lookup inside the UI callback sees the rows that are current when it runs.
            List<FCPointSummaryViewModel> rows = isParameter ? ParameterViewModels : PointViewModels;
            UITaskExecutor.Execute(() =>
            {
                // Rows are matched by id alone within the chosen list. A point shown in two rows
                // updates both, and an unknown id changes nothing.
                foreach (FCPointSummaryViewModel row in rows.Where(r => r.DataPointId == common.PointId))
                {
                    row.Update(e.Value);
                }
            });
        }
    }
}
