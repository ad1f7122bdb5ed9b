/*
 * Plugs analog value entities into the shared changeset processing built on
 * BaseChangesetEntityProcessor, and maps their entity ids to data point GUIDs. The constructor
 * sets the AnalogValue execution slot and supported type. It pairs AnalogValue.DataPointId with
 * the shared data point cache in GuidToIdConverterMap. GetGuidForEntityId resolves through the
 * same DataCacheHolder.DataPointsCache, so that cache must be loaded before either is used.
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
    public class AvEntityChangesetProcessor : BaseChangesetEntityProcessor<AvPointCheckoutCoreModel>
    {
        private readonly IPointCheckoutService<AvPointCheckoutCoreModel> _avService;
        private IList<AvPointCheckoutCoreModel> _avpointsCache;
        protected override TwoKeyDictionary<string, string, AvPointCheckoutCoreModel> MainCache => null;

        public AvEntityChangesetProcessor(IDataPointService dataPointService, IControllerService controllerService, IPointCheckoutService<AvPointCheckoutCoreModel> avService,
        IEntityOperationHandler<AvPointCheckoutCoreModel> entityOperationHandler, IObjectMapperForSync objectMapperForSync, IChangeTrackingService projectChangeTrackingService)
        : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, avService)
        {
       
            _avService = avService;
            // Setting order and type here is what sends analog value items to this processor and
            // fixes its turn in processing.
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.AnalogValue;
            EntityTypeSupported = EntityType.AnalogValue;
            // The key comes from the lambda on AnalogValue, not a literal string.
            var memberName1 = GetMemberPropertyName<AnalogValue, Guid>(x => x.DataPointId);
            GuidToIdConverterMap.Add(memberName1, DataCacheHolder.DataPointsCache);
        }

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        { }


        public override Guid GetGuidForEntityId(int id)
        {
            var guid = Guid.Empty;
            // The id is looked up as its decimal text under Key.key1, for example id 120 as "120".
            var data = DataCacheHolder.DataPointsCache[id.ToString(), Key.key1];
            if (data == null)
            {
                // Guid.Empty covers both a missing entry and a Guid text that fails to parse,
                // because TryParse writes Guid.Empty on failure.
                return guid;
            }
            Guid.TryParse(data.Guid, out guid);
            return guid;
        }
    }
}
