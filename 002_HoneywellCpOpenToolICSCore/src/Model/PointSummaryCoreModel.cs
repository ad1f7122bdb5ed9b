/*
 * Holds one point's row in a summary: identity, present value, event state, out-of-service flag
 * and both checkout statuses, plus controller and plant ids. Every property except
 * ControllerInstanceNumber carries PropertyDetails, which marks it as read from the point or
 * supplied by the tool. The constructor sets only StateText and EngineeringUnit to empty, so
 * PointName and Description start null.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class PointSummaryCoreModel
    {
        public PointSummaryCoreModel()
        {
            StateText = string.Empty;
            EngineeringUnit = string.Empty;
        }

        [PropertyDetails(Source.Other, IsEditable.True)]
        public int PointId { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True, 77)]
        public string PointName { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True, 79)]
        public DbPointType PointType { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public string Description { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public int PointInstanceId { get; set; }
        [PropertyDetails(Source.Point, IsEditable.True, 85)]
        public float PresentValue { get; set; }
        /// <summary>
        /// EventState is typed here as the EventState enum, while AiPointCheckoutCoreModel keeps
        /// the property with the same identifier, 36, as an int.
        /// </summary>
        [PropertyDetails(Source.Point, IsEditable.True, 36)]
        public EventState EventState { get; set; }
        [PropertyDetails(Source.Point, IsEditable.False, 81)]
        public bool OutOfService { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public PointCheckoutStatus CheckoutStatus { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public PointCheckoutStatus WiringCheckoutStatus { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public string StateText { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public string EngineeringUnit { get; set; }
        public int ControllerInstanceNumber { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public int ControllerId { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public int PlantId { get; set; }
    }
}
