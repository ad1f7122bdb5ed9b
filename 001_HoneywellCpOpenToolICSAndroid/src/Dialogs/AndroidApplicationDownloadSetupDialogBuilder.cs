using Android.App;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces.UI;

namespace Honeywell.CpOpen.Tool.ICS.Android.Dialogs
{
    /// <summary>
    /// Shows the dialogs of the download preparation on the activity the download was started
    /// from. The presenter may call from any thread; DialogHelper builds the dialog on the UI
    /// thread.
    /// </summary>
    public class AndroidApplicationDownloadSetupDialogBuilder : IApplicationDownloadSetupDialogBuilder
    {
        private readonly Activity _activity;

        public AndroidApplicationDownloadSetupDialogBuilder(Activity activity)
        {
            _activity = activity;
        }

        public void ShowCommunicationFailure(string controllerName)
        {
            _activity.DisplayMessage(_activity.GetString(Resource.String.download_failure_title),
                string.Format(_activity.GetString(Resource.String.download_controller_not_responding), controllerName));
        }
    }
}
