/*
 * Applies server changesets of links between functional checkout history records and checkout
 * reasons to the local store. The constructor registers the project, history and reason properties
 * for GUID-to-id conversion and back. ProcessAsync then runs each item through the base
 * ProcessEntity against the project's change-tracking records, bulk-inserts the queued entities
 * and adds them to FCHistoryMapperCache. Unlike the history processor, it does no custom SOO
 * mapping and no follow-up status or percentage updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using CentralizedEntity = Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models.FunctionalCheckoutReasonMapper;
namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class FunctionalCheckoutReasonMapperEntityChangesetProcessor : BaseChangesetEntityProcessor<FunctionalCheckoutReasonMapperCoreModel>
    {
        /// <summary>
        /// Cache of mapper rows that AddAllToCache fills after a successful insert.
        /// </summary>
        protected override TwoKeyDictionary<string, string, FunctionalCheckoutReasonMapperCoreModel> MainCache
        {
            get { return DataCacheHolder.FCHistoryMapperCache; }
        }
        public FunctionalCheckoutReasonMapperEntityChangesetProcessor(IFunctionalCheckoutReasonMapperService mapperService, IProjectService projectService,
            IEntityOperationHandler<FunctionalCheckoutReasonMapperCoreModel> entityOperationHandler,
            IObjectMapperForSync objectMapperForSync, IChangeTrackingService projectChangeTrackingService)
            : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, mapperService)
        {
            // The order value places this processor relative to the other entity processors.
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.FunctionalCheckoutReasonMapper;
            EntityTypeSupported = EntityType.FunctionalCheckoutReasonMapper;

            string server1 = GetMemberPropertyName<CentralizedEntity, Guid>(x => x.ProjectId);
            GuidToIdConverterMap.Add(server1, DataCacheHolder.ProjectCache);

            // History GUIDs are resolved through FCHistoryCache, which is the history processor's
            // MainCache.
            string server2 = GetMemberPropertyName<CentralizedEntity, Guid>(x => x.TestHistoryId);
            GuidToIdConverterMap.Add(server2, DataCacheHolder.FCHistoryCache);

            string server3 = GetMemberPropertyName<CentralizedEntity, Guid>(x => x.ReasonId);
            GuidToIdConverterMap.Add(server3, DataCacheHolder.CheckoutReasonsCache);

            // The local column is FunctionalCheckoutHistoryId while the server property is
            // TestHistoryId; both convert through the same history cache.
            string client1 = GetMemberPropertyName<DAL.Models.FunctionalCheckoutReasonMapper, int>(x => x.FunctionalCheckoutHistoryId);
            IdToGuidConverterMap.Add(client1, DataCacheHolder.FCHistoryCache);

            string client2 = GetMemberPropertyName<DAL.Models.FunctionalCheckoutReasonMapper, int>(x => x.ReasonId);
            IdToGuidConverterMap.Add(client2, DataCacheHolder.CheckoutReasonsCache);

            string client3 = GetMemberPropertyName<DAL.Models.FunctionalCheckoutReasonMapper, int>(x => x.ProjectId);
            IdToGuidConverterMap.Add(client3, DataCacheHolder.ProjectCache);
        }
        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
            Logger.Info("ChangesetDataUpdater", () => "ChangesetDataUpdater : FunctionalCheckoutReasonMapperEntityProcessor : Start @ : " + TimeProvider.GetCurrentTime());
            // Drops operations queued by an earlier run so only this changeset gets inserted.
            this.EntityOperationHandler.Clear();
            // The lowercase project GUID is looked up in the project cache; its second key is the
            // local id as text.
            int localProjectId = int.Parse(DataCacheHolder.ProjectCache.SwitchToSecond(projectGuid.ToString().ToLower()));
            IDictionary<string, string> serverToLocalPropertyMap = this.ObjectMapperForSync.GetServerToLocalPropertyMap(this.EntityTypeSupported.ToString());
            // Change-tracking records for this project and entity type, loaded once and passed to
            // every ProcessEntity call.
            List<ChangeTrackingCoreModel> changeTrackingmodels = ChangeTrackingService.GetFiltered(new ChangeTrackingSearchParameters() { ProjectId = localProjectId, EntityType = EntityTypeSupported }).ToList();
            foreach (var changesetItem in changesetItems)
            {
                ProcessEntity(changesetItem, localProjectId, serverToLocalPropertyMap, changeTrackingmodels);
            }

            // All queued operations go in one InsertAllEntities call; a failed result throws, so
            // the end log entry is not written.
            EntityOperationResult<IEnumerable<FunctionalCheckoutReasonMapperCoreModel>> result = this.EntityOperationHandler.InsertAllEntities(DataService);
            if (result.IsSucceeded)
            {
                // A NotImplementedException from AddAllToCache is swallowed; any other exception
                // propagates.
                try { AddAllToCache(result.Entity); }
                catch (System.NotImplementedException) { }
            }
            else
            { throw new Exception("Failed to insert functional checkouts"); }
            Logger.Info("ChangesetDataUpdater", () => "ChangesetDataUpdater : FunctionalCheckoutReasonMapperEntityProcessor : End @ : " + TimeProvider.GetCurrentTime());
        }
    }
}
