/*
 * Applies one batch of server changeset items for channels to local storage for a single project.
 * The constructor pairs the ControllerId property of the server Channel model with the controllers
 * cache in GuidToIdConverterMap. ProcessAsync first resolves the project's numeric id and loads
 * the property map and tracked changes. It then passes each item to ProcessEntity and makes one
 * InsertAllEntities call. If that call succeeds, the inserted channels go to the cache; if it
 * fails, the method throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Common;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;
using Honeywell.CpOpen.Tool.ICS.Core.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class ChannelEntityChangesetProcessor : BaseChangesetEntityProcessor<ChannelCoreModel>
    {
        /// <summary>
        /// Gives the base class the shared channels cache as this processor's main cache.
        /// </summary>
        protected override TwoKeyDictionary<string, string, ChannelCoreModel> MainCache
        {
            get { return DataCacheHolder.ChannelsCache; }
        }

        public ChannelEntityChangesetProcessor(IChannelService channelService, IEntityOperationHandler<ChannelCoreModel> entityOperationHandler,
            IObjectMapperForSync objectMapperForSync, IChangeTrackingService projectChangeTrackingService)
            : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, channelService)
        {
            this.ChangesetEntityExecutionOrder = Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync.ChangesetEntityExecutionOrder.Channel;
            this.EntityTypeSupported = Server.Interfaces.Common.EntityType.Channel;

            // The property name comes from a lambda rather than a literal, so renaming
            // Channel.ControllerId keeps this map key in step.
            var controllerIdProperty = GetMemberPropertyName<Channel, Guid>(x => x.ControllerId);
            GuidToIdConverterMap.Add(controllerIdProperty, DataCacheHolder.ControllersCache);
        }


        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
            Logger.Info("ChangesetDataUpdater", () => ("ChangesetDataUpdater : ChannelEntityProcessor : Start @ : " + TimeProvider.GetCurrentTime()));

            EntityOperationHandler.Clear();
            // The project cache is keyed by the lowercase guid string, and its second key is
            // parsed as the local integer id; int.Parse throws if that value is not numeric.
            int projectId = int.Parse(DataCacheHolder.ProjectCache.SwitchToSecond(projectGuid.ToString().ToLower()));
            var propertyMap = ObjectMapperForSync.GetServerToLocalPropertyMap(this.EntityTypeSupported.ToString());
            // Materialised once so every ProcessEntity call in the loop reuses the same list
            // instead of querying again.
            var changesetItemsFiltered = ChangeTrackingService.GetFiltered(new ChangeTrackingSearchParameters { ProjectId = projectId, EntityType = this.EntityTypeSupported }).ToList();

            foreach (var changesetItem in changesetItems)
            {
                ProcessEntity(changesetItem, projectId, propertyMap, changesetItemsFiltered);
            }

            // The insert happens once, after all items have been handled, and the Clear at the top
            // of the method comes before it.
            var resultOfInsertAll =
            EntityOperationHandler.InsertAllEntities(DataService);

            if (resultOfInsertAll.IsSucceeded)
            {
                // Only NotImplementedException is swallowed, so cache handling that is not
                // implemented does not fail the run; any other exception propagates.
                try { AddAllToCache(resultOfInsertAll.Entity); } catch (NotImplementedException) { }
            }
            else
            {
                // A failed insert aborts the method, so the closing log entry is not written.
                throw new Exception("Failed to insert channels");
            }

            Logger.Info("ChangesetDataUpdater", () => ("ChangesetDataUpdater : ChannelEntityProcessor : End @ : " + TimeProvider.GetCurrentTime()));
        }
    }
}
