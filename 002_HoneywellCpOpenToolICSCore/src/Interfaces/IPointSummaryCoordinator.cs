/*
 * Declares the point summary coordinator. It fetches point models for a PointSummaryContext,
 * either whole or paged, and runs several request-then-event operations. The refresh, mode-data
 * and relinquish requests return void or bool, while their data, completion or timeout is reported
 * through the events that follow them.
 */
using System;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    public interface IPointSummaryCoordinator
    {
        IEnumerable<PointEntityModel> GetListofPointSummaryEntityModel(PointSummaryContext pointSummaryContext);
        /// <summary>
        /// Here pageNum and pageSize are uint, so negative values cannot be passed, unlike the int
        /// paging parameters on the services.
        /// </summary>
        IEnumerable<PointEntityModel> GetListofPointSummaryEntityModelPaged(PointSummaryContext pointSummaryContext, uint pageNum, uint pageSize);

        event EventHandler<EventArgs<PointEntityModel>> PointPropertiesReceieved;
        event EventHandler<EventArgs<Dictionary<int, ErrorDetails>>> PointPropertiesErrorReceieved;

        void RefreshValuesFromController(IList<int> datapointIdsToRefresh);
        Dictionary<int, string> GetPlantData(int controllerId);

        /// <summary>
        /// Returns a dictionary keyed by int with one value per key for the given ids. The isWiring
        /// flag is passed through to select which status is read.
        /// </summary>
        Dictionary<int, int> GetPointCheckoutStatus(List<int> listOfDatapointIds, bool isWiring);
        bool RequestModeDataForDatapoints(int controllerId);
        event EventHandler<EventArgs<List<PointEntityModel>>> ModeDataReceived;
        /// <summary>
        /// The event is spelled RefershModeRequestTimedOut, and subscribers must match this exact
        /// name.
        /// </summary>
        event EventHandler RefershModeRequestTimedOut;
        bool RequestRelinquishControlForAllPoints();
        event EventHandler<EventArgs<bool>> RelinquishControlCompleted;
        event EventHandler RelinquishControlRequestTimedOut;
    }
}
