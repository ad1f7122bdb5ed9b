/*
 * Declares the data point service with filtered queries, paged and unpaged, a filtered count, and
 * lookup by a list of ids.
 */
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public interface IDataPointService : IService<DataPointCoreModel>
    {
        IEnumerable<DataPointCoreModel> GetFiltered(DataPointSearchParameters filter);
        IEnumerable<DataPointCoreModel> GetFiltered(DataPointSearchParameters filter, int pageNum, int pageSize);
        /// <summary>
        /// Takes the same filter type as the paged query, so it can supply the total needed to
        /// count pages.
        /// </summary>
        int GetCountFiltered(DataPointSearchParameters filter);
        IEnumerable<DataPointCoreModel> GetByIdList(List<int> ids);
    }
}
