/*
 * Defines the per-kind detail tables of BACnet data points. Each table is keyed by the owning
 * DataPoint's Id instead of an auto-increment Id, so a point has at most one row in each detail
 * table and that row is found by DataPointId. The abstract bases stack the shared columns: every
 * detail table has DataPointId, event-reporting kinds add the notification and transition columns,
 * and limit-checking kinds add the limits on top. Each concrete class carries the server entity
 * type its tracked writes are recorded under.
 */
using Honeywell.CPOpen.Tool.ICS.DAL.AttributeWrapper;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using SQLite;

namespace Honeywell.CpOpen.Tool.ICS.DAL.Models
{
    /// <summary>
    /// Details of one data point of a given kind, keyed by the DataPoint's Id.
    /// </summary>
    public abstract class PointDetailEntity : BaseEntity, IDataPoint
    {
        /// <summary>
        /// Hiding the inherited auto-increment Id leaves DataPointId as the table's only key.
        /// </summary>
        [Ignore]
        public override int Id { get; set; }

        /// <summary>
        /// With no Guid column, ChangeTracker's Remove row falls back to the primary key, so it
        /// records DataPointId as the removed entity's identity.
        /// </summary>
        [Ignore]
        public override string Guid { get; set; }

        /// <summary>
        /// Not auto-increment, so it must be set to the owning DataPoint's Id before insert, and a
        /// second row with the same value conflicts. Because ChangeTracker skips only
        /// auto-increment columns, an added row also gets a change row for DataPointId, whose value
        /// is the EntityId of each of its change rows.
        /// </summary>
        [PrimaryKey]
        public int DataPointId { get; set; }
    }

    /// <summary>
    /// Details of a point that reports events: its notification class, notify type, time delay
    /// and the enabled event transitions.
    /// </summary>
    public abstract class AlarmPointDetailEntity : PointDetailEntity
    {
        public int NotificationClass { get; set; }

        public int NotifyType { get; set; }

        public int TimeDelay { get; set; }

        public int ToFault { get; set; }

        public int ToNormal { get; set; }

        public int ToOff { get; set; }
    }

    /// <summary>
    /// Details of a point that also reports leaving its high and low limits.
    /// </summary>
    public abstract class LimitAlarmPointDetailEntity : AlarmPointDetailEntity
    {
        /// <summary>
        /// Float columns reach change rows as invariant-culture text, so 1.5 is stored as "1.5"
        /// even under a culture that writes a decimal comma.
        /// </summary>
        public float HighLimit { get; set; }

        public float LowLimit { get; set; }

        public int HighLimitEnable { get; set; }

        public int LowLimitEnable { get; set; }
    }

    /// <summary>
    /// Inherits the alarm and limit columns, so adding an Accumulator writes a change row for each
    /// of them as well as for its own columns.
    /// </summary>
    [TrackedAs(EntityType.Accumulator)]
    public class Accumulator : LimitAlarmPointDetailEntity
    {
        public float MaxPresentValue { get; set; }

        public float Scale { get; set; }

        public int PreScale { get; set; }

        public int PreScaleDivider { get; set; }

        public int LimitMonitoringInterval { get; set; }

        public string TechnicalAddress { get; set; }
    }

    [TrackedAs(EntityType.AnalogFlag)]
    public class AnalogFlag : PointDetailEntity
    {
        public float DefaultValue { get; set; }
    }

    [TrackedAs(EntityType.AnalogInput)]
    public class AnalogInput : LimitAlarmPointDetailEntity
    {
        public float CovIncrement { get; set; }

        public float Deadband { get; set; }

        public float SensorOffset { get; set; }

        public float RecordTestValue { get; set; }

        public string TerminalAddress { get; set; }
    }

    [TrackedAs(EntityType.AnalogOutput)]
    public class AnalogOutput : LimitAlarmPointDetailEntity
    {
        public float CovIncrement { get; set; }

        public float Deadband { get; set; }

        public float Hysterisis { get; set; }

        public float PwmPeriod { get; set; }

        public float RelinquishDefault { get; set; }

        public int CloseRunTime { get; set; }

        public int OpenRunTime { get; set; }

        public int PowerupSynchronization { get; set; }

        public int Synchronization { get; set; }

        public int UnderdriveRepeatCount { get; set; }

        public int UnderdriveRepeatTime { get; set; }

        public int SafetyPosition { get; set; }

        public string TerminalAddress { get; set; }
    }

    [TrackedAs(EntityType.AnalogValue)]
    public class AnalogValue : LimitAlarmPointDetailEntity
    {
        public float CovIncrement { get; set; }

        public float Deadband { get; set; }

        public float RelinquishDefault { get; set; }
    }

    [TrackedAs(EntityType.BF)]
    public class BinaryFlag : PointDetailEntity
    {
        public int DefaultValue { get; set; }
    }

    [TrackedAs(EntityType.BI)]
    public class BinaryInput : AlarmPointDetailEntity
    {
        public int AlarmValue { get; set; }

        public int Polarity { get; set; }

        public string TerminalAddress { get; set; }
    }

    [TrackedAs(EntityType.BO)]
    public class BinaryOutput : AlarmPointDetailEntity
    {
        public int AlarmValue { get; set; }

        public int Polarity { get; set; }

        public int RelinquishDefault { get; set; }

        public int SafetyPosition { get; set; }

        public string TerminalAddress { get; set; }
    }

    [TrackedAs(EntityType.BV)]
    public class BinaryValue : AlarmPointDetailEntity
    {
        public int AlarmValue { get; set; }

        public int RelinquishDefault { get; set; }
    }

    /// <summary>
    /// Details of a multi-state input, output or value point.
    /// </summary>
    [TrackedAs(EntityType.MultistateValue)]
    public class MultiStateValue : AlarmPointDetailEntity
    {
        /// <summary>
        /// Stored as text, unlike the int AlarmValue of the binary tables.
        /// </summary>
        public string AlarmValue { get; set; }

        public string FaultValue { get; set; }

        public int NoOfStates { get; set; }

        public int RelinquishDefault { get; set; }
    }
}
