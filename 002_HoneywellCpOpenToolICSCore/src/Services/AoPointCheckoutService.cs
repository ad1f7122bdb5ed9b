/*
 * Serves checkout data for analog output points by combining a stored point row, its test history,
 * shared data point details, controller and plant details into one core model, and writes edited
 * properties back onto the row. Each setter in the property-name map converts an incoming value
 * and assigns it to an AnalogOutput field. The two enable flag groups are packed into bytes when
 * read and unpacked when written, using the same array positions both ways. A history edit first
 * reads the point's existing test records through the read path, then hands both old and new to
 * the base history update.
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
    public class AoPointCheckoutService : BasePointCheckoutService<AnalogOutput, AoPointCheckoutCoreModel>, IPointCheckoutService<AoPointCheckoutCoreModel>
    {
        public AoPointCheckoutService(
            IRepository<AnalogOutput> analogOutputRepository,
            IDataPointService datapointService,
            IControllerService controllerService,
            IPlantService plantService,
            IPointHistoryService pointHistoryService,
            IHistoryReasonMapperService historyReasonService,
            IOpenProjectManager openProjectManager)

            : base(analogOutputRepository, pointHistoryService,
             datapointService, controllerService, plantService,
            historyReasonService, openProjectManager)
        {            
            // Registers the setters once per instance, so the map holds every analog output
            // property name this service can write.
            FillAoCoreModelToAoDbModel();
        }

        public AoPointCheckoutCoreModel GetPointCheckoutProperties(int pointId, CheckoutType checkoutType)
        {
            // A missing point does not stop the read; a blank AnalogOutput is used, so the model
            // carries default field values.
            var aoPoint = GetSpecificPointData(pointId);

            if (aoPoint == null)
            {
                aoPoint = new AnalogOutput();
            }

            var aoPointCheckoutCoreModel = ObjectMapper.GetInstance().Map<AoPointCheckoutCoreModel, AnalogOutput>(aoPoint);

            // History is filtered by the requested checkout type, so a Level2 request returns only
            // Level2 records for this point.
            aoPointCheckoutCoreModel.PointTestHistory = PointCheckoutHistoryService.GetPointTestRecords(pointId, checkoutType);
         
            // Runs after the mapper because the mapper fills only plain fields, and the packed
            // enable bytes are built here from separate columns.
            MapCompoundProperties(aoPoint, aoPointCheckoutCoreModel);

            // This result is needed by the controller and plant lookups that follow, so it must be
            // fetched first.
            DataPointCoreModel dataPointCoreModel = GetCommonPointDetails(pointId, aoPointCheckoutCoreModel);

            GetControllerDetails(dataPointCoreModel, aoPointCheckoutCoreModel);

            GetPlantDetails(dataPointCoreModel, aoPointCheckoutCoreModel);

            // Unit, device type and characteristics come from the shared data point record, not
            // from the analog output row.
            aoPointCheckoutCoreModel.EngineeringUnit = dataPointCoreModel.EngineeringUnit;

            aoPointCheckoutCoreModel.DeviceType = dataPointCoreModel.DeviceType;

            aoPointCheckoutCoreModel.Characteristics = dataPointCoreModel.Characteristics;

            return aoPointCheckoutCoreModel;
        }

        private void FillAoCoreModelToAoDbModel()
        {
            CoreModelToDbModelMap.Add("RelinquishDefault", (epm, ao) => ao.RelinquishDefault = epm.Value.ToFloat());
            CoreModelToDbModelMap.Add("SafetyPosition", (epm, ao) => ao.SafetyPosition = epm.Value.ToInt());
            CoreModelToDbModelMap.Add("OpenRunTime", (epm, ao) => ao.OpenRunTime = epm.Value.ToInt());
            CoreModelToDbModelMap.Add("CloseRunTime", (epm, ao) => ao.CloseRunTime = epm.Value.ToInt());
            // The incoming key is Cov, but the value is stored in the CovIncrement column.
            CoreModelToDbModelMap.Add("Cov", (epm, ao) => ao.CovIncrement = epm.Value.ToFloat());
            CoreModelToDbModelMap.Add("TimeDelay", (epm, ao) => ao.TimeDelay = epm.Value.ToInt());
            CoreModelToDbModelMap.Add("Deadband", (epm, ao) => ao.Deadband = epm.Value.ToFloat());
            CoreModelToDbModelMap.Add("HighLimit", (epm, ao) => ao.HighLimit = epm.Value.ToFloat());
            CoreModelToDbModelMap.Add("LowLimit", (epm, ao) => ao.LowLimit = epm.Value.ToFloat());
            CoreModelToDbModelMap.Add("NotificationClass", (epm, ao) => ao.NotificationClass = epm.Value.ToInt());
            CoreModelToDbModelMap.Add("NotifyType", (epm, ao) => ao.NotifyType = epm.Value.ToInt());
            // The byte-valued enable properties need unpacking into separate columns, so they use
            // methods instead of one-line setters.
            CoreModelToDbModelMap.Add("LimitEnable", UpdateLimitEnable);
            CoreModelToDbModelMap.Add("EventEnable", UpdateEventEnable);
            // History is not a column of the row; its handler routes the value to the history
            // service instead.
            CoreModelToDbModelMap.Add("PointTestHistory", UpdatePointTestHistory);
        }

        private void MapCompoundProperties(AnalogOutput aiPoint, AoPointCheckoutCoreModel aiPointCheckoutCoreModel)
        {
            MapLimitEnable(aiPoint, aiPointCheckoutCoreModel);

            MapEventEnable(aiPoint, aiPointCheckoutCoreModel);
        }

        private static void MapEventEnable(AnalogOutput aiPoint, AoPointCheckoutCoreModel aiPointCheckoutCoreModel)
        {
            bool toOffBit = TypeCast.ToBool(aiPoint.ToOff);
            bool toFaultBit = TypeCast.ToBool(aiPoint.ToFault);
            bool toNormalBit = TypeCast.ToBool(aiPoint.ToNormal);

            // Positions 0 to 4 are always false; only positions 5, 6 and 7 hold to-off, to-fault
            // and to-normal, matching the indices UpdateEventEnable reads.
            var result = new bool[] { false, false, false, false, false, toOffBit, toFaultBit, toNormalBit };

            var byteValue = TypeCast.BoolArrayToByte(result);

            aiPointCheckoutCoreModel.EventEnable = byteValue;
        }

        private static void MapLimitEnable(AnalogOutput aiPoint, AoPointCheckoutCoreModel aiPointCheckoutCoreModel)
        {
            bool lowLimitEnabled = TypeCast.ToBool(aiPoint.LowLimitEnable);
            bool highLimitEnabled = TypeCast.ToBool(aiPoint.HighLimitEnable);

            // Only positions 6 and 7 carry low and high limit flags; UpdateLimitEnable reads the
            // same two positions back.
            var result = new bool[] { false, false, false, false, false, false, lowLimitEnabled, highLimitEnabled };

            var byteValue = TypeCast.BoolArrayToByte(result);

            aiPointCheckoutCoreModel.LimitEnable = byteValue;
        }

        internal void UpdateEventEnable(EntityPropertyModel epm, AnalogOutput ao)
        {
            // Bits outside the used positions in the incoming byte are ignored when unpacking.
            var byteValue = epm.Value.ToByte();

            var result = TypeCast.ByteToBoolArray(byteValue);

            ao.ToOff = TypeCast.ToInt(result[5]);
            ao.ToFault = TypeCast.ToInt(result[6]);
            ao.ToNormal = TypeCast.ToInt(result[7]);
        }

        internal void UpdateLimitEnable(EntityPropertyModel epm, AnalogOutput ao)
        {
            var byteValue = epm.Value.ToByte();

            var result = TypeCast.ByteToBoolArray(byteValue);

            // Position 6 maps to low and 7 to high, the same order MapLimitEnable used when
            // packing.
            ao.LowLimitEnable = TypeCast.ToInt(result[6]);
            ao.HighLimitEnable = TypeCast.ToInt(result[7]);
        }

        internal void UpdatePointTestHistory(EntityPropertyModel entityPropertyModel, AnalogOutput ao)
        {
            // Wraps the single edited property in an entity keyed by the row's data point id, the
            // shape the history update expects.
            var pointEntityCoreModel = new PointEntityModel
            {
                PointEntityCommonData = new PointEntityCommon
                {
                    PointId = ao.DataPointId
                },
                ListOfPropertyDetailsModel = new List<EntityPropertyModel> { entityPropertyModel }
            };

            // Level2 is the fallback when the value is not a PointTestRecord; the is check also
            // rejects null.
            CheckoutType checkoutType = CheckoutType.Level2;

            var entityPropertyValue = entityPropertyModel.Value;

            if (entityPropertyValue != null && entityPropertyValue is PointTestRecord)
            {
                checkoutType = (entityPropertyModel.Value as PointTestRecord).CheckoutType;
            }

            // Reads the current stored history for the same point and checkout type so the update
            // has the existing records to work against.
            var aoPointCheckoutCoreModel = GetPointCheckoutProperties(ao.DataPointId, checkoutType);

            UpdatePointHistory(pointEntityCoreModel, aoPointCheckoutCoreModel.PointTestHistory);
        }
    }
}
