/*
 * Applies server changeset items for controllers to one project's local storage. Items with a
 * missing, non-numeric or unsupported ControllerTypeId are skipped, so they never reach
 * ProcessEntity. Before each remaining item is processed, a ChannelId or SubnetId of "-1" is
 * replaced with null. The constructor pairs the ProjectId property name, taken from the Subnet
 * model, with ProjectCache. After the loop, one bulk insert runs; if it succeeds, the inserted
 * controllers go to the cache, and if it fails, the method throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Common;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;
using Honeywell.CpOpen.Tool.ICS.Core.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class ControllerEntityChangesetProcessor : BaseChangesetEntityProcessor<ControllerCoreModel>
    {
        /// <summary>
        /// Gives the base class the shared controllers cache as this processor's main cache.
        /// </summary>
        protected override TwoKeyDictionary<string, string, ControllerCoreModel> MainCache
        {
            get { return DataCacheHolder.ControllersCache; }
        }

        public ControllerEntityChangesetProcessor(IControllerService controllerService,
            IEntityOperationHandler<ControllerCoreModel> entityOperationHandler, IObjectMapperForSync objectMapperForSync,
            IChangeTrackingService projectChangeTrackingService)
            : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, controllerService)
        {
            this.EntityTypeSupported = Server.Interfaces.Common.EntityType.Controller;

            var projectIdProperty = GetMemberPropertyName<Subnet, Guid>(x => x.ProjectId);
            GuidToIdConverterMap.Add(projectIdProperty, DataCacheHolder.ProjectCache);
        }


        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
            EntityOperationHandler.Clear();
            int projectId = int.Parse(DataCacheHolder.ProjectCache.SwitchToSecond(projectGuid.ToString().ToLower()));
            var propertyMap = ObjectMapperForSync.GetServerToLocalPropertyMap(this.EntityTypeSupported.ToString());
            var changesetItemsFiltered = ChangeTrackingService.GetFiltered(new ChangeTrackingSearchParameters { ProjectId = projectId, EntityType = this.EntityTypeSupported }).ToList();

            // The filter runs lazily as the loop enumerates, so IsControllerSupported is checked
            // once per item.
            foreach (var changesetItem in changesetItems.Where(x => IsControllerSupported(x)))
            {
                // For example, ChannelId "-1" becomes null, so the item is processed with no
                // channel instead of a channel id of -1.
                if (changesetItem.Values.ContainsKey("ChannelId") && changesetItem.Values["ChannelId"] == "-1")
                {
                    changesetItem.Values["ChannelId"] = null;
                }

                if (changesetItem.Values.ContainsKey("SubnetId") && changesetItem.Values["SubnetId"] == "-1")
                {
                    changesetItem.Values["SubnetId"] = null;
                }

                ProcessEntity(changesetItem, projectId, propertyMap, changesetItemsFiltered);
            }

            // One insert for all processed controllers; the Clear at the top of the method comes
            // before it.
            var resultOfInsertAll =
            EntityOperationHandler.InsertAllEntities(DataService);

            if (resultOfInsertAll.IsSucceeded)
            {
                // Only NotImplementedException from cache handling is ignored; any other exception
                // propagates.
                try { AddAllToCache(resultOfInsertAll.Entity); } catch (NotImplementedException) { }
            }
            else
            {
                throw new Exception("Failed to insert controllers");
            }
        }

        /// <summary>
        /// Returns false for text that does not parse, such as "not-a-guid", and also for
        /// Guid.Empty; only a parsed, non-empty guid yields true.
        /// </summary>
        protected static bool IsValidGuid(string guidString)
        {
            Guid guid;
            bool isValidGuid = Guid.TryParse(guidString, out guid);
            if (isValidGuid)
            {
                isValidGuid = guid != Guid.Empty;
            }

            return isValidGuid;
        }

        /// <summary>
        /// If ControllerTypeId is absent or not an integer, TryParse fails and the &amp;&amp;
        /// stops, so IsSupportedController is called only with a parsed type id.
        /// </summary>
        private bool IsControllerSupported(ChangesetItem changesetItem)
        {
            int controllerTypeId;
            return (int.TryParse(GetFromEntityValues<Controller, int>(x => x.ControllerTypeId, changesetItem.Values), out controllerTypeId)
                && ControllerTypeUtility.IsSupportedController(controllerTypeId));
        }
    }
}
