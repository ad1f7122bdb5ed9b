/*
 * Builds point-summary lists for one controller from the data-point store and routes device reads
 * and writes for those points through a BACnet handler. Filtered and paged queries fill
 * _listOfPointEntityModels, which RefreshValuesFromController draws on later.
 * RequestModeDataForDatapoints loads every visible point into _listOfAllPointEntityModels and asks
 * the handler for each point's priority-array or out-of-service value; the reply is merged back
 * into that list, and RequestRelinquishControlForAllPoints then picks manual points from it to
 * write back. Mode and write handler events are attached per request and detached in both the
 * completion and the timeout callback, then re-raised with this coordinator as sender.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Common;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Honeywell.CpOpen.Tool.ICS.Core.Coordinator
{
    public class PointSummaryCoordinator : IPointSummaryCoordinator
    {
        private const int PriorityArrayBacnetPropertyId = 87;
        protected readonly IDataPointService _dataPointService;
        protected readonly IControllerService _controllerService;
        protected readonly IPointSummaryBacnetHandler _pointSummaryBacnetHandler;
        protected readonly IPlantService _plantService;

        /// <summary>
        /// Points from the latest filtered or paged query. RefreshValuesFromController chooses its
        /// targets only from here, so a query method must have run first.
        /// </summary>
        protected internal List<PointEntityModel> _listOfPointEntityModels;
        /// <summary>
        /// Every visible point of the controller last passed to RequestModeDataForDatapoints, with
        /// full property lists. Mode values read from the device are written into it, and
        /// relinquish decisions are made from it. It stays null until that method runs.
        /// </summary>
        protected internal List<PointEntityModel> _listOfAllPointEntityModels;
        /// <summary>
        /// Static, so calls on all coordinator instances serialize on one lock, not only calls on
        /// the same instance.
        /// </summary>
        protected static readonly object LockObject = new object();
       

        public event EventHandler<EventArgs<PointEntityModel>> PointPropertiesReceieved;
        public event EventHandler<EventArgs<List<PointEntityModel>>> ModeDataReceived;
        public event EventHandler RefershModeRequestTimedOut;
        public event EventHandler<EventArgs<bool>> RelinquishControlCompleted;
        public event EventHandler RelinquishControlRequestTimedOut;
        public event EventHandler<EventArgs<Dictionary<int, ErrorDetails>>> PointPropertiesErrorReceieved;

      

        /// <summary>
        /// Property and error events are attached once here for the coordinator's lifetime, unlike
        /// the mode and write events, which are attached per request.
        /// </summary>
        public PointSummaryCoordinator(IPointSummaryBacnetHandler pointSummaryBacnetHandler, IPlantService plantService, IDataPointService dataPointService, IControllerService controllerService)
        {
            _pointSummaryBacnetHandler = pointSummaryBacnetHandler;
            _plantService = plantService;
            _pointSummaryBacnetHandler.PointPropertiesReceieved += PointSummaryBacnetHandlerPointPropertiesReceieved;
            _pointSummaryBacnetHandler.PointPropertiesReceievedError += PointSummaryBacnetHandlerPointPropertiesReceievedError;
            _dataPointService = dataPointService;
            _controllerService = controllerService;
        }

        /// <summary>
        /// Re-raises the handler's result with this coordinator as sender; the null check skips
        /// raising when nobody listens.
        /// </summary>
        private void PointSummaryBacnetHandlerPointPropertiesReceieved(object sender, EventArgs<PointEntityModel> e)
        {
            if (PointPropertiesReceieved != null)
            {
                PointPropertiesReceieved(this, e);
            }
        }

        /// <summary>
        /// Forwards per-point read errors, keyed by an int, with this coordinator as sender.
        /// </summary>
        private void PointSummaryBacnetHandlerPointPropertiesReceievedError(object sender, EventArgs<Dictionary<int, ErrorDetails>> e)
        {
            if (PointPropertiesErrorReceieved != null)
            {
                PointPropertiesErrorReceieved(this, e);
            }
        }

        /// <summary>
        /// Detaches both mode events first, so each request is answered once and a later timeout
        /// does nothing. Each received point is matched to a stored point by instance id and BACnet
        /// point type. Its PointId is then taken from the database copy, and its properties are
        /// paired by BacnetPropertyId. Example: a received analog point with instance 12 whose
        /// property shares a BacnetPropertyId with the stored analog instance 12 gives its value to
        /// the stored property and takes the stored Name.
        /// </summary>
        protected virtual void BacnetHandlerModeDataReceived(object sender, EventArgs<List<PointEntityModel>> e)
        {
            _pointSummaryBacnetHandler.PropertyValuesForPointsReceived -= BacnetHandlerModeDataReceived;
            _pointSummaryBacnetHandler.PropertyValuesForPointsTimedOut -= BacnetHandlerRefreshModeRequestTimedOut;
           
            // Without a loaded full list nothing is merged, but listeners still get the raw
            // received points.
            if (_listOfAllPointEntityModels != null)
            {
                foreach (PointEntityModel point in e.Value)
                {
                    var databasePoint = _listOfAllPointEntityModels.FirstOrDefault(p => p.PointEntityCommonData.PointInstanceId == point.PointEntityCommonData.PointInstanceId && p.PointEntityCommonData.PointType == point.PointEntityCommonData.PointType);
                    if (databasePoint != null)
                    {
                        // Gives listeners database ids, which GetPointCheckoutStatus and
                        // RefreshValuesFromController take.
                        point.PointEntityCommonData.PointId = databasePoint.PointEntityCommonData.PointId;
                        foreach (var prop in point.ListOfPropertyDetailsModel)
                        {
                            var dbprop = databasePoint.ListOfPropertyDetailsModel.FirstOrDefault(p => p.BacnetPropertyId == prop.BacnetPropertyId);
                            if (dbprop != null)
                            {
                                prop.Name = dbprop.Name;
                                // This write into the stored list is what IsPointInManualMode
                                // reads later.
                                dbprop.Value = prop.Value;
                            }
                        }
                    }
                }
            }
          
            if (ModeDataReceived != null)
            {
               ModeDataReceived(this, e);
            }


        }

        /// <summary>
        /// Timeout path of the mode read: detaches the same pair so a late reply is not merged,
        /// then signals with null arguments.
        /// </summary>
        protected void BacnetHandlerRefreshModeRequestTimedOut(object sender, System.EventArgs e)
        {
            _pointSummaryBacnetHandler.PropertyValuesForPointsReceived -= BacnetHandlerModeDataReceived;
            _pointSummaryBacnetHandler.PropertyValuesForPointsTimedOut -= BacnetHandlerRefreshModeRequestTimedOut;

            if (RefershModeRequestTimedOut != null)
            {
                RefershModeRequestTimedOut(this, null);
            }
        }

        /// <summary>
        /// Completion of the relinquish write: detaches both write events and passes the handler's
        /// bool result on.
        /// </summary>
        protected void BacnetHandlerWritePropertiesCompleted(object sender, EventArgs<bool> e)
        {
            _pointSummaryBacnetHandler.WritePropertyValuesCompleted -= BacnetHandlerWritePropertiesCompleted;
            _pointSummaryBacnetHandler.WritePropertyValuesTimedOut -= BacnetHandlerWritePropertiesRequestTimedOut;

            if (RelinquishControlCompleted != null)
            {
                RelinquishControlCompleted(this, e);
            }
        }

        /// <summary>
        /// Timeout of the relinquish write; detaching here keeps a late completion from raising
        /// RelinquishControlCompleted as well.
        /// </summary>
        protected void BacnetHandlerWritePropertiesRequestTimedOut(object sender, System.EventArgs e)
        {
            _pointSummaryBacnetHandler.WritePropertyValuesCompleted -= BacnetHandlerWritePropertiesCompleted;
            _pointSummaryBacnetHandler.WritePropertyValuesTimedOut -= BacnetHandlerWritePropertiesRequestTimedOut;

            if (RelinquishControlRequestTimedOut != null)
            {
                RelinquishControlRequestTimedOut(this, e);
            }
        }

        /// <summary>
        /// Replaces _listOfPointEntityModels with a fresh list under the lock. A single context
        /// marks an unused filter with -1, and a multiple context marks it with an empty
        /// collection. An unused point-type filter falls back to UtilitySets.VisiblePointTypes,
        /// while the other unused filters become null. Results are ordered by point type id, then
        /// name. An unknown context subtype returns the new empty list.
        /// </summary>
        public IEnumerable<PointEntityModel> GetListofPointSummaryEntityModel(PointSummaryContext pointSummaryContext)
        {
            lock (LockObject)
            {
                _listOfPointEntityModels = new List<PointEntityModel>();
                IEnumerable<DataPointCoreModel> pointsDb = null;
                if (pointSummaryContext is PointSummarySingleContext)
                {
                    var singleContext = pointSummaryContext as PointSummarySingleContext;
                    // Example: PlantId -1, PointTypeId 3 and CheckoutStatusId -1 give PlantIds
                    // null, PointTypes holding (DbPointType)3 and PointStatusIds null, so only the
                    // controller, type and name text filter.
                    pointsDb = _dataPointService.GetFiltered(new DataPointSingleSearchParameters
                    {
                        ControllerIds = new List<int> { singleContext.ControllerId },
                        PlantIds = singleContext.PlantId == -1 ? null : new List<int> { singleContext.PlantId },
                        PointTypes = singleContext.PointTypeId == -1 ? UtilitySets.VisiblePointTypes : new List<DbPointType> { (DbPointType)singleContext.PointTypeId },
                        PointStatusIds = singleContext.CheckoutStatusId == -1 ? null : new PointCheckoutStatus[] { (PointCheckoutStatus)singleContext.CheckoutStatusId },
                        WiringStatusIds = singleContext.WiringCheckoutStatusId == -1 ? null : new PointCheckoutStatus[] { (PointCheckoutStatus)singleContext.WiringCheckoutStatusId },
                        DataPointName = singleContext.FilterText
                    }).OrderBy(dp => dp.PointTypeId).ThenBy(dp => dp.DataPointName);
                }
                else if (pointSummaryContext is PointSummaryMultipleContext)
                {
                    // Same mapping with collections: each id list is cast element by element to
                    // DbPointType or PointCheckoutStatus.
                    var multiContext = pointSummaryContext as PointSummaryMultipleContext;
                    pointsDb = _dataPointService.GetFiltered(new DataPointSingleSearchParameters
                    {
                        ControllerIds = new List<int> { multiContext.ControllerId },
                        PlantIds = multiContext.PlantId.Count == 0 ? null : multiContext.PlantId as List<int>,
                        PointTypes = multiContext.PointTypeId.Count == 0 ? UtilitySets.VisiblePointTypes : multiContext.PointTypeId.Select(x => (DbPointType)x).ToList(),
                        PointStatusIds = multiContext.CheckoutStatusId.Count == 0 ? null : multiContext.CheckoutStatusId.Select(x => (PointCheckoutStatus)x).ToArray(),
                        WiringStatusIds = multiContext.WiringCheckoutStatusId.Count == 0 ? null : multiContext.WiringCheckoutStatusId.Select(x => (PointCheckoutStatus)x).ToArray(),
                        DataPointName = multiContext.FilterText
                    }).OrderBy(dp => dp.PointTypeId).ThenBy(dp => dp.DataPointName);
                }
                else
                {
                    return _listOfPointEntityModels;
                }

                // The controller is read once and shared by every converted point to supply
                // ControllerInstanceNumber.
                var controller = _controllerService.GetById(pointSummaryContext.ControllerId);

                // The Select is deferred; conversion runs when the next call enumerates it.
                var listOfPointSummaryCoreModels = pointsDb.Select(p => ConvertToPointSummaryCoreModel(p, controller));

                var listOfPointEntityModel = ConvertPointSummaryCoreModelsToListOfPointEntityModel(listOfPointSummaryCoreModels);
                _listOfPointEntityModels.AddRange(listOfPointEntityModel);

                // Returns the field itself, so a caller holds the list that a later query
                // replaces.
                return _listOfPointEntityModels;
            }
        }

        /// <summary>
        /// Page 0 starts a new accumulated list, and later pages append to it. The field therefore
        /// holds every page fetched so far, while only the current page is returned. Example: page
        /// 0 and then page 1 with size 50 leave up to 100 points stored. Sorting follows paging, so
        /// it orders points only within each page. The uint page values are cast to int for the
        /// service.
        /// </summary>
        public IEnumerable<PointEntityModel> GetListofPointSummaryEntityModelPaged(PointSummaryContext pointSummaryContext, uint pageNum, uint pageSize)
        {
            lock (LockObject)
            {
                if (pageNum == 0)
                    _listOfPointEntityModels = new List<PointEntityModel>();
                
                IEnumerable<DataPointCoreModel> pointsDb = null;
                if (pointSummaryContext is PointSummarySingleContext)
                {
                    var singleContext = pointSummaryContext as PointSummarySingleContext;
                    pointsDb = _dataPointService.GetFiltered(new DataPointSingleSearchParameters
                    {
                        ControllerIds = new List<int> { singleContext.ControllerId },
                        PlantIds = singleContext.PlantId == -1 ? null : new List<int> { singleContext.PlantId },
                        PointTypes = singleContext.PointTypeId == -1 ? UtilitySets.VisiblePointTypes : new List<DbPointType> { (DbPointType)singleContext.PointTypeId },
                        WiringStatusIds = singleContext.WiringCheckoutStatusId == -1 ? null : new PointCheckoutStatus[] { (PointCheckoutStatus)singleContext.WiringCheckoutStatusId },
                        PointStatusIds = singleContext.CheckoutStatusId == -1 ? null : new PointCheckoutStatus[] { (PointCheckoutStatus)singleContext.CheckoutStatusId },
                        DataPointName = pointSummaryContext.FilterText
                    }, (int)pageNum, (int)pageSize).OrderBy(dp => dp.PointTypeId).ThenBy(dp => dp.DataPointName);
                }
                else if (pointSummaryContext is PointSummaryMultipleContext)
                {
                    var multiContext = pointSummaryContext as PointSummaryMultipleContext;
                    pointsDb = _dataPointService.GetFiltered(new DataPointSingleSearchParameters
                    {
                        ControllerIds = new List<int> { multiContext.ControllerId },
                        PlantIds = multiContext.PlantId.Count == 0 ? null : multiContext.PlantId as List<int>,
                        PointTypes = multiContext.PointTypeId.Count == 0 ? UtilitySets.VisiblePointTypes : multiContext.PointTypeId.Select(x => (DbPointType)x).ToList(),
                        PointStatusIds = multiContext.CheckoutStatusId.Count == 0 ? null : multiContext.CheckoutStatusId.Select(x => (PointCheckoutStatus)x).ToArray(),
                        WiringStatusIds = multiContext.WiringCheckoutStatusId.Count == 0 ? null : multiContext.WiringCheckoutStatusId.Select(x => (PointCheckoutStatus)x).ToArray(),
                        DataPointName = multiContext.FilterText
                    }, (int)pageNum, (int)pageSize).OrderBy(dp => dp.PointTypeId).ThenBy(dp => dp.DataPointName);
                }

                else
                {
                    // An unknown context returns the accumulated list rather than an empty page.
                    return _listOfPointEntityModels;
                }

                var controller = _controllerService.GetById(pointSummaryContext.ControllerId);

                var listOfPointSummaryCoreModels = pointsDb.Select(p => ConvertToPointSummaryCoreModel(p, controller));

                var listOfPointEntityModel = ConvertPointSummaryCoreModelsToListOfPointEntityModel(listOfPointSummaryCoreModels);
                _listOfPointEntityModels.AddRange(listOfPointEntityModel);

                // Returns only this page; the field keeps the running total for
                // RefreshValuesFromController.
                return listOfPointEntityModel;
            }
        }

        /// <summary>
        /// Maps each requested point id to its stored wiring or point checkout status, chosen by
        /// isWiring. Null or empty input returns an empty map without calling the service.
        /// ToDictionary throws if the service returns two points with the same Id.
        /// </summary>
        public Dictionary<int, int> GetPointCheckoutStatus(List<int> listOfDatapointIds, bool isWiring)
        {
            if (listOfDatapointIds == null || listOfDatapointIds.Count() == 0)
            {
                return new Dictionary<int, int>();
            }

            var points = _dataPointService.GetByIdList(listOfDatapointIds);
            if (isWiring)
            {
                return points.ToDictionary(x => x.Id, x => x.WiringStatusId);
            }
            else
            {
                return points.ToDictionary(x => x.Id, x => x.PointStatusId);
            }
        }

        /// <summary>
        /// Turns core models into entity models: identity fields go into PointEntityCommonData,
        /// PointType becomes a BACnet type through PointDataConverter, and the property list comes
        /// from attribute processing of the core model. Enumerating here is what runs the deferred
        /// conversion Select of the callers.
        /// </summary>
        protected IEnumerable<PointEntityModel> ConvertPointSummaryCoreModelsToListOfPointEntityModel(IEnumerable<PointSummaryCoreModel> listOfPointSummaryCoreModels)
        {
            var listOfPointEntityModels = new List<PointEntityModel>();
            foreach (PointSummaryCoreModel pointSummaryCoreModel in listOfPointSummaryCoreModels)
            {
                PointEntityModel pointEntityModel = new PointEntityModel()
                {
                    PointEntityCommonData = new PointEntityCommon()
                    {
                        ControllerInstanceNumber = pointSummaryCoreModel.ControllerInstanceNumber,
                        PointInstanceId = pointSummaryCoreModel.PointInstanceId,
                        PointId = pointSummaryCoreModel.PointId,
                        ControllerId = pointSummaryCoreModel.ControllerId,
                        PointType = PointDataConverter.GetBacnetPointTypeBy(pointSummaryCoreModel.PointType)
                    }
                };

                // Later filters by property Name ("PriorityArray", "OutOfService", "PresentValue")
                // search this list.
                var listOfEntityPropertyModel = AttributeProcessor.GetListOfEntityPropertyModel<PointSummaryCoreModel>(pointSummaryCoreModel);
                pointEntityModel.ListOfPropertyDetailsModel = listOfEntityPropertyModel;
                listOfPointEntityModels.Add(pointEntityModel);
            }
            return listOfPointEntityModels;
        }

        /// <summary>
        /// Sends a device read for the queried points whose PointId is in the given ids; ids not in
        /// the latest query are ignored. Values come back through PointPropertiesReceieved.
        /// </summary>
        public void RefreshValuesFromController(IList<int> datapointIdsToRefresh)
        {
            lock (LockObject)
            {
                _pointSummaryBacnetHandler.ReadPointSummaryProperties(_listOfPointEntityModels.Where(x => datapointIdsToRefresh.Contains(x.PointEntityCommonData.PointId)).ToList());
            }
        }

        /// <summary>
        /// Loads every visible point of the controller, keeps the full list for merging, and asks
        /// the handler to read one mode property per eligible point. Returns the handler's result
        /// for the read request.
        /// </summary>
        public bool RequestModeDataForDatapoints(int controllerId)
        {
            lock (LockObject)
            {
                var points = _dataPointService.GetFiltered(new DataPointSingleSearchParameters
                {
                    ControllerIds = new List<int> { controllerId },
                    PointTypes = UtilitySets.VisiblePointTypes
                });

                var controller = _controllerService.GetById(controllerId);

                var listOfPointSummaryCoreModels = points.Select(p => ConvertToPointSummaryCoreModel(p, controller));
                var listOfPointEntityModel = ConvertPointSummaryCoreModelsToListOfPointEntityModel(listOfPointSummaryCoreModels);

                if (listOfPointEntityModel == null) {
                    return false;
                }

                // Stored before the read starts, so the reply handler has something to merge into.
                _listOfAllPointEntityModels = listOfPointEntityModel.ToList();

                // Attached before the read is sent so a quick reply is not missed; either callback
                // detaches both.
                _pointSummaryBacnetHandler.PropertyValuesForPointsReceived += BacnetHandlerModeDataReceived;
                _pointSummaryBacnetHandler.PropertyValuesForPointsTimedOut += BacnetHandlerRefreshModeRequestTimedOut;

                List<PointEntityModel> multiStateOrAnalogPoints = new List<PointEntityModel>();

                foreach (PointEntityModel point in _listOfAllPointEntityModels)
                {
                    // Trimming works on a copy so the stored point keeps its full property list,
                    // which the relinquish write needs.
                    PointEntityModel tmp = point.Copy();
                    // Types that support relinquish read only PriorityArray. Analog, binary,
                    // multistate and accumulator types without relinquish support read only
                    // OutOfService. Other types, and points without the needed property, are not
                    // requested.
                    if (PointSummarySupportRelinquishCoreModel.SupportRelinquish((DbPointType)PointDataConverter.GetDbPointTypeId((int)tmp.PointEntityCommonData.PointType)))
                    {
                        tmp.ListOfPropertyDetailsModel = tmp.ListOfPropertyDetailsModel.Where(prop => prop.Name == "PriorityArray").ToList();
                        if (tmp.ListOfPropertyDetailsModel.Any())
                        {
                            multiStateOrAnalogPoints.Add(tmp);
                        }
                    }
                    else if (tmp.PointEntityCommonData.PointType == PointDataConverter.GetBacnetPointTypeBy(DbPointType.Analog) || tmp.PointEntityCommonData.PointType == PointDataConverter.GetBacnetPointTypeBy(DbPointType.Binary) || tmp.PointEntityCommonData.PointType == PointDataConverter.GetBacnetPointTypeBy(DbPointType.MultiState) || tmp.PointEntityCommonData.PointType == PointDataConverter.GetBacnetPointTypeBy(DbPointType.Accumulator))
                    {
                        tmp.ListOfPropertyDetailsModel = tmp.ListOfPropertyDetailsModel.Where(prop => prop.Name == "OutOfService").ToList();
                        if (tmp.ListOfPropertyDetailsModel.Any())
                        {
                            multiStateOrAnalogPoints.Add(tmp);
                        }
                    }
                }

                return _pointSummaryBacnetHandler.ReadPointSummaryPropertiesForPoints(multiStateOrAnalogPoints);
            }
        }

        /// <summary>
        /// Decides manual mode from values merged by BacnetHandlerModeDataReceived.
        /// Relinquish-capable types pass the PriorityArray value as text to GetMode. The four plain
        /// types parse OutOfService as a bool and pass it on. For example, "True" parses to true
        /// and GetMode(true) decides, while "abc" fails to parse and gives false. A missing
        /// property or another type also gives false.
        /// </summary>
        protected bool IsPointInManualMode(PointEntityModel point) {
            int pointType = PointDataConverter.GetDbPointTypeId((int)point.PointEntityCommonData.PointType);
            if (PointSummarySupportRelinquishCoreModel.SupportRelinquish((DbPointType)pointType))
            {
                var rule = point.ListOfPropertyDetailsModel.FirstOrDefault(prop => prop.Name == "PriorityArray");
                if (rule != null)
                {
                    return PointDataConverter.GetMode(rule.Value?.ToString()) == Mode.Manual;
                }
            }
            else if (pointType == (int)DbPointType.Analog ||
                pointType == (int)DbPointType.Binary ||
                pointType == (int)DbPointType.MultiState ||
                pointType == (int)DbPointType.Accumulator) {
                    var rule = point.ListOfPropertyDetailsModel.FirstOrDefault(prop => prop.Name == "OutOfService");
                    bool value = false;
                    if (rule != null && bool.TryParse(rule.Value?.ToString(), out value)) {
                        return PointDataConverter.GetMode(value)  == Mode.Manual;
                    }
                }
            

            return false;
        }

        /// <summary>
        /// Copies the points found in manual mode and trims each copy to one property to write.
        /// Relinquish-capable types write "Null" to PresentValue, and the four plain types write
        /// "False" to OutOfService. If a copy lacks that property, its property list is left
        /// unchanged. The stored list is never modified. Any exception is logged and gives false.
        /// </summary>
        public bool RequestRelinquishControlForAllPoints()
        {
            try
            {
                lock (LockObject)
                {
                    // False when no mode data was requested or the controller had no visible
                    // points.
                    if (_listOfAllPointEntityModels == null || _listOfAllPointEntityModels.Any() == false)
                    {
                        return false;
                    }

                    // The copy keeps the value edits below out of _listOfAllPointEntityModels.
                    var tmpListOfPointEntityModels = _listOfAllPointEntityModels.Where(p => IsPointInManualMode(p)).Select(p => p.Copy()).ToList();
                    foreach (PointEntityModel p in tmpListOfPointEntityModels)
                    {
                        List<EntityPropertyModel> temPropertyListModel = null;
                        if (PointSummarySupportRelinquishCoreModel.SupportRelinquish((DbPointType)PointDataConverter.GetDbPointTypeId((int)p.PointEntityCommonData.PointType)))
                        {
                            temPropertyListModel = p.ListOfPropertyDetailsModel.Where(prop => prop.Name == "PresentValue").ToList();
                            if (temPropertyListModel.Count > 0)
                            {
                                p.ListOfPropertyDetailsModel = temPropertyListModel;
                                p.ListOfPropertyDetailsModel.First().Value = "Null";
                            }
                        }
                        else if (p.PointEntityCommonData.PointType == PointDataConverter.GetBacnetPointTypeBy(DbPointType.Analog) || p.PointEntityCommonData.PointType == PointDataConverter.GetBacnetPointTypeBy(DbPointType.Binary) || p.PointEntityCommonData.PointType == PointDataConverter.GetBacnetPointTypeBy(DbPointType.MultiState) || p.PointEntityCommonData.PointType == PointDataConverter.GetBacnetPointTypeBy(DbPointType.Accumulator))
                        {
                            temPropertyListModel = p.ListOfPropertyDetailsModel.Where(prop => prop.Name == "OutOfService").ToList();
                            if (temPropertyListModel.Count > 0)
                            {
                                p.ListOfPropertyDetailsModel = temPropertyListModel;
                                p.ListOfPropertyDetailsModel.First().Value = "False";
                            }
                        }
                    }

                    // Attached before the write starts; completion or timeout detaches both.
                    _pointSummaryBacnetHandler.WritePropertyValuesCompleted += BacnetHandlerWritePropertiesCompleted;
                    _pointSummaryBacnetHandler.WritePropertyValuesTimedOut += BacnetHandlerWritePropertiesRequestTimedOut;

                    return _pointSummaryBacnetHandler.WritePropertiesForPoints(tmpListOfPointEntityModels);
                }
            }
            catch (Exception)
            {
                Logger.Debug("PointSummary", () => "PointSummaryCoordinator : RequestRelinquishControlForPoints: End " + TimeProvider.GetCurrentTime());
                return false;
            }
        }
      

        /// <summary>
        /// Maps plant id to plant name for one controller; ToDictionary throws on a repeated plant
        /// id.
        /// </summary>
        public Dictionary<int, string> GetPlantData(int controllerId)
        {
            var plants = _plantService.GetFiltered(new PlantSearchParameters { ControllerId = controllerId });

            return plants.ToDictionary(p => p.Id, p => p.PlantName);
        }

        /// <summary>
        /// Null model gives null; the caller's lists then carry that null into the entity
        /// conversion. Relinquish-capable point types get the
        /// PointSummarySupportRelinquishCoreModel subclass, and other types get the base model.
        /// Integer ids are cast straight to the DbPointType and PointCheckoutStatus enums.
        /// </summary>
        protected static PointSummaryCoreModel ConvertToPointSummaryCoreModel(DataPointCoreModel model,ControllerCoreModel controller)
        {
            if (model == null)
            {
                return null;
            }
            PointSummaryCoreModel pointsSummaryCoreModel;
            if (PointSummarySupportRelinquishCoreModel.SupportRelinquish((DbPointType)model.PointTypeId))
            {
                pointsSummaryCoreModel = new PointSummarySupportRelinquishCoreModel();
            }
            else
            {
                pointsSummaryCoreModel = new PointSummaryCoreModel();
            }
           
            pointsSummaryCoreModel.PointId = model.Id;
            pointsSummaryCoreModel.ControllerId = model.ControllerId;
            pointsSummaryCoreModel.PointName = model.DataPointName;
            pointsSummaryCoreModel.PointType = (DbPointType)model.PointTypeId;
            pointsSummaryCoreModel.Description = model.PointDescription;
            pointsSummaryCoreModel.CheckoutStatus = (PointCheckoutStatus)model.PointStatusId;
            pointsSummaryCoreModel.WiringCheckoutStatus = (PointCheckoutStatus)model.WiringStatusId;
            pointsSummaryCoreModel.PlantId = model.PlantId;
            pointsSummaryCoreModel.PointInstanceId = model.InstanceId;
            pointsSummaryCoreModel.EngineeringUnit = model.EngineeringUnit;
            pointsSummaryCoreModel.StateText = model.StateText;
            // The instance number comes from the controller, so controller must be non-null for
            // every converted point.
            pointsSummaryCoreModel.ControllerInstanceNumber = controller.InstanceNumber;
            return pointsSummaryCoreModel;
        }
    }
}
