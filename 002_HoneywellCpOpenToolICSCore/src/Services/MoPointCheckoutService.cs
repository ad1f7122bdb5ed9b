/*
 * Reads and writes checkout data for multi-state points stored as MultiStateValue rows. The
 * constructor fills CoreModelToDbModelMap, which maps a core property name to a delegate that
 * copies an EntityPropertyModel value onto a MultiStateValue. Most delegates set one column.
 * EventEnable is split into three flags, and PointTestHistory is written as point history rather
 * than as a column. GetPointCheckoutProperties works in the other direction: it maps the stored
 * row, its test history and the combined EventEnable byte, along with controller, plant and state
 * text details, into a MoPointCheckoutCoreModel. GetLatestPointCheckoutInfo reports the comment,
 * status and reason of the newest test record for a point.
 */
using System.Collections.Generic;
using System.Linq;

using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CpOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    /// <summary>
    /// Instance of the MoPointCheckout service.
    /// </summary>
    public class MoPointCheckoutService : BasePointCheckoutService<MultiStateValue, MoPointCheckoutCoreModel>, IPointCheckoutService<MoPointCheckoutCoreModel>
    {
        /// <summary>
        /// MoPointCheckout service constructor
        /// </summary>
        /// <param name="multiStateValueRepository">MultiStateValue repository</param>
        /// <param name="datapointService">DataPoint service</param>
        /// <param name="controllerService">Controller service</param>
        /// <param name="plantService">Plant service</param>
        /// <param name="pointHistoryService">PointHistory service</param>
        /// <param name="historyReasonService">HistoryReason service</param>
        /// <param name="openProjectManager">OpenProjectManager service</param>
        public MoPointCheckoutService(IRepository<MultiStateValue> multiStateValueRepository, IDataPointService datapointService, IControllerService controllerService, IPlantService plantService, IPointHistoryService pointHistoryService, IHistoryReasonMapperService historyReasonService, IOpenProjectManager openProjectManager) : base(multiStateValueRepository, pointHistoryService, datapointService, controllerService, plantService, historyReasonService, openProjectManager)
        {
            // The map has to be filled in the constructor so that the property setters are present
            // before any update uses them.
            this.FillMapper();
        }

        /// <summary>
        /// Fills the dictionaries for mapping the Business model to DB model
        /// </summary>
        private void FillMapper()
        {
            // Each value passes through TypeCast to fit the column type: integers for
            // RelinquishDefault, TimeDelay and the notification fields, and strings for the alarm
            // and fault values.
            this.CoreModelToDbModelMap.Add("RelinquishDefault", (epm, mv) => mv.RelinquishDefault = TypeCast.ToInt(epm.Value));
            this.CoreModelToDbModelMap.Add("AlarmValues", (epm, mv) => mv.AlarmValue = TypeCast.ToString(epm.Value));
            this.CoreModelToDbModelMap.Add("FaultValues", (epm, mv) => mv.FaultValue = TypeCast.ToString(epm.Value));
            this.CoreModelToDbModelMap.Add("TimeDelay", (epm, mv) => mv.TimeDelay = TypeCast.ToInt(epm.Value));
            // EventEnable arrives as a single value but is stored as three separate columns, so it
            // uses a method instead of a single assignment.
            this.CoreModelToDbModelMap.Add("EventEnable", this.UpdateEventEnable);
            this.CoreModelToDbModelMap.Add("NotificationClass", (epm, mv) => mv.NotificationClass = TypeCast.ToInt(epm.Value));
            this.CoreModelToDbModelMap.Add("NotifyType", (epm, mv) => mv.NotifyType = TypeCast.ToInt(epm.Value));
            // This entry does not change a MultiStateValue column; it records point test history
            // instead.
            this.CoreModelToDbModelMap.Add("PointTestHistory", this.UpdatePointTestHistory);
        }

        /// <summary>
        /// Updates the PointTestHistory
        /// </summary>
        /// <param name="entityPropertyModel">EntityPropertyModel</param>
        /// <param name="multiStateValue">MultiStateValue</param>
        internal void UpdatePointTestHistory(EntityPropertyModel entityPropertyModel, MultiStateValue multiStateValue)
        {
            // The single property is wrapped in a PointEntityModel keyed by the row's DataPointId,
            // which is the form UpdatePointHistory takes.
            var pointEntityModel = new PointEntityModel()
            {
                PointEntityCommonData = new PointEntityCommon()
                {
                    PointId = multiStateValue.DataPointId
                },
                ListOfPropertyDetailsModel = new List<EntityPropertyModel> { entityPropertyModel }
            };

            // When the value is not a PointTestRecord, the checkout type stays None.
            CheckoutType checkoutType = CheckoutType.None;
            var checkoutValue = entityPropertyModel.Value;

            // A null value already fails the is check, so the null test adds nothing beyond it.
            if (checkoutValue != null && checkoutValue is PointTestRecord)
            {
                var updatedCheckoutValue = (checkoutValue as PointTestRecord);
                checkoutType = updatedCheckoutValue.CheckoutType;
            }

            // The point's stored history for this checkout type is loaded and passed to
            // UpdatePointHistory along with the new property.
            var checkoutData = this.GetPointCheckoutProperties(multiStateValue.DataPointId, checkoutType);
            UpdatePointHistory(pointEntityModel, checkoutData.PointTestHistory);
        }

        /// <summary>
        /// Updates the EventEnable
        /// </summary>
        /// <param name="epm"><see cref="EntityPropertyModel"/>Entityproperty model</param>
        /// <param name="multiStateValue">MultiStateValue object</param>
        internal void UpdateEventEnable(EntityPropertyModel epm, MultiStateValue multiStateValue)
        {
            // The value is turned into a byte and split into eight flags; only indexes 5, 6 and 7
            // are kept, and indexes 0 to 4 are dropped.
            bool[] decomposedValues = TypeCast.ByteToBoolArray(TypeCast.ToByte(epm.Value));

            // Index 5 goes to ToOff, index 6 to ToFault and index 7 to ToNormal, which matches the
            // order that MapEventEnable writes back.
            multiStateValue.ToOff = TypeCast.ToInt(decomposedValues[5]);
            multiStateValue.ToFault = TypeCast.ToInt(decomposedValues[6]);
            multiStateValue.ToNormal = TypeCast.ToInt(decomposedValues[7]);
        }

        /// <summary>
        /// Get PointCheckout Properties for a particular point
        /// </summary>
        /// <param name="pointId">Actual point Id</param>
        /// <param name="checkoutType">Type of checkout, Series / Functional</param>
        /// <returns>MoPointCheckoutCoreModel</returns>
        public MoPointCheckoutCoreModel GetPointCheckoutProperties(int pointId, CheckoutType checkoutType)
        {
            // A point that has no MultiStateValue row is mapped from an empty row, so the caller
            // still gets a model with default values.
            var mvPoint = GetSpecificPointData(pointId);    
            if (mvPoint == null)
            {
                mvPoint = new MultiStateValue();
            }
            var mvPointCheckoutCoreModel = Honeywell.CpOpen.Tool.ICS.Core.ObjectMapper.GetInstance().Map<MoPointCheckoutCoreModel, MultiStateValue>(mvPoint);
            // Test history is limited to the requested checkout type.
            mvPointCheckoutCoreModel.PointTestHistory =
                PointCheckoutHistoryService.GetPointTestRecords(pointId, checkoutType);
            // EventEnable is rebuilt from the three stored flags after the plain mapping, because
            // it has no single column.
            this.MapCompoundProperties(mvPoint, mvPointCheckoutCoreModel);

            // The common point details found here feed both the controller and plant lookups and
            // also supply StateText.
            var commonData = this.GetCommonPointDetails(pointId, mvPointCheckoutCoreModel);
            this.GetControllerDetails(commonData, mvPointCheckoutCoreModel);
            this.GetPlantDetails(commonData, mvPointCheckoutCoreModel);
            mvPointCheckoutCoreModel.StateText = commonData.StateText;

            return mvPointCheckoutCoreModel;
        }

        /// <summary>
        /// Map compound properties like eventEnable from dB model to Core Model
        /// </summary>
        /// <param name="mvPoint">MultiStateValue</param>
        /// <param name="mvPointCheckoutCoreModel">MoPointCheckoutCoreModel</param>
        private void MapCompoundProperties(MultiStateValue mvPoint, MoPointCheckoutCoreModel mvPointCheckoutCoreModel)
        {
            MapEventEnable(mvPoint, mvPointCheckoutCoreModel);
        }

        /// <summary>
        /// Maps the event enable from dB model to Core Model
        /// </summary>
        /// <param name="mvPoint">MultiStateValue</param>
        /// <param name="mvPointCheckoutCoreModel">MoPointCheckoutCoreModel</param>
        private static void MapEventEnable(MultiStateValue mvPoint, MoPointCheckoutCoreModel mvPointCheckoutCoreModel)
        {
            // Each stored int flag is turned into a bool so that it can be packed into the byte.
            bool toOffValue = TypeCast.ToBool(mvPoint.ToOff);
            bool toFaultValue = TypeCast.ToBool(mvPoint.ToFault);
            bool toNormalValue = TypeCast.ToBool(mvPoint.ToNormal);

            // Indexes 0 to 4 are always false. For example, ToOff 1, ToFault 0 and ToNormal 1 give
            // the array [F,F,F,F,F,T,F,T], which is packed into a byte.
            byte eventEnable = TypeCast.BoolArrayToByte(new bool[] { false, false, false, false, false,
                                                        toOffValue, toFaultValue, toNormalValue });
            mvPointCheckoutCoreModel.EventEnable = eventEnable;
        }

        /// <summary>
        /// Method to get the latest point checkout details
        /// </summary>
        /// <param name="pointId">data point id</param>
        /// <returns>Latest check out info</returns>
        public CheckoutInfo GetLatestPointCheckoutInfo(int pointId)
        {
            // All history for the data point is read, whatever its checkout type.
            var checkoutHistory = this.PointCheckoutHistoryService.GetFiltered(new PointHistorySearchParameters { DataPointId = pointId });
            // The newest record is chosen by TestedOn using DateComparer.
            var latestRecord = checkoutHistory.OrderByDescending(x => x.TestedOn, new DateComparer()).FirstOrDefault();

            if (latestRecord == null)
            {
                // A point with no history gets an empty CheckoutInfo.
                return new CheckoutInfo();
            }

            int testHistoryId = latestRecord.Id;
            // The reasons mapped to the newest record are read; ReasonId takes the last one, or
            // the default value when there are none.
            var reasonIds = this.GetReasonIds(testHistoryId);
            return new CheckoutInfo
            {
                Comment = latestRecord.Comment,
                ReasonId = reasonIds.LastOrDefault(),
                CheckoutStatusId = latestRecord.CheckoutStatusId
            };    
        }
    }
}
