/*
 * Stores and reads checkout data for point types that keep their own table row keyed by data point
 * id. Writes go through CoreModelToDbModelMap, which maps a property name to an action that copies
 * an EntityPropertyModel value onto the row. UpdatePointCheckoutProperty writes one property and
 * UpdateControllerValuesToDb writes every controller-sourced property. Both update the existing
 * row, or build a new one stamped with the open project id and insert it. Other methods set the
 * checkout status on the data point, record test history, and fill a core model from the data
 * point, controller and plant services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    /// <summary>
    /// The constraints give TDbModel a parameterless constructor, used by CreateDbModel, and the
    /// DataPointId and ProjectId members this class assigns.
    /// </summary>
    public abstract class BasePointCheckoutService<TDbModel, TCoreModel> : BaseService<TCoreModel, TDbModel>
        where TDbModel : BaseEntity, IDataPoint, new()
        where TCoreModel : PointCheckoutCoreModelBase
    {
        protected readonly IPointHistoryService PointCheckoutHistoryService;

        protected readonly IDataPointService DatapointService;

        protected readonly IControllerService ControllerService;

        protected readonly IPlantService PlantService;

        protected readonly IHistoryReasonMapperService HistoryReasonService;

        // Each checkout tool state property should be mapped with method which assign the value to appropriate DbModel class property
        protected Dictionary<string, Action<EntityPropertyModel, TDbModel>> CoreModelToDbModelMap;

        protected readonly IOpenProjectManager OpenProjectManager;

        protected BasePointCheckoutService(IRepository<TDbModel> specificPointRepository, 
                                           IPointHistoryService pointCheckoutHistoryService,
                                           IDataPointService datapointService, 
                                           IControllerService controllerService, 
                                           IPlantService plantService,
                                           IHistoryReasonMapperService historyReasonService,
                                           IOpenProjectManager openProjectManager)
            : base(specificPointRepository)
        {
            this.PointCheckoutHistoryService = pointCheckoutHistoryService;
            this.DatapointService = datapointService;
            this.ControllerService = controllerService;
            this.PlantService = plantService;
            this.HistoryReasonService = historyReasonService;
            // Created with the default comparer, so property names are matched exactly and
            // case-sensitively. The map starts empty, and no property value is copied until
            // entries are added.
            this.CoreModelToDbModelMap = new Dictionary<string, Action<EntityPropertyModel, TDbModel>>();
            this.OpenProjectManager = openProjectManager;
            
        }

        /// <summary>
        /// Takes the newest record by DateTime. If its CheckoutStatusValue equals the status in the
        /// first property's value, that record's HistoryId is reused and the entry is updated.
        /// Otherwise, or when the list is empty, a new entry is added. For example, with records at
        /// 10:00 (status A) and 11:00 (status B), a new status B updates the 11:00 entry, and a new
        /// status A adds one.
        /// </summary>
        public void UpdatePointHistory(PointEntityModel pointEntityModel, List<PointTestRecord> listrecord)
        {
            if (pointEntityModel == null)
            {
                throw new ArgumentNullException("pointEntityModel");
            }

            if (listrecord == null)
            {
                throw new ArgumentNullException("listrecord");
            }
            PointTestRecord pointTestRecord = listrecord.OrderByDescending(x => x.DateTime, new DateComparer()).FirstOrDefault();
            // The first property's Value must be a PointTestRecord, or the cast throws.
            if (pointTestRecord != null && pointTestRecord.CheckoutStatusValue == ((PointTestRecord)pointEntityModel.ListOfPropertyDetailsModel[0].Value).CheckoutStatusValue)
            {
                ((PointTestRecord)pointEntityModel.ListOfPropertyDetailsModel[0].Value).HistoryId = pointTestRecord.HistoryId;
                this.PointCheckoutHistoryService.UpdatePointTestRecord(pointEntityModel);
            }
            else
            {
                this.PointCheckoutHistoryService.AddPointTestRecord(pointEntityModel);
            }

            
        }

        public WriteResult UpdatePointCheckoutProperty(PointEntityModel pointEntityModel)
        {
            if (pointEntityModel == null)
            {
                throw new ArgumentNullException("pointEntityModel");
            }
            // Read outside the try, so an empty property list throws to the caller instead of
            // returning a failed result.
            EntityPropertyModel entityPropertyModel = pointEntityModel.ListOfPropertyDetailsModel.First();
            try
            {
                return this.UpdateProperty(pointEntityModel);
            }
            catch
            {
                WriteResult writeResultModel = new WriteResult
                {
                    WriteStatusData = WriteStatus.Failed,
                    EntityPropertyModel = entityPropertyModel
                };
                return writeResultModel;
            }
        }

        /// <summary>
        /// A null model returns silently. Database failures and exceptions are only logged, so
        /// callers get no indication that the save did not happen.
        /// </summary>
        public void UpdateControllerValuesToDb(PointEntityModel pointEntityModel)
        {
            if (pointEntityModel == null)
            {
                return;
            }

            // Remembers whether the row already existed, so the save below chooses Update or
            // Insert.
            bool updateStatus = true;
            TDbModel dbModel = Repository.Get(pointEntityModel.PointEntityCommonData.PointId);
            if (dbModel == null)
            {
                updateStatus = false;
                dbModel = CreateDbModel(pointEntityModel.PointEntityCommonData.PointId);
            }

            // Unlike UpdateProperty, properties whose names are not in the map are skipped without
            // failing, and the row is still saved.
            foreach (var property in pointEntityModel.ListOfPropertyDetailsModel.Where(property => property.Source == Source.Controller).ToList())
            {
                if (CoreModelToDbModelMap.ContainsKey(property.Name))
                {
                    CoreModelToDbModelMap[property.Name].Invoke(property, dbModel);
                }
            }

            try
            {
                if (updateStatus)
                {
                    // The current row is passed with the stored copy found by GetOriginalEntity.
                    if (Repository.Update(dbModel, GetOriginalEntity(dbModel)) == DatabaseOperationResult.Fail)
                    {
                        Logger.Error("Checkout", () => "Failed to update db with controller values");
                    }
                }
                else
                {
                    if (Repository.Insert(dbModel, true).OperationResult == (int)DatabaseOperationResult.Fail)
                    {
                        Logger.Error("Checkout", () => "Failed to creatae db with controller values");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Checkout", () => "Exception trown during to save controller values to DB. Message: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns false when the data point is not found. Otherwise it returns the result of
        /// saving the data point. isWiring selects whether the enum's integer value goes to
        /// WiringStatusId or PointStatusId.
        /// </summary>
        public bool SetCheckoutStatus(int pointId, PointCheckoutStatus checkoutStatus, bool isWiring)
        {
            DataPointCoreModel dataPoint = DatapointService.GetById(pointId);
            if (dataPoint == null)
            {
                return false;
            }
            
            if (isWiring)
            {
                dataPoint.WiringStatusId = (int)checkoutStatus;
            }
            else
            {
                dataPoint.PointStatusId = (int)checkoutStatus;
            }
            
           return DatapointService.Save(dataPoint, true);
        }

        public CheckoutInfo GetLatestPointCheckoutInfo(int pointId, CheckoutType checkoutType)
        {
            IEnumerable<CheckoutTestHistoryCoreModel> historyList = PointCheckoutHistoryService.GetFiltered(new PointHistorySearchParameters()
            {
                DataPointId = pointId,
                CheckoutType = (int)checkoutType
            });
            // Only the newest history entry by TestedOn for this point and checkout type is used.
            // When there is none, a default CheckoutInfo is returned.
            CheckoutTestHistoryCoreModel pointCheckoutEntity = historyList.OrderByDescending(x => x.TestedOn, new DateComparer()).FirstOrDefault();
            if (pointCheckoutEntity == null)
            {
                return new CheckoutInfo();
            }

            int testHistoryId = pointCheckoutEntity.Id;
            List<int> reasons = GetReasonIds(testHistoryId);
            return new CheckoutInfo
            {
                Comment = pointCheckoutEntity.Comment,
                 ReasonId = reasons.LastOrDefault(),
                CheckoutStatusId = pointCheckoutEntity.CheckoutStatusId
            };
        }

        /// <summary>
        /// Deletes through the base id overload using the model's DataPointId.
        /// </summary>
        public override bool Delete(TCoreModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            return base.Delete(model.DataPointId);
        }
        protected void SetIdToDbModel(TDbModel dbModel, int dataPointId)
        {
            dbModel.DataPointId = dataPointId;
        }

        /// <summary>
        /// Assumes the data point exists, since a null result would throw on the first assignment.
        /// Status and type ids are cast to enums without range checks. The data point is returned
        /// so callers can pass it on to GetControllerDetails and GetPlantDetails.
        /// </summary>
        protected DataPointCoreModel GetCommonPointDetails(int pointId, TCoreModel coreModel)
        {
            DataPointCoreModel dataPoint = DatapointService.GetById(pointId);
            coreModel.PointName = dataPoint.DataPointName;
            coreModel.Description = dataPoint.PointDescription;
            coreModel.InstanceId = dataPoint.InstanceId;
            coreModel.CheckoutStatus = (PointCheckoutStatus)dataPoint.PointStatusId;
            coreModel.WiringCheckoutStatus = (PointCheckoutStatus)dataPoint.WiringStatusId;
            coreModel.PointType = (DbPointType)dataPoint.PointTypeId;
            coreModel.ControllerId = dataPoint.ControllerId;
            return dataPoint;
        }

        /// <summary>
        /// Assumes the controller exists for the point's ControllerId.
        /// </summary>
        protected void GetControllerDetails(DataPointCoreModel dataPoint, TCoreModel coreModel)
        {
            ControllerCoreModel controller = ControllerService.GetById(dataPoint.ControllerId);
            coreModel.ControllerName = controller.ControllerName;
            coreModel.ControllerInstanceNumber = controller.InstanceNumber;
        }

        /// <summary>
        /// Assumes the plant exists for the point's PlantId.
        /// </summary>
        protected void GetPlantDetails(DataPointCoreModel dataPoint, TCoreModel coreModel)
        {
            PlantCoreModel plant = PlantService.GetById(dataPoint.PlantId);
            coreModel.PlantName = plant.PlantName;
        }

        /// <summary>
        /// Returns reason ids in the order the service enumerates them, or an empty list when none
        /// exist.
        /// </summary>
        protected List<int> GetReasonIds(int testHistoryId)
        {
            IEnumerable<HistoryReasonMapperCoreModel> pointTestHistoryReasonMapperCoreModels = HistoryReasonService.GetFiltered(new HistoryReasonMapperSearchParameters
            {
                TestHistoryId = testHistoryId
            });
            List<int> reasons = new List<int>();
            foreach (HistoryReasonMapperCoreModel pointTestHistoryReasonMapperCoreModel in pointTestHistoryReasonMapperCoreModels)
            {
                reasons.Add(pointTestHistoryReasonMapperCoreModel.ReasonId);
            }
            return reasons;
        }

        protected TDbModel GetSpecificPointData(int pointId)
        {
            return Repository.Get(pointId);
        }

        /// <summary>
        /// Looks up the stored row with the same DataPointId, which is passed to Repository.Update
        /// with the modified row. Returns null when no row matches.
        /// </summary>
        protected override TDbModel GetOriginalEntity(TDbModel entity)
        {
            this.Repository.NewQuery();
            return this.Repository.Where(dp => dp.DataPointId == entity.DataPointId).FirstOrDefault();
        }
        /// <summary>
        /// Builds the row in memory only. It is not saved until the caller inserts it.
        /// </summary>
        private TDbModel CreateDbModel(int dataPointId)
        {
            TDbModel dbModel = new TDbModel();
            SetIdToDbModel(dbModel, dataPointId);
            dbModel.ProjectId = this.OpenProjectManager.GetOpenProjectId();
            return dbModel;
        }

        /// <summary>
        /// Finds or builds the row, copies only the first property through its mapped action, and
        /// then updates or inserts. A name missing from the map returns Failed before anything is
        /// written. Exceptions propagate to UpdatePointCheckoutProperty.
        /// </summary>
        private WriteResult UpdateProperty(PointEntityModel pointEntityModel)
        {
            // Starts as Success and is switched to Failed by any check below.
            var writeResult = new WriteResult() { WriteStatusData = WriteStatus.Success };
            EntityPropertyModel entityPropertyModel = pointEntityModel.ListOfPropertyDetailsModel.First();
            writeResult.EntityPropertyModel = entityPropertyModel;

            TDbModel dbModel = Repository.Get(pointEntityModel.PointEntityCommonData.PointId);
            bool updateStatus = true;
            if (dbModel == null)
            {
                updateStatus = false;
                dbModel = CreateDbModel(pointEntityModel.PointEntityCommonData.PointId);
            }
            
            if (!CoreModelToDbModelMap.ContainsKey(entityPropertyModel.Name))
            {
                writeResult.WriteStatusData = WriteStatus.Failed;
                return writeResult;
            }

            CoreModelToDbModelMap[entityPropertyModel.Name].Invoke(entityPropertyModel, dbModel);
            if (updateStatus)
            {
                if (Repository.Update(dbModel, GetOriginalEntity(dbModel)) == DatabaseOperationResult.Fail)
                {
                    writeResult.WriteStatusData = WriteStatus.Failed;
                }
            }
            else
            {
                if (Repository.Insert(dbModel, true).OperationResult == (int)DatabaseOperationResult.Fail)
                {
                    writeResult.WriteStatusData = WriteStatus.Failed;
                }
            }

            return writeResult;
        }
    }
}
