/*
 * Plugs accumulator entities into the shared changeset processing built on
 * BaseChangesetEntityProcessor, and turns accumulator entity ids into data point GUIDs. The
 * constructor fixes where this processor sits in the execution order and which entity type it
 * accepts. It also pairs the DataPointId member name with the shared data point cache in
 * GuidToIdConverterMap. GetGuidForEntityId reads that same DataCacheHolder.DataPointsCache, so
 * both depend on the cache being filled first.
 */
using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class AccumulatorEntityChangesetProcessor : BaseChangesetEntityProcessor<AccPointCheckoutCoreModel>
    {
        private readonly IPointCheckoutService<AccPointCheckoutCoreModel> _accumulatorService;
        private IList<AccPointCheckoutCoreModel> _accumulatorpointsCache;
        protected override TwoKeyDictionary<string, string, AccPointCheckoutCoreModel> MainCache => null;

        public AccumulatorEntityChangesetProcessor(IDataPointService dataPointService,
        IPointCheckoutService<AccPointCheckoutCoreModel> accumulatorService, IEntityOperationHandler<AccPointCheckoutCoreModel> entityOperationHandler,
        IObjectMapperForSync objectMapperForSync, IChangeTrackingService projectChangeTrackingService)
        : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, accumulatorService)
        {
        
            _accumulatorService = accumulatorService;
            // Execution order and supported type are assigned as settable members rather than
            // overridden, so these two lines are what route accumulator changeset items here.
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.Accumulator;
            EntityTypeSupported = EntityType.Accumulator;
            // The map key is taken from a lambda on Accumulator.DataPointId rather than written as
            // a string literal.
            var memberName1 = GetMemberPropertyName<Accumulator, Guid>(x => x.DataPointId);
            GuidToIdConverterMap.Add(memberName1, DataCacheHolder.DataPointsCache);
        }

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        { }

        public override Guid GetGuidForEntityId(int id)
        {
            var guid = Guid.Empty;
            // The integer id is looked up as text under the first key, for example id 42 becomes
            // "42" with Key.key1.
            var data = DataCacheHolder.DataPointsCache[id.ToString(), Key.key1];
            if (data == null)
            {
                // A missing cache entry and a stored Guid text that fails to parse both end as
                // Guid.Empty, because TryParse also writes Guid.Empty on failure.
                return guid;
            }
            Guid.TryParse(data.Guid, out guid);
            return guid;
        }
    }
}
