/*
 * Holds one point's checkout values, tagged with PropertyDetails attributes in the same way as the
 * Bo and Bv models. Compared with those models, it lacks ActiveText, InactiveText, Polarity,
 * SafetyPosition, MinOnTime and MinOffTime. It has string AlarmValues where they have an int
 * AlarmValue, and it adds FaultValues and NumberOfStates. Its StateText is the only Database
 * property in this document that carries an identifier.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using System.Collections.Generic;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class MvPointCheckoutCoreModel : PointCheckoutCoreModelBase
    {
       /// <summary>
       /// The same three members are filled as in the Bv model. AlarmValues, FaultValues,
       /// PriorityArray, Comment, Reason and TransitionEvents start null, and NumberOfStates starts
       /// at 0.
       /// </summary>
       public MvPointCheckoutCoreModel()
        {
            this.EventTimeStamp = new string[] { string.Empty, string.Empty, string.Empty };
            this.PointTestHistory = new List<PointTestRecord>();
            this.StateText = string.Empty;
        }

        /// <summary>
        /// Mode is untagged here as well, so no source or editability is attached to it.
        /// </summary>
        public Mode Mode { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, Constants.P_EventState)]
        public int EventState { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, Constants.P_Reliability)]
        public int Reliability { get; set; }

        /// <summary>
        /// Unlike StateText in the Bo and Bv models, this Database property passes the literal
        /// identifier 110 in its attribute.
        /// </summary>
        [PropertyDetails(Source.Database, IsEditable.ReadWrite, 110)]
        public string StateText { get; set; }

        /// <summary>
        /// AlarmValues and FaultValues are strings read from ModbusServer under literal identifiers
        /// 7 and 39. By contrast, the Bo and Bv models hold a single int AlarmValue.
        /// </summary>
        [PropertyDetails(Source.ModbusServer, IsEditable.ReadOnly, 7)]
        public string AlarmValues { get; set; }

        [PropertyDetails(Source.ModbusServer, IsEditable.ReadOnly, 39)]
        public string FaultValues { get; set; }

        /// <summary>
        /// PresentValue is again the only WriteOnly property.
        /// </summary>
        [PropertyDetails(Source.BACNet, IsEditable.WriteOnly, Constants.P_PresentValue)]
        public int PresentValue { get; set; }
        
        [PropertyDetails(Source.BACNet, IsEditable.ReadOnly, Constants.P_OutOfService)]
        public bool OutOfService { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadOnly, Constants.P_StatusFlags)]
        public byte StatusFlags { get; set; }

        [PropertyDetails(Source.ModbusServer, IsEditable.ReadOnly, Constants.P_EventEnable)]
        public byte EventEnable { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, Constants.P_AckedTransitions)]
        public byte AckedTransitions { get; set; }

        [PropertyDetails(Source.ModbusServer, IsEditable.ReadOnly, Constants.P_TimeDelay)]
        public int TimeDelay { get; set; }

        [PropertyDetails(Source.ModbusServer, IsEditable.ReadOnly, Constants.P_RelinquishDefault)]
        public int RelinquishDefault { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, Constants.P_PriorityArray)]
        public string PriorityArray { get; set; }

        [PropertyDetails(Source.ModbusServer, IsEditable.ReadOnly, Constants.P_NotificationClass)]
        public int NotificationClass { get; set; }

        /// <summary>
        /// NumberOfStates is the only ModbusServer property in this class marked ReadWrite; each of
        /// the other ModbusServer properties is ReadOnly.
        /// </summary>
        [PropertyDetails(Source.ModbusServer, IsEditable.ReadWrite, Constants.P_NumberOfStates)]
        public int NumberOfStates { get; set; }

        [PropertyDetails(Source.ModbusServer, IsEditable.ReadOnly, 72)]
        public int NotifyType { get; set; }

        /// <summary>
        /// Starts with three empty entries from the constructor, and the setter accepts any
        /// replacement array unchecked.
        /// </summary>
        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, Constants.P_EventTimeStamps)]
        public string[] EventTimeStamp { get; set; }

        [PropertyDetails(Source.Database, IsEditable.ReadWrite)]
        public List<PointTestRecord> PointTestHistory { get; set; }

        [PropertyDetails(Source.Database, IsEditable.ReadWrite)]
        public string Comment { get; set; }

        [PropertyDetails(Source.Database, IsEditable.ReadWrite)]
        public string Reason { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, 354)]
        public int EventInhibit { get; set; }

        /// <summary>
        /// TransitionEvents is a string that the constructor does not set, so it is null until
        /// assigned.
        /// </summary>
        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, 352)]
        public string TransitionEvents { get; set; }
    }
}
