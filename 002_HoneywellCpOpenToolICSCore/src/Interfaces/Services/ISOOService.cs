/*
 * Declares the SOO service with filtered and id-based queries, counts per project and per checkout
 * status, and Guid-based lookups.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using System;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public interface ISOOService : IService<SOOCoreModel>
    {
        IEnumerable<SOOCoreModel> GetFiltered(SOOSearchParameters searchParameters);
        IEnumerable<SOOCoreModel> GetByIds(IEnumerable<int> ids);
        Int32 GetSooCountForCheckoutStatus(PointCheckoutStatus status, int projectId);
        Int32 GetSooCountForProjectId(int projectId);
        /// <summary>
        /// Returns one model for a Guid, a plant and an optional segment, whereas GetByGuid returns
        /// a sequence for the Guid alone.
        /// </summary>
        SOOCoreModel GetUnique(Guid sooGuid, int plantId, int? segmentId);

        IEnumerable<SOOCoreModel> GetByGuid(Guid guid);
    }
}
