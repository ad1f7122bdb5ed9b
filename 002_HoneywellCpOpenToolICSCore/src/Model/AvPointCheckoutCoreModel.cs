/*
 * Holds the checkout state of one analog-value point in the same shape as the analog-output model:
 * plain auto-properties, each except Mode tagged with PropertyDetails giving a Source, an
 * IsEditable setting and a number. Compared with the output model, it drops DeviceType,
 * Characteristics, TerminalAddress, SafetyPosition and the run-time, hysteresis, PWM, underdrive
 * and synchronization settings. It adds MappedToModbus and two event-enrollment strings. Names
 * shared with the output model carry the same Source, editability and number in both classes.
 */
using System.Collections.Generic;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class AvPointCheckoutCoreModel : PointCheckoutCoreModelBase
    {
        public AvPointCheckoutCoreModel()
        {
            // Only these five members get empty values. EventEnrollment, EventEnrollment1 and
            // TransitionEvents stay null until assigned, and numeric, bool and enum properties
            // start at zero or false.
            EngineeringUnit = string.Empty;
            PriorityArray = string.Empty;
            Reliability = string.Empty;
            // Three empty entries, readable at positions 0 to 2 until the setter replaces the
            // array with one of any length.
            EventTimeStamp = new[] { string.Empty, string.Empty, string.Empty };
            PointTestHistory = new List<PointTestRecord>();
        }

        #region Generic Fields

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>
        /// This property provides whether the Analog Value in auto/test-ready mode or not
        /// </value>
        public Mode Mode { get; set; }

        [PropertyDetails(Source.PointServices, IsEditable.True, 36)]
        public int EventState { get; set; }

        [PropertyDetails(Source.EntityIdentity, IsEditable.True, -1)]
        public string EngineeringUnit { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.False, 104)]
        public float RelinquishDefault { get; set; }

        /// <summary>
        /// The only property in this class marked TestReadyOnly; Mode, which has no attribute,
        /// records auto versus test-ready.
        /// </summary>
        [PropertyDetails(Source.PointServices, IsEditable.TestReadyOnly, 85)]
        public float PresentValue { get; set; }

        [PropertyDetails(Source.PointServices, IsEditable.False, 81)]
        public bool OutOfService { get; set; }

        /// <summary>
        /// Held as an int rather than a bool, and read-only from point services.
        /// </summary>
        [PropertyDetails(Source.PointServices, IsEditable.False, 538)]
        public int MappedToModbus { get; set; }

        [PropertyDetails(Source.PointServices, IsEditable.True, 87)]
        public string PriorityArray { get; set; }

        [PropertyDetails(Source.PointServices, IsEditable.True, 103)]
        public string Reliability { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.False, 22)]
        public float Cov { get; set; }

        [PropertyDetails(Source.PointServices, IsEditable.False, 111)]
        public byte StatusFlags { get; set; }
        #endregion

        #region Fault Fields

        [PropertyDetails(Source.PointSetting, IsEditable.False, 113)]
        public int TimeDelay { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.False, 25)]
        public float Deadband { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.False, 52)]
        public byte LimitEnable { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.False, 45)]
        public float HighLimit { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.False, 59)]
        public float LowLimit { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.False, 35)]
        public byte EventEnable { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.False, 17)]
        public int NotificationClass { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.False, 72)]
        public int NotifyType { get; set; }

        [PropertyDetails(Source.PointServices, IsEditable.True, 130)]
        public string[] EventTimeStamp { get; set; }

        [PropertyDetails(Source.PointServices, IsEditable.True, 0)]
        public byte AckedTransitions { get; set; }

        /// <summary>
        /// Tagged EntityIdentity with -1, unlike the surrounding fault fields, and starts as an
        /// empty list from the constructor.
        /// </summary>
        [PropertyDetails(Source.EntityIdentity, IsEditable.True, -1)]
        public List<PointTestRecord> PointTestHistory { get; set; }

        [PropertyDetails(Source.PointServices, IsEditable.True, 354)]
        public int EventInhibit { get; set; }

        [PropertyDetails(Source.PointServices, IsEditable.False, 65)]
        public float MaxPresentValue { get; set; }

        [PropertyDetails(Source.PointServices, IsEditable.False, 69)]
        public float MinPresentValue { get; set; }

        /// <summary>
        /// EventEnrollment and EventEnrollment1 are separate editable strings under different
        /// numbers (649 and 671); neither is initialized, so both may be null.
        /// </summary>
        [PropertyDetails(Source.PointServices, IsEditable.True, 649)]
        public string EventEnrollment { get; set; }

        [PropertyDetails(Source.PointServices, IsEditable.True, 671)]
        public string EventEnrollment1 { get; set; }

        [PropertyDetails(Source.PointServices, IsEditable.True, 352)]
        public string TransitionEvents { get; set; }

        #endregion
    }
}
