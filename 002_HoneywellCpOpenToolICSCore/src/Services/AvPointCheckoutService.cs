/*
 * Serves checkout data for analog value points by joining a stored AnalogValue row with its test
 * history, shared data point details, controller and plant details into a core model, and writes
 * edited properties back through a name-to-setter map. Limit and event enable flags live in
 * separate columns and are packed into bytes for the model, then unpacked at the same array
 * positions on write. A history edit reads the point's existing records through the read path for
 * the chosen checkout type, then passes both to the base history update. Only the engineering unit
 * is copied from the data point details.
 */
using System.Collections.Generic;
using Honeywell.CpOpen.Tool.ICS.Core;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CpOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public class AvPointCheckoutService : BasePointCheckoutService<AnalogValue, AvPointCheckoutCoreModel>, IPointCheckoutService<AvPointCheckoutCoreModel>
    {
        public AvPointCheckoutService(
            IRepository<AnalogValue> analogValueRepository,
            IDataPointService datapointService,
            IControllerService controllerService,
            IPlantService plantService,
            IPointHistoryService pointHistoryService,
            IHistoryReasonMapperService historyReasonService,
            IOpenProjectManager openProjectManager)
            : base(analogValueRepository, pointHistoryService,
            datapointService, controllerService, plantService, historyReasonService, openProjectManager)
        {
            // Filling the map in the constructor makes the analog value setters available for the
            // whole life of the instance.
            FillMapper();
        }

        private void FillMapper()
        {
            // The Cov key writes to the CovIncrement column, so callers must use Cov, not the
            // column name.
            CoreModelToDbModelMap.Add("Cov", (epm, av) => av.CovIncrement = epm.Value.ToFloat());
            CoreModelToDbModelMap.Add("TimeDelay", (epm, av) => av.TimeDelay = epm.Value.ToInt());
            CoreModelToDbModelMap.Add("Deadband", (epm, av) => av.Deadband = epm.Value.ToFloat());
            CoreModelToDbModelMap.Add("NotificationClass", (epm, av) => av.NotificationClass = epm.Value.ToInt());
            CoreModelToDbModelMap.Add("NotifyType", (epm, av) => av.NotifyType = epm.Value.ToInt());
            CoreModelToDbModelMap.Add("RelinquishDefault", (epm, av) => av.RelinquishDefault = epm.Value.ToFloat());
            // These two keys carry packed bytes, so each needs a method that splits the byte into
            // separate flag columns.
            CoreModelToDbModelMap.Add("LimitEnable", UpdateLimitEnable);
            CoreModelToDbModelMap.Add("EventEnable", UpdateEventEnable);
            CoreModelToDbModelMap.Add("HighLimit", (epm, av) => av.HighLimit = epm.Value.ToFloat());
            CoreModelToDbModelMap.Add("LowLimit", (epm, av) => av.LowLimit = epm.Value.ToFloat());
            // PointTestHistory goes to the history service, not to a column of the row.
            CoreModelToDbModelMap.Add("PointTestHistory", UpdatePointTestHistory);
        }

        internal void UpdatePointTestHistory(EntityPropertyModel entityPropertyModel, AnalogValue analogValue)
        {
            // The edited property is wrapped alone in an entity keyed by the row's data point id.
            var pointEntityCoreModel = new PointEntityModel
            {
                PointEntityCommonData = new PointEntityCommon
                {
                    PointId = analogValue.DataPointId
                },
                ListOfPropertyDetailsModel = new List<EntityPropertyModel> { entityPropertyModel }
            };

            // A value that is not a PointTestRecord, including null, leaves Level2 as the checkout
            // type used for the lookup.
            CheckoutType checkoutType = CheckoutType.Level2;

            var entityPropertyValue = entityPropertyModel.Value;

            if (entityPropertyValue != null && entityPropertyValue is PointTestRecord)
            {
                checkoutType = (entityPropertyModel.Value as PointTestRecord).CheckoutType;
            }

            // Rebuilding the full model is how the current history is fetched; only its
            // PointTestHistory is used here.
            var avPointCheckoutCoreModel = GetPointCheckoutProperties(analogValue.DataPointId, checkoutType);

            UpdatePointHistory(pointEntityCoreModel, avPointCheckoutCoreModel.PointTestHistory);
        }

        internal void UpdateLimitEnable(EntityPropertyModel epm, AnalogValue analogValue)
        {
            var byteValue = epm.Value.ToByte();

            // Only positions 6 and 7 of the unpacked array are read; other bits in the byte have
            // no effect.
            var result = TypeCast.ByteToBoolArray(byteValue);

            analogValue.LowLimitEnable = TypeCast.ToInt(result[6]);
            analogValue.HighLimitEnable = TypeCast.ToInt(result[7]);
        }

        internal void UpdateEventEnable(EntityPropertyModel epm, AnalogValue analogValue)
        {
            var byteValue = epm.Value.ToByte();

            var result = TypeCast.ByteToBoolArray(byteValue);

            // Positions 5, 6 and 7 are the ones MapEventEnable packs, so a read followed by a
            // write restores the same three flags.
            analogValue.ToOff = TypeCast.ToInt(result[5]);
            analogValue.ToFault = TypeCast.ToInt(result[6]);
            analogValue.ToNormal = TypeCast.ToInt(result[7]);
        }

        public AvPointCheckoutCoreModel GetPointCheckoutProperties(int pointId, CheckoutType checkoutType)
        {
            // Null means no stored row; a new AnalogValue is used so the mapper still yields a
            // model with default fields.
            var analogValue = GetSpecificPointData(pointId);

            if (analogValue == null)
            {
                analogValue = new AnalogValue();
            }

            var avPointCheckoutCoreModel = ObjectMapper.GetInstance().Map<AvPointCheckoutCoreModel, AnalogValue>(analogValue);

            // The checkout type filters which test records come back for this point.
            avPointCheckoutCoreModel.PointTestHistory = PointCheckoutHistoryService.GetPointTestRecords(pointId, checkoutType);

            // Must follow the mapper, which does not build the packed enable bytes from the
            // separate flag columns.
            MapCompoundProperties(analogValue, avPointCheckoutCoreModel);

            // The shared details are loaded before the controller and plant lookups, which both
            // take this result.
            DataPointCoreModel dataPointCoreModel = GetCommonPointDetails(pointId, avPointCheckoutCoreModel);

            GetControllerDetails(dataPointCoreModel, avPointCheckoutCoreModel);

            GetPlantDetails(dataPointCoreModel, avPointCheckoutCoreModel);

            avPointCheckoutCoreModel.EngineeringUnit = dataPointCoreModel.EngineeringUnit;

            return avPointCheckoutCoreModel;
        }

        private void MapCompoundProperties(AnalogValue avPoint, AvPointCheckoutCoreModel avPointCheckoutCoreModel)
        {
            MapLimitEnable(avPoint, avPointCheckoutCoreModel);

            MapEventEnable(avPoint, avPointCheckoutCoreModel);
        }

        private static void MapEventEnable(AnalogValue aiPoint, AvPointCheckoutCoreModel avPointCheckoutCoreModel)
        {
            bool toOffBit = TypeCast.ToBool(aiPoint.ToOff);
            bool toFaultBit = TypeCast.ToBool(aiPoint.ToFault);
            bool toNormalBit = TypeCast.ToBool(aiPoint.ToNormal);

            // Positions 0 to 4 stay false; positions 5 to 7 hold to-off, to-fault and to-normal in
            // that order.
            var result = new bool[] { false, false, false, false, false, toOffBit, toFaultBit, toNormalBit };

            var byteValue = TypeCast.BoolArrayToByte(result);

            avPointCheckoutCoreModel.EventEnable = byteValue;
        }

        private static void MapLimitEnable(AnalogValue aiPoint, AvPointCheckoutCoreModel avPointCheckoutCoreModel)
        {
            bool lowLimitEnabled = TypeCast.ToBool(aiPoint.LowLimitEnable);
            bool highLimitEnabled = TypeCast.ToBool(aiPoint.HighLimitEnable);

            // Low limit sits at position 6 and high limit at 7, mirroring UpdateLimitEnable.
            var result = new bool[] { false, false, false, false, false, false, lowLimitEnabled, highLimitEnabled };

            var byteValue = TypeCast.BoolArrayToByte(result);

            avPointCheckoutCoreModel.LimitEnable = byteValue;
        }
    }
}
