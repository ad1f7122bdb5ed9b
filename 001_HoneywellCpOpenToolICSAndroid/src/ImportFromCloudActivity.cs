/*
 * Loads the cloud project list behind an OperationProgressDialog and builds the adapter only once
 * that load succeeds. The adapter reports taps through IImportFromCloudCallback, which leads to
 * StartImporting or StartSyncing. Each of these runs the presenter call off the UI thread, with
 * the presenter's progress events wired to the dialog only for the length of that call. The token
 * read in OnCreate is passed to every presenter call, and the token-expiry handler stays attached
 * from OnCreate until OnDestroy.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Lists the projects of the cloud sync service with the token of the AUTH_TOKEN extra, and
    /// narrows the list by name as the user types. Tapping a project downloads it; a project
    /// already on the device is updated to its latest version instead. A finished import closes
    /// the screen with Result.Ok once the message is acknowledged.
    /// </summary>
    [Activity(Label = "Import from cloud", Icon = "@mipmap/icon", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ImportFromCloudActivity : BaseActionBarActivity, ImportFromCloudAdapter.IImportFromCloudCallback
    {
        private ICloudSyncPresenter _cloudPresenter;
        private string _token;
        /// <summary>
        /// Stays null until LoadProjects succeeds.
        /// </summary>
        private ImportFromCloudAdapter _adapter;
        private ListView _projectsListView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.import_from_cloud);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = GetString(Resource.String.import_project_button_text);
            SetActionbarTypeface();

            _token = Intent.GetStringExtra(ImportProjectSourceActivity.AUTH_TOKEN);
            _cloudPresenter = InversionOfControlWrapper.GetInstance().Create<ICloudSyncPresenter>();
            // Detached again in OnDestroy so the handler does not stay attached to the presenter
            // after this screen is gone.
            _cloudPresenter.OnTokenExpired += OnTokenExpired;
            _projectsListView = FindViewById<ListView>(Resource.Id.cloudProjectsListView);
            var searchEditText = FindViewById<EditText>(Resource.Id.cloudSearchEditText);
            // The null-conditional makes typing before the list has loaded do nothing instead of
            // throwing.
            searchEditText.TextChanged += (sender, e) => _adapter?.Filter.InvokeFilter(searchEditText.Text);

            LoadProjects();
        }

        protected override void OnResume()
        {
            base.OnResume();
            AnalyticsManager.TagScreen(Title);
        }

        /// <summary>
        /// A token the cloud refused closes this screen: the source screen below signs in again and
        /// opens a new one, or shows its unauthorized message.
        /// </summary>
        private void OnTokenExpired(object sender, System.EventArgs e)
        {
            Finish();
        }

        protected override void OnDestroy()
        {
            _cloudPresenter.OnTokenExpired -= OnTokenExpired;
            base.OnDestroy();
        }

        private void LoadProjects()
        {
            // Filled in on the background thread and read by the success action on the UI thread;
            // that action runs only when the operation returned null, so projects is then
            // non-null.
            List<ProjectCoreModel> projects = null;
            var progress = new OperationProgressDialog(this, GetString(Resource.String.cloud_loading));
            progress.Run(() =>
            {
                projects = _cloudPresenter.GetCloudProjectList(_token);
                // Only a null list is a failure: an empty list succeeds and shows an empty
                // adapter.
                return projects == null ? GetString(Resource.String.cloud_list_failed) : null;
            }, () =>
            {
                _adapter = new ImportFromCloudAdapter(this, projects, this);
                _projectsListView.Adapter = _adapter;
            });
        }

        public void StartImporting(int position)
        {
            // Read once on the UI thread, so the background work and the success action use the
            // same project object.
            var project = _adapter[position];
            var progress = new OperationProgressDialog(this, GetString(Resource.String.cloud_importing));
            progress.Run(() =>
            {
                // Attached just for this call; the finally block detaches it even when the import
                // throws, and Run then turns that exception into the message shown.
                _cloudPresenter.OnImportSyncProgress += progress.ShowProgress;
                try
                {
                    // A result with IsCompleted false and no error messages yields the
                    // load_project_failure_message text; a completed result yields null, so the
                    // success action runs.
                    return OperationProgressDialog.FailureOf(_cloudPresenter.ImportFromCloud(project.Guid, _token), GetString(Resource.String.load_project_failure_message));
                }
                finally
                {
                    _cloudPresenter.OnImportSyncProgress -= progress.ShowProgress;
                }
            }, () =>
            {
                AnalyticsManager.TagEvent(AnalyticsManager._cloudImportProjectEvent, AnalyticsManager._projectNameAttribute, project.ProjectName);
                ShowDoneAndClose(GetString(Resource.String.project_import_done));
            });
        }

        /// <summary>
        /// When the updated project is the open one, the shared network data is read again so the
        /// open screens show the new version.
        /// </summary>
        public void StartSyncing(int position)
        {
            var project = _adapter[position];
            var progress = new OperationProgressDialog(this, GetString(Resource.String.sync_text));
            progress.Run(() =>
            {
                _cloudPresenter.OnImportSyncProgress += progress.ShowProgress;
                try
                {
                    var failure = OperationProgressDialog.FailureOf(_cloudPresenter.SyncFromCloud(project.Guid, _token), GetString(Resource.String.load_project_failure_message));
                    // The open project is matched by its local Id, not by the cloud Guid used for
                    // the sync.
                    if (failure == null && project.Id == InversionOfControlWrapper.GetInstance().Create<IOpenProjectManager>().GetOpenProjectId())
                    {
                        // Runs on the background thread while the spinner is still showing, so the
                        // reload finishes before the done message appears.
                        InversionOfControlWrapper.GetInstance().Create<ISharedNetworkPresenter>().LoadData();
                    }
                    return failure;
                }
                finally
                {
                    _cloudPresenter.OnImportSyncProgress -= progress.ShowProgress;
                }
            }, () =>
            {
                AnalyticsManager.TagEvent(AnalyticsManager._cloudSyncingProjectEvent, AnalyticsManager._projectNameAttribute, project.ProjectName);
                ShowDoneAndClose(GetString(Resource.String.sync_done));
            });
        }

        private void ShowDoneAndClose(string message)
        {
            // Result.Ok is set only after the user acknowledges the message. A failure shown by
            // Run leaves the screen open with no result set.
            this.DisplayMessage(Title, message, clicked =>
            {
                SetResult(Result.Ok);
                Finish();
            });
        }
    }
}
