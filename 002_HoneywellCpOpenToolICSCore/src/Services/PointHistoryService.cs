/*
 * Records checkout test results for data points and reads them back. Adding or updating a test
 * record first writes its status onto the data point, as the wiring status or the point-control
 * status depending on the checkout type. It then stores the record as a checkout history row for
 * the open project, and saves each reason that is not Undefined as a separate reason mapping row
 * linked to that row's Id. Adding runs inside a transaction from the coordinator, which is
 * committed only after every step succeeds. Reading starts a fresh repository query, narrows it
 * with Where calls, and maps each stored row back into a test record along with its reasons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CpOpen.Tool.ICS.Core;
using Honeywell.CpOpen.Tool.ICS.Core.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    /// <summary>
    /// Provides services to the point history saved in the DB.
    /// </summary>
    public class PointHistoryService : BaseService<CheckoutTestHistoryCoreModel, CheckoutTestHistory>,
                                       IPointHistoryService
    {
        private readonly IDataPointService _datapointService;
        private readonly IHistoryReasonMapperService _historyReasonService;
        /// <summary>
        /// Supplies the project id that is stamped on every history row and reason mapping built
        /// here, read at the moment each one is mapped.
        /// </summary>
        private readonly IOpenProjectManager _openProjectManager;
        /// <summary>
        /// Brackets the data point save, the history insert and the reason mappings in
        /// AddPointTestRecord, so they are committed or rolled back together.
        /// </summary>
        private readonly ITransactionCoordinator _transactionCoordinator;        

        /// <summary>
        /// The history repository goes to the base class, and this class reaches it through
        /// Repository for inserts, updates and queries.
        /// </summary>
        public PointHistoryService(IRepository<CheckoutTestHistory> pointCheckoutHistoryRepository,
                                   IDataPointService datapointService,
                                   ITransactionCoordinator transactionCoordinator,
                                   IHistoryReasonMapperService historyReasonService,
                                   IOpenProjectManager openProjectManager)
            : base(pointCheckoutHistoryRepository)
        {
            _datapointService = datapointService;
            _transactionCoordinator = transactionCoordinator;           
            _historyReasonService = historyReasonService;
             _openProjectManager = openProjectManager;
        }

        /// <summary>
        /// 1. Saves the Datapoint to DB. 
        /// 2. Saves the history record for wiring and point group.
        /// </summary>
        /// <param name="pointEntityModel"></param>
        /// <returns></returns>
        public WriteResult AddPointTestRecord(PointEntityModel pointEntityModel)
        {
            
            // The guards fail fast before any lookup, so the transaction below is only opened for
            // a request that has common data and at least one property detail.
            if (pointEntityModel == null)
            {
                throw new ArgumentNullException("pointEntityModel");
            }

            if (pointEntityModel.ListOfPropertyDetailsModel == null)
            {
                throw new ArgumentNullException("pointEntityModel.ListOfPropertyDetailsModel");
            }

            if (!pointEntityModel.ListOfPropertyDetailsModel.Any())
            {
                throw new ArgumentException("pointEntityModel.ListOfPropertyDetailsModel contains no elements",
                                            "pointEntityModel.ListOfPropertyDetailsModel");
            }

            if (pointEntityModel.PointEntityCommonData == null)
            {
                throw new ArgumentNullException("pointEntityModel.PointEntityCommonData");
            }

            // Only the first property detail is read; its Value is taken as a PointTestRecord and
            // carries the checkout type, status, values and reasons.
            var entityProp = pointEntityModel.ListOfPropertyDetailsModel.First();
            var pointTestRecord = entityProp.Value as PointTestRecord;

            var dataPointCoreModel = _datapointService.GetById(pointEntityModel.PointEntityCommonData.PointId);            

            // An unknown point id fails here, before any transaction is opened, so nothing needs
            // to be rolled back.
            if (dataPointCoreModel == null)
            {
                return new WriteResult { WriteStatusData = WriteStatus.Failed, EntityPropertyModel = entityProp };
            }


            try
            {
                // Everything from here to the commit belongs to one transaction.
                _transactionCoordinator.BeginTransaction(false);
                //Save DataPoint:
                if (pointTestRecord.CheckoutType == CheckoutType.Wiring)
                {
                    // The checkout status enum is stored as its integer value; a Wiring test
                    // changes only WiringStatusId and leaves PointStatusId as it was.
                    dataPointCoreModel.WiringStatusId = (int)pointTestRecord.CheckoutStatusValue;

                    if (!_datapointService.Save(dataPointCoreModel))
                    {
                        return new WriteResult { WriteStatusData = WriteStatus.Failed, EntityPropertyModel = entityProp };
                    }

                }
                else if (pointTestRecord.CheckoutType == CheckoutType.PointControl)
                {
                    // A PointControl test changes only PointStatusId.
                    dataPointCoreModel.PointStatusId = (int)pointTestRecord.CheckoutStatusValue;

                    if (!_datapointService.Save(dataPointCoreModel))
                    {
                        return new WriteResult { WriteStatusData = WriteStatus.Failed, EntityPropertyModel = entityProp };
                    }
                }
                else
                {
                    // Any other checkout type is rejected without writing a status or a history
                    // row.
                    return new WriteResult { WriteStatusData = WriteStatus.Failed, EntityPropertyModel = entityProp };
                }

                // Save History Entry:
                var testrecord = MapPointHistoryRecordToPointHistoryDbModel(pointEntityModel.PointEntityCommonData.PointId, pointTestRecord);                
                // Insert reports success or failure in OperationResult and returns the stored row
                // in insertItem.
                var associatedPointHistoryCoreModel = Repository.Insert(testrecord);

                if (associatedPointHistoryCoreModel.OperationResult == (int)DatabaseOperationResult.Fail)
                {
                    return new WriteResult { WriteStatusData = WriteStatus.Failed, EntityPropertyModel = entityProp };             
                }

                // The inserted row supplies the Id that each reason mapping below uses as its
                // TestHistoryId.
                var pointHistory = associatedPointHistoryCoreModel.insertItem as CheckoutTestHistory;

                //Save Revisions if exists
                if ((pointTestRecord.CheckoutReasons != null))
                {
                    // Reasons are saved in list order, and Undefined entries are skipped by
                    // IsReasonToBeMapped.
                    foreach (var checkoutReason in pointTestRecord.CheckoutReasons)
                    {
                        if (IsReasonToBeMapped(checkoutReason))
                        {
                            var addHistoryReasonWriteResult = AddHistoryReasonMapper(pointHistory.Id, (int)checkoutReason);

                            if (addHistoryReasonWriteResult.WriteStatusData == WriteStatus.Failed)
                            {
                                // A failed mapping is turned into an exception so the catch rolls
                                // back the status change and the history row along with the
                                // reasons already saved.
                                throw new Exception();
                            } 
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // The message and the stack trace are logged as two separate entries; the lambdas
                // defer building the text until the logger asks for it.
                Logger.Fatal("Exception", () => exception.Message);
                Logger.Fatal("Exception", () => exception.StackTrace);
                _transactionCoordinator.RollBack();
                return new WriteResult { WriteStatusData = WriteStatus.Failed, EntityPropertyModel = entityProp };
            }

            // Reached only when no step above returned or threw, so the status, the history row
            // and the reasons are committed together.
            _transactionCoordinator.Commit();
            return new WriteResult { WriteStatusData = WriteStatus.Success, EntityPropertyModel = entityProp };
        }


        /// <summary>
        /// Takes a test history id and a reason id and answers a HistoryReasonMapperCoreModel
        /// </summary>
        /// <param name="pointTestRecordId"></param>
        /// <param name="reasonId"></param>
        /// <returns>HistoryReasonMapperCoreModel for the open project</returns>
        private HistoryReasonMapperCoreModel MapPointTestRecordToHistoryReasonDbModel(int pointTestRecordId, int reasonId)
        {
            // Each mapping gets a new Guid, and the project id is read from the project that is
            // open at the time of the call.
            return new HistoryReasonMapperCoreModel
                {
                    Guid = Guid.NewGuid().ToString(), 
                    TestHistoryId = pointTestRecordId, 
                    ReasonId = reasonId, 
                    ProjectId = _openProjectManager.GetOpenProjectId()
                };
            
        }

        /// <summary>
        /// Takes a Point Test Record and answers a Checkout Test History Database Model
        /// </summary>
        /// <param name="pointId"></param>
        /// <param name="pointTestRecord"></param>
        /// <returns>CheckoutTestHistory for the open project</returns>
        private CheckoutTestHistory MapPointHistoryRecordToPointHistoryDbModel(int pointId, PointTestRecord pointTestRecord)
        {
            DateTime outDateTimeICS;
            string dateTimeStamp;
            // A timestamp that parses as an ICS date is stored in the normalized ICS string form;
            // text that does not parse is stored exactly as it was given.
            if (DateTimeExtensions.TryParseDateTimeICS(pointTestRecord.DateTime, out outDateTimeICS))
            {
                dateTimeStamp = outDateTimeICS.ToStringICS();
            }
            else
            {
                dateTimeStamp = pointTestRecord.DateTime;
            }

            // The present value, record test value and sensor offset arrive as strings and are
            // stored as floats through TypeCast. Id is copied from HistoryId, which is how an
            // update targets an existing row.
            return new CheckoutTestHistory
                {
                    TestedBy = pointTestRecord.Name,
                    TestedOn = dateTimeStamp,
                    Guid = Guid.NewGuid().ToString(),
                    CheckoutStatusId = (int)pointTestRecord.CheckoutStatusValue,
                    CheckoutType = (int)pointTestRecord.CheckoutType,
                    PresentValue = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.TypeCast.ToFloat(pointTestRecord.PresentValue),
                    RecordTestValue = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.TypeCast.ToFloat(pointTestRecord.RecordTestValue),
                    SensorOffset = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.TypeCast.ToFloat(pointTestRecord.SensorOffset),
                    StateText = pointTestRecord.StateText,
                    EngineeringUnit = pointTestRecord.EngineeringUnit,
                    Comment = pointTestRecord.Comment,
                    ProjectId = _openProjectManager.GetOpenProjectId(),
                    DataPointId = pointId,
                    Id = pointTestRecord.HistoryId
                };
        }

        private static bool IsReasonToBeMapped(CheckoutReason checkoutReason)
        {
            // Undefined marks an empty reason slot, and only real reasons become mapping rows.
            return checkoutReason != CheckoutReason.Undefined;
        }

        /// <summary>
        /// Converts both a false result from Create and a thrown exception into a Failed result, so
        /// the caller decides whether to abort.
        /// </summary>
        private WriteResult AddHistoryReasonMapper(int testRecordId, int reasonId)
        {
            var newHistoryReasonMapperCoreModel = MapPointTestRecordToHistoryReasonDbModel(testRecordId, reasonId);
            try
            {
                if (!_historyReasonService.Create(newHistoryReasonMapperCoreModel))
                {
                    return new WriteResult { WriteStatusData = WriteStatus.Failed };
                }
            }
            catch (Exception ex)
            {
                Logger.Fatal("Exception", () => String.Format("Message: {0}\n Stacktrace: {1} at time {2}", ex.Message, ex.StackTrace, TimeProvider.GetCurrentTime()));
                return new WriteResult { WriteStatusData = WriteStatus.Failed };
            }

            return new WriteResult { WriteStatusData = WriteStatus.Success };
        }

        /// <summary>
        /// Unlike AddHistoryReasonMapper, this saves over an existing mapping when one exists at
        /// the given position.
        /// </summary>
        private WriteResult UpdateHistoryReasonMapper(int testRecordId, int reasonId, int position)
        {
            var newHistoryReasonMapperCoreModel = MapPointTestRecordToHistoryReasonDbModel(testRecordId, reasonId);

            // Existing mappings for this test history entry are looked up, so the save replaces
            // the one at the reason's position instead of adding another.
            var existingHistoryReasonMapperCoreModels = _historyReasonService.GetFiltered(new HistoryReasonMapperSearchParameters { TestHistoryId = testRecordId });
            // Example: with two stored mappings [A, B], position 1 selects B, so B's Id is reused
            // and Save overwrites it. Position 2 yields null, so Id stays 0 and the reason is
            // saved as another mapping.
            var existingHistoryReasonMapperCoreModel = existingHistoryReasonMapperCoreModels != null ? existingHistoryReasonMapperCoreModels.Where(res => res.TestHistoryId == testRecordId).ElementAtOrDefault(position) : null;
            newHistoryReasonMapperCoreModel.Id = existingHistoryReasonMapperCoreModel != null ? existingHistoryReasonMapperCoreModel.Id : 0;

            try
            {
                if (!_historyReasonService.Save(newHistoryReasonMapperCoreModel))
                {
                    return new WriteResult { WriteStatusData = WriteStatus.Failed };
                }
            }
            catch (Exception ex)
            {
                // A failure is logged together with its message, stack trace and the current time,
                // and then reported as Failed instead of rethrown.
                Logger.Fatal("Exception", () => String.Format("Message: {0}\n Stacktrace: {1} at time {2}", ex.Message, ex.StackTrace, TimeProvider.GetCurrentTime()));                
                return new WriteResult { WriteStatusData = WriteStatus.Failed };
            }

            return new WriteResult { WriteStatusData = WriteStatus.Success };
        }



        /// <summary>
        /// 1. Saves the Datapoint to DB. 
        /// 2. Updates the history record for wiring and point group.
        /// </summary>
        /// <param name="entityPropertyModel"></param>
        /// <returns></returns>
        public bool UpdatePointTestRecord(PointEntityModel entityPropertyModel)
        {
            // Only a null model throws; a missing or empty detail list, a null first detail or an
            // unsupported checkout type returns false instead.
            if (entityPropertyModel == null) { throw new ArgumentNullException("entityPropertyModel"); }

            if (entityPropertyModel.ListOfPropertyDetailsModel == null || !entityPropertyModel.ListOfPropertyDetailsModel.Any())
            {
                return false;
            }

            // Because this is a constant true, Update below is always passed the stored row as the
            // original, never the new one.
            const bool wasKeyExistsSet = true;

            var entityPropertyDetail = entityPropertyModel.ListOfPropertyDetailsModel.First();

            if (entityPropertyDetail == null)
            {
                return false;
            }

            var pointEntity = entityPropertyDetail.Value as PointTestRecord;

            // This lookup uses the point id from the common data, while the history row below
            // takes its point id from the test record itself.
            var dataPointCoreModel = _datapointService.GetById(entityPropertyModel.PointEntityCommonData.PointId);

            if (pointEntity.CheckoutType == CheckoutType.Wiring)
            {
                dataPointCoreModel.WiringStatusId = (int)pointEntity.CheckoutStatusValue;
            }
            else if (pointEntity.CheckoutType == CheckoutType.PointControl)
            {
                dataPointCoreModel.PointStatusId = (int)pointEntity.CheckoutStatusValue;
            }
            else
            {
                return false;
            }

            // The point status is saved before the history row is updated, and it is not inside
            // any transaction opened here.
            _datapointService.Save(dataPointCoreModel);
            var pointToUpdate = MapPointHistoryRecordToPointHistoryDbModel(pointEntity.PointId, pointEntity);
            // The stored row is fetched because the mapping above gave pointToUpdate a new Guid,
            // and the stored one must be kept.
            var dbPointHistoryRecord = Repository.GetOriginalEntity(pointToUpdate);
            pointToUpdate.Guid = dbPointHistoryRecord.Guid;
            // The update counts as written only when the repository reports Successful, and
            // reasons are only saved after that.
            var writeResult = (Repository.Update(pointToUpdate, wasKeyExistsSet ? dbPointHistoryRecord : pointToUpdate)) 
                              == DatabaseOperationResult.Successful;

            //Save Revisions if exists
            if ((pointEntity.CheckoutReasons != null) && writeResult)
            {
                // The position counts only mapped reasons, so Undefined entries take no slot.
                // Example: reasons [Undefined, X, Y] save X at position 0 and Y at position 1.
                var position = 0;
                foreach (var checkoutReason in pointEntity.CheckoutReasons)
                {
                    if (IsReasonToBeMapped(checkoutReason))
                    {
                        // Each reason is saved against the entry's mapping at its own position, or
                        // as a new mapping when the entry has fewer.
                        var updateHistoryReasonWriteResult = UpdateHistoryReasonMapper(pointToUpdate.Id, (int)checkoutReason, position++);

                        if (updateHistoryReasonWriteResult.WriteStatusData == WriteStatus.Failed)
                        {
                            // There is no catch in this method, so this exception reaches the
                            // caller after the point status and history row have already been
                            // saved.
                            throw new Exception();
                        } 
                    }
                }
            }

            return writeResult;
        }

        /// <summary>
        /// Returns a list of Point Test Records for the specified pointId.
        /// </summary>
        /// <param name="datapointId"></param>
        /// <param name="checkoutType"></param>
        /// <returns></returns>
        public List<PointTestRecord> GetPointTestRecords(int datapointId, CheckoutType checkoutType)
        {
            var pointTestRecords = new List<PointTestRecord>();

            // The repository query is reset first so that conditions from an earlier query do not
            // carry over.
            Repository.NewQuery();

            // ToList runs the query, which keeps rows for this data point with the given checkout
            // type stored as its integer value.
            var filter = Repository.Where(x => x.DataPointId == datapointId).Where(x => x.CheckoutType == (int)checkoutType).ToList();

            foreach (var pointHistoryDbRecord in filter)
            {
                // Each row is mapped on its own, and that mapping queries the reason service once
                // per row.
                var pointTestRecord = MapPointHistoryDbModelToPointTestRecord(pointHistoryDbRecord);
                pointTestRecords.Add(pointTestRecord);
            }

            return pointTestRecords;
        }

        /// <summary>
        /// Only parameters that have a value add a Where condition to the query begun by NewQuery.
        /// </summary>
        public IEnumerable<CheckoutTestHistoryCoreModel> GetFiltered(PointHistorySearchParameters filter)
        {
            Repository.NewQuery();

            if (filter.DataPointId.HasValue)
            {
                Repository.Where(r => r.DataPointId == filter.DataPointId.Value);
            }
            if (filter.ProjectId.HasValue)
            {
                Repository.Where(r => r.ProjectId == filter.ProjectId.Value);
            }
            if (filter.CheckoutType.HasValue)
            {
                Repository.Where(r => r.CheckoutType == filter.CheckoutType);
            }

            // The repository's current query is mapped into core models by the shared object
            // mapper.
            return ObjectMapper.GetInstance()
                         .Map<CheckoutTestHistoryCoreModel, CheckoutTestHistory>(Repository);
        }

        /// <summary>
        /// Maps Point Test History Database Model to Point Test Record
        /// </summary>
        /// <param name="pointHistoryDbRecord"></param>
        /// <returns>PointTestRecord</returns>
        private PointTestRecord MapPointHistoryDbModelToPointTestRecord(CheckoutTestHistory pointHistoryDbRecord)
        {
            DateTime outDateTimeICS;
            string dateTimeStamp;
            // The stored timestamp is normalized the same way as on save, and an unparseable value
            // is returned unchanged.
            if (DateTimeExtensions.TryParseDateTimeICS(pointHistoryDbRecord.TestedOn, out outDateTimeICS))
            {
                dateTimeStamp = outDateTimeICS.ToStringICS();
            }
            else
            {
                dateTimeStamp = pointHistoryDbRecord.TestedOn;
            }

            // PresentValue goes back to text through TypeCast, while SensorOffset and
            // RecordTestValue use ToString. The status id is turned back into an enum by
            // CheckoutStatusHelper.
            return new PointTestRecord
                {
                    Name = pointHistoryDbRecord.TestedBy,
                    DateTime = dateTimeStamp,
                    PresentValue = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.TypeCast.ToString(pointHistoryDbRecord.PresentValue),
                    CheckoutStatusValue = CheckoutStatusHelper.GetPointCheckoutStatus(pointHistoryDbRecord.CheckoutStatusId),
                    Comment = pointHistoryDbRecord.Comment,
                    CheckoutType = (CheckoutType)pointHistoryDbRecord.CheckoutType,
                    CheckoutReasons = GetReasons(pointHistoryDbRecord.Id),
                    HistoryId = pointHistoryDbRecord.Id,
                    SensorOffset = pointHistoryDbRecord.SensorOffset.ToString(),
                    EngineeringUnit = pointHistoryDbRecord.EngineeringUnit,
                    RecordTestValue = pointHistoryDbRecord.RecordTestValue.ToString(),
                    StateText = pointHistoryDbRecord.StateText

                };
        }

        /// <summary>
        /// Gets checkout reasons for the specified Test history Id
        /// </summary>
        /// <param name="testRecordId"></param>
        /// <returns></returns>
        private List<CheckoutReason> GetReasons(int testRecordId)
        {
            // Returns an empty list when the entry has no mappings, and keeps the order in which
            // the reason service returns them.
            var lstCheckoutReasons = new List<CheckoutReason>();
            var filteredHistoryReasonMapperCoreModels = _historyReasonService.GetFiltered(new HistoryReasonMapperSearchParameters { TestHistoryId = testRecordId });

            foreach (var filteredHistoryReasonMapperCoreModel in filteredHistoryReasonMapperCoreModels)
            {
                // Each stored reason id is cast back to the CheckoutReason enum.
                lstCheckoutReasons.Add((CheckoutReason)filteredHistoryReasonMapperCoreModel.ReasonId);
            }
            return lstCheckoutReasons;
        }
    }
}
