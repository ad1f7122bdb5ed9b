namespace Honeywell.CPOpen.Tool.ICS.Presentation.Common
{
    /// <summary>
    /// Which event enrollment of a point the event-enrollment screen shows.
    /// </summary>
    public enum EventEnrollmentType
    {
        OverrideCounterEvents = 0,
        ElapseTimeEvents = 1,
        ChangeOfStateCountEvents = 2
    }
}
