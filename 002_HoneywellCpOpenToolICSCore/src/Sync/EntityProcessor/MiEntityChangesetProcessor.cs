/*
 * Declares the changeset processor for the MultistateValue entity type that is backed by the Mi
 * point-checkout service. The constructor hands the handler, mapper, tracking service and Mi
 * service to the base class. It also registers how the server model's DataPointId Guid is turned
 * into a local id through the data point cache. GetGuidForEntityId does the reverse lookup through
 * that same cache.
 */
using System;
using System.Collections.Generic;

using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class MiEntityChangesetProcessor : BaseChangesetEntityProcessor<MiPointCheckoutCoreModel>
    {
        private readonly IPointCheckoutService<MiPointCheckoutCoreModel> _miService;
        private IList<MiPointCheckoutCoreModel> _mipointsCache;

        protected override Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.TwoKeyDictionary<string, string, MiPointCheckoutCoreModel> MainCache
        {
            get { throw new NotImplementedException(); }
        }

        public MiEntityChangesetProcessor(IDataPointService dataPointService,
                                          IControllerService controllerService,
                                          IPointCheckoutService<MiPointCheckoutCoreModel> miService,
                                          IEntityOperationHandler<MiPointCheckoutCoreModel> entityOperationHandler,
                                          IObjectMapperForSync objectMapperForSync,
                                          IChangeTrackingService projectChangeTrackingService)
            : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, miService)
        {
            _miService = miService;
            // Sets the MultiStateValue execution order and MultistateValue entity type, the same
            // values the Mo and Mv processors set.
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.MultiStateValue;
            EntityTypeSupported = EntityType.MultistateValue;
            var dataPointGuid = GetMemberPropertyName<MultistateValue, Guid>(x => x.DataPointId);
            GuidToIdConverterMap.Add(dataPointGuid, DataCacheHolder.DataPointsCache);
        }

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
        }

        public override Guid GetGuidForEntityId(int id)
        {
            var guid = Guid.Empty;
            // Turns the integer id into its string key and asks the data point cache for the
            // matching first key, which is parsed as a Guid. For id 42 the key "42" is looked up.
            // If the result is not a valid Guid string, TryParse leaves guid as Guid.Empty, and
            // that value is returned.
            Guid.TryParse(DataCacheHolder.DataPointsCache.SwitchToFirst(id.ToString()), out guid);
            return guid;
        }
    }
}
