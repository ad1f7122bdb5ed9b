/*
 * Reads and deletes data point groups through a shared repository query, which each method first
 * resets with NewQuery. Groups can be looked up by output data point, by plant or by project, and
 * deleted by control loop.
 */
using DataModel = Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Core = Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using System;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CpOpen.Tool.ICS.Core;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public class DataPointGroupService : BaseService<DataPointGroupCoreModel, DataModel.DataPointGroup>, IDataPointGroupService
    {
        #region Constructors
        public DataPointGroupService(IRepository<DataModel.DataPointGroup> repository)
            : base(repository)
        { 
        }
        #endregion

        #region Public methods
        public DataPointGroupCoreModel GetByOutputDataPointId(int dataPointId)
        {
            Repository.NewQuery();
            // Returns the first group whose OutputDataPointId matches. When none matches,
            // FirstOrDefault yields null and that null is what gets mapped.
            DataModel.DataPointGroup dataPointGroupDbModel = Repository
                                                    .Where(dpg => dpg.OutputDataPointId == dataPointId)
                                                    .FirstOrDefault();
            return ObjectMapper.GetInstance().Map<DataPointGroupCoreModel, DataModel.DataPointGroup>(dataPointGroupDbModel);
        }

        public IEnumerable<DataPointGroupCoreModel> GetByPlantId(int plantId)
        {
            Repository.NewQuery();
            IRepository<DataModel.DataPointGroup> dataPointGroupDbModels = Repository
                                                    .Where(dpg => dpg.PlantId == plantId);
            return ObjectMapper.GetInstance().Map<DataPointGroupCoreModel, DataModel.DataPointGroup>(dataPointGroupDbModels);
        }

        public IEnumerable<DataPointGroupCoreModel> GetFiltered(DataPointGroupSearchParameters filter)
        {
            Repository.NewQuery();
            // Without a ProjectId no Where is applied, so every group is returned.
            if (filter.ProjectId.HasValue)
            {
                Repository.Where(dg => dg.ProjectId == filter.ProjectId.Value);
            }

            return ObjectMapper.GetInstance().Map<DataPointGroupCoreModel, DataModel.DataPointGroup>(Repository);
        }

        public bool DeleteByControlLoop(Guid controlLoopGuid)
        {
            Repository.NewQuery();
            // Both sides are lowered so the stored ControlLoopId matches regardless of letter
            // case. Guid.ToString gives the hyphenated 32-digit form, so stored ids must use that
            // form to match. The method returns true only when the repository reports SUCCESSFUL.
            string guid = controlLoopGuid.ToString().ToLower();
            return Repository.Delete(dpg => dpg.ControlLoopId.ToLower() == guid, true) == DatabaseOperationResult.SUCCESSFUL;
        }

        #endregion
    }
}
