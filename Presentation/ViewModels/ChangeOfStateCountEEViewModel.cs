namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// The change-of-state-count event enrollment of a binary point.
    /// </summary>
    public class ChangeOfStateCountEEViewModel : EventEnrollmentBase
    {
    }
}
