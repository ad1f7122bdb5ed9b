/*
 * Declares the service for data point positions: a filtered query, lookup of ids that are manually
 * added and pinned, and pin updates.
 */
using System;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public interface IDataPointFCPositionService : IService<DataPointFCPositionCoreModel>
    {
        IEnumerable<DataPointFCPositionCoreModel> GetFiltered(DataPointFCPositionSearchParameters filter);
        IEnumerable<Int32> GetManuallyAddedAndPinnedIds(int controllerId, int plantId,PositionType positionType);
        /// <summary>
        /// Both point ids are nullable, so a single call can name a data point, a parameter point,
        /// or neither. PositionType is a flags enum, so Input | Output, value 3, may be passed.
        /// </summary>
        bool UpdatePinStatus(Int32 PlantId,
                              Int32 ControllerId,
                              Int32 ProjectId,
                              Int32? DataPointId,
                              Int32? ParameterPointId,
                              PositionType positionType,
                              Boolean IsPinned);
    }
}
