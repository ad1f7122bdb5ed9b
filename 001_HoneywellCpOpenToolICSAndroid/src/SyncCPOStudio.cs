/*
 * Completes the Studio connection screen: the base class finds and lists workstations, and picking
 * one runs the sync here inside a progress dialog. The sync work returns the failure text, or null
 * when it succeeded; after it, a message is shown and the screen closes when the message is
 * tapped.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Core.Sync;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Syncs the project given as the ProjectId extra with the chosen Studio workstation, which
    /// must have that project open. When the synced project is the open one, the shared network
    /// data is read again so the open screens show the result.
    /// </summary>
    [Activity(Label = "Sync with Studio", Icon = "@mipmap/icon", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SyncCPOStudio : StudioConnectionActivity
    {
        private int _projectId;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportActionBar.Title = GetString(Resource.String.sync_title);
            SetActionbarTypeface();
            // Stays 0 when the extra is missing.
            _projectId = Intent.GetIntExtra(ConstantsAndroid.PROJECT_ID, 0);
        }

        protected override void OnStudioSelected(string ipAddress, string passcode)
        {
            var progress = new OperationProgressDialog(this, GetString(Resource.String.sync_text));
            progress.Run(() =>
            {
                // The progress handler is attached only for this sync and detached in finally, so
                // a failing or early-returning sync leaves no dialog subscribed.
                StudioPresenter.OnImportSyncProgress += progress.ShowProgress;
                try
                {
                    var result = StudioPresenter.SyncWithStudio(ipAddress, passcode, _projectId);
                    // Both Success and Synced count as a good sync; any other result returns the
                    // failure text before the open-project check.
                    if (result != ExportResult.Success && result != ExportResult.Synced)
                    {
                        return GetString(Resource.String.studio_sync_failed);
                    }
                    // A project other than the open one needs no reload.
                    if (_projectId == InversionOfControlWrapper.GetInstance().Create<IOpenProjectManager>().GetOpenProjectId())
                    {
                        InversionOfControlWrapper.GetInstance().Create<ISharedNetworkPresenter>().LoadData();
                    }
                    return null;
                }
                finally
                {
                    StudioPresenter.OnImportSyncProgress -= progress.ShowProgress;
                }
            }, () => this.DisplayMessage(Title, GetString(Resource.String.sync_done), clicked => Finish()));
        }
    }
}
