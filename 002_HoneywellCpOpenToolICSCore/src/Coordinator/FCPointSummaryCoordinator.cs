/*
 * Builds, caches and updates the point lists used for functional checkout of one controller's
 * plant: output points, the input points and input parameters of a chosen output point, and
 * candidate points the user may add. Each list puts pinned positions first, then appends points
 * from the plant's point groups whose PointId is not already present, and stores the result in a
 * cache field that the write and refresh methods search later. A write copies a cached entity,
 * keeps only the one property being changed and hands it to the BACnet handler; the handler's
 * completion and read events are relayed through this class's own events. When properties arrive,
 * analog and binary present values and parameter values are written back through the checkout and
 * parameter services before listeners are told. Mode reading builds a cache of every group point
 * of a plant once and asks the handler for only the priority array or out-of-service flag of each.
 */
namespace Honeywell.CpOpen.Tool.ICS.Core.Coordinator
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
    using Honeywell.CPOpen.Tool.ICS.Core.Common;
    using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
    using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
    using Honeywell.CPOpen.Tool.ICS.Core.Model;
    using Honeywell.CpOpen.Tool.ICS.Core.Model;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

    /// <summary>
    /// Adds functional-checkout lists to the inherited point summary coordinator, and relies on its
    /// entity caches, LockObject, BACnet handler and conversion helpers.
    /// </summary>
    public class FCPointSummaryCoordinator : PointSummaryCoordinator, IFCPointSummaryCoordinator
    {
        private IDataPointGroupService _pointGroupService;
        private IDataPointFCPositionService _pointPositionService;
        /// <summary>
        /// The analog and binary checkout stores are always queried with
        /// CheckoutType.FieldCheckout. Their DefaultValue is what SetDefaultValueForFlags shows as
        /// the present value, and what the receive path keeps in step with the device.
        /// </summary>
        private IPointCheckoutService<BfPointCheckoutCoreModel> _bfService;
        private IPointCheckoutService<AfPointCheckoutCoreModel> _afService;
        private IParameterPointService _parameterService;
        private IObjectExtractor _objectExtractor;

        /// <summary>
        /// Parameter entities from the last GetInputParametersEntities call.
        /// UpdateParameterDefaultValue and RefreshParameterValuesFromController search only this
        /// list, so a parameter that was not in that load cannot be written or refreshed.
        /// </summary>
        internal List<PointEntityModel> _listOfParameterModels;

        /// <summary>
        /// Raised for every point the handler reports, whatever its type, after any database update
        /// made in PointSummaryBacnetHandlerPointPropertiesReceieved.
        /// </summary>
        public event EventHandler<EventArgs<PointEntityModel>> PointPropertiesReceieved;
        /// <summary>
        /// Carries the handler's WritePropertyCompleted result unchanged; it is how callers of
        /// UpdatePresentValue and UpdateParameterDefaultValue learn whether the write succeeded.
        /// </summary>
        public event EventHandler<EventArgs<WriteResult>> UpdatePresentValueCompleted;

        public FCPointSummaryCoordinator(
            IPointSummaryBacnetHandler pointSummaryBacnetHandler,
            IPlantService plantService,
            IDataPointService dataPointService,
            IControllerService controllerService,
            IDataPointGroupService pointGroupService,
            IDataPointFCPositionService pointPositionService,
            IParameterPointService parameterService,
            IPointCheckoutService<BfPointCheckoutCoreModel> bfService,
            IPointCheckoutService<AfPointCheckoutCoreModel> afService,
            IObjectExtractor objectExtractor)
            : base(pointSummaryBacnetHandler, plantService, dataPointService, controllerService)
        {
            this._pointGroupService = pointGroupService;
            this._pointPositionService = pointPositionService;
            this._parameterService = parameterService;
            this._afService = afService;
            this._bfService = bfService;
            this._objectExtractor = objectExtractor;

            // Received values pass through this class first, so they can be saved to the checkout
            // or parameter stores before PointPropertiesReceieved is raised.
            this._pointSummaryBacnetHandler.PointPropertiesReceieved += this.PointSummaryBacnetHandlerPointPropertiesReceieved;
            this._pointSummaryBacnetHandler.WritePropertyCompleted += this.OnPresentValueUpdated;
        }

        /// <summary>
        /// Merges three sources in order: pinned output positions, the output points of the plant's
        /// groups, then manually added points. An entity is kept only if no earlier one has the
        /// same PointId. Example: pinned ids [5] and plant ids [5, 7] give [5 with IsPinned, 7].
        /// </summary>
        public IEnumerable<PointEntityModel> GetPointSummaryEntitiesForOutput(int controllerId, int plantId)
        {
            // The pinned list replaces the shared cache, so a pinned point keeps its IsPinned
            // property even when a plant group also lists it.
            this._listOfPointEntityModels = GetPinnedPointsForOutput(controllerId).ToList();

            IEnumerable<PointEntityModel> pointsForOutput = this.GetPlantPointsForOutput(controllerId, plantId);
            foreach (var model in pointsForOutput)
            {
                var existingPointEntity = this._listOfPointEntityModels.Find(p => p.PointEntityCommonData.PointId == model.PointEntityCommonData.PointId);
                if (existingPointEntity == null)
                {
                    this._listOfPointEntityModels.Add(model);
                }
            }

            // Manually added points are merged last under the same PointId rule, so they never
            // duplicate a pinned or plant point.
            IEnumerable<PointEntityModel> manuallyAddedPointsForOutput = this.GetAddedPointsForOutput(controllerId, plantId);
            foreach (var model in manuallyAddedPointsForOutput)
            {
                var existingPointEntity = this._listOfPointEntityModels.Find(p => p.PointEntityCommonData.PointId == model.PointEntityCommonData.PointId);
                if (existingPointEntity == null)
                {
                    this._listOfPointEntityModels.Add(model);
                }
            }

            // The cache itself is returned, and any later Get...Entities call replaces the list
            // that UpdatePresentValue searches.
            return this._listOfPointEntityModels;
        }

        /// <summary>
        /// Takes one output point id per point group of the plant, in the order the group service
        /// returns the groups.
        /// </summary>
        private IEnumerable<int> GetOutputPointIdsListForPlant(int plantId)
        {
            var pointIdList = new List<int>();
            pointIdList.AddRange(this._pointGroupService.GetByPlantId(plantId).Select(b => b.OutputDataPointId));

            return pointIdList;
        }

        private IEnumerable<PointEntityModel> GetPinnedPointsForOutput(int controllerId)
        {
            // A pinned position can refer to either a data point or a parameter, so only positions
            // that carry a DataPointId are turned into point entities here.
            var pinnedDataPointPositons = this._pointPositionService.GetFiltered(new DataPointFCPositionSearchParameters()
            {
                ControllerId = controllerId,
                PositionType = PositionType.Output,
                isPinned = true
            }).ToList();

            var dataPointIds = pinnedDataPointPositons.Where(p => p.DataPointId.HasValue).Select(p => p.DataPointId.Value);

            if (dataPointIds.Any())
            {
                // Sorting by point type id and then by name keeps points of the same type together
                // in the displayed list.
                var dps = this._dataPointService.GetByIdList(dataPointIds.ToList()).OrderBy(dp => dp.PointTypeId).ThenBy(dp => dp.DataPointName);
                var controller = this._controllerService.GetById(controllerId);

                var pointSummaryCoreModels = dps.Select(p => ConvertToPointSummaryCoreModel(p, controller));

                var listOfPointEntityModel = this.ConvertPointSummaryCoreModelsToListOfPointEntityModel(pointSummaryCoreModels);
                // For analog and binary variables, the PresentValue shown is replaced by the
                // stored field-checkout default before the IsPinned marker is appended.
                this.SetDefaultValueForFlags(listOfPointEntityModel);
                foreach (var modeEntity in listOfPointEntityModel)
                {
                    // IsPinned is a local, non-editable flag property and is not read from the
                    // device.
                    modeEntity.ListOfPropertyDetailsModel.Add(new EntityPropertyModel()
                    {
                        Name = "IsPinned",
                        Value = true,
                        Source = Source.LocalCoordiantorFlag,
                        IsEditable = IsEditable.No
                    });
                }

                return listOfPointEntityModel;
            }
            else
            {
                return new List<PointEntityModel>();
            }
        }

        private IEnumerable<PointEntityModel> GetPlantPointsForOutput(int controllerId, int plantId)
        {
            // Only output points of the plant's groups are used; with no groups, or no ids, an
            // empty list is returned and neither the data point service nor the controller service
            // is called.
            var outputPointIdsListForPlant = this.GetOutputPointIdsListForPlant(plantId);

            if (outputPointIdsListForPlant.Any())
            {
                var dataPoints = this._dataPointService.GetByIdList(outputPointIdsListForPlant.ToList()).OrderBy(dp => dp.PointTypeId).ThenBy(dp => dp.DataPointName);
                var controller = this._controllerService.GetById(controllerId);

                var pointSummaryCoreModels = dataPoints.Select(p => ConvertToPointSummaryCoreModel(p, controller));

                var listOfPointEntityModel = this.ConvertPointSummaryCoreModelsToListOfPointEntityModel(pointSummaryCoreModels);
                foreach (var pointEntityModel in listOfPointEntityModel)
                {
                    // Multi-state value, input and output objects get an editable NumberOfStates
                    // entry. It starts with a null Value and is marked Source.BacNetRead, unlike
                    // the local flag properties.
                    if (pointEntityModel.PointEntityCommonData.PointType == BacnetObjectType.ObjectMultiStateValue
                        || pointEntityModel.PointEntityCommonData.PointType == BacnetObjectType.ObjectMultiStateInput
                        || pointEntityModel.PointEntityCommonData.PointType == BacnetObjectType.ObjectMultiStateOutput)
                    {
                        pointEntityModel.ListOfPropertyDetailsModel.Add(new EntityPropertyModel() { IsError = false, BacnetPropertyId = 74, IsEditable = IsEditable.Yes, Name = "NumberOfStates", Source = Source.BacNetRead, Value = null });
                    }
                }

                // Defaults are applied after the NumberOfStates entry is added;
                // SetDefaultValueForFlags changes only PresentValue, so the new entry is left as
                // it is.
                this.SetDefaultValueForFlags(listOfPointEntityModel);

                return listOfPointEntityModel;
            }
            else
            {
                return new List<PointEntityModel>();
            }
        }

        private IEnumerable<PointEntityModel> GetAddedPointsForOutput(int controllerId, int plantId)
        {
            List<PointEntityModel> entities = new List<PointEntityModel>();

            foreach (var entity in entities)
            {
                entity.ListOfPropertyDetailsModel.Add(new EntityPropertyModel()
                {
                    Name = "IsAdded",
                    Value = true,
                    Source = Source.LocalCoordiantorFlag,
                    IsEditable = IsEditable.No
                });
            }

            return entities;
        }

        /// <summary>
        /// Same merge as the output list, but the middle source is the input group of outputPointId
        /// instead of the whole plant. Pinned inputs win on equal PointId, then group inputs, then
        /// manually added points.
        /// </summary>
        public IEnumerable<PointEntityModel> GetPointSummaryEntitiesForInput(int controllerId, int plantId, int outputPointId)
        {
            this._listOfPointEntityModels = GetPinnedPointsForInput(controllerId).ToList();

            IEnumerable<PointEntityModel> controllerPointsForInput = this.GetControllerPointsForInput(controllerId, outputPointId);
            foreach (var model in controllerPointsForInput)
            {
                var existingPointEntity = this._listOfPointEntityModels.Find(p => p.PointEntityCommonData.PointId == model.PointEntityCommonData.PointId);
                if (existingPointEntity == null)
                {
                    this._listOfPointEntityModels.Add(model);
                }
            }

            IEnumerable<PointEntityModel> manuallyAddedPointsForInput = this.GetAddedPointsForInput(controllerId, plantId);
            foreach (var model in manuallyAddedPointsForInput)
            {
                var existingPointEntity = this._listOfPointEntityModels.Find(p => p.PointEntityCommonData.PointId == model.PointEntityCommonData.PointId);
                if (existingPointEntity == null)
                {
                    this._listOfPointEntityModels.Add(model);
                }
            }

            return this._listOfPointEntityModels;
        }
        
        /// <summary>
        /// Mirrors GetPinnedPointsForOutput for the Input position column of this controller: the
        /// same ordering, the same default values and the same IsPinned marker.
        /// </summary>
        private IEnumerable<PointEntityModel> GetPinnedPointsForInput(int controllerId)
        {
            var pinnedDataPointPositons = this._pointPositionService.GetFiltered(new DataPointFCPositionSearchParameters()
            {
                ControllerId = controllerId,
                PositionType = PositionType.Input,
                isPinned = true
            }).ToList();

            var dataPointIds = pinnedDataPointPositons.Where(p => p.DataPointId.HasValue).Select(p => p.DataPointId.Value);

            if (dataPointIds.Any())
            {
                var dps = this._dataPointService.GetByIdList(dataPointIds.ToList()).OrderBy(dp => dp.PointTypeId).ThenBy(dp => dp.DataPointName);
                var controller = this._controllerService.GetById(controllerId);

                var pointSummaryCoreModels = dps.Select(p => ConvertToPointSummaryCoreModel(p, controller));

                var listOfPointEntityModel = this.ConvertPointSummaryCoreModelsToListOfPointEntityModel(pointSummaryCoreModels);
                this.SetDefaultValueForFlags(listOfPointEntityModel);
                foreach (var modeEntity in listOfPointEntityModel)
                {
                    modeEntity.ListOfPropertyDetailsModel.Add(new EntityPropertyModel()
                    {
                        Name = "IsPinned",
                        Value = true,
                        Source = Source.LocalCoordiantorFlag,
                        IsEditable = IsEditable.No
                    });
                }

                return listOfPointEntityModel;
            }
            else
            {
                return new List<PointEntityModel>();
            }
        }
        
        /// <summary>
        /// The input ids come only from the group whose output point is outputPointId; controllerId
        /// just selects the controller used in conversion. A missing group or an empty id list
        /// yields an empty list.
        /// </summary>
        private IEnumerable<PointEntityModel> GetControllerPointsForInput(int controllerId, int outputPointId)
        {
            var pointGroup = this._pointGroupService.GetByOutputDataPointId(outputPointId);
            if (pointGroup != null && pointGroup.InputDataPointIds.Any())
            {
                var dataPoints = this._dataPointService.GetByIdList(pointGroup.InputDataPointIds.ToList()).OrderBy(dp => dp.PointTypeId).ThenBy(dp => dp.DataPointName);
                var controller = this._controllerService.GetById(controllerId);

                var pointSummaryCoreModels = dataPoints.Select(p => ConvertToPointSummaryCoreModel(p, controller));

                var listOfPointEntityModel = this.ConvertPointSummaryCoreModelsToListOfPointEntityModel(pointSummaryCoreModels);
                this.SetDefaultValueForFlags(listOfPointEntityModel);
                return listOfPointEntityModel;
            }
            else
            {
                return new List<PointEntityModel>();
            }
        }
        
        private IEnumerable<PointEntityModel> GetAddedPointsForInput(int controllerId, int plantId)
        {
            List<PointEntityModel> entities = new List<PointEntityModel>();

            foreach (var entity in entities)
            {
                entity.ListOfPropertyDetailsModel.Add(new EntityPropertyModel()
                {
                    Name = "IsAdded",
                    Value = true,
                    Source = Source.LocalCoordiantorFlag,
                    IsEditable = IsEditable.No
                });
            }

            return entities;
        }

        /// <summary>
        /// Rebuilds the parameter cache from scratch. Pinned parameters come first, then the input
        /// parameters of the output point's group, and an entry is skipped when its PointId is
        /// already present.
        /// </summary>
        public IEnumerable<PointEntityModel> GetInputParametersEntities(int controllerId, int plantId, int outputPointId)
        {
            this._listOfParameterModels = new List<PointEntityModel>();
            this._listOfParameterModels.AddRange(this.GetPinnedParametersForInput(controllerId));
            IEnumerable<PointEntityModel> parametersForInput = this.GetParametersForInput(controllerId, plantId, outputPointId);
            foreach (var model in parametersForInput)
            {
                if (this._listOfParameterModels.Find(m => m.PointEntityCommonData.PointId == model.PointEntityCommonData.PointId) == null)
                {
                    this._listOfParameterModels.Add(model);
                }
            }

            return this._listOfParameterModels;
        }

        /// <summary>
        /// Runs the same Input pinned-position query as GetPinnedPointsForInput but keeps positions
        /// that carry a ParameterPointId, so one position table feeds both the point list and the
        /// parameter list.
        /// </summary>
        public IEnumerable<PointEntityModel> GetPinnedParametersForInput(int controllerId)
        {
            var pinnedParameterPointPositons = this._pointPositionService.GetFiltered(new DataPointFCPositionSearchParameters()
            {
                ControllerId = controllerId,
                PositionType = PositionType.Input,
                isPinned = true
            }).ToList();

            var paramterPointIds = pinnedParameterPointPositons.Where(p => p.ParameterPointId.HasValue).Select(p => p.ParameterPointId.Value);

            if (paramterPointIds.Any())
            {
                // Ordered by Id and then Description; Description only decides between entries
                // with equal Id.
                var parameterPoints = this._parameterService.GetByIdList(paramterPointIds.ToList()).OrderBy(p => p.Id).ThenBy(p => p.Description);
                var controller = this._controllerService.GetById(controllerId);

                // Unlike data point lists, parameters get no SetDefaultValueForFlags pass; their
                // values come straight from the parameter model's properties.
                var listOfPointEntityModel = this.ConvertParametersToListOfPointEntityModel(parameterPoints, controller);
                foreach (var modeEntity in listOfPointEntityModel)
                {
                    modeEntity.ListOfPropertyDetailsModel.Add(new EntityPropertyModel()
                    {
                        Name = "IsPinned",
                        Value = true,
                        Source = Source.LocalCoordiantorFlag,
                        IsEditable = IsEditable.No
                    });
                }

                return listOfPointEntityModel;
            }
            else
            {
                return new List<PointEntityModel>();
            }
        }

        private IEnumerable<PointEntityModel> GetParametersForInput(int controllerId, int plantId, int outputPointId)
        {
            var pointGroup = this._pointGroupService.GetByOutputDataPointId(outputPointId);
            // A missing group, a null InputParameterPointIds or an empty one each give an empty
            // list before any service is queried.
            if (pointGroup != null && pointGroup.InputParameterPointIds != null && pointGroup.InputParameterPointIds.Any())
            {
                var dataPoints = this._parameterService.GetByIdList(pointGroup.InputParameterPointIds.ToList()).OrderBy(p => p.Id).ThenBy(p => p.Description);
                var controller = this._controllerService.GetById(controllerId);

                var pointSummaryCoreModels = this.ConvertParametersToListOfPointEntityModel(dataPoints, controller);
                return pointSummaryCoreModels;
            }
            else
            {
                return new List<PointEntityModel>();
            }
        }

        /// <summary>
        /// Turns parameter models into entities shaped like data point entities, so the handler and
        /// the UI can treat parameters the same way as points.
        /// </summary>
        private IEnumerable<PointEntityModel> ConvertParametersToListOfPointEntityModel(IEnumerable<ParameterPointCoreModel> parameters, ControllerCoreModel controller)
        {
            var entities = new List<PointEntityModel>();

            foreach (var parameter in parameters)
            {
                // ControllerInstanceNumber comes from the controller passed in, while ControllerId
                // comes from the parameter. The caller must pass the controller that the
                // parameters belong to, or the two disagree.
                PointEntityModel pointEntityModel = new PointEntityModel()
                {
                    PointEntityCommonData = new PointEntityCommon()
                    {
                        ControllerInstanceNumber = controller.InstanceNumber,
                        PointInstanceId = parameter.InstanceId,
                        PointId = parameter.Id,
                        ControllerId = parameter.ControllerId,
                        PointType = BacnetObjectType.ObjectInputParameter
                    }
                };
                // Property entries are built from the parameter model by AttributeProcessor. A
                // PointType entry is then appended so the entity records
                // DbPointType.InputParameter as an int, next to the BACnet object type set above.
                var listOfEntityPropertyModel = AttributeProcessor.GetListOfEntityPropertyModel(parameter);

                listOfEntityPropertyModel.Add(new EntityPropertyModel()
                {
                    Name = "PointType",
                    Value = (int)DbPointType.InputParameter,
                    Source = Source.None,
                    BacnetPropertyId = -1,
                    IsEditable = IsEditable.Yes
                });

                pointEntityModel.ListOfPropertyDetailsModel = listOfEntityPropertyModel;
                entities.Add(pointEntityModel);
            }

            return entities;
        }


        /// <summary>
        /// Runs under the inherited LockObject because it replaces the shared entity cache, which
        /// RefreshParameterValuesFromController and RequestModeDataForAllDatapoints also use while
        /// holding the same lock.
        /// </summary>
        public IEnumerable<PointEntityModel> GetPointSummaryEntitiesForAdd(PointSummarySingleContext pointSummaryContext, int selectedPlantId, int selectedOutputPointId, PositionType positionType)
        {
            lock (LockObject)
            {
                this._listOfPointEntityModels = new List<PointEntityModel>();

                // Ids already manually added or pinned for this controller, plant and position are
                // collected so the search does not offer them again.
                var existingDataPointPositionIds = this._pointPositionService.GetManuallyAddedAndPinnedIds(pointSummaryContext.ControllerId, selectedPlantId, positionType).ToList();

                List<int> idsToExclude = new List<int>();

                // PositionType is tested as flags, with Output first. A value with both bits set
                // therefore excludes the plant's output points, not the input group's points.
                if ((positionType & PositionType.Output) != 0)
                {
                    idsToExclude = this._pointGroupService.GetByPlantId(selectedPlantId).Select(b => b.OutputDataPointId).ToList();
                }
                else if ((positionType & PositionType.Input) != 0)
                {
                    // For inputs, the input ids of the selected output point's group are excluded;
                    // when no group exists the exclusion starts empty.
                    idsToExclude = this._pointGroupService.GetByOutputDataPointId(selectedOutputPointId)?.InputDataPointIds.ToList() ?? new List<int>();
                }

                if (existingDataPointPositionIds != null)
                {
                    idsToExclude.AddRange(existingDataPointPositionIds);
                    idsToExclude.Distinct();
                }

                // Any context field equal to -1 becomes a null filter, meaning not filtered.
                // Example: PlantId -1 and PointTypeId 3 search every plant of the controller for
                // DbPointType 3 only. ExcludeIds is null when nothing is to be excluded.
                var dataPoints = this._dataPointService.GetFiltered(new DataPointSingleSearchParameters
                {
                    ControllerIds = new List<int> { pointSummaryContext.ControllerId },
                    PlantIds = pointSummaryContext.PlantId == -1 ? null : new List<int> { pointSummaryContext.PlantId },
                    PointTypes = pointSummaryContext.PointTypeId == -1 ? null : new List<DbPointType> { (DbPointType)pointSummaryContext.PointTypeId },
                    PointStatusIds = pointSummaryContext.CheckoutStatusId != -1 ? new PointCheckoutStatus[] { (PointCheckoutStatus)pointSummaryContext.CheckoutStatusId } : null,
                    WiringStatusIds = pointSummaryContext.WiringCheckoutStatusId != -1 ? new PointCheckoutStatus[] { (PointCheckoutStatus)pointSummaryContext.WiringCheckoutStatusId } : null,
                    DataPointName = pointSummaryContext.FilterText,
                    ExcludeIds = idsToExclude.Count > 0 ? idsToExclude : null
                }).OrderBy(dp => dp.PointTypeId).ThenBy(dp => dp.DataPointName);

                var controller = this._controllerService.GetById(pointSummaryContext.ControllerId);
                var pointSummaryCoreModels = dataPoints.Select(p => ConvertToPointSummaryCoreModel(p, controller));

                var listOfPointEntityModel = this.ConvertPointSummaryCoreModelsToListOfPointEntityModel(pointSummaryCoreModels);
                // Candidates get the same PresentValue defaults as the displayed lists but no
                // IsPinned or IsAdded marker.
                this.SetDefaultValueForFlags(listOfPointEntityModel);
                this._listOfPointEntityModels.AddRange(listOfPointEntityModel);

                return this._listOfPointEntityModels;
            }
        }

        /// <summary>
        /// Looks the point up only in the cache built by the last Get...Entities call. It returns
        /// true as soon as the entity is handed to the handler, before the device answers; the
        /// write result comes through UpdatePresentValueCompleted.
        /// </summary>
        public bool UpdatePresentValue(int pointId, string value)
        {
            PointEntityModel modePointEntityModel = this._listOfPointEntityModels.Find(p => p.PointEntityCommonData.PointId == pointId);

            if (modePointEntityModel != null)
            {
                // The filtered property list is assigned to the copy, so the cached entity keeps
                // its full property list.
                modePointEntityModel = modePointEntityModel.Copy();
                // Only PresentValue is kept, so the handler is asked to write that single
                // property. If the entity has no PresentValue, an entity with an empty list is
                // still passed on and true is returned.
                modePointEntityModel.ListOfPropertyDetailsModel = modePointEntityModel.ListOfPropertyDetailsModel.Where(p => p.Name == "PresentValue").ToList();

                if (modePointEntityModel.ListOfPropertyDetailsModel.Count > 0)
                {
                    modePointEntityModel.ListOfPropertyDetailsModel.First().Value = value;
                }

                this._pointSummaryBacnetHandler.UpdatePointProperty(modePointEntityModel);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same flow as UpdatePresentValue, but it searches the parameter cache and writes the
        /// DefaultValue property. False means the id was not in the last parameter load.
        /// </summary>
        public bool UpdateParameterDefaultValue(int parameterId, string value)
        {
            PointEntityModel modePointEntityModel = this._listOfParameterModels.Find(p => p.PointEntityCommonData.PointId == parameterId);

            if (modePointEntityModel != null)
            {
                modePointEntityModel = modePointEntityModel.Copy();
                modePointEntityModel.ListOfPropertyDetailsModel = modePointEntityModel.ListOfPropertyDetailsModel.Where(p => p.Name == "DefaultValue").ToList();

                if (modePointEntityModel.ListOfPropertyDetailsModel.Count > 0)
                {
                    modePointEntityModel.ListOfPropertyDetailsModel.First().Value = value;
                }

                this._pointSummaryBacnetHandler.UpdatePointProperty(modePointEntityModel);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Forwards the handler's write result with this coordinator as sender.
        /// </summary>
        private void OnPresentValueUpdated(object sender, EventArgs<WriteResult> e)
        {
            this.UpdatePresentValueCompleted?.Invoke(this, e);
        }

        /// <summary>
        /// Reads only parameters that are both requested and present in the current parameter
        /// cache. Unknown ids are ignored, and when nothing matches the handler is given an empty
        /// list. Values return through PointPropertiesReceieved.
        /// </summary>
        public void RefreshParameterValuesFromController(IList<int> parameterIdsToRefresh)
        {
            lock (LockObject)
            {
                // The Where is lazy; the ToList on the next line runs it while the lock is still
                // held.
                var requiredParams = this._listOfParameterModels.Where(x => parameterIdsToRefresh.Contains(x.PointEntityCommonData.PointId));
                this._pointSummaryBacnetHandler.ReadPointSummaryProperties(requiredParams.ToList());
            }
        }

        /// <summary>
        /// Passes the pin change straight to the position service and returns its result. Exactly
        /// one of DataPointId or ParameterPointId is expected to identify the pinned item within
        /// the given position column.
        /// </summary>
        public bool UpdateFunctionalCheckoutPinProperty(int PlantId, int ControllerId, int ProjectId, int? DataPointId, int? ParameterPointId, PositionType positionType, bool IsPinned)
        {
            return this._pointPositionService.UpdatePinStatus(PlantId, ControllerId, ProjectId, DataPointId, ParameterPointId, positionType, IsPinned);
        }

        /// <summary>
        /// The BACnet object type is mapped to a database point type. Analog variables, binary
        /// variables and input parameters are saved to their stores, and every other type is only
        /// forwarded.
        /// </summary>
        internal void PointSummaryBacnetHandlerPointPropertiesReceieved(object sender, EventArgs<PointEntityModel> e)
        {
            int dbPointType = PointDataConverter.GetDbPointTypeId((int)e.Value.PointEntityCommonData.PointType);
            switch (dbPointType)
            {
                case (int)DbPointType.AnalogVariable:
                    this.UpdateAfPointIfRequired(e.Value);
                    break;
                case (int)DbPointType.BinaryVariable:
                    this.UpdateBfPointIfRequired(e.Value);
                    break;
                case (int)DbPointType.InputParameter:
                    this.UpdateParameterPointIfRequired(e.Value);
                    break;
            }

            // Raised after the save, so a listener that reloads from the services sees the new
            // value.
            this.PointPropertiesReceieved?.Invoke(this, e);
        }

        /// <summary>
        /// Keeps a parameter record in step with values read from the controller. An id with no
        /// record is ignored, so this never creates a parameter.
        /// </summary>
        private void UpdateParameterPointIfRequired(PointEntityModel pointModel)
        {
            var pointInDb = this._parameterService.GetById(pointModel.PointEntityCommonData.PointId);
            if (pointInDb == null)
            {
                return;
            }

            // Properties are flattened into name-to-string pairs; a repeated name keeps the last
            // value written.
            Dictionary<string, string> points = new Dictionary<string, string>();
            foreach (var pointProperty in pointModel.ListOfPropertyDetailsModel)
            {
                points[pointProperty.Name] = pointProperty.Value.ToString();
            }

            // The record is saved only when UpdateObject returns true, so reads that change
            // nothing cause no database write.
            if (this._objectExtractor.UpdateObject<ParameterPointCoreModel>(points, pointInDb))
            {
                this._parameterService.Save(pointInDb, true);
            }
        }

        /// <summary>
        /// Keeps the field-checkout DefaultValue of an analog variable equal to the present value
        /// read from the device. A missing PresentValue property means nothing is done.
        /// </summary>
        private void UpdateAfPointIfRequired(PointEntityModel pointModel)
        {
            var presentValue = pointModel.ListOfPropertyDetailsModel.FirstOrDefault(p => p.Name.Equals("PresentValue"));
            if (presentValue == null)
            {
                return;
            }

            float presentValueFloat;
            // float.TryParse uses the current culture, and a value it cannot parse leaves the
            // store untouched.
            if (!float.TryParse(presentValue.Value.ToString(), out presentValueFloat))
            {
                return;
            }

            var pointInFcCheckoutDb = this._afService.GetPointCheckoutProperties(pointModel.PointEntityCommonData.PointId, CheckoutType.FieldCheckout);
            // Example: a read of "22.5" with no record creates one holding DataPointId and 22.5. A
            // later read of "22.5" compares equal and saves nothing, while "23" overwrites the
            // stored default and saves.
            if (pointInFcCheckoutDb == null)
            {
                pointInFcCheckoutDb = new AfPointCheckoutCoreModel()
                {
                    DataPointId = pointModel.PointEntityCommonData.PointId,
                    DefaultValue = presentValueFloat,
                };
                this._afService.Save(pointInFcCheckoutDb, true);
            }
            else if (!pointInFcCheckoutDb.DefaultValue.Equals(presentValueFloat))
            {
                pointInFcCheckoutDb.DefaultValue = presentValueFloat;
                this._afService.Save(pointInFcCheckoutDb, true);
            }
        }

        /// <summary>
        /// Binary counterpart of UpdateAfPointIfRequired, with the value parsed as an int.
        /// </summary>
        private void UpdateBfPointIfRequired(PointEntityModel pointModel)
        {
            var presentValue = pointModel.ListOfPropertyDetailsModel.FirstOrDefault(p => p.Name.Equals("PresentValue"));
            if (presentValue == null)
            {
                return;
            }

            int presentValueInt;
            // Only whole numbers parse: "1" stores 1, but "1.0" or "active" fails and nothing is
            // saved.
            if (!int.TryParse(presentValue.Value.ToString(), out presentValueInt))
            {
                return;
            }

            // The same create, compare and save rule as for analog points: a missing record is
            // created, and an existing one is saved only when its default differs.
            var pointInFcCheckoutDb = this._bfService.GetPointCheckoutProperties(pointModel.PointEntityCommonData.PointId, CheckoutType.FieldCheckout);
            if (pointInFcCheckoutDb == null)
            {
                pointInFcCheckoutDb = new BfPointCheckoutCoreModel()
                {
                    DataPointId = pointModel.PointEntityCommonData.PointId,
                    DefaultValue = presentValueInt,
                };
                this._bfService.Save(pointInFcCheckoutDb, true);
            }
            else if (!pointInFcCheckoutDb.DefaultValue.Equals(presentValueInt))
            {
                pointInFcCheckoutDb.DefaultValue = presentValueInt;
                this._bfService.Save(pointInFcCheckoutDb, true);
            }
        }

        /// <summary>
        /// For analog and binary variables that have a field-checkout record, overwrites the
        /// PresentValue property with the stored default as a string; for example, a stored 21.5 is
        /// shown as "21.5". Other types, points without a record and entities without PresentValue
        /// are left as built. The checkout service is queried once for each analog or binary
        /// entity.
        /// </summary>
        private void SetDefaultValueForFlags(IEnumerable<PointEntityModel> pointEntititesList)
        {
            foreach (var pointEntity in pointEntititesList)
            {
                if (PointDataConverter.GetDbPointTypeId((int)pointEntity.PointEntityCommonData.PointType) == (int)DbPointType.AnalogVariable)
                {
                    var checkoutProperties = this._afService.GetPointCheckoutProperties(pointEntity.PointEntityCommonData.PointId, CheckoutType.FieldCheckout);
                    if (checkoutProperties != null)
                    {
                        var entity = pointEntity.ListOfPropertyDetailsModel.FirstOrDefault(p => p.Name.Equals("PresentValue"));
                        if (entity != null)
                        {
                            entity.Value = checkoutProperties.DefaultValue.ToString();
                        }
                    }
                }
                else if (PointDataConverter.GetDbPointTypeId((int)pointEntity.PointEntityCommonData.PointType) == (int)DbPointType.BinaryVariable)
                {
                    var checkoutProperties = this._bfService.GetPointCheckoutProperties(pointEntity.PointEntityCommonData.PointId, CheckoutType.FieldCheckout);
                    if (checkoutProperties != null)
                    {
                        var entity = pointEntity.ListOfPropertyDetailsModel.FirstOrDefault(p => p.Name.Equals("PresentValue"));
                        if (entity != null)
                        {
                            entity.Value = checkoutProperties.DefaultValue.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gathers the output id and every input id of each group in the plant, then removes
        /// duplicates. Example: groups {out 1, in [2, 3]} and {out 4, in [3]} give [1, 2, 3, 4].
        /// </summary>
        private IEnumerable<PointEntityModel> GetAllPointsForPlant(int controllerId, int plantId)
        {
            var pointIdList = new List<int>();
            foreach (var pointGroup in this._pointGroupService.GetByPlantId(plantId))
            {
                pointIdList.Add(pointGroup.OutputDataPointId);
                pointIdList.AddRange(pointGroup.InputDataPointIds);
            }

            pointIdList = pointIdList.Distinct().ToList();

            var dps = this._dataPointService.GetByIdList(pointIdList).OrderBy(dp => dp.PointTypeId).ThenBy(dp => dp.DataPointName);
            var controller = this._controllerService.GetById(controllerId);
            var pointSummaryCoreModels = dps.Select(p => ConvertToPointSummaryCoreModel(p, controller));
            IEnumerable<PointEntityModel> allPointEntityModels =
                this.ConvertPointSummaryCoreModelsToListOfPointEntityModel(pointSummaryCoreModels);
            // Defaults are applied here too, so the mode cache holds the same PresentValue text
            // that the displayed lists show.
            this.SetDefaultValueForFlags(allPointEntityModels);

            return allPointEntityModels;
        }

        public bool RequestModeDataForAllDatapoints(int controllerId, int plantId)
        {
            // Initialize for getting all the points
            lock (LockObject)
            {
                // The cache is built only while it is null, so a later call reuses the first list
                // whatever controllerId and plantId it passes.
                if (this._listOfAllPointEntityModels == null)
                {
                    this._listOfAllPointEntityModels = this.GetAllPointsForPlant(controllerId, plantId).ToList();
                }

                // Update subscriptions
                this._pointSummaryBacnetHandler.PropertyValuesForPointsReceived += this.BacnetHandlerModeDataReceived;
                this._pointSummaryBacnetHandler.PropertyValuesForPointsTimedOut += this.BacnetHandlerRefreshModeRequestTimedOut;

                // prepare datapoints list to read mode data
                List<PointEntityModel> modePointEntityModels = new List<PointEntityModel>();
                // Each cached point is copied and cut down to one property. Types that support
                // relinquish keep PriorityArray; binary, analog and multi-state inputs and
                // multi-state values keep OutOfService. All other types, and copies that lack the
                // chosen property, are not read.
                foreach (var allPointEntityModelElement in this._listOfAllPointEntityModels)
                {
                    PointEntityModel modePointEntityModel = allPointEntityModelElement.Copy();

                    // The relinquish check runs first, so a type that supports relinquish never
                    // reaches the OutOfService branch, even if it is also one of the listed input
                    // types.
                    if (PointSummarySupportRelinquishCoreModel.SupportRelinquish((DbPointType)PointDataConverter.GetDbPointTypeId((int)modePointEntityModel.PointEntityCommonData.PointType)))
                    {
                        modePointEntityModel.ListOfPropertyDetailsModel = modePointEntityModel.ListOfPropertyDetailsModel.Where(prop => prop.Name == "PriorityArray").ToList();
                        if (modePointEntityModel.ListOfPropertyDetailsModel.Any())
                        {
                            modePointEntityModels.Add(modePointEntityModel);
                        }
                    }
                    else if (modePointEntityModel.PointEntityCommonData.PointType == PointDataConverter.GetBacnetPointTypeBy(DbPointType.BinaryInput) ||
                        modePointEntityModel.PointEntityCommonData.PointType == PointDataConverter.GetBacnetPointTypeBy(DbPointType.AnalogInput) ||
                        modePointEntityModel.PointEntityCommonData.PointType == PointDataConverter.GetBacnetPointTypeBy(DbPointType.MultiStateInput) ||
                        modePointEntityModel.PointEntityCommonData.PointType == PointDataConverter.GetBacnetPointTypeBy(DbPointType.MultiStateValue))
                    {
                        modePointEntityModel.ListOfPropertyDetailsModel = modePointEntityModel.ListOfPropertyDetailsModel.Where(prop => prop.Name == "OutOfService").ToList();
                        if (modePointEntityModel.ListOfPropertyDetailsModel.Any())
                        {
                            modePointEntityModels.Add(modePointEntityModel);
                        }
                    }
                }

                // Start reading mode details for datapoints
                return this._pointSummaryBacnetHandler.ReadPointSummaryPropertiesForPoints(modePointEntityModels);
            }
        }
    }
}
