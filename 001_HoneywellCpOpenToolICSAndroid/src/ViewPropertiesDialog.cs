/*
 * Shows a controller's properties in a dialog that the user can't cancel. A presenter taken from
 * the IoC container fills the values. ShowControllerProperties builds the dialog, looks up the
 * value and label views, applies fonts and makes this object the close button's click listener. It
 * then binds view-model properties to the value views before asking the presenter to fill them.
 * The isDialog flag blocks a second show while one is open, and only the close button clears it.
 * Closing detaches and clears every binding in _bindings before dismissing the dialog.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using GalaSoft.MvvmLight.Helpers;
using Java.Lang;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Shows one controller's properties in a dialog bound to a ControllerPropertiesViewModel. An
    /// instance can be reused, and each ShowControllerProperties call made while no dialog is open
    /// builds a fresh dialog and set of bindings.
    /// </summary>
    public class ViewPropertiesDialog : Java.Lang.Object, View.IOnClickListener
    {
        /// <summary>
        /// Owning activity, used to create each dialog and checked at dismissal so a finishing or
        /// destroyed activity's dialog is not dismissed.
        /// </summary>
        private readonly Activity _activity;
        /// <summary>
        /// Value views come from the txt* layout ids, while the txt* fields further down hold the
        /// label views from the lbl* ids.
        /// </summary>
        private TextView controllerName;
        private TextView instanceId;
        private TextView uniqueId;
        private TextView systemStatus;
        private TextView modelName;
        private TextView firmwareRevision;
        private TextView macAddress;
        private TextView applicationSoftwareVersion;
        private TextView ipAddress;
        private TextView lastApplicationDownload;
        /// <summary>
        /// Taken from the presenter on each fill, so it is replaced every time a new dialog is
        /// shown.
        /// </summary>
        private ControllerPropertiesViewModel controllerPropertiesViewModel;
        private Dialog mDialog;
        private TextView txtInstanceId;
        private TextView txtUniqueId;
        private TextView txtSystemStatus;
        private TextView txtModelName;
        private TextView txtFirmwareRevision;
        private TextView txtMacAddress;
        private TextView txtApplicationSoftwareVersion;
        private TextView txtIpAddress;
        private TextView txtLastApplicationDownload;
        private IControllerPropertiesPresenter controllerPropertiesPresenter;
        private Button saveButton;
        /// <summary>
        /// True from the moment a dialog is shown until the close button is clicked.
        /// </summary>
        private bool isDialog;
        private TypefaceProvider _typefaceProvider;

        /// <summary>
        /// Holds every binding made by DoBinding until DismissCustomDialog detaches and clears
        /// them, so each show's ten bindings are released on close.
        /// </summary>
        private readonly List<Binding> _bindings = new List<Binding>();

        public ViewPropertiesDialog(Activity activity)
        {
            // Tagged once per instance at construction, not on each ShowControllerProperties call.
            AnalyticsManager.TagScreen(nameof(ViewPropertiesDialog));
            _activity = activity;
            _typefaceProvider = InversionOfControlWrapper.GetInstance().Create<TypefaceProvider>();
        }

        /// <summary>
        /// These view properties are null until the first ShowControllerProperties call runs
        /// InitLayout, and afterwards they point at the latest dialog's views.
        /// </summary>
        public ControllerPropertiesViewModel ControllerPropertiesViewModel => controllerPropertiesViewModel;

        public TextView ControllerName => controllerName;

        public TextView InstanceId => instanceId;

        public TextView UniqueId => uniqueId;

        public TextView SystemStatus => systemStatus;

        public TextView ModelName => modelName;

        public TextView FirmwareRevision => firmwareRevision;

        public TextView MacAddress => macAddress;

        public TextView ApplicationSoftwareVersion => applicationSoftwareVersion;

        public TextView IpAddress => ipAddress;

        public TextView LastApplicationDownload => lastApplicationDownload;

        private void FillAdvancedControllerData(ControllerViewModel controllerViewModel)
        {
            // A new presenter is resolved for each fill, and its view model becomes the source for
            // the new bindings.
            controllerPropertiesPresenter = InversionOfControlWrapper.GetInstance().Create<IControllerPropertiesPresenter>();
            controllerPropertiesViewModel = controllerPropertiesPresenter.ControllerPropertiesViewModelData;
            // The bindings are attached before the presenter fills the view model, so the views
            // are already bound when its values are set.
            SetBindings();
            controllerPropertiesPresenter.FillControllerProperties(controllerViewModel);
        }

        public void ShowControllerProperties(ControllerViewModel controller)
        {
            // Calling again while a dialog is open does nothing, so the open dialog and its
            // bindings are left untouched.
            if (isDialog)
            {
                return;
            }

            // A new Dialog is created on every call made while no dialog is open and replaces the
            // reference to the previous one.
            mDialog = new Dialog(_activity);
            mDialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            // The dialog can't be cancelled, so the close button is how it closes, and that click
            // is also what resets isDialog.
            mDialog.SetCancelable(false);
            // InitLayout must run first because SetTypeface, the listener wiring and SetBindings
            // all use the view fields it assigns.
            InitLayout();
            SetTypeface();
            saveButton.SetOnClickListener(this);
            FillAdvancedControllerData(controller);

            // At this point mDialog was just created and isDialog was checked above, so this
            // branch is taken on every call that got this far.
            if(mDialog != null && isDialog == false)
            {
                mDialog.Show();
                isDialog = true;
            }
        }

        private void InitLayout()
        {
            // The content view has to be set before the FindViewById lookups, because they search
            // this dialog's layout.
            mDialog.SetContentView(Resource.Layout.LayoutViewControllerProperties);
            controllerName = mDialog.FindViewById<TextView>(Resource.Id.txtControllerName);
            instanceId = mDialog.FindViewById<TextView>(Resource.Id.txtInstanceId);
            uniqueId = mDialog.FindViewById<TextView>(Resource.Id.txtUniqueId);
            systemStatus = mDialog.FindViewById<TextView>(Resource.Id.txtSystemStatus);
            modelName = mDialog.FindViewById<TextView>(Resource.Id.txtModelName);
            firmwareRevision = mDialog.FindViewById<TextView>(Resource.Id.txtFirmwareRevision);
            macAddress = mDialog.FindViewById<TextView>(Resource.Id.txtMacAddress);
            applicationSoftwareVersion = mDialog.FindViewById<TextView>(Resource.Id.txtApplicationSoftwareVersion);
            ipAddress = mDialog.FindViewById<TextView>(Resource.Id.txtIpAddress);
            lastApplicationDownload = mDialog.FindViewById<TextView>(Resource.Id.txtLastApplicationDownload);
            // The label views come from the lbl* ids and get the medium font in SetTypeface.
            txtInstanceId = mDialog.FindViewById<TextView>(Resource.Id.lblInstanceId);
            txtUniqueId = mDialog.FindViewById<TextView>(Resource.Id.lblUniqueId);
            txtSystemStatus = mDialog.FindViewById<TextView>(Resource.Id.lblSystemStatus);
            txtModelName = mDialog.FindViewById<TextView>(Resource.Id.lblModelName);
            txtFirmwareRevision = mDialog.FindViewById<TextView>(Resource.Id.lblFirmwareRevision);
            txtMacAddress = mDialog.FindViewById<TextView>(Resource.Id.lblMacAddress);
            txtApplicationSoftwareVersion = mDialog.FindViewById<TextView>(Resource.Id.lblApplicationSoftwareVersion);
            txtIpAddress = mDialog.FindViewById<TextView>(Resource.Id.lblIpAddress);
            txtLastApplicationDownload = mDialog.FindViewById<TextView>(Resource.Id.lblLastApplicationDownload);
            // The field is named saveButton, but it holds the btnCloseView button, which is the id
            // OnClick reacts to.
            saveButton = mDialog.FindViewById<Button>(Resource.Id.btnCloseView);
        }

        private void SetTypeface()
        {
            // The value views get the book font and the label views the medium font, and
            // controllerName has no label view to style.
            var bookTypeFace = _typefaceProvider.GetBookFontPath();
            applicationSoftwareVersion.Typeface = bookTypeFace;
            macAddress.Typeface = bookTypeFace;
            firmwareRevision.Typeface = bookTypeFace;
            modelName.Typeface = bookTypeFace;
            systemStatus.Typeface = bookTypeFace;
            instanceId.Typeface = bookTypeFace;
            uniqueId.Typeface = bookTypeFace;
            controllerName.Typeface = bookTypeFace;
            ipAddress.Typeface = bookTypeFace;
            lastApplicationDownload.Typeface = bookTypeFace;
            var mediumTypeFace = _typefaceProvider.GetMediumFontPath();
            txtSystemStatus.Typeface = mediumTypeFace;
            txtApplicationSoftwareVersion.Typeface = mediumTypeFace;
            txtModelName.Typeface = mediumTypeFace;
            txtFirmwareRevision.Typeface = mediumTypeFace;
            txtMacAddress.Typeface = mediumTypeFace;
            txtUniqueId.Typeface = mediumTypeFace;
            txtInstanceId.Typeface = mediumTypeFace;
            txtIpAddress.Typeface = mediumTypeFace;
            txtLastApplicationDownload.Typeface = mediumTypeFace;
        }

        public void OnClick(View view)
        {
            // Only clicks from the close button are handled, and any other view id is ignored.
            if (view.Id == Resource.Id.btnCloseView)
            {
                if (mDialog != null)
                {
                    // The flag is cleared before dismissal, so a new dialog can be shown even if
                    // dismissal is skipped or throws.
                    isDialog = false;
                    DismissCustomDialog(mDialog);
                }
            }
        }

        private void DismissCustomDialog(Dialog dialog)
        {
            try
            {
                // Bindings are detached and cleared whether or not the dialog is dismissed below,
                // so these views stop receiving updates.
                _bindings.ForEach(obj =>
                {
                    obj.Detach();
                });
                _bindings.Clear();

                // Dismiss is called only when the Java peer still exists, the dialog is showing,
                // and the owning activity is neither finishing nor destroyed.
                if (dialog != null &&
                    dialog.HasPeerConnection() &&
                    dialog.IsShowing &&
                    _activity != null &&
                    !_activity.IsFinishing &&
                    !_activity.IsDestroyed)
                { 
                    dialog.Dismiss();
                }
            }
            catch (IllegalArgumentException ex)
            {
                Logger.Error(nameof(System.Exception),
                    () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
            }
            finally
            {
                dialog = null;
            }
        }


        /// <summary>
        /// Each binding is created with this object as its owner and stored in _bindings, so it can
        /// be detached when the dialog closes.
        /// </summary>
        private void DoBinding<TSource, TTarget>(System.Linq.Expressions.Expression<Func<TSource>> sourcePropertyExpression, System.Linq.Expressions.Expression<Func<TTarget>> targetPropertyExpression, BindingMode mode = BindingMode.OneWay)
        {
            _bindings.Add((this.SetBinding(sourcePropertyExpression, targetPropertyExpression, mode)));
        }

        private void SetBindings()
        {
            // TwoWay mode also copies text changes in the view back into the view-model property,
            // and all ten value views are bound this way.
            DoBinding(() => controllerPropertiesViewModel.ControllerName, () => controllerName.Text, BindingMode.TwoWay);
            DoBinding(() => controllerPropertiesViewModel.UniqueId, () => uniqueId.Text, BindingMode.TwoWay);
            DoBinding(() => controllerPropertiesViewModel.InstanceId, () => instanceId.Text, BindingMode.TwoWay);
            DoBinding(() => controllerPropertiesViewModel.SystemStatus, () => systemStatus.Text, BindingMode.TwoWay);
            DoBinding(() => controllerPropertiesViewModel.ModelName, () => modelName.Text, BindingMode.TwoWay);
            DoBinding(() => controllerPropertiesViewModel.FirmwareRevision, () => firmwareRevision.Text, BindingMode.TwoWay);
            DoBinding(() => controllerPropertiesViewModel.MacAddress, () => macAddress.Text, BindingMode.TwoWay);
            DoBinding(() => controllerPropertiesViewModel.ApplicationSoftwareVersion, () => applicationSoftwareVersion.Text, BindingMode.TwoWay);
            DoBinding(() => controllerPropertiesViewModel.IpAddress, () => ipAddress.Text, BindingMode.TwoWay);
            DoBinding(() => controllerPropertiesViewModel.LastApplicationDownload, () => lastApplicationDownload.Text, BindingMode.TwoWay);
        }
    }
}
