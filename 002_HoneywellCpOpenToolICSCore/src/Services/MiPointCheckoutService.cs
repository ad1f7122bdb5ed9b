/*
 * Moves multi-state point checkout data between the stored MultiStateValue record and
 * MiPointCheckoutCoreModel. Edits arrive as EntityPropertyModel values and are routed by property
 * name through CoreModelToDbModelMap, which the constructor fills. GetPointCheckoutProperties
 * builds the read model from the stored record, the checkout history, a repacked event-enable
 * byte, and the point, controller and plant details. GetLatestPointCheckoutInfo reports the newest
 * history record for a point.
 */
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CpOpen.Tool.ICS.Core;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CpOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.DataTypes;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;


namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public class MiPointCheckoutService : BasePointCheckoutService<MultiStateValue, MiPointCheckoutCoreModel>, IPointCheckoutService<MiPointCheckoutCoreModel>
    {
        /// <summary>
        /// Registers the property writers right after base construction, so the map is complete
        /// before any update is dispatched through it.
        /// </summary>
        public MiPointCheckoutService(IRepository<MultiStateValue> multiStateValueRepository, IDataPointService datapointService, IControllerService controllerService,
            IPlantService plantService, Interfaces.Services.IPointHistoryService pointHistoryService, IHistoryReasonMapperService historyReasonService, IOpenProjectManager openProjectManager)
            : base(multiStateValueRepository, pointHistoryService, datapointService, controllerService, plantService, historyReasonService, openProjectManager)
        {
            FillMapper();
        }

        /// <summary>
        /// Keys are incoming property names. Each delegate converts epm.Value with TypeCast and
        /// sets one column, so AlarmValues and FaultValues land in AlarmValue and FaultValue.
        /// </summary>
        private void FillMapper()
        {
            CoreModelToDbModelMap.Add("RelinquishDefault", (epm, mv) => mv.RelinquishDefault = TypeCast.ToInt(epm.Value));
            CoreModelToDbModelMap.Add("AlarmValues", (epm, mv) => mv.AlarmValue = TypeCast.ToString(epm.Value));
            CoreModelToDbModelMap.Add("FaultValues", (epm, mv) => mv.FaultValue = TypeCast.ToString(epm.Value));
            CoreModelToDbModelMap.Add("TimeDelay", (epm, mv) => mv.TimeDelay = TypeCast.ToInt(epm.Value));
            // EventEnable fans out to three columns and PointTestHistory goes to the history
            // store, so both use named methods instead of inline lambdas.
            CoreModelToDbModelMap.Add("EventEnable", UpdateEventEnable);
            CoreModelToDbModelMap.Add("NotificationClass", (epm, mv) => mv.NotificationClass = TypeCast.ToInt(epm.Value));
            CoreModelToDbModelMap.Add("NotifyType", (epm, mv) => mv.NotifyType = TypeCast.ToInt(epm.Value));
            CoreModelToDbModelMap.Add("PointTestHistory", UpdatePointTestHistory);
        }

        /// <summary>
        /// Only DataPointId is read from the MultiStateValue, and nothing is written to it. The
        /// property is wrapped for that point and passed, with the current history of the chosen
        /// checkout type, to the base UpdatePointHistory.
        /// </summary>
        internal void UpdatePointTestHistory(EntityPropertyModel entityPropertyModel, MultiStateValue multiStateValue)
        {
            var pointEntityModel = new PointEntityModel()
            {
                PointEntityCommonData = new PointEntityCommon() { PointId = multiStateValue.DataPointId },
                ListOfPropertyDetailsModel = new List<EntityPropertyModel>() { entityPropertyModel }
            };
            // A null value, or one that is not a PointTestRecord, falls back to SensorTest
            // history.
            CheckoutType checkoutType = CheckoutType.SensorTest;
            var val = entityPropertyModel.Value;
            if (val != null && val is PointTestRecord)
            {
                checkoutType = (val as PointTestRecord).CheckoutType;
            }
            var miPoint = this.GetPointCheckoutProperties(multiStateValue.DataPointId, checkoutType);
            this.UpdatePointHistory(pointEntityModel, miPoint.PointTestHistory);
        }
        internal void UpdateEventEnable(EntityPropertyModel epm, MultiStateValue multiStateValue)
        {
            // MapEventEnable fills positions 5, 6 and 7 when packing, so a stored value reads back
            // in the same layout. Positions 0 to 4 are dropped.
            var ee = TypeCast.ByteToBoolArray(TypeCast.ToByte(epm.Value));// compount eventEnable value 
            multiStateValue.ToOff = TypeCast.ToInt(ee[5]);
            multiStateValue.ToFault = TypeCast.ToInt(ee[6]);
            multiStateValue.ToNormal = TypeCast.ToInt(ee[7]);
        }

        public MiPointCheckoutCoreModel GetPointCheckoutProperties(int pointId, CheckoutType checkoutType)
        {
            // A point with no stored record is mapped from an empty MultiStateValue, so history
            // and point, controller and plant details are still returned.
            MultiStateValue miPoint = GetSpecificPointData(pointId);
            if (miPoint == null)
            {
                miPoint = new MultiStateValue();
            }
            var pointCheckoutCoreModel = ObjectMapper.GetInstance().Map<MiPointCheckoutCoreModel, MultiStateValue>(miPoint);
            pointCheckoutCoreModel.PointTestHistory = PointCheckoutHistoryService.GetPointTestRecords(pointId, checkoutType);
            // Runs after the object mapper so that EventEnable comes from the three stored flags.
            this.MapCompoundProperties(miPoint, pointCheckoutCoreModel);
            var dataPoint = this.GetCommonPointDetails(pointId, pointCheckoutCoreModel);
            this.GetControllerDetails(dataPoint, pointCheckoutCoreModel);
            this.GetPlantDetails(dataPoint, pointCheckoutCoreModel);
            pointCheckoutCoreModel.StateText = dataPoint.StateText;
            return pointCheckoutCoreModel;
        }

        private void MapCompoundProperties(MultiStateValue mvPoint, MiPointCheckoutCoreModel mvPointCheckoutCoreModel)
        {
            MapEventEnable(mvPoint, mvPointCheckoutCoreModel);
        }

        private static void MapEventEnable(MultiStateValue mvPoint, MiPointCheckoutCoreModel mvPointCheckoutCoreModel)
        {
            var toOff = TypeCast.ToBool(mvPoint.ToOff);
            var toFault = TypeCast.ToBool(mvPoint.ToFault);
            var toNormal = TypeCast.ToBool(mvPoint.ToNormal);

            // Example: ToOff=1, ToFault=0, ToNormal=1 gives five false entries and then true,
            // false, true, which are packed into one byte.
            var eventEnable = TypeCast.BoolArrayToByte(new bool[]
            {
                false,
                false,
                false,
                false,
                false,
                toOff,
                toFault,
                toNormal
            });
            mvPointCheckoutCoreModel.EventEnable = eventEnable;
        }
        /// <summary>
        /// Sorts by TestedOn with DateComparer in descending order and takes the first record, so
        /// the newest test wins. With no records it returns a default CheckoutInfo.
        /// </summary>
        public CheckoutInfo GetLatestPointCheckoutInfo(int pointId)
        {

            var filteredRecord = PointCheckoutHistoryService.GetFiltered(new Interfaces.Services.PointHistorySearchParameters()
            {
                DataPointId = pointId
            });
            var recentRecord = filteredRecord.OrderByDescending(x => x.TestedOn, new DateComparer()).FirstOrDefault();

            if (recentRecord == null)
            {
                return new CheckoutInfo();
            }
            var recentRecordId = recentRecord.Id;
            var reasonIds = this.GetReasonIds(recentRecordId);

            // ReasonId is the last id from GetReasonIds, or the default value when that list is
            // empty.
            return new CheckoutInfo
            {
                Comment = recentRecord.Comment,
                ReasonId = reasonIds.LastOrDefault(),
                CheckoutStatusId = recentRecord.CheckoutStatusId
            };

        }
    }
}
