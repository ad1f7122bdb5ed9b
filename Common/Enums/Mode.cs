namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums
{
    /// <summary>
    /// Whether a point follows its control logic or is held by a manual command or by being out
    /// of service.
    /// </summary>
    public enum Mode
    {
        Auto = 0,
        Manual = 1,
        OutOfService = Manual,
        UNAVAILABLE = Manual
    }
}
