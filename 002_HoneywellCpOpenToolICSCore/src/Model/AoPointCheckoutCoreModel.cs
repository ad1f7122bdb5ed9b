/*
 * Holds the checkout state of one analog-output point as plain auto-properties, with no behaviour
 * beyond the constructor. Every property except Mode carries a PropertyDetails attribute. The
 * attribute pairs the property with a Source (PointServices, PointSetting or EntityIdentity), an
 * IsEditable setting and a number, so code that reads the attributes can tell where each value
 * comes from and whether it may be changed. The split into generic and fault fields is only a
 * region and has no effect at run time.
 */
using System.Collections.Generic;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    /// <summary>
    ///  This class contains AO Point Check out Core any Entity Field 
    /// (Point Checknout core model)
    /// </summary>
    public class AoPointCheckoutCoreModel : PointCheckoutCoreModelBase
    {
        /// <summary>
        /// Construct This Class
        /// </summary>
        public AoPointCheckoutCoreModel()
        {
            // Reference-type members get empty values here, so a new model has no null strings,
            // array or list among them. TransitionEvents is not set and stays null until assigned.
            // Numeric, bool and enum properties start at zero or false.
            DeviceType = string.Empty;
            Characteristics = string.Empty;
            EngineeringUnit = string.Empty;
            TerminalAddress = string.Empty;
            PriorityArray = string.Empty;
            Reliability = string.Empty;
            // Three empty entries make positions 0 to 2 readable straight away; the setter accepts
            // an array of any length, so that size holds only until the array is replaced.
            EventTimeStamp = new[] { string.Empty, string.Empty, string.Empty };
            // Starts empty so callers can add records without a null check; assigning the property
            // swaps in a different list rather than copying into this one.
            PointTestHistory = new List<PointTestRecord>();
        }

        #region Generic Fields

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>
        /// This property provides whether the Analog Output in auto/test-ready mode or not
        /// </value>
        public Mode Mode { get; set; }

        /// <summary>
        /// Mode has no PropertyDetails attribute, unlike every other property in this class.
        /// </summary>
        [PropertyDetails(Source.PointServices, IsEditable.True, 36)]
        public int EventState { get; set; }

        /// <summary>
        /// DeviceType is the only EntityIdentity property with a number other than -1 (31);
        /// Characteristics, EngineeringUnit and PointTestHistory all use -1.
        /// </summary>
        [PropertyDetails(Source.EntityIdentity, IsEditable.True, 31)]
        public string DeviceType { get; set; }

        [PropertyDetails(Source.EntityIdentity, IsEditable.True, -1)]
        public string Characteristics { get; set; }

        [PropertyDetails(Source.EntityIdentity, IsEditable.True, -1)]
        public string EngineeringUnit { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.True, 532)]
        public string TerminalAddress { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.False, 104)]
        public float RelinquishDefault { get; set; }

        /// <summary>
        /// PresentValue is the only property here marked TestReadyOnly rather than True or False;
        /// Mode is the property that records auto versus test-ready.
        /// </summary>
        [PropertyDetails(Source.PointServices, IsEditable.TestReadyOnly, 85)]
        public float PresentValue { get; set; }

        [PropertyDetails(Source.PointServices, IsEditable.False, 81)]
        public bool OutOfService { get; set; }

        /// <summary>
        /// Typed as the AoSafetyPosition enum, so it starts at that enum's zero value.
        /// </summary>
        [PropertyDetails(Source.PointSetting, IsEditable.False, 568)]
        public AoSafetyPosition SafetyPosition { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.False, 1021)]
        public int OpenRunTime { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.False, 1020)]
        public int CloseRunTime { get; set; }

        [PropertyDetails(Source.PointServices, IsEditable.True, 87)]
        public string PriorityArray { get; set; }

        [PropertyDetails(Source.PointServices, IsEditable.True, 103)]
        public string Reliability { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.True, 1022)]
        public float Hysterisis { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.True, 1017)]
        public float PwmPeriod { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.True, 1038)]
        public int UnderdriveRepeatCount { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.True, 1033)]
        public int UnderdriveRepeatTime { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.True, 1032)]
        public int PowerupSynchronization { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.True, 1037)]
        public int Synchronization { get; set; }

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

        [PropertyDetails(Source.PointSetting, IsEditable.False, 45)]
        public float HighLimit { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.False, 59)]
        public float LowLimit { get; set; }

        /// <summary>
        /// LimitEnable and EventEnable are bytes rather than bools, as are StatusFlags and
        /// AckedTransitions, so each can hold more than a single on/off value.
        /// </summary>
        [PropertyDetails(Source.PointSetting, IsEditable.False, 52)]
        public byte LimitEnable { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.False, 35)]
        public byte EventEnable { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.False, 17)]
        public int NotificationClass { get; set; }

        [PropertyDetails(Source.PointSetting, IsEditable.False, 72)]
        public int NotifyType { get; set; }

        /// <summary>
        /// EventTimeStamp is editable and sourced from point services, unlike the limit and
        /// notification settings above, which are PointSetting and not editable.
        /// </summary>
        [PropertyDetails(Source.PointServices, IsEditable.True, 130)]
        public string[] EventTimeStamp { get; set; }

        [PropertyDetails(Source.PointServices, IsEditable.True, 0)]
        public byte AckedTransitions { get; set; }

        /// <summary>
        /// Grouped with the fault fields, yet tagged EntityIdentity with -1 like the other
        /// identity-sourced members.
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
        /// A plain string under number 352; not initialized, so readers must allow for null.
        /// </summary>
        [PropertyDetails(Source.PointServices, IsEditable.True, 352)]
        public string TransitionEvents { get; set; }

        #endregion

    }
}
