/*
 * Declares the changeset processor for the MultistateValue entity type that is backed by the Mo
 * point-checkout service. The constructor passes the handler, mapper, tracking service and Mo
 * service to the base class. It registers the data point cache for converting the server model's
 * DataPointId Guid to a local id. GetGuidForEntityId uses that same cache to map a local id back
 * to a Guid.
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
    public class MoEntityChangesetProcessor : BaseChangesetEntityProcessor<MoPointCheckoutCoreModel>
    {
        private readonly IPointCheckoutService<MoPointCheckoutCoreModel> _moService;
        private IList<MoPointCheckoutCoreModel> _mopointsCache;

        protected override Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.TwoKeyDictionary<string, string, MoPointCheckoutCoreModel> MainCache
        {
            get { throw new NotImplementedException(); }
        }

        public MoEntityChangesetProcessor(IDataPointService dataPointService,
                                          IControllerService controllerService,
                                          IPointCheckoutService<MoPointCheckoutCoreModel> moService,
                                          IEntityOperationHandler<MoPointCheckoutCoreModel> entityOperationHandler,
                                          IObjectMapperForSync objectMapperForSync,
                                          IChangeTrackingService projectChangeTrackingService)
            : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, moService)
        {
            _moService = moService;
            // Sets the MultiStateValue execution order and MultistateValue entity type, the same
            // values the Mi and Mv processors set.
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
            // The id's string form is used as the data point cache's second key to obtain the
            // first key, which is parsed as a Guid. For id 42 the key "42" is looked up. If the
            // value returned does not parse, TryParse sets guid to Guid.Empty, and that value is
            // returned.
            Guid.TryParse(DataCacheHolder.DataPointsCache.SwitchToFirst(id.ToString()), out guid);
            return guid;
        }
    }
}
