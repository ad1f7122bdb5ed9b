/*
 * Manages controller records for a project and keeps the project's overview statistics (total and
 * installed controller counts) in step with every create, save and delete. Each write first reads
 * the project's overview row, or starts a new one, and adjusts the counts. It then saves the
 * statistics and the controller inside one transaction on the shared coordinator, rolling back and
 * returning false on any failure or exception. Queries restart the inherited repository's query
 * with NewQuery and then add conditions. The filter path splits large id lists into chunks, runs
 * one query per chunk combination and merges the results.
 */
using Honeywell.CpOpen.Tool.ICS.Core;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CpOpen.Tool.ICS.DAL.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Core.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public partial class ControllerService : BaseService<ControllerCoreModel, Controller>, IControllerService
    {
        /// <summary>
        /// PlantControllerId takes this value on plant controllers; any other value counts the
        /// controller as unitary.
        /// </summary>
        private const int _isPlantController = -1;
        /// <summary>
        /// InstallationStatus value that counts a controller as installed in the overview
        /// statistics.
        /// </summary>
        private const int _isControllerInstalled = 1;

        private readonly IRepository<DataPoint> _dataPointRepository;
        private readonly IRepository<Plant> _plantRepository;
        private readonly IRepository<SOO> _sooRepository;
        private readonly IOverviewDataService _overviewDataService;
        private readonly ITransactionCoordinator _transationCoordinator;

        /// <summary>
        /// The controller repository goes to the base class and is used here through Repository;
        /// the other repositories and services are kept for use by this class.
        /// </summary>
        public ControllerService(IRepository<Controller> controllerRepository,
            IRepository<DataPoint> dataPointRepository,
            IRepository<Plant> plantRepository,
            IRepository<SOO> sooRepository,
            IOverviewDataService overviewDataService,
            ITransactionCoordinator transationCoordinator)
            : base(controllerRepository)
        {
            _dataPointRepository = dataPointRepository;
            _plantRepository = plantRepository;
            _sooRepository = sooRepository;
            _overviewDataService = overviewDataService;
            _transationCoordinator = transationCoordinator;
        }

        public int GetTotalControllersCount(int projectId)
        {
            // Each query restarts the repository's query first, so conditions added by an earlier
            // call don't carry over into this count.
            Repository.NewQuery();
            return Repository.Where(c => c.ProjectId == projectId).Count();
        }

        public int GetPlantControllersCount(int projectId)
        {
            Repository.NewQuery();
            return Repository.Where(c => c.ProjectId == projectId && c.PlantControllerId == _isPlantController).Count();
        }

        public int GetUnitaryControllersCount(int projectId)
        {
            Repository.NewQuery();
            // This is the complement of the plant count, so the two counts always add up to the
            // total for the project.
            return Repository.Where(c => c.ProjectId == projectId && c.PlantControllerId != _isPlantController).Count();
        }

        public IEnumerable<ControllerCoreModel> GetFiltered(ControllerSearchParameters filter)
        {
            // 0 and Int.MaxValue causes getting all results.
            return InternalFilter(filter, 0, int.MaxValue);
        }

        public IEnumerable<ControllerCoreModel> GetFiltered(ControllerSearchParameters filter, int pageNum, int pageSize)
        {
            return InternalFilter(filter, pageNum, pageSize);
        }

        /// <summary>
        /// The statistics are read and changed in memory before the transaction starts; nothing is
        /// stored until both saves succeed inside it.
        /// </summary>
        public override bool Create(ControllerCoreModel model, bool trackChanges = true)
        {
            OverviewDataCoreModel stats = _overviewDataService.GetByProjectId(model.ProjectId);

            if (stats == null)
            {
                // A project without an overview row gets a new one here, so the first controller
                // in a project starts its counts from zero.
                stats = new OverviewDataCoreModel() { ProjectId = model.ProjectId };
            }

            stats.ControllersCount++;
            // Example: creating one installed controller in a project showing 4 total and 2
            // installed gives 5 and 3.
            if (model.InstallationStatus == _isControllerInstalled)
            {
                stats.InstalledControllersCount++;
            }

            _transationCoordinator.BeginTransaction(false);

            try
            {
                // The && short-circuits, so if the statistics save fails the controller is never
                // created and the rollback undoes the partial work.
                var success = _overviewDataService.Save(stats, false) &&
                          base.Create(model, trackChanges);

                if (!success)
                {
                    _transationCoordinator.RollBack();
                    return false;
                }

                _transationCoordinator.Commit();

                return true;
            }
            catch (Exception)
            {
                _transationCoordinator.RollBack();

                return false;
            }
        }

        /// <summary>
        /// Models are counted against the project of the first model only, so every model in the
        /// list is expected to share that project.
        /// </summary>
        public override bool CreateAll(IList<ControllerCoreModel> models, bool trackChanges = true)
        {
            if (models == null)
            {
                throw new ArgumentNullException("models");
            }

            if (!models.Any())
            {
                // An empty list succeeds without reading or writing statistics or opening a
                // transaction.
                return true;
            }

            ControllerCoreModel first = models.First();
            OverviewDataCoreModel stats = _overviewDataService.GetByProjectId(first.ProjectId);

            if (stats == null)
            {
                stats = new OverviewDataCoreModel() { ProjectId = first.ProjectId };
            }

            // All increments are made before one statistics save; for example, three models with
            // two installed add 3 to the total and 2 to the installed count.
            foreach (ControllerCoreModel controller in models)
            {
                stats.ControllersCount++;
                if (controller.InstallationStatus == _isControllerInstalled)
                {
                    stats.InstalledControllersCount++;
                }
            }

            _transationCoordinator.BeginTransaction(false);

            try
            {
                var success = _overviewDataService.Save(stats, false) && base.CreateAll(models, trackChanges);

                if (!success)
                {
                    _transationCoordinator.RollBack();
                    return false;
                }

                _transationCoordinator.Commit();

                return true;
            }
            catch (Exception)
            {
                _transationCoordinator.RollBack();
                return false;
            }
        }

        public override bool Save(ControllerCoreModel model, bool trackChanges = true)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // The stored record is read before saving so that the installed count can be adjusted
            // by the difference between the old and new status.
            Controller existing = Repository.Get(model.Id);
            OverviewDataCoreModel stats = _overviewDataService.GetByProjectId(model.ProjectId);

            if (stats == null)
            {
                stats = new OverviewDataCoreModel() { ProjectId = model.ProjectId };
            }

            // A record that isn't found yet is treated as new and adds to the total; an existing
            // one leaves the total unchanged.
            if (existing == null)
            {
                stats.ControllersCount++;
            }
            else if (existing.InstallationStatus == _isControllerInstalled)
            {
                stats.InstalledControllersCount--;
            }

            // Examples: installed before and after gives -1 then +1, no net change; not installed
            // to installed gives +1; installed to not installed gives -1.
            if (model.InstallationStatus == _isControllerInstalled)
            {
                stats.InstalledControllersCount++;
            }

            _transationCoordinator.BeginTransaction(false);

            try
            {
                if (!_overviewDataService.Save(stats, false))
                {
                    _transationCoordinator.RollBack();
                    return false;
                }

                if (!base.Save(model, trackChanges))
                {
                    _transationCoordinator.RollBack();
                    return false;
                }

                _transationCoordinator.Commit();

                return true;
            }
            catch (Exception)
            {
                _transationCoordinator.RollBack();

                return false;
            }
        }

        public override bool Delete(int id)
        {
            // Deleting an id that has no record counts as success and leaves the statistics
            // untouched.
            Controller existing = Repository.Get(id);
            if (existing == null)
            {
                return true;
            }
            OverviewDataCoreModel stats = _overviewDataService.GetByProjectId(existing.ProjectId);

            try
            {
                // Unlike the create and save paths, the transaction begins inside the try, so an
                // exception from BeginTransaction is also caught and rolled back.
                _transationCoordinator.BeginTransaction(false);

                // When the project has no overview row, the counts are skipped but the controller
                // is still deleted.
                if (stats != null)
                {
                    stats.ControllersCount--;
                    if (existing.InstallationStatus == _isControllerInstalled)
                    {
                        stats.InstalledControllersCount--;
                    }

                    if (!_overviewDataService.Save(stats, true))
                    {
                        _transationCoordinator.RollBack();
                        return false;
                    }
                }

                if (!base.Delete(id))
                {
                    _transationCoordinator.RollBack();
                    return false;
                }

                _transationCoordinator.Commit();

                return true;
            }
            catch (Exception)
            {
                _transationCoordinator.RollBack();

                return false;
            }
        }

        /// <summary>
        /// Reads the chosen checkout percentage, runs the recalculation overload on the same model,
        /// and saves only when that value differs afterwards.
        /// </summary>
        public bool RecalcCheckoutPercentage(int controllerId, CheckoutType checkoutType, IEnumerable<object> externalSource = null)
        {
            ControllerCoreModel controller = GetById(controllerId);
            int previousValue = 0;

            // A checkout type not listed here leaves previousValue at 0 and changed false, so the
            // method returns true without saving.
            switch (checkoutType)
            {
                case CheckoutType.Functional:
                    previousValue = controller.FunctionalCheckoutPercentage;
                    break;

                case CheckoutType.Point:
                    previousValue = controller.PointCheckoutPercentage;
                    break;

                case CheckoutType.Wiring:
                    previousValue = controller.WiringCheckoutPercentage;
                    break;
            }

            RecalcCheckoutPercentage(controller, checkoutType, externalSource);

            bool changed = false;

            switch (checkoutType)
            {
                case CheckoutType.Functional:
                    changed = previousValue != controller.FunctionalCheckoutPercentage;
                    break;

                case CheckoutType.Point:
                    changed = previousValue != controller.PointCheckoutPercentage;
                    break;

                case CheckoutType.Wiring:
                    changed = previousValue != controller.WiringCheckoutPercentage;
                    break;
            }

            // Unchanged values return true without a database write; otherwise the result is the
            // result of the full Save, including its statistics update.
            return !changed || Save(controller);
        }

        /// <summary>
        /// Matches first by unique id within the project, and only if that finds nothing, by mapped
        /// device instance; controllerId is 0 when neither matches.
        /// </summary>
        public bool IsControllerDuplicate(string uniqueId, int mappedDeviceInstance, int projectId, out int controllerId)
        {
            // A null or empty unique id skips the project-scoped lookup and goes straight to the
            // device instance lookup.
            if (uniqueId != null && uniqueId.Length > 0)
            {
                ControllerCoreModel model = GetByUniqueId(uniqueId, projectId);
                if (model != null)
                {
                    controllerId = model.Id;
                    return true;
                }
            }

            // This lookup has no project condition, so it matches on the device instance alone.
            ControllerCoreModel modelinstanceID = GetByMappedDeviceInstance(mappedDeviceInstance);

            if (modelinstanceID != null)
            {
                controllerId = modelinstanceID.Id;
                return true;
            }

            controllerId = 0;
            return false;
        }

        public bool UnmapController(int controllerId, bool resetUID = true)
        {
            ControllerCoreModel model = GetById(controllerId);
            if (model == null)
            {
                return false;
            }

            // With resetUID false, the model is saved unchanged; the same flag is also passed to
            // Save as trackChanges.
            if (resetUID)
            {
                model.UniqueId = string.Empty;
                model.MappedDeviceInstance = 0;
            }

            return Save(model, resetUID);
        }

        public bool ResetOnlineMapping(int controllerId)
        {
            ControllerCoreModel model = GetById(controllerId);
            if (model == null)
            {
                return false;
            }

            // Only the device instance is cleared; the unique id is kept, and the save runs
            // without change tracking.
            model.MappedDeviceInstance = 0;
            return Save(model, false);
        }

        public bool MapOrUpdateControllerWithBarCodeScannedUniqueID(int selectedControllerId, string uniqueId, int mappedDeviceInstance)
        {
            bool trackChangesFlagValue = true;
            ControllerCoreModel model = GetById(selectedControllerId);

            if (model == null)
            {
                return false;
            }

            // A null or empty uniqueId keeps the stored unique id, while the device instance is
            // overwritten either way.
            if (uniqueId != null && uniqueId.Length > 0)
            {
                // Comparing lower-cased values makes a difference in letter case alone not count
                // as a different id.
                if (model.UniqueId != null && model.UniqueId.ToLower() != uniqueId.ToLower())
                {
                    //If Old UniqueID is different, It is not barcode change, reset trackChangesFalg
                    trackChangesFlagValue = true;
                }
                //Update Unique ID, it may be Generated UniqueID
                model.UniqueId = uniqueId;
            }

            model.MappedDeviceInstance = mappedDeviceInstance;

            return Save(model, trackChangesFlagValue);
        }

        private ControllerCoreModel GetByUniqueId(string uniqueId, int projectId)
        {
            Repository.NewQuery();
            // Takes the first match only, so if several controllers in a project share a unique
            // id, the others are ignored.
            var controller = Repository.Where(x => x.UniqueId == uniqueId && x.ProjectId == projectId).FirstOrDefault();
            var model = ObjectMapper.GetInstance().Map<ControllerCoreModel, Controller>(controller);
            return model;
        }

        private ControllerCoreModel GetByMappedDeviceInstance(int instanceId)
        {
            Repository.NewQuery();
            var controller = Repository.Where(x => x.MappedDeviceInstance == instanceId).FirstOrDefault();
            var model = ObjectMapper.GetInstance().Map<ControllerCoreModel, Controller>(controller);
            return model;
        }

        /// <summary>
        /// Builds one repository query per combination of id chunks, applies the scalar filters and
        /// the chunk filters to each, pages each query, and merges and sorts the results.
        /// </summary>
        private IEnumerable<ControllerCoreModel> InternalFilter(ControllerSearchParameters filter, int pageNum, int pageSize)
        {
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }

            // Counts the id lists that are non-empty, because each of them adds its ids as
            // parameters to every query.
            int elementsCount = 0;

            if (filter.PlantControllerIds != null && filter.PlantControllerIds.Any())
            {
                elementsCount++;
            }

            if (filter.ChannelIds != null && filter.ChannelIds.Any())
            {
                elementsCount++;
            }

            if (filter.ControllerIds != null && filter.ControllerIds.Any())
            {
                elementsCount++;
            }

            if (filter.SubnetIds != null && filter.SubnetIds.Any())
            {
                elementsCount++;
            };

            // The parameter limit is shared equally among the active lists; for example, a limit
            // of 100 with three non-empty lists gives chunks of 33 ids. With no lists, the divisor
            // is 1.
            int pageSizeDevider = (int) Math.Floor((double)(MAX_PARAMS_COUNT / Math.Max(elementsCount, 1)));

            List<List<int>> plantControllerIds = SplitList(filter.PlantControllerIds, pageSizeDevider);
            List<List<int?>> channelIds = SplitList(filter.ChannelIds, pageSizeDevider);
            List<List<int>> controllerIds = SplitList(filter.ControllerIds, pageSizeDevider);
            List<List<int?>> subnetIds = SplitList(filter.SubnetIds, pageSizeDevider);

            List<ControllerCoreModel> result = new List<ControllerCoreModel>();

            // The callback gets one chunk from each list; a null chunk adds no condition for that
            // list.
            plantControllerIds.ForeachMultipliedSets(channelIds, controllerIds, subnetIds,
                (pc, ch, c, s) =>
                {
                    // The query restarts for every chunk combination, so the scalar filters below
                    // are added again each time.
                    Repository.NewQuery();

                    if (filter.ProjectId.HasValue)
                    {
                        Repository.Where(entity => entity.ProjectId == filter.ProjectId.Value);
                    }

                    if (filter.ExcludeControllerType.HasValue)
                    {
                        Repository.Where(entity => entity.ControllerTypeId != filter.ExcludeControllerType.Value);
                    }

                    if (filter.Guid.HasValue)
                    {
                        // The GUID string is built once outside the query expression and compared
                        // in lower case on both sides, so the match ignores letter case.
                        string guidStr = filter.Guid.Value.ToString();
                        Repository.Where(entity => entity.Guid.ToLower() == guidStr.ToLower());
                    }

                    if (filter.MappedDeviceInstance.HasValue)
                    {
                        Repository.Where(entity => entity.MappedDeviceInstance == filter.MappedDeviceInstance.Value);
                    }

                    if (!string.IsNullOrEmpty(filter.UniqueId))
                    {
                        Repository.Where(entity => entity.UniqueId == filter.UniqueId);
                    }

                    if (pc != null)
                    {
                        Repository.Where(entity => pc.Contains(entity.PlantControllerId));
                    }

                    if (ch != null)
                    {
                        Repository.Where(entity => ch.Contains(entity.ChannelId));
                    }

                    if (c != null)
                    {
                        Repository.Where(entity => c.Contains(entity.Id));
                    }

                    if (s != null)
                    {
                        Repository.Where(entity => s.Contains(entity.SubnetId));
                    }

                    // Skip and Take are applied to each chunk query separately. For example,
                    // pageNum 2 and pageSize 20 skip 40 rows per query. GetFiltered's 0 and
                    // int.MaxValue skip nothing and take everything.
                    result = result.Concat(ObjectMapper.GetInstance().Map<ControllerCoreModel, Controller>(Repository.Skip(pageNum * pageSize).Take(pageSize))).ToList();
                });

            // Results from the separate queries are combined and then sorted by controller name,
            // so their order doesn't depend on the order of the chunks.
            result = result.OrderBy(entity => entity.ControllerName).ToList();

            return result;
        }
    }
}
