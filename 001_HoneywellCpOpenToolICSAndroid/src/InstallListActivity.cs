/*
 * Shows and saves one controller's install checklist. The screen has four checkboxes, each with a
 * comment field that an image button shows or hides, and a button that opens the wiring checkout
 * screen. OnCreate reads the controller id, name and online status from the intent extras, builds
 * the views and creates the checklist service, and OnStart attaches the view handlers. OnResume
 * loads the first stored checklist for the controller and open project on a background thread and
 * writes it into the views on the UI thread. OnPause reads the views and saves them in the
 * background. While the user types, each comment edit is copied into a local model object and
 * switches its image button's icon.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using Android.Support.V7.App;
using Android.Support.V4.Content;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Android.Text;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    ///  This is class for Install Checklist View implementation - CheckList item Screen
    ///    First Initialize View and Events.
    ///    In OnResume - loads the saved checklist of the controller and updates the UI
    ///    On image button click - shows or hides the respective comment field
    ///    In OnPause - saves the checklist of the controller.
    /// </summary>
    [Activity(Label = "InstallListActivity", Theme = "@style/AppThemeHome",
    ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait, Icon = "@mipmap/icon")]
    public class InstallListActivity : BaseActionBarActivity
    {
        #region Constant

        /// <summary>
        /// These are intent extra keys. The online status arrives under CONTROLLERSTATUS and is
        /// passed on to the next screen under ISONLINE, so the same value travels under two
        /// different keys.
        /// </summary>
        private const string CONTROLLERSTATUS = "controller_status";
        private const string CONTROLLERNAME = "ControllerName";
        private const string CONTROLLERID = "ControllerId";
        private const string ISONLINE = "IsOnline";
        //StartCommissioning respective Values for Wiring checkoutList and Commissioning Checkout list screens
        private const string ISWIRINGCHECKOUT = "IsWiringCheckout";
        #endregion //End Constants

        #region Local Variable Declaration
        //InstallChecklist API Implmentation
        int _projectId = InversionOfControlWrapper.GetInstance().Create<IOpenProjectManager>().GetOpenProjectId();
        Context mContext;
        CheckBox mControllerInstalledCheckbox;
        CheckBox mPowerInstalledCheckbox;
        CheckBox mNetworkInstalledCheckbox;
        CheckBox mPointWiredCheckbox;
        EditText mControllerEditText;
        EditText mPowerEditText;
        EditText mNetworkEditText;
        EditText mPointEditText;
        ImageButton mControllerImgButton;
        ImageButton mPowerImgButton;
        ImageButton mNetworkImgButton;
        ImageButton mPointImgButton;
        Button mWiringCheckoutButton;
        /// <summary>
        /// Set once in OnCreate from the intent extras. It is used as the checklist lookup key and
        /// is also passed as an extra to the next screen.
        /// </summary>
        int mSelectedControllerID;
        string selectedControllerName;
        /// <summary>
        /// Holds the latest text of each comment field, written by the four TextChanged handlers.
        /// </summary>
        Utility.InstallCheckListModel installCheckListModelObject;
        bool controllerOnlineStatus;
        /// <summary>
        /// Created in OnCreate through the IoC wrapper, and used from background threads by both
        /// PopulateData and SaveData.
        /// </summary>
        private IInstallCheckListService _installChecklistService;
        #endregion //End Local Variables

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mContext = ApplicationContext;
            installCheckListModelObject = new Utility.InstallCheckListModel();
            _installChecklistService = InversionOfControlWrapper.GetInstance().Create<IInstallCheckListService>();

            // Order matters here. The extras supply the controller name that SetTitle formats into
            // the title, and InitialiseView must find the wiring button before ButtonEnableDisable
            // touches it.
            RetriveBundleValues();
            InitialiseView();
            SetTitle();
            // Passing true enables the wiring checkout button, makes it clickable and gives it the
            // common button background.
            ButtonEnableDisable(true);

            AnalyticsManager.TagScreen("Install Checkout");
            // The timestamp is formatted with the invariant culture, so the tagged value does not
            // depend on the device locale.
            AnalyticsManager.TagInstallChecklistEvent(selectedControllerName, DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Logger.Debug("ActivityLifeCycleMethod", () => "InstallListActivity : OnCreate at " + TimeProvider.GetCurrentTime());
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Handlers are attached on every start and detached in OnStop; keeping this pairing
            // stops a handler from being attached twice after a pause and resume without a stop.
            InitEvents();
        }

        protected override void OnResume()
        {
            base.OnResume();
            AnalyticsManager.TagScreen("Install List");
            // Setting the edit texts here fires the TextChanged handlers attached in OnStart, which
            // copies the loaded comments into the model and refreshes the comment icons.
            PopulateData();
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Saving on every pause stores the current state whenever the screen is left,
            // including when the user opens the wiring checkout screen. The write itself finishes
            // later on a background thread.
            SaveData();
        }
        protected override void OnStop()
        {
            base.OnStop();
            // Detaches the same nine handlers that InitEvents attached, so the next OnStart leaves
            // each event with exactly one subscription.
            mControllerEditText.TextChanged -= MControllerEditText_TextChanged;
            mPowerEditText.TextChanged -= MPowerEditText_TextChanged;
            mNetworkEditText.TextChanged -= MNetworkEditText_TextChanged;
            mPointEditText.TextChanged -= MPointEditText_TextChanged;
            mControllerImgButton.Click -= MControllerImgButton_Click;
            mPowerImgButton.Click -= MPowerImgButton_Click;
            mNetworkImgButton.Click -= MNetowrkImgButton_Click;
            mPointImgButton.Click -= MPointImgButton_Click;
            mWiringCheckoutButton.Click -= MWiringCheckoutButton_Click;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Each view wrapper is released after the base disposal. The null-conditional calls
            // skip any view that was never found, for example if disposal happens before
            // InitialiseView ran. An ObjectDisposedException is logged instead of being thrown.
            try
            {
                mControllerInstalledCheckbox?.Dispose();

                mPowerInstalledCheckbox?.Dispose();

                mNetworkInstalledCheckbox?.Dispose();

                mPointWiredCheckbox?.Dispose();

                mControllerEditText?.Dispose();

                mPowerEditText?.Dispose();

                mNetworkEditText?.Dispose();

                mPointEditText?.Dispose();

                mControllerImgButton?.Dispose();

                mPowerImgButton?.Dispose();

                mNetworkImgButton?.Dispose();

                mPointImgButton?.Dispose();

                mWiringCheckoutButton?.Dispose();

            }
            catch (ObjectDisposedException ex)
            {
                Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Logger.Debug("ActivityLifeCycleMethod", () => "InstallListActivity : OnDestroy at " + TimeProvider.GetCurrentTime());
            // Disposing here runs the Dispose(bool) override above with disposing set to true.
            base.Dispose();
        }

        /// <summary>
        /// Method name: RetriveBundleValues
        /// Descrition: This method is used to get values that are passed from Activity with intent object
        /// </summary>
        void RetriveBundleValues()
        {
            // Intent.Extras must not be null. Missing keys fall back to the Bundle defaults of 0,
            // false and null.
            mSelectedControllerID = Intent.Extras.GetInt(CONTROLLERID);
            controllerOnlineStatus = Intent.Extras.GetBoolean(CONTROLLERSTATUS);
            selectedControllerName = Intent.Extras.GetString(CONTROLLERNAME);
        }

        /// <summary>
        /// Method name: ButtonEnableDisable
        /// Descrition: This method is used to enable/disable the wiring checkout button.
        /// </summary>
        /// <param name="btn_wiring_checkout"></param>
        void ButtonEnableDisable(bool btn_wiring_checkout)
        {
            // For Wiring Commissioning Button enable/Disable check
            if (btn_wiring_checkout)
            {
                // Both Enabled and Clickable are set, so taps reach the click handler that
                // InitEvents attaches.
                mWiringCheckoutButton.Enabled = true;
                mWiringCheckoutButton.Clickable = true;
                mWiringCheckoutButton.SetBackgroundResource(Resource.Drawable.bg_common_button);
            }
            else
                mWiringCheckoutButton.SetBackgroundResource(Resource.Color.gray);
        }

        /// <summary>
        /// Method name: InitializeView
        /// Descrition: This method is used to itialize the view elements.
        /// </summary>
        void InitialiseView()
        {
            // Set our view from the layout resource
            SetContentView(Resource.Layout.layout_item_install_checklist);

            // SetContentView must run first, because FindViewById looks these ids up in the
            // content view.
            mControllerInstalledCheckbox = FindViewById<CheckBox>(Resource.Id.checkbox_installed_controller);
            mPowerInstalledCheckbox = FindViewById<CheckBox>(Resource.Id.checkbox_installed_power);
            mNetworkInstalledCheckbox = FindViewById<CheckBox>(Resource.Id.checkbox_installed_network);
            mPointWiredCheckbox = FindViewById<CheckBox>(Resource.Id.checkbox_point_wired);
            mControllerEditText = FindViewById<EditText>(Resource.Id.edittxt_controller);
            mPowerEditText = FindViewById<EditText>(Resource.Id.edittxt_power);
            mNetworkEditText = FindViewById<EditText>(Resource.Id.edittxt_network);
            mPointEditText = FindViewById<EditText>(Resource.Id.edittxt_point);
            mControllerImgButton = FindViewById<ImageButton>(Resource.Id.imagebutton_controller);
            mPowerImgButton = FindViewById<ImageButton>(Resource.Id.imagebutton_power);
            mNetworkImgButton = FindViewById<ImageButton>(Resource.Id.imagebutton_network);
            mPointImgButton = FindViewById<ImageButton>(Resource.Id.imagebutton_point);
            mWiringCheckoutButton = FindViewById<Button>(Resource.Id.btn_wiring_checkout);
            // Disposing the managed wrapper after the call releases only the C# handle. The
            // indicator stays set on the action bar.
            using (var backArow = ContextCompat.GetDrawable(this, Resource.Drawable.Ic_back_Android))
            {
                SupportActionBar.SetHomeAsUpIndicator(backArow);
            }
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // SetMaxLinesProperty, SetTypeFace and InitImages all rely on the views found above.
            SetMaxLinesProperty();
            //Set Typeface
            SetTypeFace();
            InitImages();
        }

        /// <summary>
        /// An empty field selects the unchecked icon and any text selects the expandable icon. At
        /// this point the fields hold only the layout's initial text, because PopulateData fills
        /// them later, in OnResume.
        /// </summary>
        private void InitImages()
        {
            mPointImgButton.SetImageResource(string.IsNullOrEmpty(mControllerEditText.Text.ToString()) ? Resource.Drawable.checkbox_unchecked : Resource.Drawable.item_expandable);
            mPowerImgButton.SetImageResource(string.IsNullOrEmpty(mPowerEditText.Text.ToString()) ? Resource.Drawable.checkbox_unchecked : Resource.Drawable.item_expandable);
            mNetworkImgButton.SetImageResource(string.IsNullOrEmpty(mNetworkEditText.Text.ToString()) ? Resource.Drawable.checkbox_unchecked : Resource.Drawable.item_expandable);
            mControllerImgButton.SetImageResource(string.IsNullOrEmpty(mControllerEditText.Text.ToString()) ? Resource.Drawable.checkbox_unchecked : Resource.Drawable.item_expandable);

        }

        /// <summary>
        /// Method name:SetTypeFace
        /// Descrition:This method is used to set the typeface of all text in this screen.
        /// </summary>
        void SetTypeFace()
        {
            // One typeface loaded from the app assets is assigned to all eight text views through
            // a chained assignment. The using block then disposes the managed wrapper.
            using (var mTypeface = global::Android.Graphics.Typeface.CreateFromAsset(Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                mControllerEditText.Typeface
                    = mPowerEditText.Typeface
                        = mNetworkEditText.Typeface
                             = mPointEditText.Typeface
                                 = mControllerInstalledCheckbox.Typeface
                                     = mPowerInstalledCheckbox.Typeface
                                       = mNetworkInstalledCheckbox.Typeface
                                         = mPointWiredCheckbox.Typeface = mTypeface;
            }
        }

        /// <summary>
        /// Method Name: SetMaxLinesProperty
        /// Description:This method is used to set the max lines & scrollbar for the edit text
        /// </summary>          
        void SetMaxLinesProperty()
        {
            // Turning off horizontal scrolling lets the comment text wrap. The 10-line cap stops
            // each field from growing taller than that.
            mControllerEditText.SetHorizontallyScrolling(false);
            mControllerEditText.SetMaxLines(10);

            mPowerEditText.SetHorizontallyScrolling(false);
            mPowerEditText.SetMaxLines(10);

            mNetworkEditText.SetHorizontallyScrolling(false);
            mNetworkEditText.SetMaxLines(10);

            mPointEditText.SetHorizontallyScrolling(false);
            mPointEditText.SetMaxLines(10);
        }

        /// <summary>
        /// Initialises all view events.
        /// </summary>
        void InitEvents()
        {
            // Handle Descriptions button clicks
            mControllerImgButton.Click += MControllerImgButton_Click;
            mPowerImgButton.Click += MPowerImgButton_Click;
            mNetworkImgButton.Click += MNetowrkImgButton_Click;
            mPointImgButton.Click += MPointImgButton_Click;
            mWiringCheckoutButton.Click += MWiringCheckoutButton_Click;
            mControllerEditText.TextChanged += MControllerEditText_TextChanged;
            mPowerEditText.TextChanged += MPowerEditText_TextChanged;
            mNetworkEditText.TextChanged += MNetworkEditText_TextChanged;
            mPointEditText.TextChanged += MPointEditText_TextChanged;
        }
        /// <summary>
        /// Fires for every edit, including the Text assignments made in PopulateData. For example,
        /// typing "loose wire" stores that text in PointWiredCorrectly and shows the expandable
        /// icon. Clearing the field stores an empty string and shows the unchecked icon.
        /// </summary>
        private void MPointEditText_TextChanged(object sender, TextChangedEventArgs e)
        {
                installCheckListModelObject.PointWiredCorrectly = e.Text.ToString();
                int imgsource = string.IsNullOrEmpty(e.Text.ToString()) ? Resource.Drawable.checkbox_unchecked : Resource.Drawable.item_expandable;

                mPointImgButton.SetImageResource(imgsource);
        }

        /// <summary>
        /// Follows the same pattern as the point field, writing NetworkInstalledCorrectly and
        /// updating the network button's icon.
        /// </summary>
        private void MNetworkEditText_TextChanged(object sender, TextChangedEventArgs e)
        {
                installCheckListModelObject.NetworkInstalledCorrectly = e.Text.ToString();
                int imgsource = string.IsNullOrEmpty(e.Text.ToString()) ? Resource.Drawable.checkbox_unchecked : Resource.Drawable.item_expandable;

                mNetworkImgButton.SetImageResource(imgsource);
        }

        /// <summary>
        /// Follows the same pattern, writing PowerInstalledCorrectly and updating the power
        /// button's icon.
        /// </summary>
        private void MPowerEditText_TextChanged(object sender, TextChangedEventArgs e)
        {
                installCheckListModelObject.PowerInstalledCorrectly = e.Text.ToString();
                int imgsource = string.IsNullOrEmpty(e.Text.ToString()) ? Resource.Drawable.checkbox_unchecked : Resource.Drawable.item_expandable;

                mPowerImgButton.SetImageResource(imgsource);
        }

        /// <summary>
        /// Follows the same pattern, writing ControllerInstalledCorrectly and updating the
        /// controller button's icon.
        /// </summary>
        private void MControllerEditText_TextChanged(object sender, TextChangedEventArgs e)
        {
                installCheckListModelObject.ControllerInstalledCorrectly = e.Text.ToString();
                int imgsource = string.IsNullOrEmpty(e.Text.ToString()) ? Resource.Drawable.checkbox_unchecked : Resource.Drawable.item_expandable;

                mControllerImgButton.SetImageResource(imgsource);
        }

        private void MWiringDiagramButton_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each image button toggles only its own comment field. A Visible field becomes Gone,
        /// which also removes it from the layout so the rows below move up. Any other state,
        /// including Invisible, becomes Visible.
        /// </summary>
        private void MPointImgButton_Click(object sender, EventArgs e)
        {
            if (mPointEditText.Visibility == ViewStates.Visible)
                mPointEditText.Visibility = ViewStates.Gone;
            else
                mPointEditText.Visibility = ViewStates.Visible;
        }

        private void MNetowrkImgButton_Click(object sender, EventArgs e)
        {
            if (mNetworkEditText.Visibility == ViewStates.Visible)
                mNetworkEditText.Visibility = ViewStates.Gone;
            else
                mNetworkEditText.Visibility = ViewStates.Visible;
        }

        private void MPowerImgButton_Click(object sender, EventArgs e)
        {
            if (mPowerEditText.Visibility == ViewStates.Visible)
                mPowerEditText.Visibility = ViewStates.Gone;
            else
                mPowerEditText.Visibility = ViewStates.Visible;
        }

        private void MControllerImgButton_Click(object sender, EventArgs e)
        {
            if (mControllerEditText.Visibility == ViewStates.Visible)
                mControllerEditText.Visibility = ViewStates.Gone;
            else
                mControllerEditText.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Opens ViewPointActivity for the same controller with the wiring checkout flag set to
        /// true. This screen's state is saved by OnPause as it is left.
        /// </summary>
        private void MWiringCheckoutButton_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(ViewPointActivity));
            intent.PutExtra(CONTROLLERNAME, selectedControllerName);
            intent.PutExtra(CONTROLLERID, mSelectedControllerID);
            intent.PutExtra(ISONLINE, controllerOnlineStatus);
            intent.PutExtra(ISWIRINGCHECKOUT, true);
            StartActivity(intent);
        }

        /// <summary>
        /// Set Title Method
        /// </summary>
        private void SetTitle()

        {
            // The resource string is used as a format string with the controller name as its only
            // argument, so RetriveBundleValues must run before this.
            Title = string.Format(Resources.GetString(Resource.String.app_label_active_controller), selectedControllerName);
            SetActionbarTypeface();
        }

        /// <summary>
        /// Get data of the install checklist
        /// </summary>
        private void PopulateData()
        {
            // The service query runs off the UI thread. Only when a record exists are the views
            // updated, and that update is posted back through UITaskExecutor because views may
            // only be changed on the UI thread. If no checklist is stored, the views keep their
            // current values.
            BackgroundTaskExecutor.Execute(() =>
            {
                // Filters by the controller id and the open project id and takes the first match,
                // or null when there is none.
                var checklistViewModel = _installChecklistService.GetFiltered(new InstallChecklistSearchParameters() { ControlelrId = mSelectedControllerID, ProjectId = _projectId }).FirstOrDefault();
                if (checklistViewModel != null)
                {
                    UITaskExecutor.Execute(() =>
                    {
                        mControllerInstalledCheckbox.Checked = checklistViewModel.IsControllerInstalled;
                        mPowerInstalledCheckbox.Checked = checklistViewModel.IsPowerLineInstalled;
                        mNetworkInstalledCheckbox.Checked = checklistViewModel.IsNetworkInstalled;
                        mPointWiredCheckbox.Checked = checklistViewModel.IsPointWired;
                        mControllerEditText.Text = checklistViewModel.ControllerInstallationComment;
                        mPowerEditText.Text = checklistViewModel.PowerLineInstallationComment;
                        mNetworkEditText.Text = checklistViewModel.NetworkInstallationComment;
                        mPointEditText.Text = checklistViewModel.PointWiringComment;
                    });
                }
            });
        }

        private void SaveData()
        {
            // The checkbox and text state is read from the views here on the UI thread, before
            // the background work starts.
            var isControllerInstalled = mControllerInstalledCheckbox.Checked;
            var isPowerLineInstalled = mPowerInstalledCheckbox.Checked;
            var isNetworkInstalled = mNetworkInstalledCheckbox.Checked;
            var isPointWired = mPointWiredCheckbox.Checked;
            var controllerComment = mControllerEditText.Text;
            var powerLineComment = mPowerEditText.Text;
            var networkComment = mNetworkEditText.Text;
            var pointComment = mPointEditText.Text;
            BackgroundTaskExecutor.Execute(() =>
            {
                // Runs on a background thread using the values read from the views.
                var checklistViewModel = _installChecklistService.GetFiltered(new InstallChecklistSearchParameters() { ControlelrId = mSelectedControllerID, ProjectId = _projectId }).FirstOrDefault();

                // True only when all four boxes are unchecked.
                var isInputUnChecked = !isControllerInstalled && !isPowerLineInstalled && !isNetworkInstalled && !isPointWired;

                // An untouched checklist never creates a new record. With no stored record and all
                // four boxes clear, nothing is saved, even if comments were typed. Once a record
                // exists, even an all-clear state is written, so unchecking the boxes is kept.
                if (checklistViewModel != null || !isInputUnChecked)
                {
                    // A fresh core model carries the full checklist state plus the controller and
                    // project ids on every save.
                    var model = new InstallChecklistCoreModel();
                    model.ControllerId = mSelectedControllerID;
                    model.IsControllerInstalled = isControllerInstalled;
                    model.IsPowerLineInstalled = isPowerLineInstalled;
                    model.IsNetworkInstalled = isNetworkInstalled;
                    model.IsPointWired = isPointWired;
                    model.ControllerInstallationComment = controllerComment;
                    model.PowerLineInstallationComment = powerLineComment;
                    model.NetworkInstallationComment = networkComment;
                    model.PointWiringComment = pointComment;
                    model.ProjectId = _projectId;
                    _installChecklistService.Save(model, true);
                }
            });
        }


    }//End Class
}//End namespace
