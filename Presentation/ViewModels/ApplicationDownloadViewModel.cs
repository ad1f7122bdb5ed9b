namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// The application download dialog's progress line.
    /// </summary>
    public class ApplicationDownloadViewModel : ObservableViewModel
    {
        public string DisplayText { get => Get<string>(); set => Set(value); }
    }
}
