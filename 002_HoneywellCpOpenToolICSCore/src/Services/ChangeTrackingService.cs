/*
 * Queries and deletes change tracking records through a repository that holds its own query state.
 * NewQuery resets that query and each later Where narrows it in place. GetFiltered and
 * GetOriginalEntity each start with NewQuery, so calling either one discards any query built
 * earlier on the same repository.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using Interfaces.Services;
    using Model;
    using Honeywell.CpOpen.Tool.ICS.Core;
    using DataModel = Honeywell.CPOpen.Tool.ICS.DAL.Models;
    using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
    using System;

    /// <summary>
    /// Handles the core functionality for ChangeTracking
    /// </summary>
    public class ChangeTrackingService : BaseService<ChangeTrackingCoreModel, DataModel.ChangeTracking>, IChangeTrackingService
    {
        #region Constructor

        public ChangeTrackingService(IRepository<DataModel.ChangeTracking> changeTrackingRepository) : base(changeTrackingRepository)
        { }
        #endregion
        /// <summary>
        ///  Retrieves ChangeTrackingCoreModel based on the filter conditions
        /// </summary>
        /// <param name="filter">Filter parameters</param>
        /// <returns> Collection of  ChangeTrackingCoreModel</returns>
        public IEnumerable<ChangeTrackingCoreModel> GetFiltered(ChangeTrackingSearchParameters filter)
        {
            // The Where calls below narrow the repository's own query rather than building a new
            // one from their return value. A filter with neither ProjectId nor EntityType
            // therefore maps every record.
            Repository.NewQuery();

            if (filter.ProjectId.HasValue)
            {
                Repository.Where(t => t.ProjectId == filter.ProjectId.Value);
            }

            if (filter.EntityType.HasValue)
            {
                Repository.Where(t => t.EntityType == filter.EntityType.Value);
            }
            return ObjectMapper.GetInstance().Map<ChangeTrackingCoreModel, DataModel.ChangeTracking>(Repository);
        }


        /// <summary>
        /// Delete function for the ChangeTracking model
        /// </summary>
        /// <param name="model">Model that needs to deleted</param>
        /// <returns>Returns true in case sucessfull operation otherwise flase</returns>
        public override bool Delete(ChangeTrackingCoreModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            // The entity handed to Delete carries only EntityId, PropertyName and EntityType; its
            // ProjectId is left unset.
            DataModel.ChangeTracking changeTrackingDBModel = new DataModel.ChangeTracking()
            {
                EntityId = model.EntityId,
                PropertyName = model.PropertyName,
                EntityType = model.EntityType
            };
            return Repository.Delete(changeTrackingDBModel, true) == DatabaseOperationResult.SUCCESSFUL;
        }

        /// <summary>
        /// Finds the stored record with the same EntityId, PropertyName, EntityType and ProjectId.
        /// It returns null when none exists and the first match when there are several.
        /// </summary>
        protected override DataModel.ChangeTracking GetOriginalEntity(DataModel.ChangeTracking entity)
        {
            Repository.NewQuery();
            IRepository<DataModel.ChangeTracking> originalItems = Repository.Where(e => e.EntityId == entity.EntityId && e.PropertyName == entity.PropertyName && e.EntityType == entity.EntityType && e.ProjectId == entity.ProjectId);
            return originalItems.FirstOrDefault();
        }

    }
}
