/*
 * Handles BI changeset items for binary-input point checkout entities, relying on the base
 * pipeline for conversion and for the entity operations. Its constructor sets the BinaryInput
 * execution order and maps the server DataPointId property through DataPointsCache, so incoming
 * data point GUIDs are replaced by local ids. MainCache returns null, so every update becomes an
 * add and a delete passes a null entity to the operation handler. Tracking rows are matched to
 * changeset GUIDs through data point GUIDs instead of a cache of this entity type.
 */
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class BiEntityChangesetProcessor : BaseChangesetEntityProcessor<BiPointCheckoutCoreModel>
    {
        private readonly IPointCheckoutService<BiPointCheckoutCoreModel> _biService;
        private IList<BiPointCheckoutCoreModel> _bipointsCache;

        protected override Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.TwoKeyDictionary<string, string, BiPointCheckoutCoreModel> MainCache
        {
            get { return null; }
        }

        public BiEntityChangesetProcessor(IDataPointService dataPointService,
            IControllerService controllerService, IPointCheckoutService<BiPointCheckoutCoreModel> biService,
            IEntityOperationHandler<BiPointCheckoutCoreModel> entityOperationHandler,
            IObjectMapperForSync objectMapperForSync, IChangeTrackingService projectChangeTrackingService) :
            base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, biService)
        {
            _biService = biService;
            this.ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.BinaryInput;
            this.EntityTypeSupported = EntityType.BI;


            // The server BinaryInput model supplies the key "DataPointId"; IdToGuidConverterMap
            // stays empty, so retrieval only runs the default outgoing mapper hook.
            var dataPointId1Key = GetMemberPropertyName((BinaryInput x) => x.DataPointId);
            GuidToIdConverterMap.Add(dataPointId1Key, DataPointsCache);
        }



        public override Guid GetGuidForEntityId(int id)
        {
            var guid = Guid.Empty;
            // The id is looked up as the cache's second key; with no entry, or with a Guid string
            // that does not parse, the result stays Guid.Empty.
            var item = DataPointsCache[id.ToString(), Key.Second];
            if (item == null)
            {
                return guid;
            }
            Guid.TryParse(item.Guid, out guid);
            return guid;
        }
        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
        }
    }
}
