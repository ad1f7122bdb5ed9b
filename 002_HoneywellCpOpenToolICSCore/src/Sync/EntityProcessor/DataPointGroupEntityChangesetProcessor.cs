/*
 * Rebuilds data point groups for each control loop from server changeset items. Each incoming item
 * carries a control loop id and a JSON PointGroupsInfo. The processor first deletes that loop's
 * existing groups from storage and from the cache. It then expands the JSON into one insert item
 * per output point, with input and parameter point GUIDs translated to local ids and the
 * controller taken from the matching plant. These items go through the base ProcessEntity and are
 * inserted in one batch, then added to the group cache. Translation depends on the data point,
 * parameter point and plant caches already holding the referenced entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Newtonsoft.Json;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    /// <summary>
    /// One group as deserialized from PointGroupsInfo: the output point GUID, plus the GUIDs of its
    /// input points and parameter points.
    /// </summary>
    internal class PointGroup
    {
        public string OutputPointGuid { get; set; }
        public string[] InputPoints { get; set; }
        public string[] Parameters { get; set; }
    }

    /// <summary>
    /// Root object of the PointGroupsInfo JSON.
    /// </summary>
    internal class PointGroups
    {
        public PointGroup[] PointGroupInfo { get; set; }
        public string DateTimeStamp { get; set; }
    }

    public class DataPointGroupEntityChangesetProcessor : BaseChangesetEntityProcessor<DataPointGroupCoreModel>
    {
        protected override TwoKeyDictionary<string, string, DataPointGroupCoreModel> MainCache
        {
            get
            {
                return DataCacheHolder.DataPointsGroupsCache;
            }
        }

        public DataPointGroupEntityChangesetProcessor(IEntityOperationHandler<DataPointGroupCoreModel> entityOperationHandler,
            IObjectMapperForSync objectMapperForSync, IChangeTrackingService projectChangeTrackingService,
            IDataPointGroupService dataService)
            : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, dataService)
        {
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.DataPointGroup;
            EntityTypeSupported = EntityType.DataPointGroup;

            // "OutputDataPointId" is a literal because it must match the key written into the
            // expanded items below; its GUID is resolved through the data point cache.
            GuidToIdConverterMap.Add(GetMemberPropertyName((DataPointGroup x) => x.ProjectId), DataCacheHolder.ProjectCache);
            GuidToIdConverterMap.Add(GetMemberPropertyName((DataPointGroup x) => x.PlantGuid), DataCacheHolder.PlantsCache);
            GuidToIdConverterMap.Add("OutputDataPointId", DataCacheHolder.DataPointsCache);
        }

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
            EntityOperationHandler.Clear();

            var serverToLocalPropertyMap = ObjectMapperForSync.GetServerToLocalPropertyMap(EntityTypeSupported.ToString());

            Logger.Info("ChangesetDataUpdater", () => "ChangesetDataUpdater : DataPointGroupEntityChangesetProcessor : Start @ : " + TimeProvider.GetCurrentTime());

            int projectId = int.Parse(DataCacheHolder.ProjectCache.SwitchToSecond(projectGuid.ToString().ToLower()));
            // Unlike the data point processor, this one filters by entity type inside the search
            // parameters.
            var changesetEntries = ChangeTrackingService.GetFiltered(new ChangeTrackingSearchParameters() { ProjectId = projectId, EntityType = EntityTypeSupported }).ToList();

            // Incoming items are never processed directly; only the per-group items built here
            // reach ProcessEntity.
            var changesetItems2 = new List<ChangesetItem>();
            foreach (var csi in changesetItems)
            {
                // Each loop's groups are replaced wholesale, deleted before re-insertion, so a
                // loop whose PointGroupsInfo is blank ends up with no groups.
                var controlLoopGuid = Guid.Parse(csi.Values["ControlLoopID"]);
                ((IDataPointGroupService)DataService).DeleteByControlLoop(controlLoopGuid);

                // Mirrors the storage delete so stale groups of this loop cannot be found in the
                // cache afterwards.
                RemoveFromCacheByControlLoop(csi.Values["ControlLoopID"]);

                var pointGroupsInfoClearText = csi.Values["PointGroupsInfo"];

                // A blank or whitespace payload skips expansion, leaving the loop cleared.
                if (!string.IsNullOrWhiteSpace(pointGroupsInfoClearText))
                {
                    var pointGroups = JsonConvert.DeserializeObject<PointGroups>(pointGroupsInfoClearText);
                    foreach (var pgi in pointGroups.PointGroupInfo)
                    {
                        // Every group becomes an Insert keyed by its output point GUID. Input ids
                        // are joined as "[" + ids + "]", so inputs mapping to 12 and 15 give
                        // "[12,15]" and none give "[]"; the Count check is needed because
                        // Aggregate throws on an empty sequence. ControllerId comes from the first
                        // plant whose GUID matches case-insensitively, and First throws if there
                        // is none.
                        changesetItems2.Add(new ChangesetItem()
                        {
                            EntityId = Guid.Parse(pgi.OutputPointGuid),
                            Operation = Operation.Insert,
                            EntityType = csi.EntityType,
                            Values = new Dictionary<string, string>()
							{
                                {
                                    "ProjectId", projectGuid.ToString()
								},
								{
                                    "OutputDataPointId", pgi.OutputPointGuid
								},
								{
                                    "PlantGuid", csi.Values["PlantGuid"]
								},
								{
                                    "ControlLoopId", csi.Values["ControlLoopID"]
								},
								{
									"InputDataPointIds", "[" + (pgi.InputPoints.Count() > 0 
									? pgi.InputPoints.Select(ip => DataCacheHolder.DataPointsCache.SwitchToSecond(ip)).Aggregate((s1, s2) => s1 + ',' + s2) 
									: "" ) + "]"
								},
								{
									"InputParameterPointIds", "[" + (pgi.Parameters.Count() > 0
									? pgi.Parameters.Select(ip => DataCacheHolder.ParameterPointsCache.SwitchToSecond(ip)).Aggregate((s1, s2) => s1 + ',' + s2)
									: "") + "]"
								},
								{
									"ControllerId", DataCacheHolder.PlantsCache.Values.First(p => p.Guid.ToString().ToLower() == csi.Values["PlantGuid"].ToLower()).ControllerId.ToString()
								}
                            }
                        });
                    }
                }
            }

            foreach (var csi in changesetItems2)
            {
                ProcessEntity(csi, projectId, serverToLocalPropertyMap, changesetEntries);
            }

            // All expanded groups are inserted in one call after the loop.
            var entityOperationResult = EntityOperationHandler.InsertAllEntities(DataService);

            if (entityOperationResult.IsSucceeded)
            {
                try
                {
                    // A NotImplementedException from caching is swallowed, so inserted groups
                    // remain without a cache update.
                    AddAllToCache((IEnumerable<DataPointGroupCoreModel>)entityOperationResult.Entity);
                }
                catch (NotImplementedException)
                { }
            }
            else
            {
                // On failure nothing is cached, even though the old groups were already deleted
                // above.
                throw new Exception("Failed to insert datapoint groups");
            }

            Logger.Info("ChangesetDataUpdater", () => "ChangesetDataUpdater : DataPointGroupEntityChangesetProcessor : End @ : " + TimeProvider.GetCurrentTime());
        }

        private void RemoveFromCacheByControlLoop(string controlLoopGuid)
        {
            // Ids are copied into an array first so the cache is not modified while its Values are
            // being enumerated; control loop ids are compared case-insensitively.
            var dataPointGroupCoreModel = MainCache.Values.Where(x => x.ControlLoopId.ToLower() == controlLoopGuid.ToLower()).Select(x => x.Id).ToArray();
            foreach (var dpgId in dataPointGroupCoreModel)
            {
                // Groups are removed by their second key, the local id as a string.
                MainCache.RemoveBySecond(dpgId.ToString());
            }
        }
    }
}
