/*
 * Moves multi-state point checkout data between the stored MultiStateValue record and
 * MvPointCheckoutCoreModel. Incoming edits are EntityPropertyModel values dispatched by property
 * name through CoreModelToDbModelMap, which the constructor fills. GetPointCheckoutProperties
 * assembles the read model from the stored record, the checkout history, the event-enable byte
 * rebuilt from three flags, and the point, controller and plant details.
 * GetLatestPointCheckoutInfo summarises the newest history record for a point.
 */
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CpOpen.Tool.ICS.Core;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CpOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.DataTypes;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public class MvPointCheckoutService : BasePointCheckoutService<MultiStateValue, MvPointCheckoutCoreModel>, IPointCheckoutService<MvPointCheckoutCoreModel>
    {
        /// <summary>
        /// Fills the property map once the base class is constructed, so every later update finds
        /// its writer.
        /// </summary>
        public MvPointCheckoutService(IRepository<MultiStateValue> multiStateValueRepository, IDataPointService datapointService, IControllerService controllerService,
            IPlantService plantService, Interfaces.Services.IPointHistoryService pointHistoryService, IHistoryReasonMapperService historyReasonService, IOpenProjectManager openProjectManager)
            : base(multiStateValueRepository, pointHistoryService, datapointService, controllerService, plantService, historyReasonService, openProjectManager)
        {
            FillMapper();
        }

        /// <summary>
        /// Each key is a property name as it arrives. Its delegate converts epm.Value with TypeCast
        /// into one column, so AlarmValues and FaultValues are stored as AlarmValue and FaultValue.
        /// </summary>
        private void FillMapper()
        {
            CoreModelToDbModelMap.Add("RelinquishDefault", (epm, mv) => mv.RelinquishDefault = TypeCast.ToInt(epm.Value));
            CoreModelToDbModelMap.Add("AlarmValues", (epm, mv) => mv.AlarmValue = TypeCast.ToString(epm.Value));
            CoreModelToDbModelMap.Add("FaultValues", (epm, mv) => mv.FaultValue = TypeCast.ToString(epm.Value));
            CoreModelToDbModelMap.Add("TimeDelay", (epm, mv) => mv.TimeDelay = TypeCast.ToInt(epm.Value));
            // These two need more than a single assignment: EventEnable sets three columns and
            // PointTestHistory writes history. Both therefore point to the named methods.
            CoreModelToDbModelMap.Add("EventEnable", UpdateEventEnable);
            CoreModelToDbModelMap.Add("NotificationClass", (epm, mv) => mv.NotificationClass = TypeCast.ToInt(epm.Value));
            CoreModelToDbModelMap.Add("NotifyType", (epm, mv) => mv.NotifyType = TypeCast.ToInt(epm.Value));
            CoreModelToDbModelMap.Add("PointTestHistory", UpdatePointTestHistory);
        }

        /// <summary>
        /// The MultiStateValue supplies only DataPointId and is left unchanged. The property goes
        /// into a PointEntityModel for that point and is handed to the base UpdatePointHistory
        /// together with the existing history for the checkout type.
        /// </summary>
        internal void UpdatePointTestHistory(EntityPropertyModel entityPropertyModel, MultiStateValue multiStateValue)
        {
            var pointEntityModel = new PointEntityModel()
            {
                PointEntityCommonData = new PointEntityCommon() { PointId = multiStateValue.DataPointId },
                ListOfPropertyDetailsModel = new List<EntityPropertyModel>() { entityPropertyModel }
            };
            // SensorTest is used whenever the value is null or not a PointTestRecord.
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
            // MapEventEnable packs the flags into positions 5, 6 and 7, so a value saved here
            // rebuilds in the same layout. The other five positions are discarded.
            var ee = TypeCast.ByteToBoolArray(TypeCast.ToByte(epm.Value));// compount eventEnable value 
            multiStateValue.ToOff = TypeCast.ToInt(ee[5]);
            multiStateValue.ToFault = TypeCast.ToInt(ee[6]);
            multiStateValue.ToNormal = TypeCast.ToInt(ee[7]);
        }

        public MvPointCheckoutCoreModel GetPointCheckoutProperties(int pointId, CheckoutType checkoutType)
        {
            // When no record is stored, an empty MultiStateValue is mapped instead, so the caller
            // still gets history and point, controller and plant details.
            MultiStateValue miPoint = GetSpecificPointData(pointId);
            if (miPoint == null)
            {
                miPoint = new MultiStateValue();
            }
            var pointCheckoutCoreModel = ObjectMapper.GetInstance().Map<MvPointCheckoutCoreModel, MultiStateValue>(miPoint);
            pointCheckoutCoreModel.PointTestHistory = PointCheckoutHistoryService.GetPointTestRecords(pointId, checkoutType);
            // Must follow the object mapper, so that EventEnable is set from the ToOff, ToFault
            // and ToNormal columns.
            this.MapCompoundProperties(miPoint, pointCheckoutCoreModel);
            var dataPoint = this.GetCommonPointDetails(pointId, pointCheckoutCoreModel);
            this.GetControllerDetails(dataPoint, pointCheckoutCoreModel);
            this.GetPlantDetails(dataPoint, pointCheckoutCoreModel);
            pointCheckoutCoreModel.StateText = dataPoint.StateText;
            return pointCheckoutCoreModel;
        }

        private void MapCompoundProperties(MultiStateValue mvPoint, MvPointCheckoutCoreModel mvPointCheckoutCoreModel)
        {
            MapEventEnable(mvPoint, mvPointCheckoutCoreModel);
        }

        private static void MapEventEnable(MultiStateValue mvPoint, MvPointCheckoutCoreModel mvPointCheckoutCoreModel)
        {
            var toOff = TypeCast.ToBool(mvPoint.ToOff);
            var toFault = TypeCast.ToBool(mvPoint.ToFault);
            var toNormal = TypeCast.ToBool(mvPoint.ToNormal);

            // Example: ToOff=0, ToFault=1, ToNormal=1 yields five false entries and then false,
            // true, true before packing.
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
        /// Orders the point's history by TestedOn with DateComparer, newest first, and keeps the
        /// first record. An empty history yields a default CheckoutInfo.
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

            // The last id from GetReasonIds becomes ReasonId. If the list is empty, the default
            // value is used.
            return new CheckoutInfo
            {
                Comment = recentRecord.Comment,
                ReasonId = reasonIds.LastOrDefault(),
                CheckoutStatusId = recentRecord.CheckoutStatusId
            };

        }

    }
}
