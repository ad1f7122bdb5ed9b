namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces.UI
{
    /// <summary>
    /// The dialogs the platform shows while an application download is being prepared.
    /// </summary>
    public interface IApplicationDownloadSetupDialogBuilder
    {
        /// <summary>
        /// Tells the user that the controller did not answer.
        /// </summary>
        void ShowCommunicationFailure(string controllerName);
    }
}
