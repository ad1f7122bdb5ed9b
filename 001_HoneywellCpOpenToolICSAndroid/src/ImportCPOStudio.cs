using Android.App;
using Android.Content.PM;
using Android.OS;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Imports the project open in the chosen Studio workstation; on success the screen closes
    /// with Result.Ok once the message is acknowledged.
    /// </summary>
    [Activity(Label = "Import from Studio", Icon = "@mipmap/icon", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ImportCPOStudio : StudioConnectionActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportActionBar.Title = GetString(Resource.String.import_project_button_text);
            SetActionbarTypeface();
        }

        protected override void OnStudioSelected(string ipAddress, string passcode)
        {
            var progress = new OperationProgressDialog(this, GetString(Resource.String.studio_importing));
            progress.Run(() =>
            {
                StudioPresenter.OnImportSyncProgress += progress.ShowProgress;
                try
                {
                    var failure = OperationProgressDialog.FailureOf(StudioPresenter.ImportFromStudio(ipAddress, passcode), GetString(Resource.String.load_project_failure_message));
                    AnalyticsManager.TagEvent(failure == null ? AnalyticsManager._studioImportProjectEvent : AnalyticsManager._studioImportFailProjectEvent);
                    return failure;
                }
                finally
                {
                    StudioPresenter.OnImportSyncProgress -= progress.ShowProgress;
                }
            }, () => this.DisplayMessage(Title, GetString(Resource.String.project_import_done), clicked =>
            {
                SetResult(Result.Ok);
                Finish();
            }));
        }
    }
}
