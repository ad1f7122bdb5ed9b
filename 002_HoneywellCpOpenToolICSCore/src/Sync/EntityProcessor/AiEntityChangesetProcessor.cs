/*
 * Plugs analog input entities into the shared changeset processing built on
 * BaseChangesetEntityProcessor, and converts analog input entity ids into data point GUIDs. The
 * constructor assigns the AnalogInput execution slot and supported entity type. It registers
 * DataCacheHolder.DataPointsCache against the AnalogInput.DataPointId member name in
 * GuidToIdConverterMap. GetGuidForEntityId consults the same cache, so both paths see the same
 * data points and need that cache loaded beforehand.
 */
using System;
using System.Collections.Generic;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class AiEntityChangesetProcessor : BaseChangesetEntityProcessor<AiPointCheckoutCoreModel>
    {
        private readonly IPointCheckoutService<AiPointCheckoutCoreModel> _aiService;
        private IList<AiPointCheckoutCoreModel> _aipointsCache;
        protected override TwoKeyDictionary<string, string, AiPointCheckoutCoreModel> MainCache => null;

        public AiEntityChangesetProcessor(IDataPointService dataPointservice, IPointCheckoutService<AiPointCheckoutCoreModel> aiService,
       IControllerService controllerService, IEntityOperationHandler<AiPointCheckoutCoreModel> entityOperationHandler,
       IObjectMapperForSync objectMapperForSync, IChangeTrackingService projectChangeTrackingService)
       : base(entityOperationHandler, objectMapperForSync, projectChangeTrackingService, aiService)
        {    
         
            _aiService = aiService;
            // Assigning order and type here is what makes this processor handle analog input items
            // and places it in the processing sequence.
            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.AnalogInput;
            EntityTypeSupported = EntityType.AnalogInput;
            // The key is derived from the lambda on AnalogInput, so it follows the property name
            // instead of a hand-written string.
            var memberName1 = GetMemberPropertyName<AnalogInput, Guid>(x => x.DataPointId);
            GuidToIdConverterMap.Add(memberName1, DataCacheHolder.DataPointsCache);
        }

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        { }


        public override Guid GetGuidForEntityId(int id)
        {
            var guid = Guid.Empty;
            // Lookup is by the id's decimal text under Key.key1, for example id 15 becomes "15".
            var data = DataCacheHolder.DataPointsCache[id.ToString(), Key.key1];
            if (data == null)
            {
                // Guid.Empty is the result for a missing entry and, through TryParse's failure
                // value, for an entry whose Guid text cannot be parsed.
                return guid;
            }
            Guid.TryParse(data.Guid, out guid);
            return guid;
        }
    }
}
