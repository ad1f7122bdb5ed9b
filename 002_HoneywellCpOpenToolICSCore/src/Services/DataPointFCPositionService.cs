/*
 * Reads and updates the stored positions of data points per controller and plant, including
 * whether each position is pinned. All methods share one repository query: NewQuery resets it and
 * each Where narrows it in place. UpdatePinStatus works as an upsert. GetOldEntry looks for a row
 * with the same controller, data point, parameter point and plant; that row is updated if found,
 * otherwise a new row is inserted. Pin state is stored as an int, 1 for pinned and 0 for not.
 */
using DataModel = Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Core = Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using System;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CpOpen.Tool.ICS.Core;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public class DataPointFCPositionService : BaseService<DataPointFCPositionCoreModel, DataModel.DataPointFCPosition>, IDataPointFCPositionService
    {
        #region Constructors
        public DataPointFCPositionService(IRepository<DataModel.DataPointFCPosition> repository)
            : base(repository)
        {
            // The base constructor has already received the null repository, so a replacement is
            // resolved from the IoC container and assigned afterwards.
            if (repository == null)
            {
                Repository = InversionOfControlWrapper.GetInstance().Create<IRepository<DataModel.DataPointFCPosition>>();
            }
        }
        #endregion

        #region Public methods
        public IEnumerable<DataPointFCPositionCoreModel> GetFiltered(DataPointFCPositionSearchParameters filter)
        {
            Repository.NewQuery();
            if (filter.ProjectId.HasValue)
            {
                Repository.Where(dp => dp.ProjectId == filter.ProjectId.Value);
            }
            if (filter.ControllerId.HasValue)
            {
                Repository.Where(dp => dp.ControllerId == filter.ControllerId.Value);
            }
            if (filter.PlantId.HasValue)
            {
                Repository.Where(dp => dp.PlantId == filter.PlantId.Value);
            }

            // IsPinned is an int column, so the nullable bool becomes 1 or 0. A null isPinned
            // applies no pin filter at all.
            if (filter.isPinned.HasValue)
            {
                int isPinnedValue = filter.isPinned.Value ? 1 : 0;
                Repository.Where(dp => dp.IsPinned == isPinnedValue);
            }

            // Unlike the optional filters above, PositionType is always applied, so results cover
            // one position type only.
            int positionTypeValue = (int)filter.PositionType;
            Repository.Where(dp => dp.PositionType == positionTypeValue);
            return ObjectMapper.GetInstance().Map<DataPointFCPositionCoreModel, DataModel.DataPointFCPosition>(Repository);
        }

        /// <summary>
        /// Retrieves the Manually Added And Pinned data point FC position ids based on the filter conditions
        /// </summary>
        /// <param name="controllerId">The ID of the controller.</param>
        /// <param name="plantId">The ID of the plant.</param>
        /// <param name="positionType">Type of the position.</param>
        /// <returns>List of Manually Added And Pinned data point FC position ids</returns>
        public IEnumerable<int> GetManuallyAddedAndPinnedIds(int controllerId, int plantId, PositionType positionType)
        {   
            Repository.NewQuery();

            // Keeps every row for the plant, plus the controller's pinned rows from any plant; the
            // next Where limits both to the position type. With plantId 9 and controllerId 4, a
            // pinned row for controller 4 in plant 2 is returned, but an unpinned one is not.
            Repository.Where(dp => dp.PlantId == plantId || (dp.ControllerId == controllerId && dp.IsPinned == 1));
            Repository.Where(dp => dp.PositionType == (int)positionType);

            return Repository.Select(dp => dp.Id);
        }

        public bool UpdatePinStatus(int plantId, int controllerId, int projectId, int? dataPointId, int? parameterPointId, PositionType positionType, bool isPinned)
        {
            InsertionOperationResult insert = null;
            DatabaseOperationResult update = DatabaseOperationResult.INVALID_INPUTS_ERROR;

            DataModel.DataPointFCPosition pinnedInfoToBeChanged = new DataModel.DataPointFCPosition()
            {
                PlantId = plantId,
                ControllerId = controllerId,
                ProjectId = projectId,
                DataPointId = dataPointId,
                ParameterPointId = parameterPointId,
                PositionType = (int)positionType,
                IsPinned = isPinned ? 1 : 0
            };

            // The lookup ignores PositionType and ProjectId. A row with the same controller,
            // points and plant is therefore updated rather than a second row inserted, even when
            // position type or project differ.
            DataModel.DataPointFCPosition oldEntity = GetOldEntry(pinnedInfoToBeChanged);
            if (oldEntity == null)
            {
                insert = Repository.Insert(pinnedInfoToBeChanged, true);
            }
            else
            {
                // Copying the stored Id makes the update target the existing row.
                pinnedInfoToBeChanged.Id = oldEntity.Id;
                update = Repository.Update(pinnedInfoToBeChanged, oldEntity);
            }
            // update starts as INVALID_INPUTS_ERROR, so the insert path is judged only by the
            // inserted item and the update path only by its result.
            if ((insert != null && insert.insertItem != null) || update == DatabaseOperationResult.SUCCESSFUL)
            {
                return true;
            }

            return false;
        }

        private DataModel.DataPointFCPosition GetOldEntry(DataModel.DataPointFCPosition model)
        {
            Repository.NewQuery();

            var lst = Repository.Where(a => (a.ControllerId == model.ControllerId) && a.DataPointId == model.DataPointId && a.ParameterPointId == model.ParameterPointId
                      && a.PlantId == model.PlantId).FirstOrDefault();

            // The match is read again by Id, and the stored entity it returns becomes the original
            // passed to Update.
            return lst != null ? Repository.Get(lst.Id) : null;
        }
        #endregion
    }
}
