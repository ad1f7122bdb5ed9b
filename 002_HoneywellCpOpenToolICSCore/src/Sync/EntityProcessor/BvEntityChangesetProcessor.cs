/*
 * Handles BV changeset items for binary-value point checkout entities by setting up the shared
 * base pipeline. The constructor sets the BinaryValue execution order and registers the server
 * DataPointId property with DataPointsCache, so ProcessEntity turns incoming data point GUIDs into
 * local ids before the entity handler runs. MainCache returns null, so GetExistingEntity finds
 * nothing: updates are applied as adds, and deletes reach DeleteEntity with a null entity.
 * GetGuidForEntityId maps tracked ids through the data point cache, which is how change tracking
 * rows are matched to changeset GUIDs.
 */
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CpOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.DAL;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;
using System;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class BvEntityChangesetProcessor : BaseChangesetEntityProcessor<BvPointCheckoutCoreModel>
    {
        private readonly IPointCheckoutService<BvPointCheckoutCoreModel> _bvService;
        private IList<Honeywell.CpOpen.Tool.ICS.DAL.Models.Controller> _controllersCache;
        private IDictionary<int, DataPointCoreModel> _dataPointsCache;
        private IList<BvPointCheckoutCoreModel> _bvpointsCache;

        protected override Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.TwoKeyDictionary<string, string, BvPointCheckoutCoreModel> MainCache
        {
            get { return null; }
        }

        public BvEntityChangesetProcessor(IDataPointService dataPointService,
            IControllerService controllerService, IPointCheckoutService<BvPointCheckoutCoreModel> bvService,
            IEntityOperationHandler<BvPointCheckoutCoreModel> entityOperationHandler,
            IObjectMapperForSync objectMapperForSync, IChangeTrackingService projectChangeTrackingService)
            : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, bvService)
        {
            _bvService = bvService;
            this.ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.BinaryValue;
            this.EntityTypeSupported = EntityType.BV;

            // The server BinaryValue model is named with its namespace, so the key is the
            // server-side property name "DataPointId", the name ProcessEntity matches against
            // incoming keys before renaming.
            var dataPointId1Key = GetMemberPropertyName((Server.Interfaces.Models.Sync.Models.BinaryValue x) => x.DataPointId);

            // Only the GUID-to-id direction is registered, so retrieval never drops a BV item for
            // an unknown id.
            GuidToIdConverterMap.Add(dataPointId1Key, DataPointsCache);

        }

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
        }

        public override Guid GetGuidForEntityId(int id)
        {
            var guid = Guid.Empty;
            // Reads the data point entry by its id as the second key; a missing entry or an
            // unparsable Guid string leaves the result as Guid.Empty.
            var item = DataPointsCache[id.ToString(), Key.Second];
            if (item == null)
            {
                return guid;
            }
            Guid.TryParse(item.Guid, out guid);
            return guid;
        }
    }
}
