/*
 * Builds the checkout view of an accumulator point and writes edited checkout values back onto the
 * accumulator database entity. Reading starts at GetPointCheckoutProperties. It loads the stored
 * accumulator and copies it into the core model. It then fills in test history, the packed limit
 * and event bit bytes, the prescale text, and the shared point, controller and plant details.
 * Writing goes through the base class's CoreModelToDbModelMap, which the constructor fills with
 * one action per property name. Each action converts an incoming EntityPropertyModel value into a
 * field of the given Accumulator. The PointTestHistory action re-reads this service's own checkout
 * view to get the current history.
 */
#region Library References
using Honeywell.CpOpen.Tool.ICS.Core;
using Honeywell.CpOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System;
using System.Collections.Generic;

#endregion

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public class AccPointCheckoutService : BasePointCheckoutService<Accumulator, AccPointCheckoutCoreModel>, IPointCheckoutService<AccPointCheckoutCoreModel>
    {
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="accumulatorRepository"></param>
        /// <param name="datapointService"></param>
        /// <param name="controllerService"></param>
        /// <param name="plantService"></param>
        /// <param name="pointHistoryService"></param>
        /// <param name="historyReasonService"></param>
        /// <param name="openProjectManager"></param>
        public AccPointCheckoutService(DAL.Interfaces.IRepository<Accumulator> accumulatorRepository,
                                       IDataPointService datapointService,
                                       IControllerService controllerService,
                                       IPlantService plantService,
                                       IPointHistoryService pointHistoryService,
                                       IHistoryReasonMapperService historyReasonService,
                                       IOpenProjectManager openProjectManager)
            : base(accumulatorRepository,pointHistoryService,datapointService,controllerService,plantService,historyReasonService,openProjectManager)
        {
            // Registers the write-back actions on the map inherited from the base class. The base
            // constructor has already run by this point, so every instance of this service starts
            // with these entries.
            FillAccCoreModelToAccDbModel();
        }
        #region Mappers

       /// <summary>
       /// This method is used to map compound proeprties.
       /// </summary>
       /// <param name="accPoint"></param>
       /// <param name="accPointCheckoutCoreModel"></param>
        private void MapCompoundProperties(Accumulator accPoint, AccPointCheckoutCoreModel accPointCheckoutCoreModel)
        {
            // Fills the three core model properties that have no one-to-one field on the entity:
            // the limit byte, the event byte and the prescale text.
            MapLimitEnable(accPoint, accPointCheckoutCoreModel);
            MapEventEnable(accPoint, accPointCheckoutCoreModel);
            MapPreScale(accPoint, accPointCheckoutCoreModel);                   
        }

        /// <summary>
        /// This method is used to map prescale value.
        /// </summary>
        /// <param name="accPoint"></param>
        /// <param name="accPointCheckoutCoreModel"></param>
        private void MapPreScale(Accumulator accPoint, AccPointCheckoutCoreModel accPointCheckoutCoreModel)
        {
            // Reads the accumulator from the repository a second time, by DataPointId. If the
            // caller substituted an empty Accumulator, this lookup uses that object's default id.
            var accPointDetail = Repository.Get(accPoint.DataPointId);

            // When nothing is found, an empty accumulator supplies default PreScale and
            // PreScaleDivider values, so the text is still produced.
            if (accPointDetail == null)
            {
                accPointDetail = new Accumulator();
            }

            // Combines the two stored numbers into one display string. For example, PreScale 5 and
            // divider 2 give "(5,2)".
            accPointCheckoutCoreModel.PreScale = String.Format("({0},{1})", accPointDetail.PreScale, accPointDetail.PreScaleDivider);
        }

        /// <summary>
        /// This method is used to map limit enable bits.
        /// </summary>
        /// <param name="accPoint"></param>
        /// <param name="accPointCheckoutCoreModel"></param>
        private void MapLimitEnable(Accumulator accPoint, AccPointCheckoutCoreModel accPointCheckoutCoreModel)
        {
            bool lowLimitEnable = accPoint.LowLimitEnable.ToBool();
            bool highLimitEnable = accPoint.HighLimitEnable.ToBool();
            // Low limit goes at position 6 and high limit at position 7; positions 0 to 5 stay
            // false. UpdateLimitEnable reads positions 6 and 7 back, so both directions depend on
            // the same layout.
            var limitEnable = new bool[] { false, false, false, false, false, false, lowLimitEnable, highLimitEnable };
            byte byteLimitEnable = limitEnable.BoolArrayToByte();
            accPointCheckoutCoreModel.LimitEnable = byteLimitEnable;
        }
        /// <summary>
        /// This method is used to map event enable bits.
        /// </summary>
        /// <param name="accPoint"></param>
        /// <param name="accPointCheckoutCoreModel"></param>
        private void MapEventEnable(Accumulator accPoint, AccPointCheckoutCoreModel accPointCheckoutCoreModel)
        {
            bool toOffNormal = accPoint.ToOff.ToBool();
            bool toFault = accPoint.ToFault.ToBool();
            bool toNormal = accPoint.ToNormal.ToBool();
            // Positions 5, 6 and 7 carry to-offnormal, to-fault and to-normal; positions 0 to 4
            // stay false. For example, with only ToFault set, only position 6 is true before the
            // array is packed into a byte.
            var eventEnable = new bool[] { false, false, false, false, false, toOffNormal, toFault, toNormal };
            byte byteEventEnable = eventEnable.BoolArrayToByte();
            accPointCheckoutCoreModel.EventEnable = byteEventEnable;          
        }
        #endregion
        #endregion                       

        /// <summary>
        /// Method to get point checkout properties.
        /// </summary>
        /// <param name="pointId"></param>
        /// <param name="checkoutType"></param>
        /// <returns></returns>
        public AccPointCheckoutCoreModel GetPointCheckoutProperties(int pointId, CheckoutType checkoutType)
        {
            // Loads the stored accumulator through the base class. A missing point is handled just
            // below instead of ending the call.
            Accumulator accPoint = GetSpecificPointData(pointId);

            if (accPoint == null)
            {
                // An empty accumulator lets the method still return a filled model, with default
                // point values, rather than null.
                accPoint = new Accumulator();                          
            }
             
            // Copies the entity's matching properties into a new core model. The compound
            // properties are filled separately afterwards.
            AccPointCheckoutCoreModel accPointCheckoutCoreModel = ObjectMapper.GetInstance().Map<AccPointCheckoutCoreModel, Accumulator>(accPoint);

            // Test history is fetched for this point and limited to the requested checkout type.
            accPointCheckoutCoreModel.PointTestHistory = PointCheckoutHistoryService.GetPointTestRecords(pointId, checkoutType);

            MapCompoundProperties(accPoint, accPointCheckoutCoreModel);
            
            // The returned data point model supplies the controller, plant and engineering unit
            // details in the next steps.
            var dataPointCoreModel = GetCommonPointDetails(pointId, accPointCheckoutCoreModel);

            GetControllerDetails(dataPointCoreModel, accPointCheckoutCoreModel);

            GetPlantDetails(dataPointCoreModel, accPointCheckoutCoreModel);

            accPointCheckoutCoreModel.EngineeringUnit = dataPointCoreModel.EngineeringUnit;                        

            return accPointCheckoutCoreModel;
        }

        /// <summary>
        /// This method is used to fill accumulator core model to ACC Db model.
        /// </summary>
        private void FillAccCoreModelToAccDbModel()
        {
            // Each key is a property name and each action writes the converted incoming value into
            // the given accumulator.
            CoreModelToDbModelMap.Add("TimeDelay", new System.Action<EntityPropertyModel, Accumulator>((epm, acc) =>
                                                            { acc.TimeDelay = epm.Value.ToInt(); }));

            CoreModelToDbModelMap.Add("MaxPresentValue", new System.Action<EntityPropertyModel, Accumulator>((epm, acc) =>
                                                            { acc.MaxPresentValue = epm.Value.ToFloat(); }));

            CoreModelToDbModelMap.Add("HighLimit", new System.Action<EntityPropertyModel, Accumulator>((epm, acc) =>
                                                            { acc.HighLimit = epm.Value.ToFloat(); }));

            CoreModelToDbModelMap.Add("LowLimit", new System.Action<EntityPropertyModel, Accumulator>((epm, acc) =>
                                                            { acc.LowLimit = epm.Value.ToFloat(); }));

            CoreModelToDbModelMap.Add("NotificationClass", new System.Action<EntityPropertyModel, Accumulator>((epm, acc) =>
                                                            { acc.NotificationClass = epm.Value.ToInt(); }));

            CoreModelToDbModelMap.Add("NotifyType", new System.Action<EntityPropertyModel, Accumulator>((epm, acc) =>
                                                            { acc.NotifyType = epm.Value.ToInt(); }));

            // The key "TerminalAddress" writes to the TechnicalAddress field, converted to a
            // string.
            CoreModelToDbModelMap.Add("TerminalAddress", new System.Action<EntityPropertyModel, Accumulator>((epm, acc) =>
                                                            { acc.TechnicalAddress = TypeCast.ToString(epm.Value); }));

            // LimitEnable and EventEnable arrive as packed bytes, so they need the unpacking
            // methods below rather than a single conversion.
            CoreModelToDbModelMap.Add("LimitEnable", new System.Action<EntityPropertyModel, Accumulator>(UpdateLimitEnable));

            CoreModelToDbModelMap.Add("EventEnable", new System.Action<EntityPropertyModel, Accumulator>(UpdateEventEnable));

            CoreModelToDbModelMap.Add("PointTestHistory", new System.Action<EntityPropertyModel, Accumulator>(UpdatePointTestHistory));
        }

        /// <summary>
        /// Reverses MapEventEnable. Positions 5, 6 and 7 of the unpacked byte become ToOff, ToFault
        /// and ToNormal as ints, and positions 0 to 4 are ignored.
        /// </summary>
        internal void UpdateEventEnable(EntityPropertyModel epm, Accumulator acc)
        {
            var eventenable = epm.Value.ToByte().ByteToBoolArray();
            acc.ToOff = eventenable[5].ToInt();
            acc.ToFault = eventenable[6].ToInt();
            acc.ToNormal = eventenable[7].ToInt();
        }

        /// <summary>
        /// Reverses MapLimitEnable. Only positions 6 (low) and 7 (high) are stored; the other bits
        /// of the incoming byte are dropped.
        /// </summary>
        internal void UpdateLimitEnable(EntityPropertyModel epm, Accumulator acc)
        {
            var limitenable = epm.Value.ToByte().ByteToBoolArray();
            acc.LowLimitEnable = limitenable[6].ToInt();
            acc.HighLimitEnable = limitenable[7].ToInt();
        }

        /// <summary>
        /// Saves a test history change. It wraps the single incoming property in a point model for
        /// this accumulator's id, then hands it to the base history update together with the
        /// history currently stored.
        /// </summary>
        internal void UpdatePointTestHistory(EntityPropertyModel entityPropertyModel, Accumulator acc)
        {
            
            var pointDetailsModel = new PointEntityModel()
            {
                PointEntityCommonData = new PointEntityCommon { PointId = acc.DataPointId},
                ListOfPropertyDetailsModel = new List<EntityPropertyModel> { entityPropertyModel }
            };

            // FullCheckout is used whenever the incoming value is not a PointTestRecord.
            CheckoutType checkoutType = CheckoutType.FullCheckout;
           
            var value = entityPropertyModel.Value;
            if (value != null && (value is PointTestRecord))
            {
                checkoutType = (value as PointTestRecord).CheckoutType;
            }
            // Rebuilds the full checkout view only to obtain the existing test history for the
            // chosen checkout type.
            var accPointCheckoutCoreModel = GetPointCheckoutProperties(acc.DataPointId, checkoutType);
            UpdatePointHistory(pointDetailsModel, accPointCheckoutCoreModel.PointTestHistory);
        }
    }
}
