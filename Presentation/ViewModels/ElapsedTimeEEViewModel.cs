namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// The elapsed-time event enrollment of a binary point, which also has a deadband and a
    /// reference.
    /// </summary>
    public class ElapsedTimeEEViewModel : EventEnrollmentBase
    {
        public string Deadband { get => Get<string>(); set => Set(value); }

        public string Reference { get => Get<string>(); set => Set(value); }
    }
}
