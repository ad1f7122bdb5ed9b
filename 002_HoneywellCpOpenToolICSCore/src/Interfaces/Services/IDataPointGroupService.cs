/*
 * Declares the data point group service with lookups by plant, by output data point id and by
 * filter, plus deletion by control loop Guid.
 */
using System;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public interface IDataPointGroupService : IService<DataPointGroupCoreModel>
    {
        IEnumerable<DataPointGroupCoreModel> GetByPlantId(int plantId);
        DataPointGroupCoreModel GetByOutputDataPointId(int dataPointId);
        IEnumerable<DataPointGroupCoreModel> GetFiltered(DataPointGroupSearchParameters filter);
        Boolean DeleteByControlLoop(Guid controlLoopGuid);
    }
}
