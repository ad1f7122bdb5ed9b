/*
 * Lets the user pick where a project operation gets its data: list position 0 is the cloud and
 * position 1 is the second source. The operation type (import, sync or binary import) and the
 * project id are read from the intent in OnCreate, and they decide which activity or routine each
 * choice starts. The cloud choice passes through LoginToCloud, which opens the sign-in page when a
 * new sign-in is needed; its reply arrives in OnSigninCompleted, which leads to
 * ProceedCloudActivity and the per-operation dispatch. Cloud sync runs on a background thread.
 * Presenter events feed progress into a reused loader dialog, and the run ends in a rebuilt
 * completion or failure dialog. A token-expiry event triggers one re-login, and after that it
 * shows an unauthorized dialog.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Preferences;
using Android.Support.V4.Content;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Core.Authentication.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Sync.ClientAdapter;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Honeywell.CpOpen.Tool.ICS.Android.Authentication;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using GalaSoft.MvvmLight.Helpers;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    using Core = Honeywell.CPOpen.Tool.ICS.Core;

    /// <summary>
    /// The screen is locked to portrait, so rotation does not recreate it in the middle of a sync.
    /// </summary>
    [Activity(Label = "Import project", Icon = "@mipmap/icon", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ImportProjectSourceActivity : BaseActionBarActivity
    {
        /// <summary>
        /// Intent extra key for the project id; the same key is used when forwarding the id to the
        /// sync and binary-import screens.
        /// </summary>
        public const string PROJECTID = "ProjectId";
        public const string PROJECTGUID = "IsProjectGuid";
        /// <summary>
        /// Intent extra key for the operation type; when it is missing, OnCreate falls back to
        /// import.
        /// </summary>
        public const string IcsOperation = "IcsOperation";
        /// <summary>
        /// Shared-preference key under which ProceedCloudActivity stores the cloud URL.
        /// </summary>
        public const string CLOUD_URL = "CloudUrl";
        /// <summary>
        /// Intent extra key that carries the access token to the cloud import screen.
        /// </summary>
        public const string AUTH_TOKEN = "CloudToken";
        /// <summary>
        /// The display order must match the position constants below: index 0 is handled as the
        /// cloud and index 1 as the second source.
        /// </summary>
        private readonly List<string> _importSourcesArray = new List<string> { "Cloud", "CPO Studio" };
        private const string _cloudUrl = "https://cloud-connect.example";
        private const int _CloudGroupPosition = 0;
        private const int _CPOStudioGroupPosition = 1;
        /// <summary>
        /// Default project id when the intent has none; the import path never reads the id.
        /// </summary>
        private const int _wrongProjectId = 0;
        /// <summary>
        /// Request code for the cloud import screen; SyncPresenter_OnServiceNotAvailable reuses it
        /// to close that screen.
        /// </summary>
        private const int CloudActivityCode = 555;

        private ILoginManager _loginManager;
        private IUserService _userService;
        private IProjectService _projectService;

        private ICloudSyncPresenter _cloudPresenter;
        private ListView _importSourcesListView;
        private ImportProjectSourceAdapter _adapter;
        /// <summary>
        /// OnCreate overwrites this from the intent, so the initializer only matters before then.
        /// </summary>
        private int _operationType = 1;
        /// <summary>
        /// Set by a token expiry to force the sign-in page even when the session still checks as
        /// valid; ProceedCloudActivity clears it once the flow returns there.
        /// </summary>
        private bool _isRelogin;
        /// <summary>
        /// Set after one re-login has gone through; a later token expiry then shows the
        /// unauthorized dialog instead of signing in again.
        /// </summary>
        private bool _isReloginDone;
        /// <summary>
        /// True while a sign-in started by this screen is pending, so OnSigninCompleted only acts
        /// on replies this screen asked for.
        /// </summary>
        private bool _isSigningIn;
        private int _projectId;
        /// <summary>
        /// The progress loader, built once in LaunchDialog and reused; it stays null until the
        /// first cloud sync.
        /// </summary>
        private Dialog _importDialog;
        /// <summary>
        /// The result dialog, rebuilt by each of FailedDialog, SyncCompleteDialog and
        /// ShowDialogOnSyncFailure after they cancel the previous one.
        /// </summary>
        private Dialog _completeDialog;
        private Button _completeDialogOkButton;
        private Animation _animation;
        private ImageView _syncingImage;
        private SyncViewModel _mSyncModel;
        private TextView _cancelSync;
        private Typeface _typeMedium;
        private ProgressBar _importProgressBar;
        private TextView _importPercentTextView;
        private List<GalaSoft.MvvmLight.Helpers.Binding> _bindings = new List<GalaSoft.MvvmLight.Helpers.Binding>();

        public SyncViewModel MSyncModel
        {
            get { return _mSyncModel; }
            set { _mSyncModel = value; }
        }

        public ICloudSyncPresenter SyncPresenter
        {
            get
            {
                return _cloudPresenter;
            }
            set
            {
                _cloudPresenter = value;
            }
        }

        /// <summary>
        /// Holds the loader dialog's status text view, the same view that has the dialogContent id.
        /// </summary>
        public TextView ImportStatusTextview
        {
            get { return _cancelSync; }
            set { _cancelSync = value; }
        }

        /// <summary>
        /// Resolves the services from the container, reads the project id and operation from the
        /// intent, and subscribes to the presenter and login events that drive the cloud flow.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.project_import_list);

            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);

            _typeMedium = Typeface.CreateFromAsset(Assets, "fonts/HoneywellSans-Medium.otf");

            // Must come after SetContentView, because it looks up the list view in that layout.
            InitImportSources();

            _projectId = Intent.GetIntExtra(PROJECTID, _wrongProjectId);
            _operationType = Intent.GetIntExtra(IcsOperation, (int)Core.Constant.OperationType.Import);
            _userService = InversionOfControlWrapper.GetInstance().Create<IUserService>();
            _projectService = InversionOfControlWrapper.GetInstance().Create<IProjectService>();
            SyncPresenter = InversionOfControlWrapper.GetInstance().Create<ICloudSyncPresenter>();
            MSyncModel = SyncPresenter.GetSyncViewModel();
            // These two presenter subscriptions last for the activity's lifetime and are removed
            // in OnDestroy.
            SyncPresenter.OnTokenExpired += SyncPresenter_OnTokenExpired;
            SyncPresenter.OnServiceNotAvailable += SyncPresenter_OnServiceNotAvailable;
            _loginManager = new LoginManager(this, ApplicationInfo.LoadLabel(PackageManager));
            _loginManager.OnSignInCompleted += OnSigninCompleted;

            // Must run after _operationType is read; a value outside the three cases leaves the
            // title unchanged.
            SetTitleBasedOnOperation();
            SetActionbarTypeface();
            Logger.Debug("ActivityLifeCycleMethod", () => "ImportProjectSource : OnCreate at " + TimeProvider.GetCurrentTime());
        }

        private void SetTitleBasedOnOperation()
        {
            switch (_operationType)
            {
                case (int)Core.Constant.OperationType.Import:
                    SupportActionBar.Title = GetString(Resource.String.import_project_button_text);
                    break;
                case (int)Core.Constant.OperationType.Sync:
                    SupportActionBar.Title = GetString(Resource.String.sync_title);
                    break;
                case (int)Core.Constant.OperationType.ImportBinaries:
                    SupportActionBar.Title = GetString(Resource.String.ImportBinaries_title);
                    break;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            // The click handler is attached only while the screen is resumed, so it is never added
            // twice across pause and resume cycles.
            _importSourcesListView.ItemClick -= ListViewItemClicked;
        }

        protected override void OnResume()
        {
            base.OnResume();
            AnalyticsManager.TagScreen(Title);
            _importSourcesListView.ItemClick += ListViewItemClicked;
        }
        protected override void OnDestroy()
        {
            // The presenter is only unsubscribed when it was created.
            if (SyncPresenter != null)
            {
                SyncPresenter.OnTokenExpired -= SyncPresenter_OnTokenExpired;
                SyncPresenter.OnServiceNotAvailable -= SyncPresenter_OnServiceNotAvailable;
            }
            base.OnDestroy();
            Logger.Debug("ActivityLifeCycleMethod", () => "ImportProjectSource : OnDestroy at " + TimeProvider.GetCurrentTime());
        }

        /// <summary>
        /// Opens the sign-in page when a re-login is forced or the session is not valid; otherwise
        /// it goes straight to the cloud operation.
        /// </summary>
        private void LoginToCloud()
        {
            try
            {
                if (_isRelogin || !_loginManager.IsSessionValid)
                {
                    // The flag is set before the page opens, so OnSigninCompleted accepts the
                    // reply to this request.
                    _isSigningIn = true;
                    _loginManager.LoadSigninPage();
                }
                else
                {
                    ProceedCloudActivity();
                }
            }
            catch (Exception e)
            {
                // Any exception thrown synchronously by the session check, the sign-in page or the
                // cloud dispatch is logged, and a server-down dialog is posted to the UI thread.
                Logger.Fatal("Exception",
                    () =>
                        $"Message: {e.Message}\n Stacktrace: {e.StackTrace} at time {TimeProvider.GetCurrentTime()}");
                Core.UITaskExecutor.Execute(() => { FailedDialog(this.Resources.GetString(Resource.String.server_down_message)); });
            }
        }

        /// <summary>
        /// Saves the cloud URL to the default shared preferences before each cloud operation runs,
        /// unless a URL is already set there.
        /// </summary>
        private void ProceedCloudActivity()
        {
            using (var preferences = PreferenceManager.GetDefaultSharedPreferences(Application.Context))
            {
                // An existing URL is left as it is; Commit writes the new value synchronously.
                if (!preferences.Contains(CLOUD_URL))
                    preferences.Edit().PutString(CLOUD_URL, _cloudUrl).Commit();
                // After a forced re-login, any loader or result dialog from the failed attempt is
                // closed. The flags then move from retry to done, so no second re-login can
                // happen.
                if (_isRelogin)
                {
                    if (_importDialog != null)
                    {
                        _importDialog.Cancel();
                    }
                    if (_completeDialog != null)
                    {
                        _completeDialog.Cancel();
                    }
                    _isRelogin = false;
                    _isReloginDone = true;
                }
                if (String.IsNullOrEmpty(_loginManager.AccessToken))
                {
                    _isSigningIn = true;
                    _loginManager.LoadSigninPage();
                }
                // An operation value outside the three cases starts nothing.
                switch (_operationType)
                {
                    case (int)Core.Constant.OperationType.Import:
                        StartImportFromCloud(_loginManager.AccessToken);
                        break;
                    case (int)Core.Constant.OperationType.Sync:
                        StartSyncFromCloud(_projectId, _loginManager.AccessToken);
                        break;
                    case (int)Core.Constant.OperationType.ImportBinaries:
                        ImportBinariesFromCloud(_projectId, _loginManager.AccessToken);
                        break;
            }
            }
        }
        /// <summary>
        /// Hands the project id, the cloud source value and the token to the binary-import screen;
        /// this screen stays underneath it.
        /// </summary>
        public void ImportBinariesFromCloud(int projectId, string token)
        {
            using (var syncActivity = new Intent(this, typeof(ImportBinariesActivity)))
            {
                syncActivity.PutExtra(PROJECTID, projectId);
                // These two extra keys are literals rather than the constants above, so the
                // receiving screen must read "Source" and "Token".
                syncActivity.PutExtra("Source", (int)ImportBinariesActivity.BinariesSource.Cloud);
                syncActivity.PutExtra("Token", token);
                StartActivity(syncActivity);
            }
        }
        /// <summary>
        /// Opens the binary-import login for the second source; no project id is passed.
        /// </summary>
        public void ImportBinariesFromStudio()
        {
            using (var syncActivity = new Intent(this, typeof(ImportBinaryLogin)))
            {
                StartActivity(syncActivity);
            }
        }

        /// <summary>
        /// The sign-in page reports back here. The flow continues only if sign-in succeeded and the
        /// user service also reports a logged-in user; in every other case this screen closes.
        /// The end of a renewal that IsSessionValid started is also reported here and is ignored,
        /// because the cloud work already went on.
        /// </summary>
        private void OnSigninCompleted(object sender, bool isLoginSuccessFul)
        {
            if (!_isSigningIn)
            {
                return;
            }
            // Cleared before dispatching, so a repeated report cannot start the cloud operation
            // twice.
            _isSigningIn = false;
            Logger.Debug("Login",
               () => "isLoginSuccessFul value = " + isLoginSuccessFul.ToString() + "Islogged in value  " + _userService.IsLoggedIn.ToString() + TimeProvider.GetCurrentTime());
            // The flow continues only when both the sign-in result and the user service agree that
            // the user is logged in.
            if (isLoginSuccessFul)
            {
                if (_userService.IsLoggedIn)
                {
                    ProceedCloudActivity();
                }
                else
                {
                    Finish();
                }
            }
            else
            {
                Finish();
            }
        }

        /// <summary>
        /// Started for a result with CloudActivityCode, so that FinishActivity can close it when
        /// the service is reported unavailable.
        /// </summary>
        private void StartImportFromCloud(string token)
        {
            using (var importFromCloud = new Intent(this, typeof(ImportFromCloudActivity)))
            {
                importFromCloud.PutExtra(AUTH_TOKEN, token);
                StartActivityForResult(importFromCloud, CloudActivityCode);
            }
        }

        /// <summary>
        /// This screen is not finished here, so Back returns to the source list.
        /// </summary>
        private void StartImportFromCPO()
        {
            using (var importFromCPO = new Intent(this, typeof(ImportCPOStudio)))
            {
                StartActivity(importFromCPO);
            }
        }

        /// <summary>
        /// The adapter takes the fixed source list, whose order defines the positions that
        /// ListViewItemClicked tests.
        /// </summary>
        private void InitImportSources()
        {
            _importSourcesListView = FindViewById<ListView>(Resource.Id.importSourcesListView);
            _adapter = new ImportProjectSourceAdapter(this, _importSourcesArray);
            _importSourcesListView.Adapter = _adapter;
        }

        /// <summary>
        /// Handles an expired token from the presenter. The first time, it forces a fresh sign-in
        /// through LoginToCloud. Once a re-login has completed, it shows an unauthorized dialog on
        /// the UI thread instead.
        /// </summary>
        private void SyncPresenter_OnTokenExpired(object sender, EventArgs e)
        {
            if (!_isReloginDone)
            {
                _isRelogin = true;
                LoginToCloud();
            }
            else
            {
                Core.UITaskExecutor.Execute(() => { FailedDialog("Unauthorized access. You are not authorized to access the project."); });
            }
        }

        /// <summary>
        /// Closes the cloud import screen if it is open, then shows the presenter's message on the
        /// UI thread.
        /// </summary>
        private void SyncPresenter_OnServiceNotAvailable(object sender, string message)
        {
            FinishActivity(CloudActivityCode);
            Core.UITaskExecutor.Execute(() => { FailedDialog(message); });
        }

        /// <summary>
        /// Shows a non-cancelable loader, then on a background thread syncs the project from the
        /// cloud by its Guid. Only if that sync completes does it export the latest changeset.
        /// Progress events update the loader while the work runs, and the outcome becomes a
        /// completion or failure dialog.
        /// </summary>
        private void StartSyncFromCloud(int projectId, string token)
        {
            // Not cancelable, so Back or a tap outside cannot hide the loader while the background
            // work is running.
            LaunchDialog(this.Resources.GetString(Resource.String.sync_text), false);

            Core.BackgroundTaskExecutor.Execute(() =>
            {
                try
                {
                    // Subscribed inside the task and removed in finally, so each run has its own
                    // handlers and repeated syncs do not stack them.
                    SyncPresenter.OnImportSyncProgress += SyncPresenter_OnImportSyncProgress;
                    SyncPresenter.OnProgressPercentChanged += SyncPresenter_OnProgressPercentUpdated;
                    CloudExportStatus cloudExportStatus = new CloudExportStatus { Result = ExportResult.Fail };
                    Logger.Debug("Connection", () => $"Sync To Studio : Connected : {TimeProvider.GetCurrentTime()}");
                    // The project is looked up by its local id, while the cloud calls use its
                    // Guid.
                    string projectGuid = _projectService.GetById(projectId).Guid;
                    Core.Interfaces.InsertOperationResult syncResult = SyncPresenter.SyncFromCloud(projectGuid, token);

                    if (syncResult.IsCompleted)
                    {
                        // The export runs only after the sync has completed.
                        cloudExportStatus = SyncPresenter.ExportLatestChangeset(projectId, projectGuid, token);

                        switch (cloudExportStatus.Result)
                        {
                            case ExportResult.Success:
                                
                                {
                                    // Only when the synced project is the one currently open is
                                    // the shared network data reloaded.
                                    var openProjectManager = InversionOfControlWrapper.GetInstance().Create<IOpenProjectManager>();
                                    if (projectId == openProjectManager.GetOpenProjectId())
                                    {
                                        InversionOfControlWrapper.GetInstance().Create<ISharedNetworkPresenter>().LoadData();
                                    }
                                }
                                Core.UITaskExecutor.Execute(() => { SyncCompleteDialog(); });
                                break;
                            case ExportResult.Fail:
                                    string errorMessage = "Sync Failed.";
                                    // The first error message, if there is one, replaces the
                                    // generic text; for example, ErrorMessages of "Timeout" and
                                    // "Denied" shows "Timeout".
                                    if (cloudExportStatus.ErrorMessages != null && cloudExportStatus.ErrorMessages.Count != 0)
                                    {
                                        errorMessage = cloudExportStatus.ErrorMessages[0];
                                    }

                                    Core.UITaskExecutor.Execute(() => ShowDialogOnSyncFailure(errorMessage));
                                    break;
                            // Any other export result is shown as a completed sync.
                            default:
                                Core.UITaskExecutor.Execute(() => { SyncCompleteDialog(); });
                                break;
                        }
                    }
                    else
                    {
                        string errorMessage = "Sync Failed.";
                        if (syncResult.ErrorMessages != null && syncResult.ErrorMessages.Count > 0)
                        {
                            errorMessage = syncResult.ErrorMessages[0];
                        }

                        // Called from the background thread; ShowDialogOnSyncFailure posts its own
                        // work to the UI thread.
                        ShowDialogOnSyncFailure(errorMessage);
                    }
                }
                catch (BaseException ex)
                {
                    Logger.Fatal("Exception",
                   () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
                    DisplayExceptionMessage(ex.UserMessage);
                }
                finally
                {
                    // The progress handlers are removed whatever the outcome, including after a
                    // caught BaseException.
                    if (SyncPresenter != null)
                    {
                        SyncPresenter.OnProgressPercentChanged -= SyncPresenter_OnProgressPercentUpdated;
                    }
                    SyncPresenter.OnImportSyncProgress -= SyncPresenter_OnImportSyncProgress;
                    _importDialog.Cancel();
                    _completeDialog?.Cancel();
                }
            });
        }

        private void SyncPresenter_OnImportSyncProgress(object sender, string status)
        {
            Core.UITaskExecutor.Execute(() =>
            {
                // ImportStatusTextview is the same view as dialogContent below. The first status
                // event therefore only replaces the sync text, and the switch from spinner to
                // percent bar happens from the second event on, unless a status equals the sync
                // text.
                if (!String.Equals(ImportStatusTextview.Text, this.Resources.GetString(Resource.String.sync_text)))
                {
                    _animation.Cancel();
                    _animation.Reset();
                    _syncingImage.Visibility = ViewStates.Gone;
                    _importProgressBar.Visibility = ViewStates.Visible;
                    _importPercentTextView.Visibility = ViewStates.Visible;
                    _syncingImage.Background = null;
                }
                _importDialog.FindViewById<TextView>(Resource.Id.dialogContent).Text = status;
            });
        }

        /// <summary>
        /// Passes the project id to the second source's sync screen and finishes this one, so Back
        /// does not return here.
        /// </summary>
        private void StartSyncFromCPO(int projectId)
        {
            using (var syncActivity = new Intent(this, typeof(SyncCPOStudio)))
            {
                syncActivity.PutExtra(PROJECTID, projectId);
                StartActivity(syncActivity);
                Finish();
            }
        }

        /// <summary>
        /// Builds the loader dialog once and reuses it. Each call resets its text, its
        /// cancelability and the rotating spinner, and hides the percent views until progress
        /// events arrive.
        /// </summary>
        private void LaunchDialog(string syncText, bool cancelable = true)
        {
            // A fresh animation is loaded on every call, because the progress handler cancels and
            // resets the previous one.
            _animation = AnimationUtils.LoadAnimation(this, Resource.Animation.rotate_sync_animation_clockwise);

            if (_importDialog == null)
            {
                _importDialog = new Dialog(this);
                _importDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                _importDialog.SetContentView(Resource.Layout.dialog_loader);
                ImportStatusTextview = _importDialog.FindViewById<TextView>(Resource.Id.dialogContent);
                _importProgressBar = _importDialog.FindViewById<ProgressBar>(Resource.Id.ImportProgressBar);
                _importPercentTextView = _importDialog.FindViewById<TextView>(Resource.Id.ImportPercentTextView);
                ImportStatusTextview.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.DarkLiver)));
                ImportStatusTextview.Typeface = _typeMedium;
            }
            ImportStatusTextview.Text = syncText;
            _importDialog.SetCancelable(cancelable);
            _syncingImage = _importDialog.FindViewById<ImageView>(Resource.Id.syncingImage);
            _syncingImage.StartAnimation(_animation);
            _importProgressBar.Visibility = ViewStates.Gone;
            _importPercentTextView.Visibility = ViewStates.Gone;
            _importDialog.Show();
        }

        /// <summary>
        /// Any earlier result dialog is closed and a new one is built, so the layout and text are
        /// always those of this failure.
        /// </summary>
        private void FailedDialog(string failMessage = null)
        {
            _completeDialog?.Cancel();
            _completeDialog = new Dialog(this);
            _completeDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            _completeDialog.SetCancelable(true);
            // Uses the same layout as SyncCompleteDialog, with the error icon set below.
            _completeDialog.SetContentView(Resource.Layout.dialog_export_complete_failure);

            var displayImage = _completeDialog.FindViewById<ImageView>(Resource.Id.imageDialog);
            var displayText = _completeDialog.FindViewById<TextView>(Resource.Id.dialogContent);
            displayImage.SetImageResource(Resource.Drawable.sync_error_icon_dark);

            // A null or empty message falls back to the generic load-failure text.
            if (string.IsNullOrEmpty(failMessage))
            {
                displayText.Text = this.Resources.GetString(Resource.String.load_project_failure_message);
            }
            else
            {
                displayText.Text = failMessage;
            }
            _completeDialogOkButton = _completeDialog.FindViewById<Button>(Resource.Id.close_sync_button);
            // The handler is attached to the new dialog's button, so handlers never pile up on one
            // button across dialogs.
            _completeDialogOkButton.Click += (b, c) => _completeDialog.Cancel();
            // The loader is null when no cloud sync has run yet, for example when sign-in throws;
            // the check covers that case.
            if (_importDialog != null)
            {
                _importDialog.Cancel();
            }
            _completeDialog.Show();
        }

        /// <summary>
        /// Any earlier result dialog is closed and a new one is built, so the completion text and
        /// layout are always current.
        /// </summary>
        private void SyncCompleteDialog()
        {
            if (_completeDialog != null)
            {
                _completeDialog.Cancel();
            }
            _completeDialog = new Dialog(this);
            _completeDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            // Not cancelable, so only the button closes it.
            _completeDialog.SetCancelable(false);
            _completeDialog.SetContentView(Resource.Layout.dialog_export_complete_failure);
            _completeDialog.FindViewById<TextView>(Resource.Id.dialogContent).Text = GetString(Resource.String.sync_done);
            _completeDialogOkButton = _completeDialog.FindViewById<Button>(Resource.Id.close_sync_button);
            _completeDialogOkButton.Click += (b, c) => _completeDialog.Cancel();
            // This is only reached from StartSyncFromCloud, after LaunchDialog has created the
            // loader.
            _importDialog.Cancel();
            _completeDialog.Show();
        }

        private void ShowAlertDialog(TextView buttonToClick)
        {
            var dialog = new AlertDialogManager(this);
            dialog.LaunchFailureDialog(buttonToClick, this.Resources.GetString(Resource.String.load_project_failure_message), false);
        }

        private void ShowAlertDialog(bool isSuccessful)
        {
            Toast.MakeText(this, this.Resources.GetString(Resource.String.errormsg_sharedlibrary), ToastLength.Short);
        }

        /// <summary>
        /// Can be called from any thread, because all of its dialog work is posted to the UI
        /// thread. It replaces any result dialog with a non-cancelable one in the sync-failed
        /// layout that shows the given text, and it closes the loader.
        /// </summary>
        private void ShowDialogOnSyncFailure(string status)
        {
            Core.UITaskExecutor.Execute(() =>
            {
                if (_completeDialog != null)
                {
                    _completeDialog.Cancel();
                }
                _completeDialog = new Dialog(this);
                _completeDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                _completeDialog.SetCancelable(false);
                _completeDialog.SetContentView(Resource.Layout.dialog_export_synchfailed);
                // A new dialog is built on each call, so it always shows the current message.
                _completeDialog.FindViewById<TextView>(Resource.Id.dialogContent).Text = status;
                _completeDialogOkButton = _completeDialog.FindViewById<Button>(Resource.Id.close_sync_button);
                _completeDialogOkButton.Click += (b, c) => _completeDialog.Cancel();
                _importDialog.Cancel();
                _completeDialog.Show();
            });
        }

        /// <summary>
        /// Sets the bar and the label together on the UI thread; for example, 42 gives a bar at 42
        /// and the text "42%".
        /// </summary>
        private void SyncPresenter_OnProgressPercentUpdated(object sender, int percent)
        {
            Core.UITaskExecutor.Execute(() =>
            {
                _importProgressBar.Progress = percent;
                _importPercentTextView.Text = percent.ToString() + "%";
            });
        }

        /// <summary>
        /// Reports Ok to the calling activity and closes this screen.
        /// </summary>
        private void HandleSuccessClicked(bool obj)
        {
            SetResult(Result.Ok);
            Finish();
        }

        /// <summary>
        /// Position 0 goes through cloud sign-in and position 1 goes to the second source; any
        /// other position does nothing.
        /// </summary>
        private void ListViewItemClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            switch (e.Position)
            {
                case _CloudGroupPosition:
                    LoginToCloud();
                    break;
                case _CPOStudioGroupPosition:
                    StartCpoStudioOperations();
                    break;
            }
        }

        /// <summary>
        /// Dispatches the second-source choice on the operation type: import and binary import
        /// leave this screen open, while sync finishes it.
        /// </summary>
        private void StartCpoStudioOperations()
        {
            switch (_operationType)
            {
                case (int)Core.Constant.OperationType.Import:
                    StartImportFromCPO();
                    break;
                case (int)Core.Constant.OperationType.Sync:
                    StartSyncFromCPO(_projectId);
                    break;
                case (int)Core.Constant.OperationType.ImportBinaries:
                    ImportBinariesFromStudio();
                    break;
            }
        }
    }
}
