/*
 * Handles checkout reason changeset items through the base pipeline, using the shared
 * CheckoutReasonsCache as MainCache, so adds, updates and deletes find existing entities by
 * lowercase GUID. The constructor registers ProjectId in both directions through ProjectCache.
 * Incoming project GUIDs become local project ids, and outgoing local project ids become GUIDs. An
 * outgoing item whose project id is not in ProjectCache is removed from the retrieval list.
 */
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class CheckoutReasonsChangesetEntityProcessor : BaseChangesetEntityProcessor<CheckoutReasonCoreModel>
    {
        private readonly IProjectService _projectService;

        protected override Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.TwoKeyDictionary<string, string, CheckoutReasonCoreModel> MainCache
        {
            get { return DataCacheHolder.CheckoutReasonsCache; }
        }

        public CheckoutReasonsChangesetEntityProcessor(ICheckoutReasonService checkoutReasonsService,
            IProjectService projectService,
            IEntityOperationHandler<CheckoutReasonCoreModel> entityOperationHandler,
            IObjectMapperForSync objectMapperForSync,
            IChangeTrackingService projectChangeTrackingService)
            : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, checkoutReasonsService)
        {
            _projectService = projectService;

            this.ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.CheckoutReasons;
            this.EntityTypeSupported = EntityType.CheckoutReasons;

            // This is the server-side name, matched against incoming keys before renaming to local
            // names.
            var projectGuidKey = GetMemberPropertyName((CheckoutReasons x) => x.ProjectId);
            GuidToIdConverterMap.Add(projectGuidKey, DataCacheHolder.ProjectCache);

            var projectIdKey = GetMemberPropertyName((Honeywell.CPOpen.Tool.ICS.DAL.Models.CheckoutReasons x) => x.ProjectId);
            // This is the local model name, matched against outgoing keys; the same ProjectCache
            // serves both directions, with the GUID as first key and the id as second key.
            IdToGuidConverterMap.Add(projectIdKey, DataCacheHolder.ProjectCache);
        }

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
        }
    }
}
