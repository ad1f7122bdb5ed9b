/*
 * Reads the mappings between test history records and reasons. GetFiltered starts a new query on
 * the shared Repository, adds a condition for each search value that is set (test history id,
 * mapping Guid, project id), and maps the matching rows to core models.
 */
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    /// <summary>
    /// Instance of the HistoryReason service
    /// </summary>
    public class HistoryReasonMapperService : BaseService<HistoryReasonMapperCoreModel, HistoryReasonMapper>, IHistoryReasonMapperService
    {
        /// <summary>
        /// HistoryReason service constructor
        /// </summary>
        /// <param name="historyReasonRepository">HistoryReason repository</param>
        public HistoryReasonMapperService(IRepository<HistoryReasonMapper> historyReasonRepository) : base(historyReasonRepository)
        {
        }

        /// <summary>
        /// Get filter the HistoryReason associated <paramref name="filter"/>
        /// </summary>
        /// <param name="filter">HistoryReason search parameter</param>
        /// <returns>Filtered HistoryReasons list.</returns>
        public IEnumerable<HistoryReasonMapperCoreModel> GetFiltered(HistoryReasonMapperSearchParameters filter)
        {
            // The query is reset first because Repository keeps its state between calls.
            this.Repository.NewQuery();

            if (filter.TestHistoryId.HasValue)
            {
                this.Repository.Where(m => m.TestHistoryId == filter.TestHistoryId.Value);
            }

            if (filter.HistoryReasonMappingGuid.HasValue)
            {
                // The Guid is turned into a string before the lambda so that the stored Guid text
                // can be compared with it.
                string guidStr = filter.HistoryReasonMappingGuid.ToString();
                // Both sides are lowercased, so a stored Guid in upper case still matches.
                this.Repository.Where(m => m.Guid.ToLower() == guidStr.ToLower());
            }

            if (filter.ProjectId.HasValue)
            {
                this.Repository.Where(m => m.ProjectId == filter.ProjectId);
            }

            // With no search value set, no conditions are added and the mapping covers every row
            // the new query returns.
            return Honeywell.CpOpen.Tool.ICS.Core.ObjectMapper.GetInstance().Map<HistoryReasonMapperCoreModel, HistoryReasonMapper>(this.Repository);
        }
    }
}
