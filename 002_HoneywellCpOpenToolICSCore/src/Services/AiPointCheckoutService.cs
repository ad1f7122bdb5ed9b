/*
 * Builds the checkout view of an analog input point and writes edited checkout values back onto
 * the analog input database entity. GetPointCheckoutProperties loads the stored point, falling
 * back to an empty one, and maps it into the core model. It then adds test history for the
 * requested checkout type, the packed limit and event bytes, and data point details: controller,
 * plant, engineering unit, device type and characteristics. For saving, the constructor fills the
 * base class's CoreModelToDbModelMap with one action per property name. Each action converts the
 * incoming value and assigns it to an AnalogInput field. Limit and event bytes are unpacked bit by
 * bit, and test history changes go through the base history update.
 */
#region Library References
using System;
using System.Collections.Generic;
using Honeywell.CpOpen.Tool.ICS.Core;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CpOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
#endregion

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public class AiPointCheckoutService : BasePointCheckoutService<AnalogInput, AiPointCheckoutCoreModel>, IPointCheckoutService<AiPointCheckoutCoreModel>
    {
        #region Constructor
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="specificPointRepository"></param>
        /// <param name="datapointService"></param>
        /// <param name="controllerService"></param>
        /// <param name="plantService"></param>
        /// <param name="pointHistoryService"></param>
        /// <param name="historyReasonService"></param>
        /// <param name="openProjectManager"></param>
        public AiPointCheckoutService(DAL.Interfaces.IRepository<AnalogInput> specificPointRepository,
                                      IDataPointService datapointService,
                                      IControllerService controllerService,
                                      IPlantService plantService,
                                      IPointHistoryService pointHistoryService,
                                      IHistoryReasonMapperService historyReasonService,
                                      IOpenProjectManager openProjectManager)
            : base(specificPointRepository,pointHistoryService,datapointService,controllerService,plantService,historyReasonService,openProjectManager)
        {
            // Adds the write-back actions to the map inherited from the base class. This runs
            // after the base constructor, so every instance carries these entries.
            FillCoreModelToDbModelMapper();
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Method to get point checkout properties.
        /// </summary>
        /// <param name="pointId"></param>
        /// <param name="checkoutType"></param>
        /// <returns></returns>
        public AiPointCheckoutCoreModel GetPointCheckoutProperties(int pointId, CheckoutType checkoutType)
        {
            // Loads the stored analog input through the base class. A missing point is handled
            // just below.
            AnalogInput aiPoint = GetSpecificPointData(pointId);

            if (aiPoint == null)
            {
                // With an empty analog input the method still returns a model, filled with
                // defaults, instead of null.
                aiPoint = new AnalogInput();               
            }            

            // Copies matching entity properties into a new core model. The bit-packed properties
            // are set later by MapCompoundProperties.
            AiPointCheckoutCoreModel aiPointCheckoutCoreModel = ObjectMapper.GetInstance().Map<AiPointCheckoutCoreModel, AnalogInput>(aiPoint);                             
            // History is looked up for this point and limited to the requested checkout type.
            aiPointCheckoutCoreModel.PointTestHistory = PointCheckoutHistoryService.GetPointTestRecords(pointId, checkoutType);
            MapCompoundProperties(aiPoint, aiPointCheckoutCoreModel);            
            // This data point model feeds the controller and plant lookups and the three fields
            // copied below.
            var dataPointCoreModel = GetCommonPointDetails(pointId, aiPointCheckoutCoreModel);             
            GetControllerDetails(dataPointCoreModel, aiPointCheckoutCoreModel);             
            GetPlantDetails(dataPointCoreModel, aiPointCheckoutCoreModel);                          
            aiPointCheckoutCoreModel.EngineeringUnit = dataPointCoreModel.EngineeringUnit;
            aiPointCheckoutCoreModel.DeviceType = dataPointCoreModel.DeviceType;
            // The core model property is spelled Characterstics, while the data point property is
            // Characteristics.
            aiPointCheckoutCoreModel.Characterstics = dataPointCoreModel.Characteristics;

            return aiPointCheckoutCoreModel;
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// This method is used to fill entity property to Db model map.
        /// </summary>
        private void FillCoreModelToDbModelMapper()
        {
            // Several keys differ from the entity field they write. RecordedValue goes to
            // RecordTestValue, Offset to SensorOffset and Cov to CovIncrement.
            CoreModelToDbModelMap.Add("RecordedValue", new System.Action<EntityPropertyModel, AnalogInput>((epm, ai) =>
                                                            { ai.RecordTestValue = epm.Value.ToFloat(); }));

            CoreModelToDbModelMap.Add("Offset", new System.Action<EntityPropertyModel, AnalogInput>((epm, ai) =>
                                                            { ai.SensorOffset = epm.Value.ToFloat(); }));

            CoreModelToDbModelMap.Add("Cov", new System.Action<EntityPropertyModel, AnalogInput>((epm, ai) =>
                                                            { ai.CovIncrement = epm.Value.ToFloat(); }));

            CoreModelToDbModelMap.Add("TimeDelay", new System.Action<EntityPropertyModel, AnalogInput>((epm, ai) =>
                                                            { ai.TimeDelay = epm.Value.ToInt(); }));

            CoreModelToDbModelMap.Add("Deadband", new System.Action<EntityPropertyModel, AnalogInput>((epm, ai) =>
                                                            { ai.Deadband = epm.Value.ToFloat(); }));

            CoreModelToDbModelMap.Add("HighLimit", new System.Action<EntityPropertyModel, AnalogInput>((epm, ai) =>
                                                            { ai.HighLimit = epm.Value.ToFloat(); }));

            CoreModelToDbModelMap.Add("LowLimit", new System.Action<EntityPropertyModel, AnalogInput>((epm, ai) =>
                                                            { ai.LowLimit = epm.Value.ToFloat(); }));

            CoreModelToDbModelMap.Add("NotificationClass", new System.Action<EntityPropertyModel, AnalogInput>((epm, ai) =>
                                                            { ai.NotificationClass = epm.Value.ToInt(); }));

            CoreModelToDbModelMap.Add("NotifyType", new System.Action<EntityPropertyModel, AnalogInput>((epm, ai) =>
                                                            { ai.NotifyType = epm.Value.ToInt(); }));

            // These two properties arrive as packed bytes and are split into separate int flags by
            // the methods below.
            CoreModelToDbModelMap.Add("LimitEnable", new System.Action<EntityPropertyModel, AnalogInput>(UpdateLimitEnable));
            CoreModelToDbModelMap.Add("EventEnable", new System.Action<EntityPropertyModel, AnalogInput>(UpdateEventEnable));

            // History edits are not stored on the entity itself; they are routed through
            // UpdatePointTestHistory.
            CoreModelToDbModelMap.Add("PointTestHistory", new System.Action<EntityPropertyModel, AnalogInput>(UpdatePointTestHistory));            
        }

        /// <summary>
        /// Reverses MapEventEnable. Positions 5, 6 and 7 of the unpacked byte become ToOff, ToFault
        /// and ToNormal, and positions 0 to 4 are ignored.
        /// </summary>
        internal void UpdateEventEnable(EntityPropertyModel epm, AnalogInput ai)
        {
            var eventenable = epm.Value.ToByte().ByteToBoolArray();
            ai.ToOff = eventenable[5].ToInt();
            ai.ToFault = eventenable[6].ToInt();
            ai.ToNormal = eventenable[7].ToInt();
        }

        /// <summary>
        /// Reverses MapLimitEnable. Only positions 6 (low) and 7 (high) are kept from the incoming
        /// byte.
        /// </summary>
        internal void UpdateLimitEnable(EntityPropertyModel epm, AnalogInput ai)
        {
            var limitenable = epm.Value.ToByte().ByteToBoolArray();
            ai.LowLimitEnable = limitenable[6].ToInt();
            ai.HighLimitEnable = limitenable[7].ToInt();
        }

        /// <summary>
        /// Wraps the single incoming property in a point model for this analog input's id. That
        /// model and the history currently stored are then passed to the base history update.
        /// </summary>
        internal void UpdatePointTestHistory(EntityPropertyModel entityPropertyModel, AnalogInput analogInput)
        {            
            var pointDetailsModel = new PointEntityModel()
            {
                PointEntityCommonData = new PointEntityCommon { PointId = analogInput.DataPointId },
                ListOfPropertyDetailsModel = new List<EntityPropertyModel> { entityPropertyModel }
            };
            // FullCheckout applies unless the incoming value is a PointTestRecord carrying its own
            // checkout type.
            CheckoutType checkoutType = CheckoutType.FullCheckout;
            var value = entityPropertyModel.Value;
            if (value != null && (value is PointTestRecord))
            {
                checkoutType = (value as PointTestRecord).CheckoutType;
            }

            // Rebuilds the checkout view only to read the existing test history for that checkout
            // type.
            var aiPointCheckoutCoreModel = GetPointCheckoutProperties(analogInput.DataPointId, checkoutType);
          
            UpdatePointHistory(pointDetailsModel, aiPointCheckoutCoreModel.PointTestHistory);            
        }
       
        /// <summary>
        /// Mapper for Compount Properties
        /// </summary>
        /// <param name="aiPoint"></param>
        /// <param name="aiPointCheckoutCoreModel"></param>
        private void MapCompoundProperties(AnalogInput aiPoint, AiPointCheckoutCoreModel aiPointCheckoutCoreModel)
        {                        
            MapLimitEnable(aiPoint, aiPointCheckoutCoreModel);
            MapEventEnable(aiPoint, aiPointCheckoutCoreModel);
        }

        /// <summary>
        /// Packs to-offnormal, to-fault and to-normal into positions 5, 6 and 7 of an eight-flag
        /// array, then into one byte. UpdateEventEnable reads the same positions back.
        /// </summary>
        private static void MapEventEnable(AnalogInput aiPoint, AiPointCheckoutCoreModel aiPointCheckoutCoreModel)
        {
            bool toOffNormal = aiPoint.ToOff.ToBool();
            bool toFault = aiPoint.ToFault.ToBool();
            bool toNormal = aiPoint.ToNormal.ToBool();
            var eventEnable = new bool[] { false, false, false, false, false, toOffNormal, toFault, toNormal };
            byte byteEventEnable = eventEnable.BoolArrayToByte();
            aiPointCheckoutCoreModel.EventEnable = byteEventEnable;
        }

        /// <summary>
        /// Map LimitEnable.
        /// </summary>
        /// <param name="aiPoint"></param>
        /// <param name="aiPointCheckoutCoreModel"></param>
        private static void MapLimitEnable(AnalogInput aiPoint, AiPointCheckoutCoreModel aiPointCheckoutCoreModel)
        {
            // Stored ints are turned into flags. For example, LowLimitEnable 1 and HighLimitEnable
            // 0 give an array where only position 6 is true.
            bool lowLimitEnable = aiPoint.LowLimitEnable.ToBool();
            bool highLimitEnable = aiPoint.HighLimitEnable.ToBool();
            // Positions 6 and 7 hold low and high, matching the positions UpdateLimitEnable reads
            // back; positions 0 to 5 are always false.
            var limitEnable = new bool[] { false, false, false, false, false, false, lowLimitEnable, highLimitEnable };
            byte byteLimitEnable = limitEnable.BoolArrayToByte();
            aiPointCheckoutCoreModel.LimitEnable = byteLimitEnable;
        }

        #endregion
    }
}
