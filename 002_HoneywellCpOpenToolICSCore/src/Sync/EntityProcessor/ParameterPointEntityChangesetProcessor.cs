/*
 * Applies server changesets of parameter points for one project to the local store and the
 * parameter point cache. The constructor registers the server model's Guid references, ProjectId,
 * PlantGuid and ControllerID, with the project, plant and controller caches so the base class can
 * turn them into local ids. ProcessAsync logs a start entry, resets the handler, looks up the
 * project id and runs one tracking query. It then calls ProcessEntity for each item,
 * batch-inserts, caches the inserted points and logs an end entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class ParameterPointEntityChangesetProcessor : BaseChangesetEntityProcessor<ParameterPointCoreModel>
    {
        protected override Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.TwoKeyDictionary<string, string, ParameterPointCoreModel> MainCache
        {
            get { return DataCacheHolder.ParameterPointsCache; }
        }

        public ParameterPointEntityChangesetProcessor(IProjectService projectService, IParameterPointService parameterPointService, IPlantService plantService, IControllerService controllerService,
                                                        IEntityOperationHandler<ParameterPointCoreModel> entityOperationHandler,
                                                        IObjectMapperForSync objectMapperForSync,
                                                        IChangeTrackingService projectChangeTrackingService)
            : base(entityOperationHandler, objectMapperForSync,
                       projectChangeTrackingService, parameterPointService)
        {
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.ParameterPoint;
            // Only server-to-local conversions are registered; no IdToGuidConverterMap entries are
            // added here.
            EntityTypeSupported = EntityType.ParameterPoint_V2;
            var projectGuid = GetMemberPropertyName<ParameterPoint, Guid>(x => x.ProjectId);
            GuidToIdConverterMap.Add(projectGuid, DataCacheHolder.ProjectCache);
            var plantGuid = GetMemberPropertyName<ParameterPoint, Guid>(x => x.PlantGuid);
            GuidToIdConverterMap.Add(plantGuid, DataCacheHolder.PlantsCache);
            var controllerGuid = GetMemberPropertyName<ParameterPoint, Guid>(x => x.ControllerID);
            GuidToIdConverterMap.Add(controllerGuid, DataCacheHolder.ControllersCache);
        }

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
            // The message is built inside a delegate, so the string and the time lookup are
            // produced only if the logger invokes it.
            Logger.Info("ChangesetDataUpdater", () => { return "ChangesetDataUpdater : ParameterPointEntityProcessor : Start @ : " + TimeProvider.GetCurrentTime(); });
            // Clearing the handler first keeps entities queued by an earlier call out of this
            // call's batch insert.
            EntityOperationHandler.Clear();
            // The lowercase project Guid string is the cache's first key, and the matching second
            // key is the id as text; int.Parse throws if it is not an integer.
            var projectId = int.Parse(DataCacheHolder.ProjectCache.SwitchToSecond(projectGuid.ToString().ToLower()));
            var propertyMap = ObjectMapperForSync.GetServerToLocalPropertyMap(EntityTypeSupported.ToString());
            // ToList evaluates the filtered tracking entries once, so every item below is matched
            // against the same list.
            var allTrackingEntries = ChangeTrackingService.GetFiltered(new ChangeTrackingSearchParameters()
            {
                ProjectId = projectId,
                EntityType = EntityTypeSupported
            }).ToList();
            foreach (var item in changesetItems)
            {
				ProcessEntity(item, projectId, propertyMap, allTrackingEntries);
            }
            
            // All parameter points queued by ProcessEntity are inserted here in a single call
            // through the parameter point service.
            var insertResult = EntityOperationHandler.InsertAllEntities(DataService);
            if (insertResult.IsSucceeded)
            {
                try
                {
                    // A NotImplementedException from the cache update is swallowed, so a completed
                    // insert still finishes normally.
                    AddAllToCache(insertResult.Entity);
                }
                catch (NotImplementedException)
                {
                }
            }
            else
            {
                // Throwing here skips the end log entry, so a start entry without a matching end
                // entry marks a failed insert.
                throw new Exception("Failed to insert parameterpoints");
            }
            Logger.Info("ChangesetDataUpdater", () => { return "ChangesetDataUpdater : ParameterPointEntityProcessor : End @ : " + TimeProvider.GetCurrentTime();});
        }
    }
}
