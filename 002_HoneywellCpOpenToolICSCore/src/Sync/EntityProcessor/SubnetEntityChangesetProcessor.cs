/*
 * Applies server-side subnet changes for one project in a single batch. First, the project's local
 * id is looked up in ProjectCache by its lower-case Guid, so the project must already be cached.
 * Next, the tracked changes for that project and the subnet type are read once, and the base
 * ProcessEntity maps each item. All queued subnets are then inserted together and added to
 * SubnetsCache on success, while a failed insert throws. The constructor adds the ProjectId
 * property to GuidToIdConverterMap with ProjectCache as its lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class SubnetEntityChangesetProcessor : BaseChangesetEntityProcessor<SubnetCoreModel>
    {
        #region Protected methods

        /// <summary>
        /// Points the base cache operations at SubnetsCache, the same cache the plant controller
        /// processor registers for SubnetId.
        /// </summary>
        protected override TwoKeyDictionary<string, string, SubnetCoreModel> MainCache
        {
            get { return DataCacheHolder.SubnetsCache; }
        }

        #endregion

        #region Constructor

        public SubnetEntityChangesetProcessor(ISubnetService subnetService,
            IEntityOperationHandler<SubnetCoreModel> entityOperationHandler,
            IObjectMapperForSync objectMapperForSync,
            IChangeTrackingService projectChangeTrackingService)
            : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, subnetService)
        {
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.Subnet;
            EntityTypeSupported = EntityType.Subnet;

            var projectIdKey = GetMemberPropertyName<Subnet, Guid>(x => x.ProjectId);
            // The ProjectId key is the Subnet member name, so it has to match the key used in the
            // changeset item's Values.
            GuidToIdConverterMap.Add(projectIdKey, DataCacheHolder.ProjectCache);
        }
        #endregion
        #region IEntityChangesetProcessor

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
            Logger.Info("ChangesetDataUpdater",
                () => "ChangesetDataUpdater : SubnetEntityProcessor : Start @ : " + TimeProvider.GetCurrentTime());
            // Clears entities left from an earlier run, so only this batch's subnets are inserted
            // below.
            EntityOperationHandler.Clear();
            // int.Parse throws if the project Guid is not in the cache: ArgumentNullException for
            // a null lookup result, FormatException for empty or non-numeric text.
            var projectId = int.Parse(DataCacheHolder.ProjectCache.SwitchToSecond(projectGuid.ToString().ToLower()));
            var propertyMap = ObjectMapperForSync.GetServerToLocalPropertyMap(EntityTypeSupported.ToString());
            // Read once for the whole batch, unlike the project processor, which reads per item.
            var changeTrackingCoreModelList =
                ChangeTrackingService.GetFiltered(new ChangeTrackingSearchParameters
                {
                    ProjectId = projectId,
                    EntityType = EntityTypeSupported
                }).ToList();

            foreach (var changesetItem in changesetItems)
            {
                ProcessEntity(changesetItem, projectId, propertyMap, changeTrackingCoreModelList);
            }

            // A single insert covers every subnet queued by the loop, so success or failure
            // applies to the whole batch.
            var result = EntityOperationHandler.InsertAllEntities(DataService);
            if (result.IsSucceeded)
            {
                try
                {
                    // A NotImplementedException is caught and ignored. The subnets stay inserted,
                    // but they are not added to the cache.
                    AddAllToCache(result.Entity);
                }
                catch (NotImplementedException)
                {
                }
            }
            else
            {
                throw new Exception("Failed to insert subnets");
            }
            Logger.Info("ChangesetDataUpdater",
              () => "ChangesetDataUpdater : SubnetEntityProcessor : End @ : " + TimeProvider.GetCurrentTime());
        }
        #endregion
    }
}
