/*
 * Holds the checkout data for one Mi point as flat auto-properties, each tagged with a
 * PropertyDetails source, editability and number, except Mode, which has no attribute. Compared
 * with the binary model, it keeps AlarmValues and FaultValues as strings and adds
 * RelinquishDefault, PriorityArray and NumberOfStates. It drops the active and inactive texts,
 * polarity and terminal address. The class has no methods, and the constructor only seeds
 * defaults.
 */
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System.Collections.Generic;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class MiPointCheckoutCoreModel : PointCheckoutCoreModelBase
    {
        //Public Functions
        public MiPointCheckoutCoreModel()
            : base()
        {
            // EventTimeStamp starts as three empty strings, so indexes 0 to 2 are readable on a
            // new model.
            EventTimeStamp = new string[] { string.Empty, string.Empty, string.Empty };
            // The empty list lets test records be added without a null check.
            PointTestHistory = new List<PointTestRecord>();
            // Only StateText among the strings starts empty. AlarmValues, FaultValues,
            // PriorityArray, Comment, Reason and TransitionEvents stay null until they are
            // assigned.
            StateText = string.Empty;
        }

        //Public Properties

        public Mode Mode { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable, 36)]
        public int EventState { get; set; }

        //PointModuleBiPointTester

        [PropertyDetails(Source.Database, IsEditable.Editable, 103)]
        public int Reliability { get; set; }

        [PropertyDetails(Source.UserEntry, IsEditable.Editable, 110)]
        public string StateText { get; set; }

        /// <summary>
        /// AlarmValues is a string holding the alarm values, where the binary model has a single
        /// int AlarmValue.
        /// </summary>
        [PropertyDetails(Source.Device, IsEditable.ReadOnly, 7)]
        public string AlarmValues { get; set; }

        [PropertyDetails(Source.Device, IsEditable.ReadOnly, 39)]
        public string FaultValues { get; set; }

        //PointModuleMiPoint
        [PropertyDetails(Source.Database, IsEditable.Write, 85)]
        public int PresentValue { get; set; }

        [PropertyDetails(Source.Database, IsEditable.ReadOnly, 81)]
        public bool OutOfService { get; set; }

        //PointBaseModuleCore
        [PropertyDetails(Source.Database, IsEditable.ReadOnly, 111)]
        public byte StatusFlags { get; set; }

        [PropertyDetails(Source.Device, IsEditable.ReadOnly, 35)]
        public byte EventEnable { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable, 0)]
        public byte AckedTransitions { get; set; }

        //PointModuleAlarm
        [PropertyDetails(Source.Device, IsEditable.ReadOnly, 113)]
        public int TimeDelay { get; set; }

        [PropertyDetails(Source.Device, IsEditable.ReadOnly, 104)]
        public int RelinquishDefault { get; set; }

        //PointModuleCommandable
        [PropertyDetails(Source.Database, IsEditable.Editable, 87)]
        public string PriorityArray { get; set; }

        //PointModuleAlarmDetail
        [PropertyDetails(Source.Device, IsEditable.ReadOnly, 17)]
        public int NotificationClass { get; set; }
        /// <summary>
        /// NumberOfStates is the only device-sourced property here marked Editable. The other
        /// device properties are ReadOnly.
        /// </summary>
        [PropertyDetails(Source.Device, IsEditable.Editable, 74)]
        public int NumberOfStates { get; set; }

        [PropertyDetails(Source.Device, IsEditable.ReadOnly, 72)]
        public int NotifyType { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable, 130)]
        public string[] EventTimeStamp { get; set; }


        /// <summary>
        /// PointTestHistory, Comment and Reason are user entries and pass -1 as the attribute's
        /// number, while StateText, also a user entry, passes 110.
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
        /// TransitionEvents is a database string marked Editable. Like the other unseeded strings,
        /// it is null on a new model.
        /// </summary>
        [PropertyDetails(Source.Database, IsEditable.Editable, 352)]
        public string TransitionEvents { get; set; }
    }
}
