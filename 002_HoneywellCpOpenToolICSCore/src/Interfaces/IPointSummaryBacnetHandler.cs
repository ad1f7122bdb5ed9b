/*
 * Declares a handler for point summary reads and writes over lists of point models. Each kind of
 * request has a completion event, and the bulk read and write also have timeout events. A caller
 * therefore needs to subscribe before issuing a request to be sure of seeing its outcome.
 */
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    public interface IPointSummaryBacnetHandler
    {
        void ReadPointSummaryProperties(List<PointEntityModel> listOfPointSummaryEntityModel);
        /// <summary>
        /// Unlike the void ReadPointSummaryProperties, this method returns bool. The list-typed
        /// PropertyValuesForPointsReceived event and PropertyValuesForPointsTimedOut are its
        /// outcome events by name.
        /// </summary>
        bool ReadPointSummaryPropertiesForPoints(List<PointEntityModel> listOfPointSummaryEntityModel);

        event EventHandler<EventArgs<PointEntityModel>> PointPropertiesReceieved;
        /// <summary>
        /// Errors are keyed by int with one ErrorDetails per key, so a single raise can report
        /// failures for several entries.
        /// </summary>
        event EventHandler<EventArgs<Dictionary<int, ErrorDetails>>> PointPropertiesReceievedError;

        event EventHandler<EventArgs<List<PointEntityModel>>> PropertyValuesForPointsReceived;
        event EventHandler PropertyValuesForPointsTimedOut;
        /// <summary>
        /// The outcome arrives as a bool through WritePropertyValuesCompleted, or as a bare
        /// WritePropertyValuesTimedOut.
        /// </summary>
        bool WritePropertiesForPoints(List<PointEntityModel> listOfPointSummaryEntityModel);
        event EventHandler<EventArgs<bool>> WritePropertyValuesCompleted;
        event EventHandler WritePropertyValuesTimedOut;

        void UpdatePointProperty(PointEntityModel point);

        event EventHandler<EventArgs<WriteResult>> WritePropertyCompleted;
    }
}
