namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums
{
    /// <summary>
    /// BACnet event state of a point, numbered as in the standard.
    /// </summary>
    public enum EventState
    {
        Normal = 0,
        Fault = 1,
        Offnormal = 2,
        HighLimit = 3,
        LowLimit = 4,
        LifeSafetyAlarm = 5
    }
}
