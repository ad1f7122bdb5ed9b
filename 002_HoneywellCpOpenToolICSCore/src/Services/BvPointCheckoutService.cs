/*
 * Reads and writes the checkout properties of a binary value point. The constructor registers
 * per-property handlers in the inherited CoreModelToDbModelMap, and each handler copies one
 * incoming EntityPropertyModel value onto a DataModel.BinaryValue row. GetPointCheckoutProperties
 * works the other way: it maps the row to a BvPointCheckoutCoreModel and adds test history, common
 * point, controller and plant details. EventEnable is a single byte in the core model but is
 * stored as three separate flags, so each direction has its own method for it.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    using Interfaces.Services;
    using Honeywell.CpOpen.Tool.ICS.Core;
    using Honeywell.CpOpen.Tool.ICS.Core.Model;
    using System.Collections.Generic;
    using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
    using DataModel = Honeywell.CpOpen.Tool.ICS.DAL.Models;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;

    /// <summary>
    /// Handles the core functionality for Binary Value point
    /// </summary>
    public class BvPointCheckoutService : BasePointCheckoutService<DataModel.BinaryValue, BvPointCheckoutCoreModel>,
                                              IPointCheckoutService<BvPointCheckoutCoreModel>
    {
        #region Constructor

        public BvPointCheckoutService(
                  IRepository<DataModel.BinaryValue> binaryValueRepository,
                  IDataPointService datapointService,
                  IControllerService controllerService,
                  IPlantService plantService,
                  IPointHistoryService pointHistoryService,
                  IHistoryReasonMapperService historyReasonService,
                  IOpenProjectManager openProjectManager)
            : base(binaryValueRepository, pointHistoryService, datapointService, controllerService, plantService, historyReasonService,openProjectManager)
        {
            // Runs in the constructor so every instance has its property handlers in place before
            // the base class can look them up by name.
            FillMapper();
        }
        #endregion

        #region Fill Mapper
        private void FillMapper()
        {
            // Keys are incoming property names. Plain numeric properties are converted with ToInt
            // and assigned directly, while EventEnable and PointTestHistory are handled by
            // dedicated methods.
            CoreModelToDbModelMap.Add("RelinquishDefault", (epm, ai) => { ai.RelinquishDefault = epm.Value.ToInt(); });
            CoreModelToDbModelMap.Add("AlarmValue", (epm, ai) => { ai.AlarmValue = epm.Value.ToInt(); });
            CoreModelToDbModelMap.Add("TimeDelay", (epm, ai) => { ai.TimeDelay = epm.Value.ToInt(); });
            CoreModelToDbModelMap.Add("EventEnable", UpdateEventEnable);
            CoreModelToDbModelMap.Add("NotificationClass", (epm, ai) => { ai.NotificationClass = epm.Value.ToInt(); });
            CoreModelToDbModelMap.Add("NotifyType", (epm, ai) => { ai.NotifyType = epm.Value.ToInt(); });
            CoreModelToDbModelMap.Add("PointTestHistory", UpdatePointTestHistory);
        }

        #endregion
        #region Update methods

        /// <summary>
        /// Handler for PointTestHistory. It wraps the single property in a PointEntityModel for
        /// this row's DataPointId and passes it to the base UpdatePointHistory, together with the
        /// history records already stored for the same checkout type.
        /// </summary>
        internal void UpdatePointTestHistory(EntityPropertyModel entityPropertyModel, DataModel.BinaryValue binaryValue)
        {
            PointEntityModel pointEntityModel = new PointEntityModel()
            {
                PointEntityCommonData = new PointEntityCommon()
                { PointId = binaryValue.DataPointId },
                ListOfPropertyDetailsModel = new List<EntityPropertyModel>()
                {
                    entityPropertyModel
                }
            };
            // Stays NA unless the value is a PointTestRecord, so any other value, including null,
            // loads the history stored for NA.
            CheckoutType checkoutType = CheckoutType.NA;

            object value = entityPropertyModel.Value;
            if (value != null && value is PointTestRecord)
            {
                checkoutType = ((value as PointTestRecord)).CheckoutType;
            }

            // The full point is reloaded here, but only model.PointTestHistory is used from it.
            BvPointCheckoutCoreModel model = GetPointCheckoutProperties(binaryValue.DataPointId, checkoutType);
            UpdatePointHistory(pointEntityModel, model.PointTestHistory);
        }

        /// <summary>
        /// Unpacks the EventEnable byte into a boolean array and stores elements 5, 6 and 7 as the
        /// integer columns ToOff, ToFault and ToNormal. The other five elements are not stored
        /// anywhere.
        /// </summary>
        internal void UpdateEventEnable(EntityPropertyModel epm, DataModel.BinaryValue binaryValue)
        {
            bool[] boolArray = epm.Value.ToByte().ByteToBoolArray();
            binaryValue.ToOff = boolArray[5].ToInt();
            binaryValue.ToFault = boolArray[6].ToInt();
            binaryValue.ToNormal = boolArray[7].ToInt();
        }
        #endregion
        /// <summary>
        /// Retrieves point checkout properties for specified point
        /// </summary>
        /// <param name="pointId">Point Id</param>
        /// <param name="checkoutType">Checkout type</param>
        /// <returns>BvPointCheckoutCoreModel</returns>
        public BvPointCheckoutCoreModel GetPointCheckoutProperties(int pointId, CheckoutType checkoutType)
        {
            DataModel.BinaryValue bvpointDb = GetSpecificPointData(pointId);

            // A missing row is replaced by an empty BinaryValue. The caller still gets a model
            // with default point values, plus history, common, controller and plant details looked
            // up by pointId.
            if (bvpointDb == null)
            {
                bvpointDb = new DataModel.BinaryValue(); 
            }
            BvPointCheckoutCoreModel bvPointCoreModel = ObjectMapper.GetInstance().Map<BvPointCheckoutCoreModel, DataModel.BinaryValue>(bvpointDb);

            bvPointCoreModel.PointTestHistory = PointCheckoutHistoryService.GetPointTestRecords(pointId, checkoutType);

            // Runs after the general mapping to fill EventEnable from the three separate flag
            // columns.
            MapCompoundProperties(bvpointDb, bvPointCoreModel);

            // The DataPointCoreModel returned here feeds the controller and plant lookups and the
            // StateText below, so this call has to come first.
            DataPointCoreModel dataPointCoreModel = GetCommonPointDetails(pointId, bvPointCoreModel);

            GetControllerDetails(dataPointCoreModel, bvPointCoreModel);

            GetPlantDetails(dataPointCoreModel, bvPointCoreModel);

            bvPointCoreModel.StateText = dataPointCoreModel.StateText;
            return bvPointCoreModel;
        }
        #region Private methods

        /// <summary>
        ///  Map Property which is compound.
        /// </summary>
        private void MapCompoundProperties(DataModel.BinaryValue bvPoint, BvPointCheckoutCoreModel bvPointCheckoutCoreModel)
        {
            MapEventEnable(bvPoint, bvPointCheckoutCoreModel);
        }

        /// <summary>
        /// Subtask for mapping Event Enable Property
        /// </summary>
        private static void MapEventEnable(DataModel.BinaryValue bvPoint, BvPointCheckoutCoreModel bvPointCheckoutCoreModel)
        {
            bool toOff = bvPoint.ToOff.ToBool();
            bool toFault = bvPoint.ToFault.ToBool();
            bool toNormal = bvPoint.ToNormal.ToBool();
            // Rebuilds the same eight-element layout that UpdateEventEnable reads: elements 5 to 7
            // carry the flags and the first five are always false. For example, ToOff 1, ToFault
            // 0, ToNormal 1 gives {false,false,false,false,false,true,false,true} before packing.
            byte eventEnable = new bool[] { false, false, false, false, false, toOff, toFault, toNormal }.BoolArrayToByte();
            bvPointCheckoutCoreModel.EventEnable = eventEnable;
        }
        #endregion
    }
}
