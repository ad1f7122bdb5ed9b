using Honeywell.CpOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using System;
using System.Collections.Generic;
using System.Linq;

using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    /// <summary>
    /// Besides plain CRUD, this service keeps the project's overview counters (SOO count and
    /// per-status checkout counts) in step with every create, save and delete.
    /// </summary>
    public partial class SOOService : BaseService<SOOCoreModel, SOO>, ISOOService
    {
        private readonly IOverviewDataService _overviewDataService;

        public SOOService(IRepository<SOO> repository, IOverviewDataService overviewDataService) : base(repository)
        {
            _overviewDataService = overviewDataService;
            // When no repository is injected, one is resolved from the IoC container after the
            // base constructor has run.
            if (repository == null)
            {
                Repository = InversionOfControlWrapper.GetInstance().Create<IRepository<SOO>>();
            }
        }

        /// <summary>
        /// Gets number of SOO which equal status and project id
        /// </summary>
        /// <param name="status"></param>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public int GetSooCountForCheckoutStatus(PointCheckoutStatus status, int projectId)
        {
            // NewQuery resets the shared repository query so filters from an earlier call are not
            // carried over.
            Repository.NewQuery();
            return Repository.Where(s => s.ProjectId == projectId && s.CheckoutStatus == (int)status).Count();
        }

        /// <summary>
        /// Gets number of SOO which equal project id
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public int GetSooCountForProjectId(int projectId)
        {
            Repository.NewQuery();
            return Repository.Where(s => s.ProjectId == projectId).Count();
        }

        public IEnumerable<SOOCoreModel> GetFiltered(SOOSearchParameters searchParameters)
        {
            // Each Where below narrows the same repository query, so the active filters combine
            // with AND.
            Repository.NewQuery();
            if (searchParameters.ProjectId.HasValue)
            {
                Repository.Where(s => s.ProjectId == searchParameters.ProjectId.Value);
            }
            if (searchParameters.PlantId.HasValue)
            {
                Repository.Where(s => s.PlantId == searchParameters.PlantId);
            }
            if (searchParameters.HasSegmentValue)
            {
                Repository.Where(s => s.SegmentId == searchParameters.SegmentId);
            }
            if(searchParameters.Visible)
            {
                // Visible keeps only rows whose LibOptionId is null or empty.
                Repository.Where(s => s.LibOptionId == null || s.LibOptionId == string.Empty);
            }
            Repository.OrderBy(s => s.DisplayPosition);
            return ObjectMapper.GetInstance().Map<SOOCoreModel, SOO>(Repository);
        }

        public IEnumerable<SOOCoreModel> GetByGuid(Guid guid)
        {
            // Guids are compared in lower case on both sides, so stored values match regardless of
            // case.
            string guidStr = guid.ToString().ToLower();
            Repository.NewQuery();
            return ObjectMapper.GetInstance().Map<SOOCoreModel, SOO>(Repository.Where(s => s.Guid.ToLower() == guidStr));
        }

        public SOOCoreModel GetUnique(Guid guid, int plantId, int? segmentId)
        {
            Repository.NewQuery();
            string guidStr = guid.ToString().ToLower();
            // A null segmentId matches only rows whose SegmentId is also null; returns null when
            // nothing matches.
            Repository.Where(s => s.Guid.ToLower() == guidStr && s.PlantId == plantId && s.SegmentId == segmentId);
            return ObjectMapper.GetInstance().Map<SOOCoreModel, SOO>(Repository.FirstOrDefault());
        }

        /// <summary>
        /// The stored row is found by Guid, plant and segment rather than by Id.
        /// </summary>
        protected override SOO GetOriginalEntity(SOO entity)
        {
            Repository.NewQuery();
            return Repository.Where(s=>
                s.Guid.ToLower()==entity.Guid.ToLower()
                && s.PlantId==entity.PlantId 
                && s.SegmentId==entity.SegmentId).FirstOrDefault();
        }

        /// <summary>
        /// Deletes an entity that corresponds to the supplied identifier.
        /// </summary>
        /// <param name="id">The entity identifier.</param>
        /// <returns><c>true</c> if the entity has been deleted, otherwise <c>false</c>.</returns>
        public override bool Delete(int id)
        {
            // Counters are adjusted before the base delete, so a failed delete still leaves them
            // changed.
            var sooDal = Repository.Get(id);
            if (sooDal == null)
            {
                return false;
            }
            var overviewDataModel = _overviewDataService.GetByProjectId(sooDal.ProjectId);
            if (overviewDataModel != null)
            {
                // Takes one off the total and one off the count for the row's stored checkout
                // status.
                overviewDataModel.SOOsCount -= 1;
                overviewDataModel.ChangeCheckoutCount((PointCheckoutStatus)sooDal.CheckoutStatus, CheckoutType.SOO, -1);
                _overviewDataService.Save(overviewDataModel, false);
            }

            return base.Delete(id);
        }

        /// <summary>
        /// Creates an entity that corresponds to the supplied model.
        /// </summary>
        /// <param name="model">A model from which entity should be created.</param>
        /// <param name="trackChanges"> Indicates whether the model should be saved to DB.</param>
        /// <returns><c>true</c> if the entity has been created, otherwise <c>false</c>.</returns>
        public override bool Create(SOOCoreModel model, bool trackChanges = true)
        {
            // A project without an overview row gets a fresh one, which is saved before the base
            // create.
            var overviewDataModel = _overviewDataService.GetByProjectId(model.ProjectId);
            if (overviewDataModel == null)
            {
                overviewDataModel = new OverviewDataCoreModel()
                {
                    ProjectId = model.ProjectId
                };
            }

            overviewDataModel.SOOsCount += 1;
            overviewDataModel.ChangeCheckoutCount((PointCheckoutStatus)model.CheckoutStatus, CheckoutType.SOO, 1);
            _overviewDataService.Save(overviewDataModel, false);
            return base.Create(model, trackChanges);
        }

        /// <summary>
        /// Creates a number of entities corresponding to the supplied models.
        /// </summary>
        /// <param name="models">Models from which entities should be created.</param>
        /// <param name="trackChanges"> Indicates whether the models should be saved to DB.</param>
        /// <returns><c>true</c> if the all entities have been created, otherwise <c>false</c>.</returns>
        public override bool CreateAll(IList<SOOCoreModel> models, bool trackChanges = true)
        {
            if (models == null)
            {
                throw new ArgumentNullException("models");
            }

            if (!models.Any())
            {
                return true;
            }

            // All models are counted against the first model's project; a list spanning several
            // projects would add every item to that one project.
            var model = models.First();

            var overviewDataModel = _overviewDataService.GetByProjectId(model.ProjectId);
            if (overviewDataModel == null)
            {
                overviewDataModel = new OverviewDataCoreModel()
                {
                    ProjectId = model.ProjectId
                };
            }
            // Example: three new SOOs, two untested and one passed, add 3 to SOOsCount, 2 to
            // untested and 1 to passed.
            foreach (var soo in models)
            {
                overviewDataModel.SOOsCount += 1;
                overviewDataModel.ChangeCheckoutCount((PointCheckoutStatus)soo.CheckoutStatus, CheckoutType.SOO, 1);
            }

            _overviewDataService.Save(overviewDataModel, false);

            return base.CreateAll(models, trackChanges);
        }

        /// <summary>
        /// Saves the properties of the model to the corresponding entity.
        /// </summary>
        /// <param name="model">A model whose properties must be saved. It must contain Id property set.</param>
        /// <param name="trackChanges"> Indicates whether the models should be saved to DB.</param>
        /// <returns><c>true</c> if the entity has been saved, otherwise <c>false</c>.</returns>
        public override bool Save(SOOCoreModel model, bool trackChanges = true)
        {
            // An Id with no stored row counts as a new SOO; otherwise the old status is taken away
            // and the new one added, so the total stays the same.
            var soo = Repository.Get(model.Id);

            var overviewDataModel = _overviewDataService.GetByProjectId(model.ProjectId);

            if (overviewDataModel == null)
            {
                overviewDataModel = new OverviewDataCoreModel()
                {
                    ProjectId = model.ProjectId
                };
            }
            if (soo == null)
            {
                overviewDataModel.SOOsCount += 1;
            }
            else
            {
                overviewDataModel.ChangeCheckoutCount((PointCheckoutStatus)soo.CheckoutStatus, CheckoutType.SOO, -1);
            }

            // Runs in both cases, so an unchanged status comes out as minus one then plus one,
            // leaving the count as it was.
            overviewDataModel.ChangeCheckoutCount((PointCheckoutStatus)model.CheckoutStatus, CheckoutType.SOO, 1);
            _overviewDataService.Save(overviewDataModel, false);
            return base.Save(model, trackChanges);
        }
    }
}
