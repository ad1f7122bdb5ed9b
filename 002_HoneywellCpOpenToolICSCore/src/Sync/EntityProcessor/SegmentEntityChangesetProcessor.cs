/*
 * Applies server changeset items for segments in one project. An item whose PlantID is exactly
 * "-1" is skipped, and each remaining item goes through the base ProcessEntity with the project
 * id, property map and segment change tracks. All queued operations are then inserted through the
 * segment service, and the results are added to the cache. The constructor registers the project
 * and plant Guid properties for id conversion. CustomServerToLocalMapper copies the owning plant's
 * controller id into an item's values.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model.SpecializedSO.LibSO;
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
    public class SegmentEntityChangesetProcessor : BaseChangesetEntityProcessor<SegmentCoreModel>
    {
        /// <summary>
        /// Points the base class at the shared segments cache.
        /// </summary>
        protected override TwoKeyDictionary<string, string, SegmentCoreModel> MainCache
        {
            get { return DataCacheHolder.SegmentsCache; }
        }

        public SegmentEntityChangesetProcessor(IProjectService projectService,
            ISegmentService segmentService,
            IEntityOperationHandler<SegmentCoreModel> entityOperationHandler,
            IPlantService plantService,
            IObjectMapperForSync objectMapperForSync,
            IChangeTrackingService projectChangeTrackingService) : base(entityOperationHandler,
            objectMapperForSync,
            projectChangeTrackingService,
            segmentService)
        {
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.Segment;
            EntityTypeSupported = EntityType.Segment;

            // Project and plant Guid properties are resolved against the project and plants caches
            // respectively.
            string projectGuidKey = GetMemberPropertyName<Segment, Guid>(x => x.ProjectID);
            GuidToIdConverterMap.Add(projectGuidKey, DataCacheHolder.ProjectCache);

            string plantGuidKey = GetMemberPropertyName<Segment, Guid>(x => x.PlantID);
            GuidToIdConverterMap.Add(plantGuidKey, DataCacheHolder.PlantsCache);
        }

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
            Logger.Info("ChangesetDataUpdater", () => "ChangesetDataUpdater : SegmentEntityProcessor : Start @ : " + TimeProvider.GetCurrentTime());
            // Clearing first means only operations queued by this call are inserted below.
            EntityOperationHandler.Clear();

            // The Guid is lowercased for the lookup, and int.Parse throws when the project is not
            // cached or its id is not numeric.
            int projectId = int.Parse(DataCacheHolder.ProjectCache.SwitchToSecond(projectGuid.ToString().ToLower()));

            IDictionary<string, string> mapper = ObjectMapperForSync.GetServerToLocalPropertyMap(EntityTypeSupported.ToString());
            // Tracks are loaded once into a list and shared by every item in the loop.
            var projectTracks = ChangeTrackingService.GetFiltered(new ChangeTrackingSearchParameters()
            {
                ProjectId = projectId,
                EntityType = EntityTypeSupported
            }).ToList();

            foreach (var item in changesetItems)
            {
                // The match is on the exact text "-1"; any other PlantID, or none, is processed.
                if (item.Values.ContainsKey("PlantID") && item.Values["PlantID"] == "-1")
                {
                    // Project/Segment Update is not support in the sync process
                    continue;
                }

                ProcessEntity(item, projectId, mapper, projectTracks);
            }

            //only update to database when insert/update/delete in local.
            var result = EntityOperationHandler.InsertAllEntities(DataService);
            if (result.IsSucceeded)
            {
                try
                {
                    // A NotImplementedException from AddAllToCache is ignored, and the inserted
                    // segments stay written.
                    AddAllToCache(result.Entity);
                }
                catch (NotImplementedException)
                {
                }
            }
            else
            {
                // On failure nothing is cached, and a plain Exception reaches the caller.
                throw new Exception("Failed to insert segments");
            }

            Logger.Info("ChangesetDataUpdater", () => "ChangesetDataUpdater : SegmentEntityProcessor : End @ : " + TimeProvider.GetCurrentTime());
        }
        /// <summary>
        /// Looks up the plant by the PlantID value, tried first as a Key.V key and then as a Key.N
        /// key. When neither lookup finds a plant, the values are left unchanged.
        /// </summary>
        protected override void CustomServerToLocalMapper(IDictionary<string, string> entityValues)
        {
            var plantCore = DataCacheHolder.PlantsCache[entityValues["PlantID"], Key.V];

            if (plantCore == null)
            {
                plantCore = DataCacheHolder.PlantsCache[entityValues["PlantID"], Key.N];
            }

            if (plantCore == null)
            {
                return;
            }

            // ControllerId is added, or overwritten, as the text of the plant's controller id.
            entityValues["ControllerId"] = plantCore.ControllerId.ToString();
        }
    }
}
