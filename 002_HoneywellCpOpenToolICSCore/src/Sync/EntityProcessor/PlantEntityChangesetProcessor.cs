/*
 * Applies a batch of server changeset items for plants to local storage within one project. Each
 * item is handed to the base ProcessEntity together with the project's numeric id, the
 * server-to-local property map and the project's plant change tracks. All queued operations are
 * then written through the plant service in one InsertAllEntities call, and the results go into
 * the plants cache. The constructor registers the controller and project Guid properties in
 * GuidToIdConverterMap against the controllers and project caches.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class PlantEntityChangesetProcessor : BaseChangesetEntityProcessor<PlantCoreModel>
    {
        /// <summary>
        /// Points the base class at the shared plants cache.
        /// </summary>
        protected override TwoKeyDictionary<string, string, PlantCoreModel> MainCache
        {
            get { return DataCacheHolder.PlantsCache; }
        }

        public PlantEntityChangesetProcessor(IEntityOperationHandler<PlantCoreModel> entityOperationHandler,
            IObjectMapperForSync objectMapperForSync,
            IPlantService plantService,
            IChangeTrackingService projectChangeTrackingService)
            : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, plantService)
        {
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.Plant;
            EntityTypeSupported = EntityType.Plant;

            // Property names are read from lambdas rather than literal strings, so the registered
            // keys follow the Plant members.
            string controllerGuidKey = GetMemberPropertyName<Plant, Guid>(x => x.ControllerId);
            string projectGuidKey = GetMemberPropertyName<Plant, Guid>(x => x.ProjectId);
            GuidToIdConverterMap.Add(controllerGuidKey, DataCacheHolder.ControllersCache);
            GuidToIdConverterMap.Add(projectGuidKey, DataCacheHolder.ProjectCache);
        }

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
            // Clearing first means only operations queued by this call are inserted below.
            EntityOperationHandler.Clear();
            IDictionary<string,string> mapper = ObjectMapperForSync.GetServerToLocalPropertyMap(EntityTypeSupported.ToString());
            Logger.Info("ChangesetDataUpdater", () => "ChangesetDataUpdater : PlantEntityProcessor : Start @ : " + TimeProvider.GetCurrentTime());
             
            // The Guid is lowercased before the lookup, and int.Parse throws if the cache returns
            // null or non-numeric text.
            int projectId = int.Parse(DataCacheHolder.ProjectCache.SwitchToSecond(projectGuid.ToString().ToLower()));
            // The tracks are loaded once and materialized with ToList, so every item reuses the
            // same list instead of re-querying.
            var projectTracks = ChangeTrackingService.GetFiltered(new ChangeTrackingSearchParameters()
            {
                ProjectId = projectId,
                EntityType = EntityTypeSupported
            }).ToList();
            foreach (var item in changesetItems)
            {
                ProcessEntity(item, projectId, mapper, projectTracks);
            }

            //only update to database when insert/update/delete in local.
            var result = EntityOperationHandler.InsertAllEntities(DataService);
            if (result.IsSucceeded)
            {
                try
                {
                    // A NotImplementedException from AddAllToCache is ignored, and the inserted
                    // rows stay written.
                    AddAllToCache(result.Entity);
                }
                catch (NotImplementedException)
                {
                }
            }
            else
            {
                // On failure nothing is added to the cache, and the caller sees a plain Exception.
                throw new Exception("Failed to insert plants");
            }
 
            Logger.Info("ChangesetDataUpdater", () => "ChangesetDataUpdater : PlantEntityProcessor : End @ : " + TimeProvider.GetCurrentTime());
        }
    }
}
