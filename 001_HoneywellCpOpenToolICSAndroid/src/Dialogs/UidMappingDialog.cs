using System;
using Android.App;
using Android.Views;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CpOpen.Tool.ICS.Android.Dialogs
{
    /// <summary>
    /// Lets the user say which discovered controller, not yet mapped to the project, a project
    /// controller that does not answer really is. Mapping gives the project controller that
    /// controller's unique id and device instance. RefereshUIOnDialogClose is raised whenever the
    /// dialog closes.
    /// </summary>
    public class UidMappingDialog
    {
        private readonly Activity _activity;
        private readonly ISharedNetworkPresenter _networkPresenter;
        private readonly IControllerService _controllerService;
        private Dialog _dialog;
        private UnmappedOnlineControllersAdapter _adapter;
        /// <summary>
        /// Row of the chosen controller in the adapter's list; -1 until one is chosen.
        /// </summary>
        private int _selectedPosition = -1;

        public event Action RefereshUIOnDialogClose;

        public UidMappingDialog(Activity activity)
        {
            _activity = activity;
            _networkPresenter = InversionOfControlWrapper.GetInstance().Create<ISharedNetworkPresenter>();
            _controllerService = InversionOfControlWrapper.GetInstance().Create<IControllerService>();
        }

        public void MappingDialog(ControllerViewModel offlineController)
        {
            AnalyticsManager.TagScreen(AnalyticsManager._mappingDialog);
            _dialog = new Dialog(_activity);
            _dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            _dialog.SetContentView(Resource.Layout.uid_mapping_dialog);
            _dialog.FindViewById<TextView>(Resource.Id.uidMappingControllerName).Text = offlineController.ControllerName;

            // The adapter reports its preselected row while drawing, so the handler is attached
            // before the list is set.
            _adapter = new UnmappedOnlineControllersAdapter(_activity, offlineController);
            _adapter.RadioButtonChecked += (view, position) => _selectedPosition = position;
            _adapter.SetControllerList(_networkPresenter.GetUnmappedOnlineControllers());
            _dialog.FindViewById<ListView>(Resource.Id.uidMappingListView).Adapter = _adapter;

            var searchEditText = _dialog.FindViewById<EditText>(Resource.Id.uidMappingSearchEditText);
            // A pick indexes the list it was made in, so a new search drops it and the default row
            // of the filtered list is reported again.
            searchEditText.TextChanged += (sender, e) =>
            {
                _selectedPosition = _adapter.SavedPosition = -1;
                _adapter.Filter.InvokeFilter(searchEditText.Text);
            };

            _dialog.FindViewById<Button>(Resource.Id.uidMappingMapButton).Click += (sender, e) => MapController(offlineController);
            _dialog.FindViewById<Button>(Resource.Id.uidMappingCancelButton).Click += (sender, e) => _dialog.Dismiss();
            _dialog.DismissEvent += (sender, e) => RefereshUIOnDialogClose?.Invoke();
            _dialog.Show();
        }

        private void MapController(ControllerViewModel offlineController)
        {
            var onlineController = _adapter.GetSelectedItem(_selectedPosition);
            if (onlineController == null)
            {
                Toast.MakeText(_activity, _activity.GetString(Resource.String.uid_mapping_choose), ToastLength.Short).Show();
                return;
            }

            Logger.Info("Mapping", () => $"Controller {offlineController.ControllerId} mapped to instance {onlineController.InstanceNumber} at {TimeProvider.GetCurrentTime()}");
            _controllerService.MapOrUpdateControllerWithBarCodeScannedUniqueID(offlineController.ControllerId, onlineController.UniqueId, onlineController.InstanceNumber);
            _networkPresenter.ReloadControllerData(offlineController.ControllerId);
            _dialog.Dismiss();
        }
    }
}
