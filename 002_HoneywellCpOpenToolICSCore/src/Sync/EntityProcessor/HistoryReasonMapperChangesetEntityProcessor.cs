/*
 * Applies server changesets of history-reason mapper entities to the local store for one project.
 * The constructor tells the shared base which properties hold references, and which cache
 * translates each one between local integer ids and server Guids. ProcessAsync resets the
 * operation handler, resolves the project id and loads the project's change-tracking entries once.
 * It then passes every item through the base ProcessEntity and inserts all queued entities in one
 * batch. Inserted entities are added to the cache, and a failed insert throws.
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
    public class HistoryReasonMapperChangesetEntityProcessor : BaseChangesetEntityProcessor<HistoryReasonMapperCoreModel>
    {
        /// <summary>
        /// Exposes the shared history-reason mapper cache to the base class as this processor's
        /// main cache.
        /// </summary>
        protected override Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.TwoKeyDictionary<string, string, HistoryReasonMapperCoreModel> MainCache
        {
            get { return DataCacheHolder.HistoryReasonMappersCache; }
        }
        public HistoryReasonMapperChangesetEntityProcessor(IHistoryReasonMapperService historyReasonMapperService,
                                                           IProjectService projectService,
                                                           ICheckoutReasonService checkoutReasonsService,
                                                           IPointHistoryService checkoutTestHistoryService,
                                                           IEntityOperationHandler<HistoryReasonMapperCoreModel> entityOperationHandler,
                                                           IObjectMapperForSync objectMapperForSync,
                                                           IChangeTrackingService projectChangeTrackingService)
            : base(entityOperationHandler, objectMapperForSync,
                       projectChangeTrackingService, historyReasonMapperService)
        {
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.HistoryReasonMapper;
            EntityTypeSupported = EntityType.HistoryReasonMapper;
            // Local-to-server direction: the core model's integer TestHistoryId, ReasonId and
            // ProjectId are each paired with the cache that maps that id to a Guid.
            var testHistoryId = GetMemberPropertyName<HistoryReasonMapperCoreModel, int>(x => x.TestHistoryId);
            var reasonId = GetMemberPropertyName<HistoryReasonMapperCoreModel, int>(x => x.ReasonId);
            var projectId = GetMemberPropertyName<HistoryReasonMapperCoreModel, int>(x => x.ProjectId);
            IdToGuidConverterMap.Add(testHistoryId, DataCacheHolder.CheckoutTestHistoryCache);
            IdToGuidConverterMap.Add(reasonId, DataCacheHolder.CheckoutReasonsCache);
            IdToGuidConverterMap.Add(projectId, DataCacheHolder.ProjectCache);
            // Server-to-local direction registers only the two Guid references of the server
            // model, TestHistoryId and ReasonId; ProjectId is not in this map.
            var testHistoryGuid = GetMemberPropertyName<HistoryReasonMapper, Guid>(x => x.TestHistoryId);
            var reasonGuid = GetMemberPropertyName<HistoryReasonMapper, Guid>(x => x.ReasonId);
            GuidToIdConverterMap.Add(testHistoryGuid, DataCacheHolder.CheckoutTestHistoryCache);
            GuidToIdConverterMap.Add(reasonGuid, DataCacheHolder.CheckoutReasonsCache);

        }
        protected override HistoryReasonMapperCoreModel GetExistingEntity(ChangesetItem item)
        {
            // Existing rows are fetched from the data service by the item's entity Guid, not read
            // from a cache.
            var guid = item.EntityId;
            return DataService.GetByGuid(guid);
        }

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
            // Clearing the handler first keeps entities queued by an earlier call out of this
            // call's InsertAllEntities.
            EntityOperationHandler.Clear();
            // The project cache is keyed by the lowercase Guid string and yields the integer id as
            // a string; int.Parse throws if that value is not an integer.
            var projectId = int.Parse(DataCacheHolder.ProjectCache.SwitchToSecond(projectGuid.ToString().ToLower()));
            var propertyMap = ObjectMapperForSync.GetServerToLocalPropertyMap(EntityTypeSupported.ToString());
            // ToList runs the tracking query once, so every ProcessEntity call shares the same
            // in-memory list instead of querying again.
            var allTrackingEntries = ChangeTrackingService.GetFiltered(new ChangeTrackingSearchParameters()
            {
                ProjectId = projectId,
                EntityType = EntityTypeSupported
            }).ToList();
            foreach(var item in changesetItems)
                ProcessEntity(item, projectId, propertyMap, allTrackingEntries);
            // Nothing is written while items are processed; the handler inserts everything queued
            // through the data service in this one call.
            var insertResult = EntityOperationHandler.InsertAllEntities(DataService);
            if (insertResult.IsSucceeded)
            {
                try
                {
                    // A NotImplementedException from the cache update is swallowed, so rows that
                    // are already inserted still count as a successful sync.
                    AddAllToCache(insertResult.Entity);
                }
                catch (NotImplementedException)
                {
                }
            }
            else
            {
                // The cache is left untouched when the insert fails.
                throw new Exception("Failed to insert history reasons");
            }
        }
    }
}
