namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Honeywell.CpOpen.Tool.ICS.Core;
    using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
    using Honeywell.CPOpen.Tool.ICS.Core.Model;
    using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
    using Honeywell.CPOpen.Tool.ICS.DAL.Models;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
    using Newtonsoft.Json;

    public class ParameterPointService : BaseService<ParameterPointCoreModel, ParameterPoint>, IParameterPointService
    {
        private readonly IRepository<DataPointGroup> _dataPointGroupsRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterPointService" /> class.
        /// </summary>
        /// <param name="repository">The repository.</param>
        /// <param name="dataPointGroupsRepository">The repository for data point groups.</param>
        public ParameterPointService(IRepository<ParameterPoint> repository, IRepository<DataPointGroup> dataPointGroupsRepository) : base(repository)
        {
            if (repository == null)
            {
                // A null repository is replaced from the IoC container, so the service still works
                // when constructed without one.
                Repository = InversionOfControlWrapper.GetInstance().Create<IRepository<ParameterPoint>>();
            }

            _dataPointGroupsRepository = dataPointGroupsRepository;
        }

        /// <summary>
        /// Deletes the entity with the specified id.
        /// </summary>
        /// <param name="id">The entity id.</param>
        /// <returns>Whether the entity was deleted or not</returns>
        public override bool Delete(int id)
        {
            // InputParameterPointIds is stored as a JSON int array such as "[3,7,12]". These four
            // patterns match the id as first, last, middle or only element, so deleting id 7 does
            // not also match 17 or 70.
            var leftTemplate = "[" + id + ",";
            var rightTemplate = "," + id + "]";
            var centerTemplate = "," + id + ",";
            var fullTemplate = "[" + id + "]";
            _dataPointGroupsRepository.NewQuery();
            _dataPointGroupsRepository.Where(dg => dg.InputParameterPointIds.Contains(leftTemplate) || dg.InputParameterPointIds.Contains(rightTemplate) || dg.InputParameterPointIds.Contains(centerTemplate) || dg.InputParameterPointIds == fullTemplate);
            foreach (var item in _dataPointGroupsRepository.ToList())
            {
                // A copy of the current values is kept because Update receives both the changed
                // entity and its previous state.
                var oldDataPointGroup = new DataPointGroup { Id = item.Id, ControllerId = item.ControllerId, ControlLoopId = item.ControlLoopId, InputDataPointIds = item.InputDataPointIds, InputParameterPointIds = item.InputParameterPointIds, OutputDataPointId = item.OutputDataPointId, PlantId = item.PlantId, ProjectId = item.ProjectId };
                var inputDataPointIdsList = JsonConvert.DeserializeObject<List<int>>(item.InputParameterPointIds);
                // Only the first occurrence is removed; "[7]" becomes "[]".
                inputDataPointIdsList.Remove(id);
                item.InputParameterPointIds = JsonConvert.SerializeObject(inputDataPointIdsList);
                _dataPointGroupsRepository.Update(item, oldDataPointGroup);
            }

            // Group references are cleaned before the point itself is deleted.
            return base.Delete(id);
        }

        /// <summary>
        /// Gets ParameterPoints by id list.
        /// </summary>
        /// <param name="ids">list of parameter points ids.</param>
        /// <returns>
        /// List of parameter points
        /// </returns>
        public IEnumerable<ParameterPointCoreModel> GetByIdList(List<int> ids)
        {
            // Large id lists are queried in chunks of MAX_PARAMS_COUNT to keep each query's
            // parameter count bounded; for example 2500 ids with a limit of 1000 run three
            // queries.
            if (ids.Count > MAX_PARAMS_COUNT)
            {
                var parts = SplitList(ids, MAX_PARAMS_COUNT);
                IEnumerable<ParameterPointCoreModel> result = new List<ParameterPointCoreModel>();
                foreach (var range in parts)
                {
                    Repository.NewQuery();
                    // ToList runs each chunk's query immediately, before NewQuery resets the
                    // shared repository for the next chunk.
                    result = result.Concat(ObjectMapper.GetInstance().Map<ParameterPointCoreModel, ParameterPoint>(Repository.Where(p => range.Contains(p.Id)).ToList()));
                }

                return result;
            }
            else
            {
                Repository.NewQuery();
                Repository.Where(p => ids.Contains(p.Id));
                return ObjectMapper.GetInstance().Map<ParameterPointCoreModel, ParameterPoint>(Repository);
            }
        }

        /// <summary>
        /// Gets the collection of entities for the specified filter
        /// </summary>
        /// <param name="filter">Search filter </param>
        /// <returns>List of ientities</returns>
        public IEnumerable<ParameterPointCoreModel> GetFiltered(ParameterPointSearchParameters filter)
        {
            // A null filter throws here because filter is dereferenced without a check.
            Repository.NewQuery();
            if (filter.ProjectId.HasValue)
            {
                Repository.Where(p => p.ProjectId == filter.ProjectId.Value);
            }
            return ObjectMapper.GetInstance().Map<ParameterPointCoreModel, ParameterPoint>(Repository);
        }
    }
}
