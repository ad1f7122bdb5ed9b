/*
 * Adds functional checkout to the point summary contract, keyed by controller and plant. It lists
 * output points, then the inputs and input parameters of one chosen output, and writes present
 * values, parameter defaults and pin state.
 */
using System;
using System.Collections.Generic;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    /// <summary>
    /// Point summaries for functional checkout: outputs, their inputs and parameters, and pinning.
    /// </summary>
    public interface IFCPointSummaryCoordinator : IPointSummaryCoordinator
    {
        /// <summary>
        /// Carries a WriteResult, apart from the bool that UpdatePresentValue returns.
        /// </summary>
        event EventHandler<EventArgs<WriteResult>> UpdatePresentValueCompleted;
        IEnumerable<PointEntityModel> GetPointSummaryEntitiesForOutput(int controllerId, int plantId);
        IEnumerable<PointEntityModel> GetPointSummaryEntitiesForInput(int controllerId, int plantId, int outputPointId);
        IEnumerable<PointEntityModel> GetInputParametersEntities(int controllerId, int plantId, int outputPointId);
        bool UpdatePresentValue(int pointId, string value);
        bool UpdateParameterDefaultValue(int parameterId, string value);
        void RefreshParameterValuesFromController(IList<int> parameterIdsToRefresh);
        /// <summary>
        /// DataPointId and ParameterPointId are both nullable, so a pin can target either a data
        /// point or a parameter.
        /// </summary>
        bool UpdateFunctionalCheckoutPinProperty(int PlantId, int ControllerId, int ProjectId, int? DataPointId, int? ParameterPointId, PositionType positionType, bool IsPinned);
    }
}
