/*
 * Applies server changesets of functional checkout history records to the local store, then
 * carries their effects into SOOs and controllers. The constructor registers which property names
 * hold GUIDs or local ids to swap through the shared caches, and the two custom mappers handle
 * SOOId, whose cache is keyed by a tuple. ProcessAsync runs each item through the base
 * ProcessEntity, bulk-inserts the queued results, copies the newest checkout status onto each
 * touched SOO and recalculates functional checkout percentages per controller. The SOO id list is
 * instance state, reset at the start of every ProcessAsync call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using CentralizedEntity = Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models.FunctionalCheckoutHistory;
namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class FunctionalCheckoutHistoryEntityChangesetProcessor : BaseChangesetEntityProcessor<FunctionalCheckoutHistoryCoreModel>
    {
        private ISOOService _sooService;
        /// <summary>
        /// Local SOO ids gathered from non-delete items during one ProcessAsync run; cleared at its
        /// start and read by UpdateSooStatus.
        /// </summary>
        private List<int> _sooIds;
        protected override TwoKeyDictionary<string, string, FunctionalCheckoutHistoryCoreModel> MainCache
        {
            get { return DataCacheHolder.FCHistoryCache; }
        }
        public FunctionalCheckoutHistoryEntityChangesetProcessor(IFunctionalCheckoutHistoryService functionalCheckoutHistoryService, IProjectService projectService,
            IEntityOperationHandler<FunctionalCheckoutHistoryCoreModel> entityOperationHandler,
            IObjectMapperForSync objectMapperForSync, IChangeTrackingService projectChangeTrackingService, ISOOService sooService)
            : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, functionalCheckoutHistoryService)
        {
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.FunctionalCheckoutHistory;
            EntityTypeSupported = EntityType.FunctionalCheckoutHistory;
            _sooService = sooService;
            _sooIds = new List<int>();
            // Server GUID properties are resolved to local ids through the named caches; SOOId is
            // not registered here because CustomServerToLocalMapper resolves it with plant and
            // segment.
            string server1 = GetMemberPropertyName<CentralizedEntity, Guid>(x => x.ProjectId);
            GuidToIdConverterMap.Add(server1, DataCacheHolder.ProjectCache);

            string server2 = GetMemberPropertyName<CentralizedEntity, Guid>(x => x.PlantID);
            GuidToIdConverterMap.Add(server2, DataCacheHolder.PlantsCache);

            string server4 = GetMemberPropertyName<CentralizedEntity, Guid>(x => x.SegmentID);
            GuidToIdConverterMap.Add(server4, DataCacheHolder.SegmentsCache);

            // Reverse direction: local integer keys become GUIDs again through the same caches
            // when data goes to the server.
            string client1 = GetMemberPropertyName<DAL.Models.FunctionalCheckoutHistory, int>(x => x.PlantId);
            IdToGuidConverterMap.Add(client1, DataCacheHolder.PlantsCache);

            string client2 = GetMemberPropertyName<DAL.Models.FunctionalCheckoutHistory, int?>(x => x.SegmentId);
            IdToGuidConverterMap.Add(client2, DataCacheHolder.SegmentsCache);

            string client3 = GetMemberPropertyName<DAL.Models.FunctionalCheckoutHistory, int>(x => x.ProjectId);
            IdToGuidConverterMap.Add(client3, DataCacheHolder.ProjectCache);
        }
        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
            Logger.Info("ChangesetDataUpdater", () => "ChangesetDataUpdater : FunctionalCheckoutHistoryEntityProcessor : Start @ : " + TimeProvider.GetCurrentTime());
            // Drops operations queued by an earlier run so only this changeset gets inserted.
            this.EntityOperationHandler.Clear();
            // The project cache is keyed by the lowercase GUID string, and its second key is the
            // local id as text, so a GUID mapped to "7" gives 7.
            int localProjectId = int.Parse(DataCacheHolder.ProjectCache.SwitchToSecond(projectGuid.ToString().ToLower()));
            IDictionary<string, string> serverToLocalPropertyMap = this.ObjectMapperForSync.GetServerToLocalPropertyMap(this.EntityTypeSupported.ToString());
            List<ChangeTrackingCoreModel> changeTrackingmodels = ChangeTrackingService.GetFiltered(new ChangeTrackingSearchParameters() { ProjectId = localProjectId, EntityType = EntityTypeSupported }).ToList();
            _sooIds.Clear();
            foreach (var changesetItem in changesetItems)
            {
                ProcessEntity(changesetItem, localProjectId, serverToLocalPropertyMap, changeTrackingmodels);

                string sooId = GetMemberPropertyName<DAL.Models.FunctionalCheckoutHistory, int>(x => x.SOOId);
                // Delete items are skipped, and a value that does not parse as int, such as a GUID
                // string, is ignored, so only local SOO ids are collected; duplicates do no harm
                // because UpdateSooStatus filters the cache by membership.
                if (changesetItem.Values.ContainsKey(sooId) && changesetItem.Operation != Operation.delete)
                {
                    int id = 0;
                    if (int.TryParse(changesetItem.Values[sooId], out id))
                    {
                        _sooIds.Add(id);
                    }
                }
            }

            EntityOperationResult<IEnumerable<FunctionalCheckoutHistoryCoreModel>> result = this.EntityOperationHandler.InsertAllEntities(DataService);
            if (result.IsSucceeded)
            {
                // A NotImplementedException from AddAllToCache is swallowed; any other exception
                // propagates.
                try { AddAllToCache(result.Entity); }
                catch (System.NotImplementedException) { }
            }
            else
            { throw new Exception("Failed to insert funct"); }

            // Runs after the insert and cache add, so the new history rows are already in
            // MainCache when the newest one is picked.
            UpdateSooStatus(_sooIds);

            IControllerService controllerService = InversionOfControlWrapper.GetInstance().Create<IControllerService>();
            foreach (var controller in DataCacheHolder.ControllersCache.Values)
            {
                // SOOs reach a controller through their plant: if plants 10 and 11 have
                // ControllerId 5, controller 5 is recalculated from SOOs with PlantId 10 or 11.
                // Every cached controller is recalculated and saved, not only those this changeset
                // touched.
                controllerService.RecalcCheckoutPercentage(controller, CheckoutType.FunctionalCheckout, DataCacheHolder.SOOsCache.Values
                    .Where(s => DataCacheHolder.PlantsCache.Values.Where(p => p.ControllerId == controller.Id).Select(p => p.Id).Contains(s.PlantId)));
                controllerService.Save(controller, false);
            }
            Logger.Info("ChangesetDataUpdater", () => "ChangesetDataUpdater : FunctionalCheckoutHistoryEntityProcessor : End @ : " + TimeProvider.GetCurrentTime());
        }
        private void UpdateSooStatus(List<int> sooIds)
        {
            foreach (var soo in DataCacheHolder.SOOsCache.Values.Where(s => sooIds.Contains(s.Id)))
            {
                // TestedOn is a string parsed with DateTimeParser.ParseAllFormats; of histories
                // tested at 09:00 and 14:00, the 14:00 one supplies the status. An SOO with no
                // cached history keeps its status.
                FunctionalCheckoutHistoryCoreModel latestChecklist = MainCache.Values.Where(h => h.SOOId == soo.Id)
                    .OrderByDescending(h => DateTimeParser.ParseAllFormats(h.TestedOn)).FirstOrDefault();
                if (latestChecklist != null)
                {
                    soo.CheckoutStatus = latestChecklist.CheckoutStatus;
                    _sooService.Save(soo, false);
                }
            }
        }

        protected override void CustomServerToLocalMapper(IDictionary<string, string> entityValues)
        {
            string server1 = GetMemberPropertyName<CentralizedEntity, Guid>(x => x.SOOId);
            string server2 = GetMemberPropertyName<CentralizedEntity, Guid>(x => x.PlantID);
            string server3 = GetMemberPropertyName<CentralizedEntity, Guid>(x => x.SegmentID);

            // Expects PlantID to hold an integer string already, or int.Parse throws. A missing or
            // non-numeric SegmentID becomes null, matching SOOs that have no segment.
            int plantId = int.Parse(entityValues[server2]);
            int? segmentId = entityValues.ContainsKey(server3) && int.TryParse(entityValues[server3], out var segId) ? segId : (int?)null;
            // The SOO cache's first key is the tuple of lowercase SOO GUID, plant id and segment
            // id; with no match the GUID value is left in place.
            if (DataCacheHolder.SOOsCache.ContainsFirstKey(Tuple.Create(entityValues[server1].ToLower(), plantId, segmentId)))
            {
                entityValues[server1] = DataCacheHolder.SOOsCache[Tuple.Create(entityValues[server1].ToLower(), plantId, segmentId), /*Key1*/Key.Key1].Id.ToString();
            }
        }

        protected override void CustomLocalToServerMapper(IDictionary<string, string> entityValues)
        {
            string client1 = GetMemberPropertyName<DAL.Models.FunctionalCheckoutHistory, int>(x => x.SOOId);
            // Swaps the local SOO id for its GUID through the cache's second key, the id as text;
            // values without SOOId pass unchanged.
            if (entityValues.ContainsKey(client1))
            {
                entityValues[client1] = DataCacheHolder.SOOsCache[entityValues[client1], /*Key2*/Key.Key2].Guid;
            }
        }
    }
}
