namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    using System.Linq;
    using Honeywell.CpOpen.Tool.ICS.Core;
    using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
    using Honeywell.CPOpen.Tool.ICS.Core.Model;
    using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
    using Honeywell.CPOpen.Tool.ICS.DAL.Models;

    /// <summary>
    /// The OverviewData service
    /// </summary>
    public class OverviewDataService : BaseService<OverviewDataCoreModel, OverviewData>, IOverviewDataService, IOverviewService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OverviewDataService" /> class.
        /// </summary>
        /// <param name="repository">The overview data repository.</param>
        public OverviewDataService(IRepository<OverviewData> repository) : base(repository)
        {
        }

        /// <summary>
        /// Gets OverviewData by project id.
        /// </summary>
        /// <param name="projectId">The project id.</param>
        /// <returns>
        /// OverviewData
        /// </returns>
        public OverviewDataCoreModel GetByProjectId(int projectId)
        {
            // The shared repository query is reset first so filters from an earlier call do not
            // leak in.
            Repository.NewQuery();

            // Only the first matching row is returned, or null when the project has no overview
            // data.
            return ObjectMapper.GetInstance().Map<OverviewDataCoreModel, OverviewData>(Repository.Where(d => d.ProjectId == projectId)).FirstOrDefault();
        }
    }
}
