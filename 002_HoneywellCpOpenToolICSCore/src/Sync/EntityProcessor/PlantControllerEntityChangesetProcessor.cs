/*
 * Narrows an incoming controller changeset to plant-level controllers and passes them to the
 * shared controller processing in ControllerEntityChangesetProcessor. An item is kept if it
 * carries neither a SubnetId nor a ChannelId key, or if its SubnetId value is a valid Guid. Any
 * other item, such as a controller placed only under a channel, is dropped here. The constructor
 * adds the SubnetId property name to GuidToIdConverterMap, with the subnets cache as its lookup.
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

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class PlantControllerEntityChangesetProcessor : ControllerEntityChangesetProcessor
    {
        #region Constructor

        public PlantControllerEntityChangesetProcessor(IControllerService controllerService,IEntityOperationHandler<ControllerCoreModel> entityOperationHandler,
            IObjectMapperForSync objectMapperForSync, IChangeTrackingService projectChangeTrackingService)
            : base(controllerService, entityOperationHandler, objectMapperForSync, projectChangeTrackingService)
        {
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.PlantController;
            // The key is the SubnetId member name, so it has to match the key used in each
            // changeset item's Values.
            var subnetIdKey = GetMemberPropertyName<Controller, Guid>(x => x.SubnetId);
            GuidToIdConverterMap.Add(subnetIdKey, DataCacheHolder.SubnetsCache);
        }

        #endregion
        #region IEntityChangesetProcessor

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
            Logger.Info("ChangesetDataUpdater",
                () => "ChangesetDataUpdater : PlantControllerEntityProcessor : Start @ : " + TimeProvider.GetCurrentTime());
            // The changeset contains the controllers under channel too. Remove these since they are already added to cache.
            var changesetItemsForPlantControllerFactor = changesetItems.Where(x => !IsChangesetItemContainsPropertiesSpecificToPlantOrUnitary(x) || IsChangesetItemOfControllerUnderSubnet(x)).ToList();
            // The filtered list is built with ToList before the base call, so the predicate runs
            // once per item. Example: an item with no SubnetId or ChannelId key passes the first
            // test. An item with a ChannelId key passes only if its SubnetId value is a valid
            // Guid.
            base.ProcessAsync(changesetItemsForPlantControllerFactor, projectGuid);
            Logger.Info("ChangesetDataUpdater",
                () => "ChangesetDataUpdater : PlantControllerEntityProcessor : End @ : " + TimeProvider.GetCurrentTime());
        }

        private bool IsChangesetItemOfControllerUnderSubnet(ChangesetItem changesetItem)
        {
            // Reads the SubnetId value from the item's Values and applies the base class's static
            // IsValidGuid test to it.
            return ControllerEntityChangesetProcessor.IsValidGuid(GetFromEntityValues<Controller, Guid>(x => x.SubnetId, changesetItem.Values));
        }

        /// <summary>
        /// Tests only whether the keys are present, not what they hold. A SubnetId key holding an
        /// invalid Guid still counts here.
        /// </summary>
        private static bool IsChangesetItemContainsPropertiesSpecificToPlantOrUnitary(ChangesetItem changesetItem)
        {
            var subnetIdKey = GetMemberPropertyName<Controller, Guid>(x => x.SubnetId);
            var channelIdKey = GetMemberPropertyName<Controller, Guid>(x => x.ChannelId);
            if (changesetItem.Values.ContainsKey(subnetIdKey) || changesetItem.Values.ContainsKey(channelIdKey))
                return true;
            return false;
        }
        #endregion
    }
}
