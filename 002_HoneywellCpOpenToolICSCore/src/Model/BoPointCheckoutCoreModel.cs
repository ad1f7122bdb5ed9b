/*
 * Holds one point's checkout values as plain settable properties and derives from
 * PointCheckoutCoreModelBase, as the other checkout models in this document do. Every property
 * except Mode carries a PropertyDetails attribute. The attribute names the value's source (BACNet,
 * ModbusServer or Database) and whether it is ReadWrite, ReadOnly or WriteOnly. For BACNet and
 * ModbusServer values it also gives an identifier, either as a Constants name or as a literal
 * number. The class computes nothing; its constructor only fills the members that callers index or
 * add to, and everything else starts at its type default.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using System.Collections.Generic;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class BoPointCheckoutCoreModel : PointCheckoutCoreModelBase
    {
        /// <summary>
        /// TerminalAddress and StateText start empty rather than null. EventTimeStamp starts with
        /// three empty slots, so indexes 0 to 2 can be read at once, and PointTestHistory is an
        /// empty list ready for records. InactiveText, ActiveText, PriorityArray, Comment, Reason
        /// and the other strings stay null until set, and the numeric and bool properties start at
        /// 0 or false.
        /// </summary>
        public BoPointCheckoutCoreModel()
        {
            this.TerminalAddress = string.Empty;
            this.StateText = string.Empty;
            this.EventTimeStamp = new string[] { string.Empty, string.Empty, string.Empty };
            this.PointTestHistory = new List<PointTestRecord>();
        }

        /// <summary>
        /// Mode is the only property here without a PropertyDetails attribute, so no source or
        /// editability is attached to it.
        /// </summary>
        public Mode Mode { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, Constants.P_EventState)]
        public int EventState { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, Constants.P_Reliability)]
        public int Reliability { get; set; }

        /// <summary>
        /// Database properties, such as this one and PointTestHistory, Comment and Reason, give no
        /// identifier in their attribute, unlike the BACNet and ModbusServer ones.
        /// </summary>
        [PropertyDetails(Source.Database, IsEditable.ReadWrite)]
        public string StateText { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, Constants.P_InactiveText)]
        public string InactiveText { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, Constants.P_ActiveText)]
        public string ActiveText { get; set; }

        /// <summary>
        /// TerminalAddress, like SafetyPosition, NotifyType and the later BACNet entries, passes a
        /// literal number instead of a Constants name, so the attribute carries that number exactly
        /// as written.
        /// </summary>
        [PropertyDetails(Source.ModbusServer, IsEditable.ReadWrite, 532)]
        public string TerminalAddress { get; set; }

        /// <summary>
        /// PresentValue is the only WriteOnly property in this class.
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

        [PropertyDetails(Source.ModbusServer, IsEditable.ReadOnly, 568)]
        public int SafetyPosition { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, Constants.P_PriorityArray)]
        public string PriorityArray { get; set; }

        [PropertyDetails(Source.ModbusServer, IsEditable.ReadOnly, Constants.P_NotificationClass)]
        public int NotificationClass { get; set; }

        [PropertyDetails(Source.ModbusServer, IsEditable.ReadOnly, 72)]
        public int NotifyType { get; set; }

        /// <summary>
        /// The constructor gives this three entries, but the setter does no checking, so an
        /// assigned array of another length replaces it as is.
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
        /// MinOnTime, MinOffTime and TransitionEvents are held as strings, and the constructor does
        /// not set them, so they are null until assigned.
        /// </summary>
        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, 67)]
        public string MinOnTime { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, 66)]
        public string MinOffTime { get; set; }

        [PropertyDetails(Source.BACNet, IsEditable.ReadWrite, 352)]
        public string TransitionEvents { get; set; }
    }
}
