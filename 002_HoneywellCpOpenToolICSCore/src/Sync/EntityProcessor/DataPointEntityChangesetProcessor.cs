/*
 * Applies a batch of server changeset items for BACnet data points to local storage for one
 * project. The constructor registers which Datapoint properties (controller, plant, project) carry
 * GUIDs to be turned into local ids through the shared caches. ProcessAsync resolves the local
 * project id and loads that project's change-tracking entries for this entity type. It then passes
 * each item to the base ProcessEntity, inserts everything collected in a single call, and adds the
 * results to the data point cache. SetDefaultValue derives each new point's wiring status from its
 * point type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class DataPointEntityChangesetProcessor : BaseChangesetEntityProcessor<DataPointCoreModel>
    {
        /// <summary>
        /// The shared data point cache; points added here are what the group processor later
        /// resolves OutputDataPointId and input point GUIDs against.
        /// </summary>
        protected override TwoKeyDictionary<string, string, DataPointCoreModel> MainCache
        {
            get { return DataCacheHolder.DataPointsCache; }
        }

        public DataPointEntityChangesetProcessor(IDataPointService dataPointService, IControllerService controllerService,
            IPlantService plantService, IEntityOperationHandler<DataPointCoreModel> entityOperationHandler,
            IObjectMapperForSync objectMapperForSync, IProjectService projectService, IChangeTrackingService projectChangeTrackingService)
            : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, dataPointService)
        {
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.Datapoint;
            EntityTypeSupported = EntityType.BacnetDatapoint;

            // Each map entry pairs a Datapoint property name, taken from the lambda, with the
            // cache that translates that property's GUID value into a local id.
            var memberPropertyName = GetMemberPropertyName((Datapoint x) => x.ControllerId);
            GuidToIdConverterMap.Add(memberPropertyName, DataCacheHolder.ControllersCache);
            memberPropertyName = GetMemberPropertyName((Datapoint x) => x.PlantId);
            GuidToIdConverterMap.Add(memberPropertyName, DataCacheHolder.PlantsCache);
            memberPropertyName = GetMemberPropertyName((Datapoint x) => x.ProjectId);
            GuidToIdConverterMap.Add(memberPropertyName, DataCacheHolder.ProjectCache);
        }

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
            Logger.Info("ChangesetDataUpdater",
                           () => "ChangesetDataUpdater : DataPointEntityProcessor : Start @ : " + TimeProvider.GetCurrentTime());

            // Resets the operation handler so the batch inserted after the loop holds only the
            // entities gathered in this call.
            EntityOperationHandler.Clear();
            // The GUID is lowercased before the cache lookup, and the returned second key is
            // parsed as the numeric local project id; int.Parse throws if it is not numeric.
            var projectId = int.Parse(DataCacheHolder.ProjectCache.SwitchToSecond(projectGuid.ToString().ToLower()));

            Logger.Info("ChangesetDataUpdater",
                           () => "DataPointChangesetEntityProcessor : Changeset : Count : " + changesetItems.Count());

            Logger.Info("ChangesetDataUpdater", () => "DataPointChangesetEntityProcessor : ExecuteSync : Start @ : " + TimeProvider.GetCurrentTime());

            Logger.Debug("Async", () => string.Format("Points count = {0} ", changesetItems.Count()));

            var serverToLocalPropertyMap = ObjectMapperForSync.GetServerToLocalPropertyMap(EntityTypeSupported.ToString());
            // Tracking entries are filtered by project in the query and by entity type in memory,
            // then materialized once so every ProcessEntity call shares the same list.
            var changesetEntries = ChangeTrackingService.GetFiltered(new ChangeTrackingSearchParameters() { ProjectId = projectId }).Where(x => x.EntityType == EntityTypeSupported).ToList();
            foreach (var changesetItem in changesetItems)
            {
                ProcessEntity(changesetItem, projectId, serverToLocalPropertyMap, changesetEntries);
            }

            // Nothing is written per item; all entities collected by ProcessEntity are inserted
            // together here.
            var entityOperationResult = EntityOperationHandler.InsertAllEntities(DataService);

            if (entityOperationResult.IsSucceeded)
            {
                try
                {
                    // A NotImplementedException from caching is swallowed, so the inserted rows
                    // remain even when the cache is not updated.
                    AddAllToCache((IEnumerable<DataPointCoreModel>)entityOperationResult.Entity);
                }
                catch (NotImplementedException)
                { }
            }
            else
            {
                // On failure nothing is cached and the exception stops the run before the end log
                // entry.
                throw new Exception("Failed to insert datapoints");
            }

            Logger.Info("ChangesetDataUpdater",
                () => "ChangesetDataUpdater : DataPointEntityProcessor : End @ : " + TimeProvider.GetCurrentTime());
        }

        protected override void SetDefaultValue(DataPointCoreModel entity)
        {
            // Wiring status depends only on PointTypeId; see CheckoutStatusId.
            entity.WiringStatusId = this.CheckoutStatusId(entity.PointTypeId);
        }

        /// <summary>
        /// Hardware types return 4 and software types return 5, and any other type falls back to 4;
        /// for example, type 6 gives 5 while type 10 gives 4.
        /// </summary>
        public int CheckoutStatusId(int dataPointType)
        {
            if (this.IsHardwarePoint(dataPointType))
            {
                return 4;
            }

            if (this.IsSoftwarePoint(dataPointType))
            {
                return 5;
            }

            return 4;
        }

        private bool IsHardwarePoint(int dataPointType)
        {
            return dataPointType == 1 || dataPointType == 2 || dataPointType == 4 || dataPointType == 5 || dataPointType == 9 || dataPointType == 18 || dataPointType == 17;
        }

        private bool IsSoftwarePoint(int dataPointType)
        {
            return dataPointType == 3 || dataPointType == 6 || dataPointType == 7;
        }
    }
}
