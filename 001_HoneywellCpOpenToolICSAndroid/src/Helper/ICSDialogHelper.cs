using Android.App;
using Android.Views;
using Android.Widget;

namespace Honeywell.CpOpen.Tool.ICS.Android.Helper
{
    public static class ICSDialogHelper
    {
        /// <summary>
        /// Builds, without showing it, the message that the chosen project is now the open one.
        /// The message view is also set as the dialog's content, so the caller can look up
        /// commonMessage before the dialog is first shown; showing moves it into the dialog.
        /// </summary>
        public static AlertDialog ProjectDialogView(Activity activity)
        {
            var messageView = LayoutInflater.From(activity).Inflate(Resource.Layout.project_switched_dialog, null);
            messageView.FindViewById<TextView>(Resource.Id.commonMessage).Text = activity.GetString(Resource.String.project_switched_message);
            var dialog = new AlertDialog.Builder(activity)
                .SetView(messageView)
                .SetPositiveButton(activity.GetString(Resource.String.project_switched_ok), (sender, e) => { })
                .Create();
            dialog.SetContentView(messageView);
            return dialog;
        }
    }
}
