/*
 * Reads and writes checkout data for a binary output point, in the same way as the binary input
 * service but with two more output columns. GetPointCheckoutProperties loads the stored record,
 * maps it to the core model, then adds test history, the packed event-enable byte, and controller,
 * plant and state-text details. Writes go through the base class's CoreModelToDbModelMap, filled
 * in the constructor with one action per property name. Most actions cast the value onto one
 * column. EventEnable unpacks a byte into three flags, and PointTestHistory records history
 * instead of setting a column.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System;
using System.Collections.Generic;
using DbModelBinaryOutput = Honeywell.CpOpen.Tool.ICS.DAL.Models.BinaryOutput;
using CoreModelBoPointCheckoutCoreModel = Honeywell.CpOpen.Tool.ICS.Core.Model.BoPointCheckoutCoreModel;
using CoreModelDataPointCoreModel = Honeywell.CpOpen.Tool.ICS.Core.Model.DataPointCoreModel;
using CoreModelPointEntityCommon = Honeywell.CpOpen.Tool.ICS.Core.Model.PointEntityCommon;
using CoreModelPointEntityModel = Honeywell.CpOpen.Tool.ICS.Core.Model.PointEntityModel;
using Honeywell.CpOpen.Tool.ICS.Core;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public class BoPointCheckoutService : BasePointCheckoutService<DbModelBinaryOutput, CoreModelBoPointCheckoutCoreModel>, IPointCheckoutService<CoreModelBoPointCheckoutCoreModel>
    {
        public BoPointCheckoutService(IRepository<DbModelBinaryOutput> binaryOutputRepository
                                            , IDataPointService datapointService
                                            , IControllerService controllerService
                                            , IPlantService plantService
                                            , IPointHistoryService pointHistoryService
                                            , IHistoryReasonMapperService historyReasonService
                                            , IOpenProjectManager openProjectManager)
            : base(binaryOutputRepository, pointHistoryService, datapointService, controllerService, plantService, historyReasonService, openProjectManager)
        {
            // Fills the map at construction, so each instance has its handlers before any update
            // is made through it.
            FillMapper();
        }

        private void FillMapper()
        {
            // Each single-column property is converted with TypeCast.ToInt and assigned to the
            // matching field of the binary output record.
            CoreModelToDbModelMap.Add("Polarity", (epm, bo) => bo.Polarity = TypeCast.ToInt(epm.Value));
            // RelinquishDefault and SafetyPosition exist only for outputs and are handled like the
            // other integer columns.
            CoreModelToDbModelMap.Add("RelinquishDefault", (epm, bo) => bo.RelinquishDefault = TypeCast.ToInt(epm.Value));
            CoreModelToDbModelMap.Add("SafetyPosition", (epm, bo) => bo.SafetyPosition = TypeCast.ToInt(epm.Value));
            CoreModelToDbModelMap.Add("AlarmValue", (epm, bo) => bo.AlarmValue = TypeCast.ToInt(epm.Value));
            CoreModelToDbModelMap.Add("TimeDelay", (epm, bo) => bo.TimeDelay = TypeCast.ToInt(epm.Value));
            // EventEnable is split by UpdateEventEnable over ToOff, ToFault and ToNormal rather
            // than stored as one value.
            CoreModelToDbModelMap.Add("EventEnable", UpdateEventEnable);
            CoreModelToDbModelMap.Add("NotificationClass", (epm, bo) => bo.NotificationClass = TypeCast.ToInt(epm.Value));
            CoreModelToDbModelMap.Add("NotifyType", (epm, bo) => bo.NotifyType = TypeCast.ToInt(epm.Value));
            // PointTestHistory sets nothing on the record; its handler writes point history for
            // the record's point.
            CoreModelToDbModelMap.Add("PointTestHistory", new Action<EntityPropertyModel, DbModelBinaryOutput>(UpdatePointTestHistory));
        }
        internal void UpdatePointTestHistory(EntityPropertyModel entityPropertyModel, DbModelBinaryOutput binaryOutput)
        {
            // Wraps the single incoming property in a point entity keyed by the record's
            // DataPointId, which is the input UpdatePointHistory expects.
            CoreModelPointEntityModel pointEntityModel = new CoreModelPointEntityModel
            {
                PointEntityCommonData = new CoreModelPointEntityCommon
                {
                    PointId = binaryOutput.DataPointId
                },
                ListOfPropertyDetailsModel = new List<EntityPropertyModel>()
                                        {entityPropertyModel}
            };
            // Stays None when the value is null or not a PointTestRecord; otherwise the record's
            // checkout type decides which existing history is fetched.
            CheckoutType checkoutType = CheckoutType.None;
            var checkoutUnit = entityPropertyModel.Value;
            if (checkoutUnit != null && checkoutUnit is PointTestRecord)
            {
                checkoutType = (checkoutUnit as PointTestRecord).CheckoutType;
            }
            // Reuses the full read path for this point just to get the current test history of
            // that checkout type, then hands it to UpdatePointHistory with the new entry.
            var checkoutProperties = GetPointCheckoutProperties(binaryOutput.DataPointId, checkoutType);
            UpdatePointHistory(pointEntityModel, checkoutProperties.PointTestHistory);
        }

        internal void UpdateEventEnable(EntityPropertyModel epm, DbModelBinaryOutput binaryOutput)
        {
            // Converts the value to a byte, expands it to a bool array and copies positions 5, 6
            // and 7 into ToOff, ToFault and ToNormal; other positions are dropped. MapEventEnable
            // packs the same positions back.
            bool[] eventEnableArray = TypeCast.ByteToBoolArray(TypeCast.ToByte(epm.Value));
            binaryOutput.ToOff = TypeCast.ToInt(eventEnableArray[5]);
            binaryOutput.ToFault = TypeCast.ToInt(eventEnableArray[6]);
            binaryOutput.ToNormal = TypeCast.ToInt(eventEnableArray[7]);
        }

        public CoreModelBoPointCheckoutCoreModel GetPointCheckoutProperties(int pointId, CheckoutType checkoutType)
        {
            // When no record exists, a new empty one is used so the mapper still returns a model
            // with default values.
            DbModelBinaryOutput binaryOutput = GetSpecificPointData(pointId);
            if (binaryOutput == null)
                binaryOutput = new DbModelBinaryOutput();

            CoreModelBoPointCheckoutCoreModel boPointCheckoutCoreModel = ObjectMapper.GetInstance()
                                                                            .Map<CoreModelBoPointCheckoutCoreModel, DbModelBinaryOutput>(binaryOutput);

            // Test history is fetched separately from the checkout history service, limited to the
            // requested checkout type.
            boPointCheckoutCoreModel.PointTestHistory = base.PointCheckoutHistoryService.GetPointTestRecords(pointId, checkoutType);
            MapCompoundProperties(binaryOutput, boPointCheckoutCoreModel);
            // Has to come before the controller and plant steps, since both read the common point
            // model it returns.
            CoreModelDataPointCoreModel commonPointCoreModel = GetCommonPointDetails(pointId, boPointCheckoutCoreModel);

            GetControllerDetails(commonPointCoreModel, boPointCheckoutCoreModel);
            GetPlantDetails(commonPointCoreModel, boPointCheckoutCoreModel);
            // StateText is taken from the common point model rather than from the binary output
            // record.
            boPointCheckoutCoreModel.StateText = commonPointCoreModel.StateText;

            return boPointCheckoutCoreModel;
        }

        /// <summary>
        /// Groups properties that span several columns and so cannot be copied by the object
        /// mapper; only EventEnable is handled.
        /// </summary>
        private void MapCompoundProperties(DbModelBinaryOutput boPoint, CoreModelBoPointCheckoutCoreModel boPointCheckoutCoreModel)
        {
            MapEventEnable(boPoint, boPointCheckoutCoreModel);
        }

        private static void MapEventEnable(DbModelBinaryOutput boPoint, CoreModelBoPointCheckoutCoreModel boPointCheckoutCoreModel)
        {
            bool toOff = TypeCast.ToBool(boPoint.ToOff);
            bool toFault = TypeCast.ToBool(boPoint.ToFault);
            bool toNormal = TypeCast.ToBool(boPoint.ToNormal);

            // Positions 0 to 4 are fixed false and positions 5 to 7 hold the flags. For example,
            // only ToFault set gives false five times, then false, true, false.
            byte eventEnable = TypeCast.BoolArrayToByte(new[] { false, false, false, false, false,
                                                                                    toOff,
                                                                                    toFault,
                                                                                    toNormal });

            boPointCheckoutCoreModel.EventEnable = eventEnable;
        }
    }
}
