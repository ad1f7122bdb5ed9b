/*
 * Narrows a controller changeset to controllers that sit under a channel and passes them to the
 * shared controller processing in ControllerEntityChangesetProcessor. An item is kept only when
 * its ChannelId value is a valid Guid. The constructor adds two properties to
 * GuidToIdConverterMap: PlantControllerId, looked up in the controllers cache, and ChannelId,
 * looked up in the channels cache.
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
    public class UnitaryControllerEntityChangesetProcessor : ControllerEntityChangesetProcessor
    {
        #region Constructor

        public UnitaryControllerEntityChangesetProcessor(IControllerService controllerService,
            IEntityOperationHandler<ControllerCoreModel> entityOperationHandler,
            IObjectMapperForSync objectMapperForSync, IChangeTrackingService projectChangeTrackingService)
            : base(controllerService, entityOperationHandler, objectMapperForSync, projectChangeTrackingService)
        {
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.UnitaryController;

            // A unitary item's PlantControllerId is looked up in ControllersCache, while its
            // ChannelId, registered next, goes to ChannelsCache. Both keys are Controller member
            // names, matching the keys in the item's Values.
            var plantControllerIdKey = GetMemberPropertyName<Controller, Guid>(x => x.PlantControllerId);
            GuidToIdConverterMap.Add(plantControllerIdKey, DataCacheHolder.ControllersCache);
            var channelIdKey = GetMemberPropertyName<Controller, Guid>(x => x.ChannelId);
            GuidToIdConverterMap.Add(channelIdKey, DataCacheHolder.ChannelsCache);
        }

        #endregion


        #region IEntityChangesetProcessor

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
            Logger.Info("ChangesetDataUpdater",
                () => "ChangesetDataUpdater : UnitaryControllerEntityProcessor : Start @ : " + TimeProvider.GetCurrentTime());
            // Where is lazy, so the predicate runs only as the base enumerates. Items with neither
            // key, which the plant processor keeps, are dropped here, and so are items with only a
            // SubnetId.
            var UnitaryChangesetItems = changesetItems.Where(x => IsChangesetItemOfControllerUnderChannel(x));
            base.ProcessAsync(UnitaryChangesetItems, projectGuid);
            Logger.Info("ChangesetDataUpdater",
                () => "ChangesetDataUpdater : UnitaryControllerEntityProcessor : End @ : " + TimeProvider.GetCurrentTime());
        }

        protected bool IsChangesetItemOfControllerUnderChannel(ChangesetItem changesetItem)
        {
            // Reads the ChannelId value from the item's Values and applies the base class's static
            // IsValidGuid test to it.
            return ControllerEntityChangesetProcessor.IsValidGuid(GetFromEntityValues<Controller, Guid>(x => x.ChannelId, changesetItem.Values));
        }
        #endregion



    }
}
