/*
 * Shows the checkout reasons available for a point's checkout type, lets the user pick one and
 * attach a comment, and returns the choice to the caller. OnCreate reads the intent extras and
 * builds the custom toolbar and prompt from the checkout status. It then loads the reasons on a
 * background task and hands the finished list to the UI thread, where the adapter is created. The
 * list of CheckoutReasonModel objects is shared by reference with CheckoutReasonAdapter, which
 * changes selection and comments on it. The comment screen is opened for the selected row, and its
 * result is written back into the same list. Back and Done both finish with Result.Ok and differ
 * only in the done flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Content;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using ActionBar = Android.Support.V7.App.ActionBar;
using Exception = System.Exception;
using ObjectDisposedException = System.ObjectDisposedException;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    [Activity(Label = "CheckoutReasonActivity", Icon = "@mipmap/icon",
        Theme = "@style/AppTheme")]
    public class CheckoutReasonActivity : BaseActionBarActivity
    {
        /// <summary>
        /// Extra keys used both to read this activity's input and to return its result.
        /// REASON_ID_KEY and IS_LANDSCAPE_CHECKOUT are also used with CheckoutCommentActivity.
        /// </summary>
        public const string POINT_CHECKOUT_TYPE_KEY = "PointCheckoutType";
        public const string POINT_CHECKOUT_STATUS_KEY = "PointCheckoutStatus";
        public const string UPDATE_EXISTING_HISTORY_RECORD_KEY = "UpdateExistingHistoryRecord";
        public const string REASON_ID_KEY = "ReasonId";
        public const string COMMENT_KEY = "CommentMessage";
        public const string DONE_BUTTON_PRESSED_KEY = "DoneButtonPressed";
        public const string IS_LANDSCAPE_CHECKOUT = "IsLandscapeOrientation";
        /// <summary>
        /// Request code for the comment screen; OnActivityResult ignores results carrying any other
        /// code.
        /// </summary>
        private const int CHECKOUT_COMMENT_CODE = 125;
        /// <summary>
        /// Marks an absent or unselected reason id. Its value, -1, equals Android's Result.Ok,
        /// which the check in OnActivityResult depends on.
        /// </summary>
        private const int WRONG_REASON_ID = -1;

        private RecyclerView _reasonsRecyclerView;
        private TextView _selectReasonTextView;
        private TextView _doneButton;
        private TextView _backButton;
        private LinearLayoutManager _layoutManager;
        private CheckoutReasonAdapter _recyclerViewAdapter;

        /// <summary>
        /// Starts empty, so UpdateMenuUI and any call made before loading finishes see no
        /// selection. InitReasons replaces the whole list on the UI thread.
        /// </summary>
        private List<CheckoutReasonModel> _reasonsList = new List<CheckoutReasonModel>();
        private PointCheckoutStatus _checkoutStatus;
        private CheckoutType _checkoutType;
        /// <summary>
        /// Reason and comment to preselect when an existing history record is updated. Otherwise
        /// they stay 0 and null, and InitReasons selects nothing for 0.
        /// </summary>
        private int _reasonId;
        private string _comment;
        private bool _updateExistingHistoryRecord;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Order matters. InitCustomToolBar reads _checkoutStatus, and InitReasons reads
            // _checkoutType, _reasonId and _comment, so the extras are read first. InitReasons
            // also needs the recycler view that InitializeView finds.
            ReadIntentData();
            InitializeView();
            InitReasons();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Result.Ok is -1 in Android, so comparing with WRONG_REASON_ID accepts the Ok result
            // that CheckoutCommentActivity sets. A null intent is ignored.
            if (requestCode == CHECKOUT_COMMENT_CODE && (int)resultCode == WRONG_REASON_ID && data != null)
            {
                _reasonId = data.GetIntExtra(REASON_ID_KEY, WRONG_REASON_ID);
                _comment = data.GetStringExtra(CheckoutCommentActivity.CHECKOUT_REASON_COMMENT);
                // The returned id is matched against the loaded rows. If none matches, for example
                // -1 when no row was selected, no comment is stored, but the list is still
                // redrawn.
                var reason = _reasonsList.FirstOrDefault(x => (int)x.Reason == _reasonId);
                if (reason != null)
                {
                    reason.Comment = _comment;
                }
                // Rebinds every row so its comment text, title position and comment icon reflect
                // the new comment.
                _recyclerViewAdapter.NotifyDataSetChanged();
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            try
            {
                _reasonsRecyclerView?.Dispose();
                _selectReasonTextView?.Dispose();
                _doneButton?.Dispose();
            }
            catch (ObjectDisposedException ex)
            {
                Logger.Fatal("Exception",
                    () =>
                        $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
            }
        }

        public void NavigateToCommentActivity()
        {
            using (var intent = new Intent(this, typeof(CheckoutCommentActivity)))
            {
                // The adapter keeps at most one row selected, so the first selected row is the one
                // whose comment icon was tapped.
                var reasonModel = _reasonsList.Where(r => r.IsSelected).ToList().FirstOrDefault();
                // With no selection the id sent is -1 and no title extra is added, so the comment
                // screen shows no title and its result matches no row.
                intent.PutExtra(REASON_ID_KEY, reasonModel != null ? (int)reasonModel.Reason : WRONG_REASON_ID);
                intent.PutExtra(CheckoutCommentActivity.CHECKOUT_REASON_COMMENT, reasonModel?.Comment);
                if (reasonModel != null)
                {
                    // The service's description is preferred. Only when it is null does the
                    // resource text from GetReasonTextId name the reason, which matches what the
                    // row shows.
                    intent.PutExtra(CheckoutCommentActivity.CHECKOUT_REASON_TITLE, reasonModel.Description ?? GetString(reasonModel.GetReasonTextId()));
                }
                // Sends the current orientation so the comment screen locks to the same one.
                intent.PutExtra(IS_LANDSCAPE_CHECKOUT, Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape);
                _updateExistingHistoryRecord = false;
                StartActivityForResult(intent, CHECKOUT_COMMENT_CODE);
            }
        }

        /// <summary>
        /// Per-row state for the list, shared by reference with the adapter. Selection and comment
        /// changes made there are therefore seen by NavigateBack and NavigateToCommentActivity
        /// here. Comment starts empty but becomes null when copied from an absent intent extra, so
        /// readers test it with IsNullOrEmpty.
        /// </summary>
        public class CheckoutReasonModel
        {
            public CheckoutReason Reason;
            public string Description;
            public bool IsSelected;
            public string Comment = string.Empty;

            /// <summary>
            /// Maps the reason to its display string, for a reason whose row has no text of its own.
            /// Any value not listed falls back to the nominal text.
            /// </summary>
            public int GetReasonTextId()
            {
                var resourceId = Resource.String.nominal_reason;
                switch (Reason)
                {
                    case CheckoutReason.ActivateAlarms:
                        resourceId = Resource.String.activate_alarms_reason;
                        break;
                    case CheckoutReason.AlarmDisableRestrictions:
                        resourceId = Resource.String.alarm_disable_restrictions_reason;
                        break;
                    case CheckoutReason.AlarmLogicTestingStopped:
                        resourceId = Resource.String.alarm_logic_testing_stopped_reason;
                        break;
                    case CheckoutReason.ChangeDuringSystemAlterations:
                        resourceId = Resource.String.change_during_system_alternations_reason;
                        break;
                    case CheckoutReason.CommandOverride:
                        resourceId = Resource.String.command_override_reason;
                        break;
                    case CheckoutReason.DDCEmulationModeEnabled:
                        resourceId = Resource.String.ddc_emulation_mode_reason;
                        break;
                    case CheckoutReason.DisableAlarms:
                        resourceId = Resource.String.disable_alarm_reason;
                        break;
                    case CheckoutReason.DisableLogic:
                        resourceId = Resource.String.disable_logic_reason;
                        break;
                    case CheckoutReason.EmergencyOverride:
                        resourceId = Resource.String.emergency_override_reason;
                        break;
                    case CheckoutReason.EquipmentFailure:
                        resourceId = Resource.String.equipment_failure_reason;
                        break;
                    case CheckoutReason.Fail:
                        resourceId = Resource.String.fail_reason;
                        break;
                    case CheckoutReason.ForceOverride:
                        resourceId = Resource.String.force_override_reason;
                        break;
                    case CheckoutReason.FreezeProtection:
                        resourceId = Resource.String.freeze_protection_reason;
                        break;
                    case CheckoutReason.Manual:
                        resourceId = Resource.String.manual_command_reason;
                        break;
                    case CheckoutReason.Nominal:
                        resourceId = Resource.String.nominal_reason;
                        break;
                    case CheckoutReason.Offnormal:
                        resourceId = Resource.String.offnormal_reason;
                        break;
                    case CheckoutReason.PointOutOfService:
                        resourceId = Resource.String.point_out_of_service_reason;
                        break;
                    case CheckoutReason.ReportFault:
                        resourceId = Resource.String.report_fault_reason;
                        break;
                    case CheckoutReason.SensorFailure:
                        resourceId = Resource.String.sensor_failure_reason;
                        break;
                    case CheckoutReason.Other:
                        resourceId = Resource.String.other_reason;
                        break;
                }
                return resourceId;
            }
        }

        /// <summary>
        /// One listener class serves both toolbar buttons. The flag given at construction becomes
        /// the result's done flag: true for Done, false for Back.
        /// </summary>
        private class DoneClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly CheckoutReasonActivity _activity;
            private readonly bool _valueForNavigateBack;

            public DoneClickListener(CheckoutReasonActivity activity, bool valueForNavigateBack)
            {
                _activity = activity;
                _valueForNavigateBack = valueForNavigateBack;
            }

            public void OnClick(View view)
            {
                _activity.NavigateBack(_valueForNavigateBack);
            }
        }

        private void NavigateBack(bool donePressed)
        {
            var intent = new Intent();
            // Takes the single selected row, if any. With none, the result carries only the done
            // flag and no reason id or comment.
            var reasonModel = _reasonsList.Where(r => r.IsSelected).ToList().FirstOrDefault();
            if (reasonModel != null)
            {
                intent.PutExtra(COMMENT_KEY, reasonModel.Comment);
                intent.PutExtra(REASON_ID_KEY, (int)reasonModel.Reason);
                intent.PutExtra(COMMENT_KEY, reasonModel.Comment);
            }
            intent.PutExtra(DONE_BUTTON_PRESSED_KEY, donePressed);
            // Result.Ok is set for Back as well as Done, so callers tell them apart by
            // DONE_BUTTON_PRESSED_KEY rather than by the result code.
            SetResult(Result.Ok, intent);
            Finish();
        }

        private void ReadIntentData()
        {
            // Missing extras default to a direct checkout and to NominalNotApplied.
            _checkoutType = (CheckoutType)Intent.GetIntExtra(POINT_CHECKOUT_TYPE_KEY, (int)CheckoutType.Direct);
            _checkoutStatus = (PointCheckoutStatus)Intent.GetIntExtra(POINT_CHECKOUT_STATUS_KEY, (int)PointCheckoutStatus.NominalNotApplied);
            _updateExistingHistoryRecord = Intent.GetBooleanExtra(UPDATE_EXISTING_HISTORY_RECORD_KEY, false);
            // A preselected reason and comment are read only when an existing history record is
            // being updated.
            if (_updateExistingHistoryRecord)
            {
                _reasonId = Intent.GetIntExtra(REASON_ID_KEY, WRONG_REASON_ID);
                _comment = Intent.GetStringExtra(COMMENT_KEY);
                // For a point that is not checked out, or that already has nominal applied, the
                // screen finishes without setting a result, so the caller receives the default
                // cancelled result.
                if (_checkoutStatus == PointCheckoutStatus.NotCheckedOut ||
                    _checkoutStatus == PointCheckoutStatus.NominalApplied)
                {
                    Finish();
                }
            }
            // Locks the screen to the caller's orientation; a missing flag gives portrait.
            SetCurrentOrientation(Intent.GetBooleanExtra(IS_LANDSCAPE_CHECKOUT, false));
        }

        private void SetCurrentOrientation(bool isLandscapeOrientaion)
        {
            RequestedOrientation = isLandscapeOrientaion
                ? ScreenOrientation.Landscape
                : ScreenOrientation.Portrait;
        }

        private void InitReasons()
        {
            // The service is resolved on the calling thread; only the query and the building of
            // models run in the background task.
            var checkoutReasonService = InversionOfControlWrapper.GetInstance().Create<ICheckoutReasonService>();
            BackgroundTaskExecutor.Execute(() =>
            {
                // Only reasons matching the checkout type are loaded. Each becomes an unselected
                // row whose Reason is the service's id cast to CheckoutReason.
                var reasons = checkoutReasonService.GetFiltered(new CheckoutReasonSearchParameters
                {
                    CheckoutType = _checkoutType
                }).ToList();
                var loadedReasons = new List<CheckoutReasonModel>();
                foreach (var reason in reasons)
                {
                    loadedReasons.Add(new CheckoutReasonModel
                    {
                        Reason = (CheckoutReason)reason.Id,
                        Description = reason.ReasonDescription
                    });
                }
                // Only a positive id is preselected, so the -1 and 0 defaults select nothing. If
                // the stored id is not among the filtered reasons, nothing is selected either.
                if (_reasonId > 0)
                {
                    var currentReason = loadedReasons.FirstOrDefault(x => (int)x.Reason == _reasonId);
                    if (currentReason != null)
                    {
                        currentReason.IsSelected = true;
                        currentReason.Comment = _comment;
                    }
                }
                // The list field and the adapter are touched only on the UI thread. Until this
                // runs, the recycler view has no adapter.
                UITaskExecutor.Execute(() =>
                {
                    _reasonsList = loadedReasons;
                    InitializeRecyclerView();
                });
            });
        }

        private void InitializeView()
        {
            SetContentView(Resource.Layout.checkout_reasons_recyclerview);
            _reasonsRecyclerView = FindViewById<RecyclerView>(Resource.Id.reasonsRecyclerView);
            _selectReasonTextView = FindViewById<TextView>(Resource.Id.selectReasonTextView);

            SetActionbarTypeface();
            InitCustomToolBar();
            // The default home, up arrow and title are turned off so the custom toolbar view fills
            // the bar alone.
            SupportActionBar.SetHomeButtonEnabled(false);
            SupportActionBar.SetDisplayHomeAsUpEnabled(false);
            SupportActionBar.SetDisplayShowHomeEnabled(false);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            using (var typeface = Typeface.CreateFromAsset(Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                _selectReasonTextView.Typeface = typeface;
            }
        }

        private void InitCustomToolBar()
        {
            // Inflated without a parent; SetCustomView attaches it, after which its Parent is the
            // support Toolbar cast below.
            var view = LayoutInflater.From(this).Inflate(Resource.Layout.custom_toolbar_three_buttons, null);
            var title = view.FindViewById(Resource.Id.title) as TextView;
            _backButton = view.FindViewById(Resource.Id.backButton) as TextView;
            _doneButton = view.FindViewById(Resource.Id.doneButton) as TextView;
            _backButton.SetOnClickListener(new DoneClickListener(this, false));
            _doneButton.SetOnClickListener(new DoneClickListener(this, true));
            SupportActionBar.SetCustomView(view, new ActionBar.LayoutParams(ActionBar.LayoutParams.MatchParent,
                ActionBar.LayoutParams.MatchParent));
            SupportActionBar.SetDisplayShowCustomEnabled(true);
            var parent = (Toolbar)view.Parent;
            // Zeroing the toolbar's insets and padding, together with the MatchParent width set
            // below, lets the custom view span the full bar.
            parent.SetContentInsetsRelative(0, 0);
            parent.SetContentInsetsAbsolute(0, 0);
            parent.SetPadding(0, 0, 0, 0);
            var lp = SupportActionBar.CustomView.LayoutParameters;
            lp.Width = ActionBar.LayoutParams.MatchParent;
            SupportActionBar.CustomView.LayoutParameters = lp;

            // Only the two checked-out statuses set the title and prompt; any other status keeps
            // the text the layouts define.
            switch (_checkoutStatus)
            {
                case PointCheckoutStatus.CheckedOut:
                    title.SetText(Resource.String.checkout_title);
                    _selectReasonTextView.Text = GetString(Resource.String.title_select_reason_of_checkout);
                    break;
                case PointCheckoutStatus.CheckedOutToTemplate:
                    title.SetText(Resource.String.checkout_to_template_reasons);
                    _selectReasonTextView.Text = GetString(Resource.String.title_select_reason_of_checkout_to_template);
                    break;
            }
        }

        private void InitializeRecyclerView()
        {
            _recyclerViewAdapter = new CheckoutReasonAdapter(this, _reasonsList);
            _reasonsRecyclerView.SetAdapter(_recyclerViewAdapter);
            _layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            _reasonsRecyclerView.SetLayoutManager(_layoutManager);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Menu creation is used only to refresh the Done button; no menu items are inflated.
            UpdateMenuUI();
            return true;
        }

        public void UpdateMenuUI()
        {
            // Done is clickable and drawn in its active color only while some row is selected. The
            // adapter calls this again after every selection change.
            _doneButton.Clickable = _reasonsList.Any(r => r.IsSelected);
            _doneButton.SetTextColor(_reasonsList.Any(r => r.IsSelected)
                ? new Color(ContextCompat.GetColor(this, Resource.Color.toolbar_done_button_style_color))
                : new Color(ContextCompat.GetColor(this, Resource.Color.toolbar_done_button_style_disabled_color)));
        }
    }
}
