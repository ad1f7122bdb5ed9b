/*
 * Holds one point's checkout values in the same shape as BoPointCheckoutCoreModel. Every property
 * except Mode is tagged with a PropertyDetails attribute that gives its source, its editability
 * and, for non-Database sources, an identifier. The properties differ in three places.
 * MappedToModbus, an int from BACNet under a literal identifier, stands where that model has the
 * string TerminalAddress. ElapsedTimeEE and ChangeOfStateCountEE are added, each with a
 * four-argument attribute. The class computes nothing and only keeps the values assigned to it.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using System.Collections.Generic;


namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class BvPointCheckoutCoreModel : PointCheckoutCoreModelBase
    {
       /// <summary>
       /// Only EventTimeStamp, PointTestHistory and StateText are filled. Because this class has no
       /// TerminalAddress, every other string starts null, including ActiveText, InactiveText and
       /// the two EE strings, and MappedToModbus starts at 0.
       /// </summary>
       public BvPointCheckoutCoreModel()
        {
            this.EventTimeStamp = new string[] { string.Empty, string.Empty, string.Empty };
            this.PointTestHistory = new List<PointTestRecord>();
            this.StateText = string.Empty;
        }

        /// <summary>
        /// Like Mode in the other checkout models, this property is untagged, so no source or
        /// identifier is attached to it.
        /// </summary>
        public Mode Mode { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, Constants.P_EventState)]
        public int EventState { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, Constants.P_Reliability)]
        public int Reliability { get; set; }

        [PropertyDetails(Source.Database, IsEditable.ReadWrite)]
        public string StateText { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, Constants.P_InactiveText)]
        public string InactiveText { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, Constants.P_ActiveText)]
        public string ActiveText { get; set; }

        /// <summary>
        /// MappedToModbus is read-write with source BACNet, and its identifier is the literal 538
        /// rather than a Constants name.
        /// </summary>
        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, 538)]
        public int MappedToModbus { get; set; }

        /// <summary>
        /// PresentValue is the only WriteOnly property here; every other tagged property is
        /// ReadWrite or ReadOnly.
        /// </summary>
        [PropertyDetails(Source.BACNet, IsEditable.WriteOnly, Constants.P_PresentValue)]
        public int PresentValue { get; set; }

        [PropertyDetails(Source.ModbusServer, IsEditable.ReadOnly, 6)]
        public int AlarmValue { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadOnly, Constants.P_Polarity)]
        public int Polarity { get; set; }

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

        /// <summary>
        /// SafetyPosition and NotifyType are ReadOnly ModbusServer values with literal identifiers,
        /// matching the Bo model.
        /// </summary>
        [PropertyDetails(Source.ModbusServer, IsEditable.ReadOnly, 568)]
        public int SafetyPosition { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, Constants.P_PriorityArray)]
        public string PriorityArray { get; set; }

        [PropertyDetails(Source.ModbusServer, IsEditable.ReadOnly, Constants.P_NotificationClass)]
        public int NotificationClass { get; set; }

        [PropertyDetails(Source.ModbusServer, IsEditable.ReadOnly, 72)]
        public int NotifyType { get; set; }

        /// <summary>
        /// The constructor sets this to three empty strings, and a caller can replace it with an
        /// array of any length.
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

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, 67)]
        public string MinOnTime { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, 66)]
        public string MinOffTime { get; set; }

        /// <summary>
        /// ElapsedTimeEE and ChangeOfStateCountEE share identifier 671. Only the fourth attribute
        /// argument, 1 versus 2, tells them apart, so giving both the same value would make their
        /// attributes identical.
        /// </summary>
        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, 671, 1)]
        public string ElapsedTimeEE { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, 671, 2)]
        public string ChangeOfStateCountEE { get; set; }

        /// <summary>
        /// TransitionEvents is a string with a literal identifier and starts null, like the two EE
        /// strings.
        /// </summary>
        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, 352)]
        public string TransitionEvents { get; set; }
    }
}
