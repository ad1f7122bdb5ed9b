/*
 * Declares the changeset processor for the MultistateValue entity type that is backed by the Mv
 * point-checkout service. The constructor gives the handler, mapper, tracking service and Mv
 * service to the base class. It also maps the server model's DataPointId Guid to a local id
 * through the data point cache. GetGuidForEntityId reads the same cache in the opposite direction.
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
    public class MvEntityChangesetProcessor : BaseChangesetEntityProcessor<MvPointCheckoutCoreModel>
    {
        private readonly IPointCheckoutService<MvPointCheckoutCoreModel> _mvService;
        private IList<MvPointCheckoutCoreModel> _mvpointsCache;

        protected override Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.TwoKeyDictionary<string, string, MvPointCheckoutCoreModel> MainCache
        {
            get { throw new NotImplementedException(); }
        }

        public MvEntityChangesetProcessor(IDataPointService dataPointService,
                                          IControllerService controllerService,
                                          IPointCheckoutService<MvPointCheckoutCoreModel> mvService,
                                          IEntityOperationHandler<MvPointCheckoutCoreModel> entityOperationHandler,
                                          IObjectMapperForSync objectMapperForSync,
                                          IChangeTrackingService projectChangeTrackingService)
            : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, mvService)
        {
            _mvService = mvService;
            // Sets the MultiStateValue execution order and MultistateValue entity type, the same
            // values the Mi and Mo processors set.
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
            // The id's string form is passed as the data point cache's second key, and the first
            // key returned is parsed as a Guid. For id 42 the key "42" is looked up. A value that
            // is not a valid Guid string makes TryParse leave guid as Guid.Empty, which is
            // returned.
            Guid.TryParse(DataCacheHolder.DataPointsCache.SwitchToFirst(id.ToString()), out guid);
            return guid;
        }
    }
}
