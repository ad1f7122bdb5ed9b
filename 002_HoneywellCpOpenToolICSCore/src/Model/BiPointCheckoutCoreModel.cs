/*
 * Holds the checkout data for one binary point as a flat set of auto-properties, grouped under
 * comments that name the modules they belong to. Every property except Mode carries a
 * PropertyDetails attribute that gives the value's source (database, device or user entry), how it
 * may be edited, and a number. The class has no methods. The constructor only seeds defaults, so
 * filling and reading the values is left to the code that uses the model.
 */
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System.Collections.Generic;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class BiPointCheckoutCoreModel : PointCheckoutCoreModelBase
    {
        // Public Functions
        public BiPointCheckoutCoreModel()
            : base()
        {
            // TerminalAddress and StateText start as empty strings. InactiveText, ActiveText,
            // Comment, Reason, ElapsedTimeEE, ChangeOfStateCountEE and TransitionEvents stay null
            // until they are assigned.
            TerminalAddress = string.Empty;
            StateText = string.Empty;
            // EventTimeStamp always starts as a three-element array of empty strings, so reading
            // indexes 0 to 2 on a new model finds a value and does not hit null.
            EventTimeStamp = new string[] { string.Empty, string.Empty, string.Empty };
            // Test history starts as an empty list, so records can be added or counted without a
            // null check.
            PointTestHistory = new List<PointTestRecord>();
        }

        // Public Properties

        public Mode Mode { get; set; }

        /// <summary>
        /// Mode, above, is the only property here without a PropertyDetails attribute.
        /// </summary>
        [PropertyDetails(Source.Database, IsEditable.Editable, 36)]
        public int EventState { get; set; }

        

        //PointModuleBiPointTester

        [PropertyDetails(Source.Database, IsEditable.Editable, 103)]
        public int Reliability { get; set; }

        /// <summary>
        /// StateText is the only user-entry property that has a non-negative number. The other
        /// user-entry properties pass -1.
        /// </summary>
        [PropertyDetails(Source.UserEntry, IsEditable.Editable, 110)]
        public string StateText { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable, 46)]
        public string InactiveText { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable, 4)]
        public string ActiveText { get; set; }

        /// <summary>
        /// TerminalAddress is the only device-sourced property here marked Editable. Every other
        /// device property is ReadOnly.
        /// </summary>
        [PropertyDetails(Source.Device, IsEditable.Editable, 532)]
        public string TerminalAddress { get; set; }

        //PointModuleBiPoint

        [PropertyDetails(Source.Database, IsEditable.Write, 85)]
        public int PresentValue { get; set; }

        /// <summary>
        /// PresentValue, above, is the only property marked IsEditable.Write rather than Editable
        /// or ReadOnly.
        /// </summary>
        [PropertyDetails(Source.Device, IsEditable.ReadOnly, 6)]
        public int AlarmValue { get; set; }

        [PropertyDetails(Source.Database, IsEditable.ReadOnly, 84)]
        public int Polarity { get; set; }

        [PropertyDetails(Source.Database, IsEditable.ReadOnly, 81)]
        public bool OutOfService { get; set; }

        [PropertyDetails(Source.Database, IsEditable.ReadOnly, 111)]
        public byte StatusFlags { get; set; }

        [PropertyDetails(Source.Device, IsEditable.ReadOnly, 35)]
        public byte EventEnable { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable, 0)]
        public byte AckedTransitions { get; set; }

        //PointModuleAlarm
        [PropertyDetails(Source.Device, IsEditable.ReadOnly, 113)]
        public int TimeDelay { get; set; }

        //PointModuleAlarmDetail
        [PropertyDetails(Source.Device, IsEditable.ReadOnly, 17)]
        public int NotificationClass { get; set; }

        [PropertyDetails(Source.Device, IsEditable.ReadOnly, 72)]
        public int NotifyType { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable, 130)]
        public string[] EventTimeStamp { get; set; }

        
        /// <summary>
        /// PointTestHistory, Comment and Reason are user-entered and all pass -1 as the attribute's
        /// number, unlike the database and device properties.
        /// </summary>
        [PropertyDetails(Source.UserEntry, IsEditable.Editable, -1)]
        public List<PointTestRecord> PointTestHistory { get; set; }

        [PropertyDetails(Source.UserEntry, IsEditable.Editable, -1)]
        public string Comment { get; set; }

        [PropertyDetails(Source.UserEntry, IsEditable.Editable, -1)]
        public string Reason { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable, 354)]
        public int EventInhibit { get; set; }

        /// <summary>
        /// ElapsedTimeEE and ChangeOfStateCountEE share the number 671 and differ only in the
        /// attribute's fourth argument, 1 and 2.
        /// </summary>
        [PropertyDetails(Source.Database, IsEditable.Editable, 671, 1)]
        public string ElapsedTimeEE { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable, 671, 2)]
        public string ChangeOfStateCountEE { get; set; }


        [PropertyDetails(Source.Database, IsEditable.Editable, 352)]
        public string TransitionEvents { get; set; }
    }
}
