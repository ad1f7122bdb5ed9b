/*
 * Runs the download of compiled binary files to a controller from an Android activity.
 * DownloadApplication picks the target device instance and checks that the project's output folder
 * for the controller holds files. It then opens a progress dialog the user cannot cancel and hands
 * the transfer to the presenter on a background task. Progress and status callbacks are posted
 * back to the UI thread, where they update the view model's DisplayText, and a one-way binding
 * copies that text into the dialog. Completion or failure detaches the bindings, dismisses the
 * dialog and raises RaiseDownloadCompletedEvent, while PrepareDownload is a separate async step
 * handled by the presenter.
 */
using IoC = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Android.App;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces.UI;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Helpers;
using Android.Content;
using Android.Graphics;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    
    public class ApplicationDownloadDialog
    {
        #region Constants

        private const string DIALOGTITLE = "Download Binaries";
        private const string ZONE = "Zone";

        #endregion

        #region Private Variables
      
        private readonly Activity _activity;

        private IProjectService _projectService;
        /// <summary>
        /// Id of the project whose name forms the first folder of the binary path; it is looked up
        /// through the project service each time a download starts.
        /// </summary>
        private int _currentlyLoadedProjectId;
        private string nameForDownloadController = string.Empty;

        /// <summary>
        /// Device instance chosen by GetInstanceIdToDownloadBinaries; 0 means no target was found,
        /// and the download stops before any dialog opens.
        /// </summary>
        private int deviceInstanceForDownloadController;

        private readonly ControllerViewModel _controllerViewModel;

        private IApplicationDownloaderPresenter applicationDownloadPresenter;

        Animation animation;

        private ApplicationDownloadViewModel applicationDownloadViewModel;

        /// <summary>
        /// Bindings created for the progress dialog, kept so DismissCustomDialog can detach every
        /// one of them and stop view model changes from reaching a closed dialog.
        /// </summary>
        List<Binding> _bindings = new List<Binding>();

        Dialog dialogForAppDownload;

        ImageView downLoadingImage;

        TextView downlaodText;

        #endregion



        /// <summary>
        /// Resolves both services from the IoC container and seeds DisplayText with the start
        /// message before any binding exists.
        /// </summary>
        public ApplicationDownloadDialog(Activity activity, int currentlyLoadedProject, ControllerViewModel controllerViewModel)
        {
            Utility.AnalyticsManager.TagScreen("Download Binaries Dialog");
            _activity = activity;
            _projectService = IoC.InversionOfControlWrapper.GetInstance().Create<IProjectService>();
            applicationDownloadPresenter = IoC.InversionOfControlWrapper.GetInstance().Create<IApplicationDownloaderPresenter>();
            applicationDownloadViewModel = new ApplicationDownloadViewModel();            
            applicationDownloadViewModel.DisplayText = _activity.Resources.GetString(Resource.String.ApplicationDownloadStart);
            _currentlyLoadedProjectId = currentlyLoadedProject;
            _controllerViewModel = controllerViewModel;
        }


        private void DoBinding<TSource, TTarget>(Expression<Func<TSource>> sourcePropertyExpression, Expression<Func<TTarget>> targetPropertyExpression, BindingMode mode = BindingMode.OneWay)
        {
            // The binding returned by the MVVM Light helper is stored so it can be detached later.
            _bindings.Add(this.SetBinding(sourcePropertyExpression, targetPropertyExpression, mode));
        }


        public TextView DownloadText
        {
            get
            {
                return downlaodText;
            }
        }

        #region Public Methods



        /// <summary>
        /// Resolves a setup dialog builder for this activity and lets the presenter run the
        /// preparation with it; the presenter's result is returned unchanged.
        /// </summary>
        public async Task<PrepareDownloadResult> PrepareDownload()
        {
             var uiService = IoC.InversionOfControlWrapper.GetInstance().Create<Activity, IApplicationDownloadSetupDialogBuilder>
                  (_activity);
            return await applicationDownloadPresenter.PrepareDownloadAsync(_controllerViewModel, uiService);            
        }

        public void DownloadApplication()
        {
            nameForDownloadController = _controllerViewModel.ControllerName;
            deviceInstanceForDownloadController = GetInstanceIdToDownloadBinaries();
            if (deviceInstanceForDownloadController == 0)
            {
                DialogHelper.DisplayMessage(_activity, DIALOGTITLE, _activity.Resources.GetString(Resource.String.DownloadFailNoInstance));
                return;
            }

            var currentProject = _projectService.GetById(_currentlyLoadedProjectId);

            string projectName = currentProject.ProjectName;
            string sdCartPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            // Files are expected under MyDocuments, then the project name, then the controller
            // name, with both names escaped by FilePathHelper before they are joined.
            string binaryFilesPath = System.IO.Path.Combine(sdCartPath, Honeywell.CPOpen.Tool.ICS.Core.Utilities.FilePathHelper.EscapeFilePathPart(projectName), Honeywell.CPOpen.Tool.ICS.Core.Utilities.FilePathHelper.EscapeFilePathPart(nameForDownloadController));

            if (!System.IO.Directory.Exists(binaryFilesPath))
            {
                DialogHelper.DisplayMessage(_activity, DIALOGTITLE, _activity.Resources.GetString(Resource.String.DownloadFailFilesNotFound));
                return;
            }

            // GetFiles lists only files directly inside the folder, so a folder that is empty or
            // holds only subfolders fails the check below.
            var folders = System.IO.Directory.GetFiles(binaryFilesPath);

            if (folders == null || folders.Count() <= 0)
            {
                DialogHelper.DisplayMessage(_activity, DIALOGTITLE, _activity.Resources.GetString(Resource.String.DownloadFailFilesNotFound));
                return;
            }

            // The dialog and its binding are created on the calling thread before the background
            // task starts, so the first progress callback already finds a bound text view.
            DownLoadBinaryDialog();

            BackgroundTaskExecutor.Execute(() =>
            {
                try
                {
                    // Progress and status come through the two callbacks, which marshal to the UI
                    // thread before they touch any view.
                    applicationDownloadPresenter.Download(deviceInstanceForDownloadController, binaryFilesPath, ZONE,
                        DownloadProgress, DownloadStatus);                   
                }
                catch (BaseException exception)
                {
                    // Only BaseException is handled here: it is logged, then the dialog is
                    // dismissed and the exception's UserMessage is shown on the UI thread.
                    Logger.Fatal("Exception", () => { return $"Message: {exception.Message}\n Stacktrace: {exception.StackTrace} at time {TimeProvider.GetCurrentTime()}"; });
                    UITaskExecutor.Execute(() =>
                    {
                        DismissCustomDialog(dialogForAppDownload);
                        DialogHelper.DisplayMessage(_activity, DIALOGTITLE, exception.UserMessage);
                    });                    
                }
            });

        }

        public ApplicationDownloadViewModel ApplicationDownloadViewModel
        {
            get
            {
                return applicationDownloadViewModel;
            }
        }

        #endregion

        /// <summary>
        /// Picks the target in order: a controller the presenter matches by UniqueId, then the
        /// mapped device instance, then the controller's own instance number if it is online. Each
        /// source uses 0 for none, so with no match, MappedDeviceInstance 0 and an online
        /// controller with InstanceNumber 12 the result is 12; an offline controller gives 0.
        /// </summary>
        private int GetInstanceIdToDownloadBinaries()
        {
            int output = applicationDownloadPresenter.GetControllerWithMatchingUniqueId(_controllerViewModel.UniqueId);
            if (output != 0)
            {
                return output;
            }

            if(_controllerViewModel.MappedDeviceInstance != 0)
            {
                return _controllerViewModel.MappedDeviceInstance;
            }

            if (_controllerViewModel.IsOnline)
            {
                return _controllerViewModel.InstanceNumber;
            }

            return 0;
        }

        #region Event Handlers

        private void DownloadProgress(Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.File.FileProgressData file)
        {
            // The text joins the localized prefix, the file name derived from the file type and
            // the rounded percentage; 45 percent ends the text with "( 45% )".
            var progressText = $"{_activity.Resources.GetString(Resource.String.DownloadingFileProgress)} { Honeywell.CPOpen.Tool.ICS.Core.Common.PointDataConverter.GetApplicationFileName(file.FileType) } ( {file.PercentageDownloadedRoundOff}% )";

            UITaskExecutor.Execute(() =>
            {
                DownloadProgress(progressText);
            });
        }

        private void DownloadStatus(Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.Application.FileDownloadResult file)
        {                       
            // The two checks are independent, so a result that is complete and also carries a
            // failure reason runs both handlers in turn.
            if (file.IsDownloadComplete)
            {
                UITaskExecutor.Execute(() =>
                {
                    SuccessfulDownload();
                });                
            }

            if (!string.IsNullOrEmpty(file.ReasonForFailure))
            {
                UITaskExecutor.Execute(() =>
                {
                    FailedDownload(file.ReasonForFailure);
                });
            }
        }

        #endregion

        #region Private Implementation 

        private void DownloadProgress(string progress)
        {
            // Only the view model changes here; the binding set up in DownLoadBinaryDialog copies
            // the text to the dialog while it is still attached.
            applicationDownloadViewModel.DisplayText = progress;
        }

        private void SuccessfulDownload()
        {
            applicationDownloadViewModel.DisplayText = _activity.GetString(Resource.String.DownloadComplete);
            DismissCustomDialog(dialogForAppDownload);
            DialogHelper.DisplayMessage(_activity, DIALOGTITLE, _activity.GetString(Resource.String.DownloadComplete));

            // A mapped instance is used only once: after a successful download it is cleared
            // through the presenter and in the view model, so the next
            // GetInstanceIdToDownloadBinaries call no longer picks it.
            if (_controllerViewModel.MappedDeviceInstance != 0)
            {
                applicationDownloadPresenter.ResetMappedDeviceInstance(_controllerViewModel.ControllerId);
                _controllerViewModel.MappedDeviceInstance = 0;
            }
        }

        private void FailedDownload(string reasonForFailure)
        {
            applicationDownloadViewModel.DisplayText = reasonForFailure;
            DismissCustomDialog(dialogForAppDownload);
            DialogHelper.DisplayMessage(_activity, DIALOGTITLE, reasonForFailure);
        }

        /// <summary>
        /// Raised from DismissCustomDialog's finally block, so subscribers are told after each
        /// dismissal attempt, whether the download succeeded, failed or threw.
        /// </summary>
        public event EventHandler<EventArgs<ControllerViewModel>> RaiseDownloadCompletedEvent;

        private void DownLoadBinaryDialog()
        {
            animation = AnimationUtils.LoadAnimation(_activity, Resource.Layout.rotate);

            dialogForAppDownload = new Dialog(_activity);
            dialogForAppDownload.RequestWindowFeature((int)WindowFeatures.NoTitle);
            // Back presses and taps outside leave the dialog open, so only DismissCustomDialog
            // closes it.
            dialogForAppDownload.SetCancelable(false);
            dialogForAppDownload.SetContentView(Resource.Layout.downloadWindow);
            downLoadingImage = dialogForAppDownload.FindViewById<ImageView>(Resource.Id.img_DownLoading);
            downlaodText = dialogForAppDownload.FindViewById<TextView>(Resource.Id.txtDownloadProgress);
            downlaodText.Text = _activity.GetString(Resource.String.ApplicationDownloadStart);
            using (var typeface = Typeface.CreateFromAsset(_activity.Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                downlaodText.Typeface = typeface;
            }
            // This must run after downlaodText is assigned, because DownloadText reads that field
            // when the binding is set up.
            DoBinding(() => ApplicationDownloadViewModel.DisplayText, () => DownloadText.Text, BindingMode.OneWay);
            downLoadingImage.StartAnimation(animation);            
            dialogForAppDownload.Show();
        }

        private void DismissCustomDialog(Dialog dialog)
        {
            try
            {
                // Bindings are detached first, so later DisplayText changes no longer touch this
                // dialog's view.
                _bindings.ForEach(obj => obj.Detach());
                _bindings.Clear();
                // Dismiss is called only when the dialog still has its Java peer, is showing, and
                // the activity is neither finishing nor destroyed; otherwise the dialog is left as
                // it is.
                if (dialog != null && PeerConnectionHelper.HasPeerConnection(dialog))
                {
                    if (dialog.IsShowing)
                    {
                        if (_activity != null && !_activity.IsFinishing && !_activity.IsDestroyed)
                        {
                            dialog.Dismiss();
                        }
                    }
                }
            }
            catch (Java.Lang.IllegalArgumentException ex)
            {
                // An IllegalArgumentException raised while dismissing is logged as an error and
                // not rethrown.
                Logger.Error("Exception", () => { return $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}"; });
            }
            finally
            {
                dialog = null;
                RaiseDownloadCompletedEvent?.Invoke(this, new EventArgs<ControllerViewModel>(_controllerViewModel));
            }
        }


        #endregion
    }
}
