namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums
{
    /// <summary>
    /// Outcome of writing a property to the controller or the database.
    /// </summary>
    public enum WriteStatus
    {
        Success = 0,
        OK = Success,
        Failed = 1,
        Failure = Failed,
        Error = Failed
    }
}
