/*
 * Stores and queries data points on top of the base service's repository, and keeps each project's
 * overview counters in step with them. Create, CreateAll, Save and Delete first adjust the
 * project's overview record, which counts visible points and their checkout and wiring statuses,
 * then call the base operation. Delete also removes the point's id from the JSON id arrays of any
 * data point groups that list it. The filtered reads split large id lists into chunks, run one
 * query for each chunk combination and page the merged rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CpOpen.Tool.ICS.DAL.Models;
using Newtonsoft.Json;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    /// <summary>
    /// A point counts toward the overview only when its type is in UtilitySets.VisiblePointTypes
    /// and it is marked visible; every write path below checks both conditions.
    /// </summary>
    public class DataPointService : BaseService<DataPointCoreModel, DataPoint>, IDataPointService
    {
        private readonly IControllerService _controllerService;
        private readonly IRepository<DataPointGroup> _dataGroupRepository;
        private readonly IRepository<CheckoutTestHistory> _testHistoryRepository;
        
        private readonly IOverviewDataService _overviewDataService;

        /// <summary>
        /// The base service receives the data point repository and exposes it as Repository; the
        /// other dependencies serve controller lookups, group cleanup and overview counting.
        /// </summary>
        public DataPointService(IRepository<DataPoint> dataPointRepository, IControllerService controllerService, IRepository<DataPointGroup> dataGroupRepository, IRepository<CheckoutTestHistory> testHistoryRepository, IOverviewDataService overviewDataService) : base(dataPointRepository)
        {
            _controllerService = controllerService;
            _dataGroupRepository = dataGroupRepository;
            _testHistoryRepository = testHistoryRepository;
            _overviewDataService = overviewDataService;
        }

        public IEnumerable<DataPointCoreModel> GetFiltered(DataPointSearchParameters filter)
        {
            return GetFiltered(filter, 0, int.MaxValue);
        }

        public int GetCountFiltered(DataPointSearchParameters filter)
        {
            // Other filter types give a count of 0 here and null from GetFiltered, so callers must
            // pass the single-search variant to get rows.
            if (filter is DataPointSingleSearchParameters)
            {
                return InternalFilter(filter as DataPointSingleSearchParameters, 0, int.MaxValue).Count();
            }
            return 0;
        }

        public override bool Create(DataPointCoreModel model, bool trackChanges = true)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }
            // If the project has no overview record yet, a new one is started, so the first
            // visible point yields counters of 1.
            var overviewData = _overviewDataService.GetByProjectId(model.ProjectId);
            if (overviewData == null)
            {
                overviewData = new OverviewDataCoreModel()
                {
                    ProjectId = model.ProjectId
                };
            }
            if (UtilitySets.VisiblePointTypes.Contains((DbPointType)model.PointTypeId) && model.IsVisible)
            {
                overviewData.DataPointsCount++;
                // Each visible point adds one to the count for its point status and one to the
                // count for its wiring status.
                overviewData.ChangeCheckoutCount((PointCheckoutStatus)model.PointStatusId, CheckoutType.OutputtingSettingsCheckout, 1);
                overviewData.ChangeCheckoutCount((PointCheckoutStatus)model.WiringStatusId, CheckoutType.WiringTest, 1);
                // The overview is saved before base.Create runs, and with change tracking off.
                _overviewDataService.Save(overviewData, false);
            }
            
            return base.Create(model, trackChanges);
        }

        public override bool CreateAll(IList<DataPointCoreModel> models, bool trackChanges = true)
        {
            if (models == null)
            {
                throw new ArgumentNullException(nameof(models));
            }
            if (!models.Any())
            {
                return true;
            }
            // The overview record is read once, from the first model's project, and every model in
            // the batch is counted against it.
            var first = models.First();
            var overviewData = _overviewDataService.GetByProjectId(first.ProjectId);
            if (overviewData == null)
            {
                overviewData = new OverviewDataCoreModel()
                {
                    ProjectId = first.ProjectId
                };
            }
            foreach (var dataPointCoreModel in models)
            {
                if (UtilitySets.VisiblePointTypes.Contains((DbPointType)dataPointCoreModel.PointTypeId) && dataPointCoreModel.IsVisible)
                {
                    overviewData.DataPointsCount++;

                    overviewData.ChangeCheckoutCount((PointCheckoutStatus)dataPointCoreModel.PointStatusId, CheckoutType.OutputtingSettingsCheckout, 1);
                    overviewData.ChangeCheckoutCount((PointCheckoutStatus)dataPointCoreModel.WiringStatusId, CheckoutType.WiringTest, 1);
                }
            }
            // The overview is saved once for the whole batch, even when no model in it is visible.
            _overviewDataService.Save(overviewData, false);
            return base.CreateAll(models, trackChanges);
        }

        public override bool Save(DataPointCoreModel model, bool trackChanges = true)
        {
            // The stored entity gives the counts to undo; a null result means the point is new and
            // is counted like Create.
            var entity = Repository.Get(model.Id);
            var overviewData = _overviewDataService.GetByProjectId(model.ProjectId);
            if (overviewData == null)
            {
                overviewData = new OverviewDataCoreModel()
                {
                    ProjectId = model.ProjectId
                };
            }
            if (entity == null)
            {
                if (UtilitySets.VisiblePointTypes.Contains((DbPointType)model.PointTypeId) && model.IsVisible)
                {
                    overviewData.DataPointsCount ++;
                    overviewData.ChangeCheckoutCount((PointCheckoutStatus)model.PointStatusId, CheckoutType.OutputtingSettingsCheckout, 1);
                    overviewData.ChangeCheckoutCount((PointCheckoutStatus)model.WiringStatusId, CheckoutType.WiringTest, 1);
                    _overviewDataService.Save(overviewData, false);
                }
            }
            else
            {
                // The old state is subtracted before the new state is added. For example, a
                // visible point whose status moves from A to B gives -1 on A and +1 on B, and
                // DataPointsCount is unchanged overall.
                if (UtilitySets.VisiblePointTypes.Contains((DbPointType)entity.PointTypeId) && entity.IsVisible == 1)
                {
                    overviewData.DataPointsCount--;
                    overviewData.ChangeCheckoutCount((PointCheckoutStatus)entity.PointStatusId, CheckoutType.OutputtingSettingsCheckout, -1);
                    overviewData.ChangeCheckoutCount((PointCheckoutStatus)entity.WiringStatusId, CheckoutType.WiringTest, -1);
                    _overviewDataService.Save(overviewData, false);
                }
                if (UtilitySets.VisiblePointTypes.Contains((DbPointType)model.PointTypeId) && model.IsVisible)
                {
                    overviewData.DataPointsCount++;
                    overviewData.ChangeCheckoutCount((PointCheckoutStatus)model.PointStatusId, CheckoutType.OutputtingSettingsCheckout, 1);
                    overviewData.ChangeCheckoutCount((PointCheckoutStatus)model.WiringStatusId, CheckoutType.WiringTest, 1);
                    _overviewDataService.Save(overviewData, false);
                }
            }

            return base.Save(model, trackChanges);
        }

        public override bool Delete(DataPointCoreModel model)
        {
            // The four patterns find the id as first, last, middle or only element of a JSON array
            // without matching longer numbers. With id 5, "[5,7]", "[3,5]", "[3,5,7]" and "[5]"
            // match, but "[15,7]" does not.
            string leftTemplate = "[" + model.Id + ",";
            string rightTemplate = "," + model.Id + "]";
            string centerTemplate = "," + model.Id + ",";
            string fullTemplate = "[" + model.Id + "]";
            _dataGroupRepository.NewQuery().Where(dg =>
                    dg.InputDataPointIds.Contains(leftTemplate) || dg.InputDataPointIds.Contains(rightTemplate) ||
                    dg.InputDataPointIds.Contains(centerTemplate) || dg.InputDataPointIds == fullTemplate)
                .ToList()
                .ForEach(dg =>
                {
                    // A copy of the group's current values is taken before the id is removed and
                    // passed to Update as the old state.
                    DataPointGroup oldModel = new DataPointGroup()
                    {
                        Id = dg.Id,
                        ControllerId = dg.ControllerId,
                        ControlLoopId = dg.ControlLoopId,
                        InputDataPointIds = dg.InputDataPointIds,
                        InputParameterPointIds = dg.InputParameterPointIds,
                        OutputDataPointId = dg.OutputDataPointId,
                        PlantId = dg.PlantId,
                        ProjectId = dg.ProjectId
                    };
                    // The id list is rebuilt from JSON and written back; List.Remove drops only
                    // the first occurrence of the id.
                    var ind = JsonConvert.DeserializeObject<List<int>>(dg.InputDataPointIds);
                    ind.Remove(model.Id);
                    dg.InputDataPointIds = JsonConvert.SerializeObject(ind);
                    _dataGroupRepository.Update(dg, oldModel);
                });
            var overviewData = _overviewDataService.GetByProjectId(model.ProjectId);
            // Unlike the create paths, nothing is decremented when the project has no overview
            // record.
            if (overviewData != null && UtilitySets.VisiblePointTypes.Contains((DbPointType)model.PointTypeId) && model.IsVisible)
            {
                overviewData.DataPointsCount--;
                overviewData.ChangeCheckoutCount((PointCheckoutStatus)model.PointStatusId, CheckoutType.OutputtingSettingsCheckout, -1);
                overviewData.ChangeCheckoutCount((PointCheckoutStatus)model.WiringStatusId, CheckoutType.WiringTest, -1);
                _overviewDataService.Save(overviewData, false);
            }
            return base.Delete(model);
        }

        public IEnumerable<DataPointCoreModel> GetFiltered(DataPointSearchParameters filter, int pageNum, int pageSize)
        {
            if (filter is DataPointSingleSearchParameters)
            {
                // Repository rows are mapped to core models only after InternalFilter has applied
                // filtering and paging.
                return Honeywell.CpOpen.Tool.ICS.Core.ObjectMapper.GetInstance().Map<DataPointCoreModel, DataPoint>(
                        InternalFilter(filter as DataPointSingleSearchParameters, pageNum, pageSize));
            }
            return null;
        }

        public IEnumerable<DataPointCoreModel> GetByIdList(List<int> ids)
        {
            // Only IncludeIds is set, so every other criterion stays open and the whole match list
            // comes back.
            var filter = new DataPointSingleSearchParameters()
            {
                IncludeIds = ids
            };
            return Honeywell.CpOpen.Tool.ICS.Core.ObjectMapper.GetInstance().Map<DataPointCoreModel, DataPoint>(
                    InternalFilter(filter, 0, int.MaxValue));
        }

        /// <summary>
        /// The filter's criteria narrow the repository query; the four id lists are chunked so that
        /// no single query carries too many id parameters.
        /// </summary>
        private IEnumerable<DataPoint> InternalFilter(DataPointSingleSearchParameters filter, int pageNum, int pageSize)
        {
            // Counts how many of the four id lists are non-empty, so the parameter budget can be
            // shared between them.
            var count = 0;
            if (filter.PlantIds != null && filter.PlantIds.Any())
            {
                count++;
            }
            if (filter.IncludeIds != null && filter.IncludeIds.Any())
            {
                count++;
            }
            if (filter.ExcludeIds != null && filter.ExcludeIds.Any())
            {
                count++;
            }
            if (filter.ControllerIds != null && filter.ControllerIds.Any())
            {
                count++;
            }
            // The parameter limit is divided evenly among the non-empty lists, with 1 as the
            // divisor when none are set. For example, a limit of 2000 with three lists gives
            // chunks of 666 ids.
            var splitBy = (int)Math.Floor((double)(MAX_PARAMS_COUNT / Math.Max(count, 1)));
            var plantIds = SplitList(filter.PlantIds, splitBy);
            var includeIds = SplitList(filter.IncludeIds, splitBy);
            var excludeIds = SplitList(filter.ExcludeIds, splitBy);
            var controllerIds = SplitList(filter.ControllerIds, splitBy);
            var result = new List<DataPoint>();
            plantIds.ForeachMultipliedSets(
                includeIds,
                excludeIds,
                controllerIds,
                (currentPlantIds, 
                    currentIncludeIds, 
                    currentExcludeIds, 
                    currentControllerIds) =>
                {
                    // Each chunk combination gets a fresh query, and its matches are appended to
                    // result.
                    var query = Repository.NewQuery();
                    if (currentPlantIds != null && currentPlantIds.Any())
                    {
                        query = query.Where(x => currentPlantIds.Contains(x.PlantId));
                    }
                    query = query.FilterTextQuery(filter.DataPointName);
                    // The remaining search parameters narrow the query the same way.
                    if (filter.ProjectId.HasValue)
                    {
                        var projectId = filter.ProjectId.Value;
                        query = query.Where(x => x.ProjectId == projectId);
                    }
                    if (filter.ExcludeInvisible)
                    {
                        query = query.Where(x => x.IsVisible == 1);
                    }
                    if (filter.PointTypes != null)
                    {
                        var pointTypeIds = filter.PointTypes.Select(t => (int)t).ToList();
                        query = query.Where(x => pointTypeIds.Contains(x.PointTypeId));
                    }
                    if (filter.PointStatusIds != null)
                    {
                        var pointStatusIds = filter.PointStatusIds.Select(t => (int)t).ToList();
                        query = query.Where(x => pointStatusIds.Contains(x.PointStatusId));
                    }
                    if (filter.WiringStatusIds != null)
                    {
                        var wiringStatusIds = filter.WiringStatusIds.Select(t => (int)t).ToList();
                        query = query.Where(x => wiringStatusIds.Contains(x.WiringStatusId));
                    }
                    // Starting from False and OR-ing one equality per id makes the predicate match
                    // any id in the include chunk and nothing else.
                    var predicate = PredicateBuilder.False<DataPoint>();
                    if (currentIncludeIds != null && currentIncludeIds.Any())
                    {
                        predicate = currentIncludeIds.Aggregate(predicate, (value, devType) => value.Or(i => i.Id == devType));
                        query = query.Where(predicate);
                    }

                    // The predicate is reset so the controller step builds its own id set.
                    predicate = PredicateBuilder.False<DataPoint>();
                    var extEx = new List<int?>();
                    var extInc = new List<int?>();
                    if (currentIncludeIds != null && currentIncludeIds.Any())
                    {
                        extInc = currentIncludeIds.Cast<int?>().ToList();
                    }
                    if (currentExcludeIds != null && currentExcludeIds.Any())
                    {
                        extEx = currentExcludeIds.Cast<int?>().ToList();
                    }
                    // The controller branch turns the controllers into an explicit id set: ids of
                    // their data points, minus excluded ids, plus included ids. If that set is
                    // empty, the predicate stays False and the chunk returns no rows.
                    if (currentControllerIds != null && currentControllerIds.Count > 0)
                    {
                        _controllerService.GetAllIQueryable()
                            .Where(c => currentControllerIds.Contains(c.Id))
                            .SelectMany(c => c.DataPoints)
                            .Select(d => d.Id)
                            .ToList()
                            .Except(extEx)
                            .Union(extInc)
                            .ToList()
                            .ForEach(x =>
                            {
                                predicate = predicate.Or(i => i.Id == x);
                            });
                        query = query.Where(predicate);
                    }
                    else if (currentExcludeIds != null && currentExcludeIds.Any())
                    {
                        // Without controllers, exclusions are applied directly, because the
                        // controller branch has already removed them via Except.
                        query = query.Where(x => !currentExcludeIds.Contains(x.Id));
                    }
                    // ToList runs the query for this chunk.
                    result.AddRange(query.ToList());
                });
            // The page is taken from the matches of all the chunks together.
            return result.Skip(pageNum * pageSize).Take(pageSize);
        }
    }
}
