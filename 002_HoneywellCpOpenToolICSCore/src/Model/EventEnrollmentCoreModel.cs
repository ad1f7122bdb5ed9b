/*
 * Event enrollment settings for a controller; every property carries PropertyDetails naming its
 * source, marking it editable and giving an integer.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class EventEnrollmentCoreModel
    {
        /// <summary>
        /// The three database-sourced identifiers all pass -1 as the integer, while each
        /// controller-sourced property below passes its own non-negative value.
        /// </summary>
        [PropertyDetails(Source.Database, IsEditable.Yes, -1)]
        public int ControllerInstanceNumber { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Yes, -1)]
        public int ControllerId { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Yes, -1)]
        public int InstanceId { get; set; }

        /// <summary>
        /// Every property, including the three identifiers above, is marked IsEditable.Yes.
        /// </summary>
        [PropertyDetails(Source.Controller, IsEditable.Yes, 77)]
        public string Name { get; set; }

        [PropertyDetails(Source.Controller, IsEditable.Yes, 28)]
        public string Description { get; set; }

        [PropertyDetails(Source.Controller, IsEditable.Yes, 650)]
        public int ToNormalTimeDelay { get; set; }

        [PropertyDetails(Source.Controller, IsEditable.Yes, 37)]
        public int EventType { get; set; }

        [PropertyDetails(Source.Controller, IsEditable.Yes, 72)]
        public int NotifyType { get; set; }

        [PropertyDetails(Source.Controller, IsEditable.Yes, 17)]
        public int NotificationClass { get; set; }

        [PropertyDetails(Source.Controller, IsEditable.Yes, 83)]
        public string EventParameters { get; set; }

        [PropertyDetails(Source.Controller, IsEditable.Yes, 35)]
        public string TransitionEvents { get; set; }
    }
}
