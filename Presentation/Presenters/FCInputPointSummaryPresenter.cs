/*
 * Works on the input side of a functional checkout summary through the base class with
 * PositionType.Input. It loads the input points and parameters of one output point. Writes and
 * refreshes go to the coordinator separately for parameter objects and for points. Every write or
 * refresh returns at once when the controller is offline, and write completions are re-raised as
 * this presenter's event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters
{
    /// <summary>
    /// Input points and parameters of an output; writes and reads reach the controller only
    /// while it is online.
    /// </summary>
    public class FCInputPointSummaryPresenter : FCPointSummaryPresenterBase, IFCInputPointSummaryPresenter
    {
        public event EventHandler<EventArgs<WriteResult>> UpdatePresentValueCompleted;

        public FCInputPointSummaryPresenter(IFCPointSummaryCoordinator coordinator)
            : base(coordinator, PositionType.Input)
        {
            // The coordinator's completion is passed on with this presenter as sender.
            Coordinator.UpdatePresentValueCompleted += (sender, e) => UpdatePresentValueCompleted?.Invoke(this, e);
        }

        public void LoadData(int controllerId, int plantId, int outputPointId, Action onLoaded)
        {
            // Both readers are handed to the base Load as delegates, so the base decides when and
            // on which thread they run.
            Load(controllerId, plantId,
                () => Coordinator.GetPointSummaryEntitiesForInput(controllerId, plantId, outputPointId),
                () => Coordinator.GetInputParametersEntities(controllerId, plantId, outputPointId),
                onLoaded);
        }

        public void UpdatePresentValue(FCPointSummaryViewModel viewModel, string value, bool isControllerOnline)
        {
            if (!isControllerOnline)
            {
                return;
            }

            // A parameter object changes its default value; any other point changes its present
            // value.
            if (viewModel.DataPointType == FunctionalCheckOutPointTypeAnalogOrBinary.ParameterObject)
            {
                Coordinator.UpdateParameterDefaultValue(viewModel.DataPointId, value);
            }
            else
            {
                Coordinator.UpdatePresentValue(viewModel.DataPointId, value);
            }
        }

        public void RefreshValues(List<FCPointSummaryViewModel> viewModels, bool isControllerOnline)
        {
            if (!isControllerOnline)
            {
                return;
            }

            // ToLookup splits the ids by kind in one pass, and a missing key gives an empty
            // sequence. For example, two parameters and three points send one parameter refresh
            // with 2 ids and one point refresh with 3. An empty list sends nothing.
            ILookup<bool, int> idsByKind = viewModels.ToLookup(v => v.DataPointType == FunctionalCheckOutPointTypeAnalogOrBinary.ParameterObject, v => v.DataPointId);
            if (idsByKind[true].Any())
            {
                Coordinator.RefreshParameterValuesFromController(idsByKind[true].ToList());
            }

            if (idsByKind[false].Any())
            {
                Coordinator.RefreshValuesFromController(idsByKind[false].ToList());
            }
        }
    }
}
