/*
 * Binds the output side of a plant's functional checkout. It loads output points with no parameter
 * rows, and it passes value writes and value refreshes to the coordinator only when the caller
 * reports the controller online. The base class owns the row lists and fills them from the
 * controller's answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters
{
    /// <summary>
    /// Output points of a plant; writes and reads reach the controller only while it is online.
    /// </summary>
    public class FCOutputPointSummaryPresenter : FCPointSummaryPresenterBase, IFCOutputPointSummaryPresenter
    {
        public FCOutputPointSummaryPresenter(IFCPointSummaryCoordinator coordinator)
            : base(coordinator, PositionType.Output)
        {
        }

        public void LoadData(int controllerId, int plantId, Action onLoaded)
        {
            // Parameters are read as an empty sequence, so ParameterViewModels is cleared on each
            // load and stays empty for outputs.
            Load(controllerId, plantId,
                () => Coordinator.GetPointSummaryEntitiesForOutput(controllerId, plantId),
                Enumerable.Empty<PointEntityModel>,
                onLoaded);
        }

        public void UpdatePresentValue(int dataPointId, string value, bool isControllerOnline)
        {
            // An offline call is dropped with no error, and nothing is kept to send later.
            if (isControllerOnline)
            {
                Coordinator.UpdatePresentValue(dataPointId, value);
            }
        }

        public void RefreshValues(List<int> dataPointIds, bool isControllerOnline)
        {
            if (isControllerOnline)
            {
                Coordinator.RefreshValuesFromController(dataPointIds);
            }
        }
    }
}
