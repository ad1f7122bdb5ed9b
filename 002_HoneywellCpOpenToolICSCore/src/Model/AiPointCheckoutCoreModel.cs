/*
 * Holds the values of one analog-input point during checkout: values read from the point, settings
 * entered by the user and data kept by the tool. Each is tagged with PropertyDetails, which gives
 * its source, its editability and, for most, a numeric identifier. It extends
 * PointCheckoutCoreModelBase, whose constructor runs first and fills the shared strings. This
 * constructor then fills its own strings, the three-slot EventTimeStamp array and an empty
 * PointTestHistory list, so none of those is null on a new instance.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System;
using System.Collections.Generic;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class AiPointCheckoutCoreModel : PointCheckoutCoreModelBase
    {
        public AiPointCheckoutCoreModel()
            : base()
        {
            // The base class also declares DeviceType and EngineeringUnit, and these declarations
            // hide them. The base constructor sets the base copies, and these lines set the ones
            // seen through an AiPointCheckoutCoreModel reference.
            DeviceType = string.Empty;
            // Characterstics is a separate property from the base's Characteristics, and both
            // start as empty strings.
            Characterstics = string.Empty;
            EngineeringUnit = string.Empty;
            TerminalAddress = string.Empty;
            // EventTimeStamp always starts with three slots, each holding an empty string rather
            // than null, so indexing 0 to 2 on a new instance gives empty text.
            EventTimeStamp = new string[3];
            EventTimeStamp[0] = string.Empty;
            EventTimeStamp[1] = string.Empty;
            EventTimeStamp[2] = string.Empty;
            PointTestHistory = new List<PointTestRecord>();
        }

        /// <summary>
        /// Mode is the only property of this class without a PropertyDetails attribute.
        /// </summary>
        public Mode Mode { get; set; }
        [PropertyDetails(Source.Point, IsEditable.True, 36)]
        public int EventState { get; set; }
        [PropertyDetails(Source.Point, IsEditable.True, 103)]
        public int Reliability { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public string DeviceType { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public string Characterstics { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public string EngineeringUnit { get; set; }
        [PropertyDetails(Source.User, IsEditable.True, 532)]
        public string TerminalAddress { get; set; }
        /// <summary>
        /// PresentValue is the only property here marked IsEditable.ReadWrite; every other property
        /// uses True or False.
        /// </summary>
        [PropertyDetails(Source.Point, IsEditable.ReadWrite, 85)]
        public float PresentValue { get; set; }
        [PropertyDetails(Source.Other, IsEditable.False)]
        public float RecordedValue { get; set; }
        [PropertyDetails(Source.User, IsEditable.False, 533)]
        public float Offset { get; set; }
        [PropertyDetails(Source.Point, IsEditable.False, 81)]
        public bool OutOfService { get; set; }
        [PropertyDetails(Source.User, IsEditable.False, 22)]
        public float Cov { get; set; }
        [PropertyDetails(Source.Point, IsEditable.False, 111)]
        public byte StatusFlags { get; set; }
        [PropertyDetails(Source.User, IsEditable.False, 52)]
        public byte LimitEnable { get; set; }
        [PropertyDetails(Source.User, IsEditable.False, 35)]
        public byte EventEnable { get; set; }
        [PropertyDetails(Source.Point, IsEditable.True, 0)]
        public byte AckedTransitions { get; set; }
        [PropertyDetails(Source.User, IsEditable.False, 113)]
        public int TimeDelay { get; set; }
        [PropertyDetails(Source.User, IsEditable.False, 25)]
        public float Deadband { get; set; }
        [PropertyDetails(Source.User, IsEditable.False, 45)]
        public float HighLimit { get; set; }
        [PropertyDetails(Source.User, IsEditable.False, 59)]
        public float LowLimit { get; set; }
        [PropertyDetails(Source.User, IsEditable.False, 17)]
        public int NotificationClass { get; set; }
        [PropertyDetails(Source.User, IsEditable.False, 72)]
        public int NotifyType { get; set; }
        [PropertyDetails(Source.Point, IsEditable.True, 130)]
        public string[] EventTimeStamp { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public List<PointTestRecord> PointTestHistory { get; set; }
        /// <summary>
        /// Neither constructor sets Comment, Reason or TransitionEvents, so all three start null,
        /// unlike the other strings.
        /// </summary>
        [PropertyDetails(Source.Other, IsEditable.True)]
        public string Comment { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public String Reason { get; set; }

        [PropertyDetails(Source.Point, IsEditable.True, 354)]
        public int EventInhibit { get; set; }
        [PropertyDetails(Source.Point, IsEditable.False, 65)]
        public float MaxPresentValue { get; set; }
        [PropertyDetails(Source.Point, IsEditable.False, 69)]
        public float MinPresentValue { get; set; }
        [PropertyDetails(Source.Point, IsEditable.True, 352)]
        public string TransitionEvents { get; set; }
    }
}
