namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// The event enrollment of an accumulator's override counter.
    /// </summary>
    public class EventEnrollmentViewModel : EventEnrollmentBase
    {
    }
}
