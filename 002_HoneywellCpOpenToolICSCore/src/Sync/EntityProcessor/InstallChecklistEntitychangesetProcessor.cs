/*
 * Syncs install checklists for one project from server changesets into the local store and keeps
 * the checklist cache in step. Checklists are cached under two keys taken from their controller:
 * the lowercase controller Guid string and the controller's integer id string. ProcessAsync resets
 * the handler, resolves the project id and loads tracking entries once. It then processes each
 * item and batch-inserts, and either caches the inserted entities or throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class InstallChecklistEntitychangesetProcessor : BaseChangesetEntityProcessor<InstallChecklistCoreModel>
    {

        protected override Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.TwoKeyDictionary<string, string, InstallChecklistCoreModel> MainCache
        {
            get { return DataCacheHolder.InstallchecklistCache; }
        }

        public InstallChecklistEntitychangesetProcessor(IEntityOperationHandler<InstallChecklistCoreModel> entityOperationHandler, IObjectMapperForSync objectMapperForSync, IChangeTrackingService projectChangeTrackingService, IInstallCheckListService dataService)
            : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, dataService)
        {
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.InstallChecklist;
            EntityTypeSupported = EntityType.IcsInstallChecklist_V1;
            // The same server property name is registered in both directions, so ProjectId and
            // ControllerId convert between Guid and id through the project and controller caches
            // either way.
            var projectGuidPropertyName = GetMemberPropertyName<InstallChecklist, Guid>(x => x.ProjectId);
            GuidToIdConverterMap.Add(projectGuidPropertyName, DataCacheHolder.ProjectCache);
            IdToGuidConverterMap.Add(projectGuidPropertyName, DataCacheHolder.ProjectCache);
            var controllerIdPropertName = GetMemberPropertyName<InstallChecklist, Guid>(x => x.ControllerId);
            GuidToIdConverterMap.Add(controllerIdPropertName, DataCacheHolder.ControllersCache);
            IdToGuidConverterMap.Add(controllerIdPropertName, DataCacheHolder.ControllersCache);

        }

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
            // Clearing the handler first keeps entities queued by an earlier call out of this
            // call's single batch insert.
            EntityOperationHandler.Clear();
            // Throws from int.Parse if the project cache returns a value that is not an integer
            // string.
            var projectId = int.Parse(DataCacheHolder.ProjectCache.SwitchToSecond(projectGuid.ToString().ToLower()));
            var propertyMap = ObjectMapperForSync.GetServerToLocalPropertyMap(EntityTypeSupported.ToString());
            // Materialised once so that every ProcessEntity call below reuses the same tracking
            // entries.
            var allTrackingEntries = ChangeTrackingService.GetFiltered(new ChangeTrackingSearchParameters
            {
                ProjectId = projectId,
                EntityType = EntityTypeSupported
            }).ToList();
            foreach (var item in changesetItems)
                ProcessEntity(item, projectId, propertyMap, allTrackingEntries);
            // Entities queued by ProcessEntity are written together here through the install
            // checklist data service.
            var insertResult = EntityOperationHandler.InsertAllEntities(DataService);
            if (insertResult.IsSucceeded)
            {
                try
                {
                    // Any NotImplementedException from the cache update is ignored, so a completed
                    // insert is not reported as a failure.
                    AddAllToCache(insertResult.Entity);
                }
                catch (NotImplementedException)
                {
                }
            }
            else
            {
                throw new Exception("Failed to insert install checklists");
            }
        }

        protected override InstallChecklistCoreModel GetExistingEntity(ChangesetItem changeset)
        {
            // Looks the checklist up with the item's EntityId as the first key. AddToCache uses
            // the lowercase controller Guid as that key, so a match needs the EntityId string to
            // equal it. Returns null when no such key exists.
            return DataCacheHolder.InstallchecklistCache.ContainsFirstKey(changeset.EntityId.ToString())
                       ? DataCacheHolder.InstallchecklistCache[(object) changeset.EntityId.ToString(), Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.Key.First]
                       : (InstallChecklistCoreModel) null;
        }

        protected override void AddToCache(InstallChecklistCoreModel entity)
        {
            // Example: a checklist with ControllerId 7 whose controller maps to Guid string G is
            // stored under the pair (lowercase G, "7"), so a later checklist for controller 7
            // writes to the same key pair.
            DataCacheHolder.InstallchecklistCache[DataCacheHolder.ControllersCache.SwitchToFirst(entity.ControllerId.ToString()).ToLower(), entity.ControllerId.ToString()] = entity;
        }

        protected override void AddAllToCache(IEnumerable<InstallChecklistCoreModel> entities)
        {
            // Same keying as AddToCache, applied to each inserted entity.
            foreach (var entity in entities)
                DataCacheHolder.InstallchecklistCache[DataCacheHolder.ControllersCache.SwitchToFirst(entity.ControllerId.ToString()).ToLower(), entity.ControllerId.ToString()] = entity;
        }

        protected override void RemoveFromCache(InstallChecklistCoreModel entity)
        {
            // Removal uses only the second key, the controller id string.
            DataCacheHolder.InstallchecklistCache.RemoveBySecond(entity.ControllerId.ToString());
        }
    }
}
