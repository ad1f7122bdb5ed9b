/*
 * Declares the segment service with lookups by plant, by filter (paged or not) and by typical
 * segment Guid, plus a checkout percentage recalculation per segment.
 */
using System;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using System.Collections.Generic;


namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public interface ISegmentService : IService<SegmentCoreModel>
    {
        IEnumerable<SegmentCoreModel> GetSegmentsByPlantId(int plantId);

        IEnumerable<SegmentCoreModel> GetFiltered(SegmentSearchParameters filter);

        IEnumerable<SegmentCoreModel> GetFiltered(SegmentSearchParameters filter, int pageNum, int pageSize);

        /// <summary>
        /// Returns a single model for the given Guid.
        /// </summary>
        SegmentCoreModel GetByTypicalSegmentGuid(Guid guid);

        bool RecalcCheckoutPercentage(int segmentId, CheckoutType type);
    }
}
