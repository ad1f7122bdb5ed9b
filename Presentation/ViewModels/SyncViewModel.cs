namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// The import screen's handle on a cloud sync; the screen keeps it and reads nothing from it.
    /// </summary>
    public class SyncViewModel : ObservableViewModel
    {
    }
}
