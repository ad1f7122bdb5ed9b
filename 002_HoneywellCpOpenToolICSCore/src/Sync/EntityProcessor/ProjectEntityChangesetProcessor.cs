/*
 * Writes server-side project changes into the local store one changeset item at a time. For each
 * item, the item's EntityId is stamped in as the project Guid, and the base ProcessEntity maps the
 * item through the server-to-local property map. The result is then inserted through the entity
 * operation handler and added to ProjectCache, which maps lower-case project Guid strings to local
 * id strings. A project that had no local id before its insert also gets a new overview data
 * record holding only its project id. A failed insert ends the run with an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class ProjectEntityChangesetProcessor : BaseChangesetEntityProcessor<ProjectCoreModel>
    {
        #region Private members

        /// <summary>
        /// Used only to save overview data for projects that had no local id before being inserted.
        /// </summary>
        private readonly IOverviewDataService _overviewDataService;

        #endregion

        #region Protected methods

        /// <summary>
        /// Points the base processor's cache operations at the project cache.
        /// </summary>
        protected override TwoKeyDictionary<string, string, ProjectCoreModel> MainCache
        {
            get { return DataCacheHolder.ProjectCache; }
        }

        #endregion
        #region Constructor

        public ProjectEntityChangesetProcessor(IProjectService projectService,IEntityOperationHandler<ProjectCoreModel> entityOperationHandler,
             IObjectMapperForSync objectMapperForSync, IChangeTrackingService projectChangeTrackingService, IOverviewDataService overviewDataService)
            : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, projectService)
        {
            _overviewDataService = overviewDataService;
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.Project;
            EntityTypeSupported = EntityType.Project;
        }
        #endregion

        #region IEntityChangesetProcessor

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
            Logger.Info("ChangesetDataUpdater",
                 () => "ChangesetDataUpdater : ProjectEntityProcessor ProcessAsync : Start @ : " + TimeProvider.GetCurrentTime());
            // Clears anything the handler queued in an earlier run, so the inserts below start
            // from an empty handler.
            EntityOperationHandler.Clear();
            var propertyMap = ObjectMapperForSync.GetServerToLocalPropertyMap(EntityTypeSupported.ToString());
            Logger.Info("ChangesetDataUpdater",
                () => "ChangesetDataUpdater : ProjectEntityProcessor propertyMap : Start @ : " + TimeProvider.GetCurrentTime());
            foreach (var changesetItem in changesetItems)
            {
                Logger.Info("ChangesetDataUpdater",
                    () => "ChangesetDataUpdater : ProjectEntityProcessor : Start @ : " + TimeProvider.GetCurrentTime());
                // This list is read inside the loop, once per item, filtered by project entity
                // type and ProjectId 0. The 0 matches the project id passed to ProcessEntity
                // below.
                var changeTrackingCoreModelList =
             ChangeTrackingService.GetFiltered(new ChangeTrackingSearchParameters
             {
                 ProjectId = 0,
                 EntityType = EntityTypeSupported
             }).ToList();
                // Copies the item's EntityId into its ProjectGuid value, so the mapped project
                // carries its server Guid.
                AddToEntityValues<Project, Guid>(x => x.ProjectGuid, changesetItem.EntityId, changesetItem.Values);
                // The new-project check has to run before ProcessEntity and AddAllToCache. Once
                // the project is cached, the lookup would return its id and the project would no
                // longer count as new.
                Boolean isNew = false;
                // Checking the project is not updated in local DB, if project is new , overview data need to be created
                if (string.IsNullOrEmpty(DataCacheHolder.ProjectCache.SwitchToSecond(changesetItem.EntityId.ToString().ToLower())))
                {
                    isNew = true;
                }
                ProcessEntity(changesetItem, 0, propertyMap, changeTrackingCoreModelList);
                // Inserts whatever ProcessEntity queued on the handler and returns a result
                // carrying the inserted entities.
                var projectEntityOperationResult = EntityOperationHandler.InsertAllEntities(DataService);
                if (projectEntityOperationResult.IsSucceeded)
                {
                    try
                    {
                        // A NotImplementedException from AddAllToCache is caught and ignored, so
                        // the insert still counts as successful.
                        AddAllToCache(projectEntityOperationResult.Entity);
                    }
                    catch (NotImplementedException)
                    {
                    }
                }
                else
                {
                    // Items after the failing one are not processed.
                    throw new Exception("Failed to insert project");
                }
                if (isNew)
                {
                    OverviewDataCoreModel overviewDataCoreModel = new OverviewDataCoreModel();
                    // Reads the local id that the insert and AddAllToCache placed in the cache.
                    // int.Parse throws if the lookup returns null or non-numeric text.
                    overviewDataCoreModel.ProjectId = int.Parse(DataCacheHolder.ProjectCache.SwitchToSecond(changesetItem.EntityId.ToString().ToLower()));
                    _overviewDataService.Save(overviewDataCoreModel, false);
                }
                Logger.Info("ChangesetDataUpdater",
                    () => "ChangesetDataUpdater : ProjectEntityProcessor : End @ : " + TimeProvider.GetCurrentTime());

            }
        }
        #endregion
    }
}
