/*
 * Reads and writes checkout data for a binary input point. GetPointCheckoutProperties loads the
 * stored record and maps it to the core model. It then adds test history, the packed event-enable
 * byte, and controller, plant and state-text details. Writes go through the base class's
 * CoreModelToDbModelMap, which the constructor fills with one action per property name; each
 * action copies an incoming EntityPropertyModel value onto the database record. Two entries need
 * more than a cast: EventEnable unpacks a byte into three flags, and PointTestHistory records
 * history instead of setting a column.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System;
using System.Collections.Generic;
using DbModelBinaryInput = Honeywell.CpOpen.Tool.ICS.DAL.Models.BinaryInput;
using CoreModelBiPointCheckoutCoreModel = Honeywell.CpOpen.Tool.ICS.Core.Model.BiPointCheckoutCoreModel;
using CoreModelDataPointCoreModel = Honeywell.CpOpen.Tool.ICS.Core.Model.DataPointCoreModel;
using CoreModelPointEntityCommon = Honeywell.CpOpen.Tool.ICS.Core.Model.PointEntityCommon;
using CoreModelPointEntityModel = Honeywell.CpOpen.Tool.ICS.Core.Model.PointEntityModel;
using Honeywell.CpOpen.Tool.ICS.Core;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public class BiPointCheckoutService : BasePointCheckoutService<DbModelBinaryInput, CoreModelBiPointCheckoutCoreModel>, IPointCheckoutService<CoreModelBiPointCheckoutCoreModel>
    {
        public BiPointCheckoutService(IRepository<DbModelBinaryInput> binaryInputRepository
                                            , IDataPointService datapointService
                                            , IControllerService controllerService
                                            , IPlantService plantService
                                            , IPointHistoryService pointHistoryService
                                            , IHistoryReasonMapperService historyReasonService
                                            , IOpenProjectManager openProjectManager)
            : base(binaryInputRepository, pointHistoryService, datapointService, controllerService, plantService, historyReasonService, openProjectManager)
        {
            // Fills the map at construction, so each instance holds its handlers before any update
            // is made through it.
            FillMapper();
        }

        private void FillMapper()
        {
            // Single-column properties are set by converting the incoming value with
            // TypeCast.ToInt; the key is the property name the handler is registered under.
            CoreModelToDbModelMap.Add("Polarity", (epm, bi) => bi.Polarity = TypeCast.ToInt(epm.Value));
            CoreModelToDbModelMap.Add("AlarmValue", (epm, bi) => bi.AlarmValue = TypeCast.ToInt(epm.Value));
            CoreModelToDbModelMap.Add("TimeDelay", (epm, bi) => bi.TimeDelay = TypeCast.ToInt(epm.Value));
            // EventEnable has no single column; UpdateEventEnable spreads the byte over ToOff,
            // ToFault and ToNormal.
            CoreModelToDbModelMap.Add("EventEnable", UpdateEventEnable);
            CoreModelToDbModelMap.Add("NotificationClass", (epm, bi) => bi.NotificationClass = TypeCast.ToInt(epm.Value));
            CoreModelToDbModelMap.Add("NotifyType", (epm, bi) => bi.NotifyType = TypeCast.ToInt(epm.Value));
            // PointTestHistory sets nothing on the record; its handler writes point history
            // instead.
            CoreModelToDbModelMap.Add("PointTestHistory", new Action<EntityPropertyModel, DbModelBinaryInput>(UpdatePointTestHistory));
        }
        internal void UpdatePointTestHistory(EntityPropertyModel entityPropertyModel, DbModelBinaryInput binaryInput)
        {
            // Wraps the single incoming property in a point entity keyed by the record's
            // DataPointId, the shape UpdatePointHistory takes.
            CoreModelPointEntityModel pointEntityModel = new CoreModelPointEntityModel
            {
                PointEntityCommonData = new CoreModelPointEntityCommon
                {
                    PointId = binaryInput.DataPointId
                },
                ListOfPropertyDetailsModel = new List<EntityPropertyModel>()
                                        {entityPropertyModel}
            };
            // Stays None when the value is null or not a PointTestRecord; otherwise the record's
            // own checkout type selects which existing history is loaded.
            CheckoutType checkoutType = CheckoutType.None;
            var checkoutUnit = entityPropertyModel.Value;
            if (checkoutUnit != null && checkoutUnit is PointTestRecord)
            {
                checkoutType = (checkoutUnit as PointTestRecord).CheckoutType;
            }
            // Runs the whole read path for the same point only to get its current test history for
            // that checkout type, which is passed to UpdatePointHistory with the new entry.
            var checkoutProperties = GetPointCheckoutProperties(binaryInput.DataPointId, checkoutType);
            UpdatePointHistory(pointEntityModel, checkoutProperties.PointTestHistory);
        }

        internal void UpdateEventEnable(EntityPropertyModel epm, DbModelBinaryInput binaryInput)
        {
            // Converts the value to a byte, expands it to a bool array and copies positions 5, 6
            // and 7 into ToOff, ToFault and ToNormal; all other positions are ignored.
            // MapEventEnable uses the same positions in the other direction.
            bool[] eventEnableArray = TypeCast.ByteToBoolArray(TypeCast.ToByte(epm.Value));
            binaryInput.ToOff = TypeCast.ToInt(eventEnableArray[5]);
            binaryInput.ToFault = TypeCast.ToInt(eventEnableArray[6]);
            binaryInput.ToNormal = TypeCast.ToInt(eventEnableArray[7]);
        }

        public CoreModelBiPointCheckoutCoreModel GetPointCheckoutProperties(int pointId, CheckoutType checkoutType)
        {
            // A missing record is replaced by a new empty one, so mapping still yields a model
            // with default values.
            DbModelBinaryInput binaryInput = GetSpecificPointData(pointId);
            if (binaryInput == null)
                binaryInput = new DbModelBinaryInput();

            CoreModelBiPointCheckoutCoreModel biPointCheckoutCoreModel = ObjectMapper.GetInstance()
                                                                            .Map<CoreModelBiPointCheckoutCoreModel, DbModelBinaryInput>(binaryInput);

            // History comes from the checkout history service, filtered by the requested checkout
            // type.
            biPointCheckoutCoreModel.PointTestHistory = base.PointCheckoutHistoryService.GetPointTestRecords(pointId, checkoutType);
            MapCompoundProperties(binaryInput, biPointCheckoutCoreModel);
            // Must run before the controller and plant steps, which read from the common point
            // model returned here.
            CoreModelDataPointCoreModel commonPointCoreModel = GetCommonPointDetails(pointId, biPointCheckoutCoreModel);

            GetControllerDetails(commonPointCoreModel, biPointCheckoutCoreModel);
            GetPlantDetails(commonPointCoreModel, biPointCheckoutCoreModel);
            // StateText comes from the common point model, not from the binary input record.
            biPointCheckoutCoreModel.StateText = commonPointCoreModel.StateText;

            return biPointCheckoutCoreModel;
        }

        /// <summary>
        /// Collects properties the object mapper cannot copy directly because they are stored
        /// across several columns; EventEnable is the only one here.
        /// </summary>
        private void MapCompoundProperties(DbModelBinaryInput binaryInput, CoreModelBiPointCheckoutCoreModel biPointCheckoutCoreModel)
        {
            MapEventEnable(binaryInput, biPointCheckoutCoreModel);
        }

        private static void MapEventEnable(DbModelBinaryInput biPoint, CoreModelBiPointCheckoutCoreModel biPointCheckoutCoreModel)
        {
            bool toOff = TypeCast.ToBool(biPoint.ToOff);
            bool toFault = TypeCast.ToBool(biPoint.ToFault);
            bool toNormal = TypeCast.ToBool(biPoint.ToNormal);

            // The first five positions are always false and positions 5 to 7 carry the flags. For
            // example, ToOff and ToNormal set with ToFault clear gives false five times, then
            // true, false, true.
            byte eventEnable = TypeCast.BoolArrayToByte(new[] { false, false, false, false, false,
                                                                                    toOff,
                                                                                    toFault,
                                                                                    toNormal });

            biPointCheckoutCoreModel.EventEnable = eventEnable;
        }
    }
}
