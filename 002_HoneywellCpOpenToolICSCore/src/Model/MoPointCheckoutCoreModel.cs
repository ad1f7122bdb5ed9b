/*
 * Holds the checkout data for one Mo point. It has the same properties, attribute arguments and
 * constructor defaults as the Mi model, property for property. Each property except Mode carries a
 * PropertyDetails source, editability and number. There are no methods, so populating the model
 * and honouring the attributes happen in the code that uses it.
 */
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System.Collections.Generic;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class MoPointCheckoutCoreModel : PointCheckoutCoreModelBase
    {
        //Public Functions
        public MoPointCheckoutCoreModel()
            : base()
        {
            // EventTimeStamp always starts as three empty strings, so reading indexes 0 to 2 on a
            // new model does not hit null.
            EventTimeStamp = new string[] { string.Empty, string.Empty, string.Empty };
            // Test history starts empty, so records can be appended straight away.
            PointTestHistory = new List<PointTestRecord>();
            // StateText starts empty. AlarmValues, FaultValues, PriorityArray, Comment, Reason and
            // TransitionEvents remain null until they are set.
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

        [PropertyDetails(Source.Device, IsEditable.ReadOnly, 7)]
        public string AlarmValues { get; set; }

        [PropertyDetails(Source.Device, IsEditable.ReadOnly, 39)]
        public string FaultValues { get; set; }

        //PointModuleMoPoint
        [PropertyDetails(Source.Database, IsEditable.Write, 85)]
        public int PresentValue { get; set; }

        /// <summary>
        /// OutOfService is database-sourced and ReadOnly, while PresentValue, above, is the only
        /// property marked IsEditable.Write.
        /// </summary>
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
        /// NumberOfStates is the only device-sourced property marked Editable. AlarmValues,
        /// FaultValues, EventEnable, TimeDelay, RelinquishDefault, NotificationClass and NotifyType
        /// are ReadOnly.
        /// </summary>
        [PropertyDetails(Source.Device, IsEditable.Editable, 74)]
        public int NumberOfStates { get; set; }

        [PropertyDetails(Source.Device, IsEditable.ReadOnly, 72)]
        public int NotifyType { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable, 130)]
        public string[] EventTimeStamp { get; set; }


        /// <summary>
        /// PointTestHistory, Comment and Reason are user entries and pass -1 as the attribute's
        /// number.
        /// </summary>
        [PropertyDetails(Source.UserEntry, IsEditable.Editable, -1)]
        public List<PointTestRecord> PointTestHistory { get; set; }

        [PropertyDetails(Source.UserEntry, IsEditable.Editable, -1)]
        public string Comment { get; set; }

        [PropertyDetails(Source.UserEntry, IsEditable.Editable, -1)]
        public string Reason { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable, 354)]
        public int EventInhibit { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable, 352)]
        public string TransitionEvents { get; set; }
    }
}
