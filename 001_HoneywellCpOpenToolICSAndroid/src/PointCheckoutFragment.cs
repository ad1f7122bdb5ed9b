/*
 * Displays and records the checkout result of one controller data point. Tab and button taps build
 * a test-history record from the point's current view-model values, show the new status at once,
 * and send the record to the host's presenter on a background task. Failed and unable-to-test
 * results, and edits of an existing result, first open a reason or comment screen and finish in
 * OnActivityResult; the chosen status is kept in a field between the two steps. The host activity
 * supplies the shared view model and, through the nested callback interface, the presenter.
 * DataPointType and IsWiringCheckout must be set before the view is created, because bindings,
 * event subscriptions and the inner fragment all depend on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AutoFit;
using GalaSoft.MvvmLight.Helpers;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Common;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Common;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Lifecycle order matters here. OnCreate caches the host activity, OnCreateView wires views,
    /// bindings, view-model events and taps, OnViewCreated adds the per-type inner fragment, and
    /// OnDestroy undoes the bindings and events.
    /// </summary>
    public class PointCheckoutFragment : BaseFragment
    {
        /// <summary>
        /// Composite format for the mode and point-type lines: label, one space, value. The styled
        /// span in SetModeText and SetPointTypeText starts right after the label, so it covers the
        /// space and the value.
        /// </summary>
        private const string MODE_FORMAT = "{0} {1}";
        /// <summary>
        /// Raw status strings as the view model holds them. GetCurrentCheckoutStatus rewrites these
        /// three to spaced wording before mapping them to the enum.
        /// </summary>
        private const string UNABLE_TO_TEST = "UnableToTest";
        private const string NOT_REQUIRED = "NotRequired";
        private const string NOT_TESTED = "NotTested";
        /// <summary>
        /// Request codes that let OnActivityResult tell a reason-screen result (123) from a
        /// comment-screen result (124). The two values must differ.
        /// </summary>
        private const int CHECKOUT_REASON_CODE = 123;
        private const int CHECKOUT_COMMENT_CODE = 124;
        /// <summary>
        /// Sentinel meaning "no status icon". UpdateUI hides the icon view when the id is still
        /// this value, which happens only for TestAgain or a status outside its switch.
        /// </summary>
        private const int WRONG_CHECKOUT_IMAGE_ID = -1;
        /// <summary>
        /// Fallback for the reason extra when the result intent lacks it. It is still cast to
        /// CheckoutReason and passed on unchanged.
        /// </summary>
        private const int WRONG_REASON_ID = -1;

        /// <summary>
        /// Host activity, cast directly in OnCreate. Hosting this fragment in any other activity
        /// type throws an InvalidCastException there.
        /// </summary>
        private PointCheckoutActivity _context;
        /// <summary>
        /// Child fragment for the per-type data area, found again or created in OnViewCreated.
        /// </summary>
        private BaseFragment _innerFragment;
        private LinearLayout _passedTabLL;
        private LinearLayout _failedTabLL;
        private LinearLayout _unabledToTestTabLL;
        private LinearLayout _notRequiredTabLL;
        private LinearLayout _bottomTabsLL;
        private RelativeLayout _testAgainRL;
        private LinearLayout _statusBarLL;
        private ImageView _checkoutStatusImageView;
        private TextView _checkoutStatusTextView;
        private TextView _pointTypeTextView;
        private TextView _eventStateTextView;
        private TextView _firstDynamicTextView;
        private TextView _statusTextView;
        private TextView _modeTextView;
        private TextView _secondDynamicTextView;
        private EditText _commentsEditText;
        /// <summary>
        /// Set in OnAttach only when the host implements the interface, and cleared in OnDetach.
        /// HandleClick tests it for null to learn whether the fragment is still attached when
        /// background work returns.
        /// </summary>
        private IPointCheckoutFragmentCallback _callback;
        /// <summary>
        /// Status the user picked last. It is stored before a reason or comment screen opens so
        /// OnActivityResult can record the result under it. Starts as TestAgain.
        /// </summary>
        private PointCheckoutStatus _selectedStatus = PointCheckoutStatus.TestAgain;
        /// <summary>
        /// Payload of the latest HandleClick. PrepareParameterDataForUpdate rebuilds it each time,
        /// and the background task reads it.
        /// </summary>
        private ParameterDataForUpdate _parameterDataForUpdate;
        private bool _updateExistingHistoryRecord;
        /// <summary>
        /// Bindings created in SetBindings, kept in creation order. The first entry is always the
        /// status binding, which HandleClick relies on. UnsetBindings detaches and empties the
        /// list.
        /// </summary>
        private List<Binding> _bindingsList = new List<Binding>();

        /// <summary>
        /// Typed view of the shared view model. It returns null unless DataPointType is AO and the
        /// view model really is an AoPointCheckoutViewModel. The nine accessors below follow the
        /// same pattern for their own types, so a mismatch gives null rather than a cast exception.
        /// </summary>
        private AoPointCheckoutViewModel _pointCheckoutViewModelAsAO
        {
            get
            {
                if (DataPointType != DbPointType.AO)
                {
                    return null;
                }

                return PointCheckoutViewModel as AoPointCheckoutViewModel;
            }
        }

        private AiPointCheckoutViewModel _pointCheckoutViewModelAsAI
        {
            get
            {
                if (DataPointType != DbPointType.AI)
                {
                    return null;
                }

                return PointCheckoutViewModel as AiPointCheckoutViewModel;
            }
        }
        
        private AvPointCheckoutViewModel _pointCheckoutViewModelAsAV
        {
            get
            {
                if (DataPointType != DbPointType.AV)
                {
                    return null;
                }

                return PointCheckoutViewModel as AvPointCheckoutViewModel;
            }
        }

        private BiPointCheckoutViewModel _pointCheckoutViewModelAsBI
        {
            get
            {
                if (DataPointType != DbPointType.BI)
                {
                    return null;
                }

                return PointCheckoutViewModel as BiPointCheckoutViewModel;
            }
        }

        private BoPointCheckoutViewModel _pointCheckoutViewModelAsBO
        {
            get
            {
                if (DataPointType != DbPointType.BO)
                {
                    return null;
                }

                return PointCheckoutViewModel as BoPointCheckoutViewModel;
            }
        }

        private BvPointCheckoutViewModel _pointCheckoutViewModelAsBV
        {
            get
            {
                if (DataPointType != DbPointType.BV)
                {
                    return null;
                }

                return PointCheckoutViewModel as BvPointCheckoutViewModel;
            }
        }

        private MiPointCheckoutViewModel _pointCheckoutViewModelAsMI
        {
            get
            {
                if (DataPointType != DbPointType.MI)
                {
                    return null;
                }

                return PointCheckoutViewModel as MiPointCheckoutViewModel;
            }
        }

        private MoPointCheckoutViewModel _pointCheckoutViewModelAsMO
        {
            get
            {
                if (DataPointType != DbPointType.MO)
                {
                    return null;
                }

                return PointCheckoutViewModel as MoPointCheckoutViewModel;
            }
        }

        private MvPointCheckoutViewModel _pointCheckoutViewModelAsMV
        {
            get
            {
                if (DataPointType != DbPointType.MV)
                {
                    return null;
                }

                return PointCheckoutViewModel as MvPointCheckoutViewModel;
            }
        }

        private AccPointCheckoutViewModel _pointCheckoutViewModelAsACC
        {
            get
            {
                if (DataPointType != DbPointType.ACC)
                {
                    return null;
                }

                return PointCheckoutViewModel as AccPointCheckoutViewModel;
            }
        }

        /// <summary>
        /// Point kind that picks the inner fragment, the analytics label, the values copied into a
        /// test record, the extra info lines and the view-model events. It must be set before
        /// OnCreateView and stay unchanged until OnDestroy, so that unsubscription matches
        /// subscription.
        /// </summary>
        public DbPointType DataPointType { get; set; }

        /// <summary>
        /// When true, the wiring status is bound and shown instead of the checkout status, records
        /// are typed Wiring, and analytics go to the wiring event.
        /// </summary>
        public bool IsWiringCheckout { get; set; }

        /// <summary>
        /// Passed unchanged to the presenter with every test-record update.
        /// </summary>
        public bool IsControllerOnline { get; set; }

        /// <summary>
        /// Reads the view model from the host activity on each access, so it is usable only after
        /// OnCreate has set _context.
        /// </summary>
        public PointCheckoutBase PointCheckoutViewModel
        {
            get
            {
                return _context.PointCheckoutViewModel;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Must run before OnCreateView, which loads fonts from this context's assets and binds
            // to its view model.
            _context = (PointCheckoutActivity)Activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated without attaching; the fragment manager adds the returned view to the
            // container itself.
            View pointCheckoutFragment = inflater.Inflate(Resource.Layout.point_checkout_fragment, container, false);

            _passedTabLL = pointCheckoutFragment.FindViewById<LinearLayout>(Resource.Id.pointCheckoutPassedNavigationTabLL);
            _failedTabLL = pointCheckoutFragment.FindViewById<LinearLayout>(Resource.Id.pointCheckoutFailedNavigationTabLL);
            _unabledToTestTabLL = pointCheckoutFragment.FindViewById<LinearLayout>(Resource.Id.pointCheckoutUnableToTestNavigationTabLL);
            _notRequiredTabLL = pointCheckoutFragment.FindViewById<LinearLayout>(Resource.Id.pointCheckoutNotRequiredNavigationTabLL);
            _bottomTabsLL = pointCheckoutFragment.FindViewById<LinearLayout>(Resource.Id.pointCheckoutBottomTabsLL);
            _testAgainRL = pointCheckoutFragment.FindViewById<RelativeLayout>(Resource.Id.pointCheckoutTestAgainButton);
            _statusBarLL = pointCheckoutFragment.FindViewById<LinearLayout>(Resource.Id.pointCheckoutStatusBarLL);
            _checkoutStatusImageView = pointCheckoutFragment.FindViewById<ImageView>(Resource.Id.pointCheckoutResultIconIV);
            _checkoutStatusTextView = pointCheckoutFragment.FindViewById<TextView>(Resource.Id.pointCheckoutResultTV);
            _pointTypeTextView = pointCheckoutFragment.FindViewById<TextView>(Resource.Id.pointCheckoutTypeTV);
            _eventStateTextView = pointCheckoutFragment.FindViewById<TextView>(Resource.Id.pointCheckoutEventTV);
            _firstDynamicTextView = pointCheckoutFragment.FindViewById<TextView>(Resource.Id.pointCheckoutFirstDynamicTV);
            _statusTextView = pointCheckoutFragment.FindViewById<TextView>(Resource.Id.pointCheckoutStatusTV);
            _modeTextView = pointCheckoutFragment.FindViewById<TextView>(Resource.Id.pointCheckoutModeTV);
            _secondDynamicTextView = pointCheckoutFragment.FindViewById<TextView>(Resource.Id.pointCheckoutSecondDynamicTV);
            _commentsEditText = pointCheckoutFragment.FindViewById<EditText>(Resource.Id.pointCheckoutCommentsET);

            // One typeface is created from the app assets and assigned to every text view and to
            // the comments box.
            using (Typeface regularTypeface = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                _checkoutStatusTextView.Typeface = regularTypeface;
                _pointTypeTextView.Typeface = regularTypeface;
                _eventStateTextView.Typeface = regularTypeface;
                _firstDynamicTextView.Typeface = regularTypeface;
                _statusTextView.Typeface = regularTypeface;
                _modeTextView.Typeface = regularTypeface;
                _secondDynamicTextView.Typeface = regularTypeface;
                _commentsEditText.Typeface = regularTypeface;
            }

            // Must come after the view lookups, because the binding, event and tap handlers all
            // write to these views. SetBindings runs first so the status binding becomes the first
            // entry of _bindingsList.
            SetBindings();
            RegisterViewModelEvents();
            InitializeButtons();

            return pointCheckoutFragment;
        }

        /// <summary>
        /// Places the per-type data panel in this layout's pointCheckoutDataFl container through
        /// the child fragment manager, so the panel shares this fragment's lifecycle.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            FragmentTransaction fragmentTransaction = ChildFragmentManager.BeginTransaction();

            // Reuses an inner fragment the child manager already holds, for example after the view
            // is recreated, so that a second copy is not added.
            _innerFragment = (BaseFragment)ChildFragmentManager.FindFragmentById(Resource.Id.pointCheckoutDataFl);

            if (_innerFragment == null)
            {
                // AO and AV share one inner layout, and all binary and multistate kinds share
                // another.
                switch (DataPointType)
                {
                    case DbPointType.AI:
                        _innerFragment = new AiPointCheckoutFragment();
                        break;
                    case DbPointType.AO:
                    case DbPointType.AV:
                        _innerFragment = new AvAoPointCheckoutFragment();
                        break;
                    case DbPointType.BI:
                    case DbPointType.BO:
                    case DbPointType.BV:
                    case DbPointType.MV:
                    case DbPointType.MI:
                    case DbPointType.MO:
                        _innerFragment = new BiBoBvMvPointCheckoutFragment();
                        break;
                    case DbPointType.ACC:
                        _innerFragment = new AccPointCheckoutFragment();
                        break;
                }

                fragmentTransaction.Replace(Resource.Id.pointCheckoutDataFl, _innerFragment);
            }

            // Committed in both branches. When an existing inner fragment was found, the
            // transaction is empty.
            fragmentTransaction.Commit();
        }

        /// <summary>
        /// Completes the two-step flows started by the reason and comment screens. Results with any
        /// other request code are handled only by the base class.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A reason result counts only when the screen returned OK with the done flag set.
            // Cancelling or backing out records nothing and leaves the shown status as it was.
            if (requestCode == CHECKOUT_REASON_CODE && resultCode == (int)global::Android.App.Result.Ok && data != null && data.GetBooleanExtra("DoneButtonPressed", false))
            {
                CheckoutReason reasonId = (CheckoutReason)data.GetIntExtra("ReasonId", WRONG_REASON_ID);
                string comment = data.GetStringExtra("CommentMessage");

                // Records under the status stored when the reason screen was opened (Failed,
                // UnableToTest, or the current status for an edit), with the single chosen reason.
                this.HandleClick(_selectedStatus, comment, new List<CheckoutReason> { reasonId });
            }
            else if (requestCode == CHECKOUT_COMMENT_CODE && resultCode == (int)global::Android.App.Result.Ok && data != null)
            {
                // The comment screen returns only text, so HandleClick falls back to a single None
                // reason.
                string comment = data.GetStringExtra("CheckoutReasonComment");

                this.HandleClick(_selectedStatus, comment);
            }
        }

        public override void OnAttach(Context context)
        {
            // The host is expected to implement the interface, because the tap, binding and
            // navigation paths call through _callback without a null check.
            if (context is IPointCheckoutFragmentCallback)
            {
                _callback = (IPointCheckoutFragmentCallback)context;
            }

            base.OnAttach(context);
        }

        public override void OnDetach()
        {
            // Cleared so the UI-thread continuation in HandleClick can tell that the fragment has
            // left its host.
            _callback = null;
            base.OnDetach();
        }

        public override void OnDestroy()
        {
            // Detaches bindings and event handlers so the view model stops calling into this
            // fragment's views after it is destroyed.
            this.UnsetBindings();
            this.UnregisterViewModelEvents();

            base.OnDestroy();
        }

        /// <summary>
        /// Wires the tap handlers. Each one stores the chosen status in _selectedStatus before
        /// acting, because result handling reads it later.
        /// </summary>
        private void InitializeButtons()
        {
            _passedTabLL.Click += (object sender, EventArgs e) =>
            {
                _selectedStatus = PointCheckoutStatus.Passed;
                // Passed, NotRequired and TestAgain are recorded at once, with no reason and an
                // empty comment.
                this.HandleClick(PointCheckoutStatus.Passed);
            };

            _failedTabLL.Click += (object sender, EventArgs e) =>
            {
                _selectedStatus = PointCheckoutStatus.Failed;
                // Failed and UnableToTest need a reason first. Their record is made in
                // OnActivityResult when the reason screen returns.
                this.NavigateToCheckoutReasonActivity();
            };

            _unabledToTestTabLL.Click += (object sender, EventArgs e) =>
            {
                _selectedStatus = PointCheckoutStatus.UnableToTest;
                this.NavigateToCheckoutReasonActivity();
            };

            _notRequiredTabLL.Click += (object sender, EventArgs e) =>
            {
                _selectedStatus = PointCheckoutStatus.NotRequired;
                this.HandleClick(PointCheckoutStatus.NotRequired);
            };

            _testAgainRL.Click += (object sender, EventArgs e) =>
            {
                _selectedStatus = PointCheckoutStatus.TestAgain;
                this.HandleClick(PointCheckoutStatus.TestAgain);
            };

            _statusBarLL.Click += (object sender, EventArgs e) =>
            {
                // Taken from the view model rather than the last tap, so the edit uses the status
                // actually stored. Nothing happens while no result exists yet (TestAgain).
                _selectedStatus = this.GetCurrentCheckoutStatus();
                
                if (_selectedStatus != PointCheckoutStatus.TestAgain)
                {
                    // Set here, read and cleared in NavigateToCheckoutReasonActivity, and cleared
                    // when the comment screen opens. A tap on the status bar therefore edits the
                    // existing record instead of adding another.
                    _updateExistingHistoryRecord = true;

                    // Passed and NotRequired carry no reason, so only their comment can be edited.
                    // Other statuses reopen the reason picker.
                    if (_selectedStatus == PointCheckoutStatus.Passed || _selectedStatus == PointCheckoutStatus.NotRequired)
                    {
                        this.NavigateToCommentsActivity();
                    }
                    else
                    {
                        this.NavigateToCheckoutReasonActivity();
                    }
                }
            };

            // Opens the comment editor for the current status, even TestAgain. The edited text is
            // recorded through HandleClick when the editor returns.
            _commentsEditText.Click += (object s, EventArgs e) =>
            {
                _selectedStatus = this.GetCurrentCheckoutStatus();

                _updateExistingHistoryRecord = true;
                this.NavigateToCommentsActivity();
            };
        }

        /// <summary>
        /// Opens the comment editor prefilled with the current record's reason and comment from the
        /// host. The result arrives in OnActivityResult under CHECKOUT_COMMENT_CODE.
        /// </summary>
        private void NavigateToCommentsActivity()
        {
            using (Intent checkoutCommentActivityIntent = new Intent(_context, typeof(CheckoutCommentActivity)))
            {
                CheckoutInfo checkoutInfo = _callback.GetPointCheckoutInformation();

                checkoutCommentActivityIntent.PutExtra("ReasonId", (checkoutInfo?.ReasonId).Value);
                checkoutCommentActivityIntent.PutExtra("CheckoutReasonComment", checkoutInfo?.Comment);
                checkoutCommentActivityIntent.PutExtra("CheckoutReasonTitle", _context.GetString(Resource.String.pointCheckoutLabel));

                // Cleared before the screen starts, so a later unrelated tap does not inherit edit
                // mode.
                _updateExistingHistoryRecord = false;

                this.StartActivityForResult(checkoutCommentActivityIntent, CHECKOUT_COMMENT_CODE);
            }
        }

        /// <summary>
        /// Opens the reason picker with the checkout type, the chosen status and the edit flag. In
        /// edit mode it also prefills the reason and comment of the current record.
        /// </summary>
        private void NavigateToCheckoutReasonActivity()
        {
            using (Intent checkoutReasonActivityIntent = new Intent(_context, typeof(CheckoutReasonActivity)))
            {
                checkoutReasonActivityIntent.PutExtra("PointCheckoutType", this.IsWiringCheckout ? (int)CheckoutType.Wiring : (int)CheckoutType.Checkout);
                checkoutReasonActivityIntent.PutExtra("PointCheckoutStatus", (int)_selectedStatus);
                checkoutReasonActivityIntent.PutExtra("UpdateExistingHistoryRecord", _updateExistingHistoryRecord);

                if (_updateExistingHistoryRecord)
                {
                    // The host supplies the record being edited, whose reason and comment prefill
                    // the picker.
                    CheckoutInfo checkoutInfo = _callback.GetPointCheckoutInformation();

                    if (checkoutInfo != null && checkoutInfo.CheckoutStatusId == (int)CheckoutStatus.NotTested)
                    {
                        checkoutInfo.CheckoutStatusId = (int)CheckoutStatus.Passed;
                    }
                    checkoutReasonActivityIntent.PutExtra("ReasonId", checkoutInfo.ReasonId);
                    checkoutReasonActivityIntent.PutExtra("CommentMessage", checkoutInfo.Comment);
                }

                // Edit mode lasts for one screen only, whichever branch ran.
                _updateExistingHistoryRecord = false;

                this.StartActivityForResult(checkoutReasonActivityIntent, CHECKOUT_REASON_CODE);
            }
        }

        /// <summary>
        /// Repaints the status bar, icon and label, and chooses between the tab row and the
        /// Test-again button. Example: Passed gives the passed label on grass green with the green
        /// icon, hides the tab row and shows Test again. TestAgain shows the tab row and hides both
        /// the icon and the Test-again button.
        /// </summary>
        private void UpdateUI(PointCheckoutStatus status)
        {
            // Starts true, so any status outside the switch is treated like a recorded one: tab
            // row hidden, Test again shown, empty label, no icon.
            bool isTestAgainTabShown = true;
            int statusColor = ContextCompat.GetColor(_context, Resource.Color.white);
            string statusText = string.Empty;
            int statusTextColor = ContextCompat.GetColor(_context, Resource.Color.instructions_blue);
            int statusImageId = WRONG_CHECKOUT_IMAGE_ID;

            // Failed gets the orange bar and red icon. UnableToTest and NotRequired get a white
            // bar with a gray label and their own icons.
            switch (status)
            {
                case PointCheckoutStatus.Passed:
                    statusText = _context.GetString(Resource.String.passedLabel);
                    statusColor = ContextCompat.GetColor(_context, Resource.Color.grass_green);
                    statusTextColor = ContextCompat.GetColor(_context, Resource.Color.instructions_blue);
                    statusImageId = Resource.Drawable.green_checkout_icon;
                    break;
                case PointCheckoutStatus.Failed:
                    statusText = _context.GetString(Resource.String.failedLabel);
                    statusColor = ContextCompat.GetColor(_context, Resource.Color.error_orange);
                    statusTextColor = ContextCompat.GetColor(_context, Resource.Color.instructions_blue);
                    statusImageId = Resource.Drawable.red_checkout_icon;
                    break;
                case PointCheckoutStatus.UnableToTest:
                    statusText = _context.GetString(Resource.String.unableToTestLabel);
                    statusColor = ContextCompat.GetColor(_context, Resource.Color.white);
                    statusTextColor = ContextCompat.GetColor(_context, Resource.Color.gray);
                    statusImageId = Resource.Drawable.yellow_checkout_icon;
                    break;
                case PointCheckoutStatus.NotRequired:
                    statusText = _context.GetString(Resource.String.notRequiredLabel);
                    statusColor = ContextCompat.GetColor(_context, Resource.Color.white);
                    statusTextColor = ContextCompat.GetColor(_context, Resource.Color.gray);
                    statusImageId = Resource.Drawable.gray_x_checkout_icon;
                    break;
                case PointCheckoutStatus.TestAgain:
                    statusText = _context.GetString(Resource.String.testAgainLabel);
                    statusColor = ContextCompat.GetColor(_context, Resource.Color.white);
                    statusTextColor = ContextCompat.GetColor(_context, Resource.Color.gray);
                    // No result yet, so the four result tabs are offered instead of the Test-again
                    // button.
                    isTestAgainTabShown = false;
                    break;
            }

            if (statusImageId != WRONG_CHECKOUT_IMAGE_ID)
            {
                _checkoutStatusImageView.SetBackgroundResource(statusImageId);
            }

            _checkoutStatusImageView.Visibility = statusImageId == WRONG_CHECKOUT_IMAGE_ID ? ViewStates.Gone : ViewStates.Visible;
            _checkoutStatusTextView.Text = statusText;
            _checkoutStatusTextView.SetTextColor(new Color(statusTextColor));
            // The tab row and the Test-again button are never visible together.
            _bottomTabsLL.Visibility = isTestAgainTabShown ? ViewStates.Gone : ViewStates.Visible;
            _testAgainRL.Visibility = !isTestAgainTabShown ? ViewStates.Gone : ViewStates.Visible;
            _statusBarLL.SetBackgroundColor(new Color(statusColor));
            // The comment box reflects the host's current record, so it is refreshed with every
            // status change.
            this.InitializeComment();
        }

        /// <summary>
        /// Shows "label mode" with the mode part in the blue icon color and the bold font. Example:
        /// a 4-character label and mode "Auto" give a 9-character string, and indices 4 to 9 (the
        /// space and "Auto") are styled. ExclusiveExclusive keeps the style from spreading to text
        /// inserted at either end.
        /// </summary>
        private void SetModeText(string mode)
        {
            SpannableString resultMode = new SpannableString(string.Format(MODE_FORMAT, Resources.GetString(Resource.String.modeLabel), mode));

            resultMode.SetSpan(new ForegroundColorSpan(new Color(ContextCompat.GetColor(_context, Resource.Color.blue_icons))), Resources.GetString(Resource.String.modeLabel).Length, resultMode.Length(), SpanTypes.ExclusiveExclusive);
            resultMode.SetSpan(new CustomTypefaceSpan(_context, "fonts/HoneywellSans-Bold.otf"), Resources.GetString(Resource.String.modeLabel).Length, resultMode.Length(), SpanTypes.ExclusiveExclusive);
            _modeTextView.TextFormatted = resultMode;
        }

        /// <summary>
        /// Same layout and styling as SetModeText, applied to the point-type line.
        /// </summary>
        private void SetPointTypeText(string text)
        {
            SpannableString resultMode = new SpannableString(string.Format(MODE_FORMAT, Resources.GetString(Resource.String.pointTypeLabel), text));

            resultMode.SetSpan(new ForegroundColorSpan(new Color(ContextCompat.GetColor(_context, Resource.Color.blue_icons))), Resources.GetString(Resource.String.pointTypeLabel).Length, resultMode.Length(), SpanTypes.ExclusiveExclusive);
            resultMode.SetSpan(new CustomTypefaceSpan(_context, "fonts/HoneywellSans-Bold.otf"), Resources.GetString(Resource.String.pointTypeLabel).Length, resultMode.Length(), SpanTypes.ExclusiveExclusive);
            _pointTypeTextView.TextFormatted = resultMode;
        }

        /// <summary>
        /// Records a result. It builds a test record from the current view-model values, stores it
        /// as the pending update and repaints at once. It then sends the update to the presenter on
        /// a background thread and sets the presenter's status on the UI thread. Reasons default to
        /// a single None entry and the comment to empty.
        /// </summary>
        public void HandleClick(PointCheckoutStatus status, string comment = "", List<CheckoutReason> reasons = null)
        {
            if (reasons == null)
            {
                reasons = new List<CheckoutReason> { CheckoutReason.None };
            }

            // The record is built first because PrepareParameterDataForUpdate needs it.
            PointTestRecord pointTestRecord = this.CreatePointTestRecord(comment, status, reasons);
            this.PrepareParameterDataForUpdate(pointTestRecord);
            // The screen changes before the presenter has the record, so the new status shows
            // while the update is still running.
            this.UpdateUI(status);

            // Captured so that the background work and SetCheckoutStatusPresenter still reach the
            // host if the fragment detaches in the meantime.
            IPointCheckoutFragmentCallback callback = _callback;
            BackgroundTaskExecutor.Execute(() =>
            {
                // Reads _parameterDataForUpdate when the task runs, not when it was queued.
                callback.UpdatePointPropertiesInPresenter(_parameterDataForUpdate, IsControllerOnline);

                UITaskExecutor.Execute(() =>
                {
                    callback.SetCheckoutStatusPresenter(status);
                    // If detached, the views no longer belong to a host and InitializeComment
                    // would dereference the null _callback, so the work stops here.
                    if (_callback == null)
                    {
                        return;
                    }
                    this.InitializeComment();
                    // Forces the first binding, which SetBindings always makes the status binding,
                    // to update from its source. This refreshes the shown status after the
                    // presenter's change.
                    this._bindingsList.FirstOrDefault()?.ForceUpdateValueFromSourceToTarget();
                });
            });
        }

        /// <summary>
        /// Wraps one test record as a single "PointTestHistory" property update for the record's
        /// point. Each call replaces the previous payload.
        /// </summary>
        private void PrepareParameterDataForUpdate(PointTestRecord pointTestRecord)
        {
            _parameterDataForUpdate = new ParameterDataForUpdate
            {
                ListOfUpdatedData = new List<UpdatedData>()
            };

            // The point id comes from the record, which took it from the view model.
            _parameterDataForUpdate.PointId = pointTestRecord.PointId;

            _parameterDataForUpdate.ListOfUpdatedData.Add(new UpdatedData
            {
                PropertyName = "PointTestHistory",
                Value = pointTestRecord
            });            
        }

        /// <summary>
        /// Shows the host's stored comment in black. When that comment is null or empty, it shows
        /// the default comments text in gray, as real text rather than a hint. Needs an attached
        /// callback and non-null checkout info.
        /// </summary>
        private void InitializeComment()
        {
            CheckoutInfo checkoutInfo = _callback.GetPointCheckoutInformation();

            if (!string.IsNullOrEmpty(checkoutInfo.Comment))
            {
                _commentsEditText.SetTextColor(Color.Black);
                _commentsEditText.Text = checkoutInfo.Comment;
            }
            else
            {
                _commentsEditText.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.instructions_gray)));
                _commentsEditText.Text = Resources.GetString(Resource.String.commentsDefaultText);
            }
        }

        /// <summary>
        /// Builds a history record from the typed view model for DataPointType. Values a type lacks
        /// stay empty: only AI and AV fill the recorded value and offset, and AI, AO, AV and ACC
        /// fill the engineering unit. Every other type fills only the present value. An analytics
        /// event is also tagged for each type.
        /// </summary>
        private PointTestRecord CreatePointTestRecord(string comment, PointCheckoutStatus pointCheckoutStatus, List<CheckoutReason> checkoutReasons = null, CheckoutType pointCheckoutType = CheckoutType.Checkout)
        {
            string presentValue = string.Empty;
            string recordedValue = string.Empty;
            string offset = string.Empty;
            string engineeringUnit = string.Empty;

            // A null reason list becomes one None entry, matching the HandleClick default.
            if (checkoutReasons == null)
            {
                checkoutReasons = new List<CheckoutReason> { CheckoutReason.None };
            }

            // Relies on DataPointType matching the view model's class; on a mismatch the typed
            // accessor is null.
            switch (DataPointType)
            {
                case DbPointType.AI:
                    presentValue = TypeCast.ToString(_pointCheckoutViewModelAsAI.PresentValue);
                    recordedValue = TypeCast.ToString(_pointCheckoutViewModelAsAI.RecordedValue);
                    offset = TypeCast.ToString(_pointCheckoutViewModelAsAI.Offset);
                    engineeringUnit = TypeCast.ToString(_pointCheckoutViewModelAsAI.EngineeringUnit);
                    this.DoLocalytics("AI Point Checkout");
                    break;
                case DbPointType.AO:
                    presentValue = TypeCast.ToString(_pointCheckoutViewModelAsAO.PresentValue);
                    engineeringUnit = TypeCast.ToString(_pointCheckoutViewModelAsAO.EngineeringUnit);
                    this.DoLocalytics("AO Point Checkout");
                    break;
                case DbPointType.AV:
                    presentValue = TypeCast.ToString(_pointCheckoutViewModelAsAV.PresentValue);
                    recordedValue = TypeCast.ToString(_pointCheckoutViewModelAsAV.RecordedValue);
                    offset = TypeCast.ToString(_pointCheckoutViewModelAsAV.Offset);
                    engineeringUnit = TypeCast.ToString(_pointCheckoutViewModelAsAV.EngineeringUnit);
                    this.DoLocalytics("AV Point Checkout");
                    break;
                case DbPointType.BI:
                    presentValue = TypeCast.ToString(_pointCheckoutViewModelAsBI.PresentValue);
                    this.DoLocalytics("BI Point Checkout");
                    break;
                case DbPointType.BO:
                    presentValue = TypeCast.ToString(_pointCheckoutViewModelAsBO.PresentValue);
                    this.DoLocalytics("BO Point Checkout");
                    break;
                case DbPointType.BV:
                    presentValue = TypeCast.ToString(_pointCheckoutViewModelAsBV.PresentValue);
                    this.DoLocalytics("BV Point Checkout");
                    break;
                case DbPointType.MI:
                    presentValue = TypeCast.ToString(_pointCheckoutViewModelAsMI.PresentValue);
                    this.DoLocalytics("MV Point Checkout");
                    break;
                case DbPointType.MO:
                    presentValue = TypeCast.ToString(_pointCheckoutViewModelAsMO.PresentValue);
                    this.DoLocalytics("MV Point Checkout");
                    break;
                case DbPointType.MV:
                    presentValue = TypeCast.ToString(_pointCheckoutViewModelAsMV.PresentValue);
                    this.DoLocalytics("MV Point Checkout");
                    break;
                case DbPointType.ACC:
                    presentValue = TypeCast.ToString(_pointCheckoutViewModelAsACC.PresentValue);
                    engineeringUnit = TypeCast.ToString(_pointCheckoutViewModelAsACC.EngineeringUnit);
                    this.DoLocalytics("ACC Point Checkout");
                    break;
            }

            // Stamped with the current local time through ToStringICS and the current user's full
            // name. StateText is always empty here, and a wiring checkout overrides the requested
            // checkout type with Wiring.
            return new PointTestRecord
            {
                PointId = _context.PointCheckoutViewModel.PointId,
                DataPointType = this.DataPointType,
                DateTime = DateTime.Now.ToStringICS(),
                Name = CurrentUser.FullName,
                PresentValue = presentValue,
                RecordTestValue = recordedValue,
                SensorOffset = offset,
                Comment = comment,
                StateText = string.Empty,
                EngineeringUnit = engineeringUnit,
                CheckoutReasons = checkoutReasons,
                CheckoutStatusValue = pointCheckoutStatus,
                CheckoutType = IsWiringCheckout ? CheckoutType.Wiring : pointCheckoutType
            };
        }

        /// <summary>
        /// Maps the view model's status string, wiring or checkout per IsWiringCheckout, to
        /// PointCheckoutStatus. A null string means no result yet and gives TestAgain. The three
        /// camel-case values are first rewritten to spaced wording, e.g. "UnableToTest" becomes
        /// "Unable to test"; any other value reaches the mapper unchanged.
        /// </summary>
        private PointCheckoutStatus GetCurrentCheckoutStatus()
        {
            if ((this.IsWiringCheckout && this.PointCheckoutViewModel.WiringCheckoutStatus == null) ||
                (!this.IsWiringCheckout && this.PointCheckoutViewModel.CheckoutStatus == null))
            {
                return PointCheckoutStatus.TestAgain;
            }

            // Non-null here, since the check above returned early for null.
            string checkoutStatusValue = this.IsWiringCheckout ? this.PointCheckoutViewModel.WiringCheckoutStatus : this.PointCheckoutViewModel.CheckoutStatus;

            if (checkoutStatusValue.Equals(UNABLE_TO_TEST))
            {
                checkoutStatusValue = "Unable to test";
            }

            if (checkoutStatusValue.Equals(NOT_TESTED))
            {
                checkoutStatusValue = "Not tested";
            }

            if (checkoutStatusValue.Equals(NOT_REQUIRED))
            {
                checkoutStatusValue = "Not required";
            }

            // The mapper's result is cast directly to the enum.
            return (PointCheckoutStatus)PointTypeMapperHelper.GetPointCheckoutStatus(checkoutStatusValue);
        }

        /// <summary>
        /// Sends one analytics event per recorded result, to the wiring or checkout tag, with the
        /// point name and an invariant-culture timestamp so the time text does not vary with device
        /// locale.
        /// </summary>
        private void DoLocalytics(string inputPropertyName)
        {
            if (IsWiringCheckout)
            {
                AnalyticsManager.TagWiringCheckoutEvent(inputPropertyName, this.PointCheckoutViewModel.PointName, DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
                AnalyticsManager.TagPointChekoutEvent(inputPropertyName, this.PointCheckoutViewModel.PointName, DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Sets the binding for this fragment on view model properties.
        /// </summary>
        public void SetBindings()
        {
            // Only one status binding is made, for wiring or for checkout, and it must stay the
            // first entry added, because HandleClick forces the first item of _bindingsList. Its
            // handler repaints from the status, asks the host to refresh the history count and
            // writes the status line.
            if (this.IsWiringCheckout)
            {
                this._bindingsList.Add(this.SetBinding(() => PointCheckoutViewModel.WiringCheckoutStatus).WhenSourceChanges(() =>
                {
                    this.UpdateUI(this.GetCurrentCheckoutStatus());
                    this._callback.UpdateHistoryCountValue();
                    this._statusTextView.Text = string.Format(this.Resources.GetString(Resource.String.statusLabel), PointCheckoutViewModel.WiringCheckoutStatus);
                }));
            }
            else
            {
                this._bindingsList.Add(this.SetBinding(() => PointCheckoutViewModel.CheckoutStatus).WhenSourceChanges(() =>
                {
                    this.UpdateUI(this.GetCurrentCheckoutStatus());
                    this._callback.UpdateHistoryCountValue();
                    this._statusTextView.Text = string.Format(this.Resources.GetString(Resource.String.statusLabel), PointCheckoutViewModel.CheckoutStatus);
                }));
            }

            // These lines are shared by every point type: type, event state and mode.
            this._bindingsList.Add(this.SetBinding(() => PointCheckoutViewModel.Type).WhenSourceChanges(() =>
            {
                this.SetPointTypeText(PointCheckoutViewModel.Type);
            }));
            this._bindingsList.Add(this.SetBinding(() => PointCheckoutViewModel.EventState).WhenSourceChanges(() =>
            {
                this._eventStateTextView.Text = string.Format(this.Resources.GetString(Resource.String.eventStateLabel), PointCheckoutViewModel.EventState);
            }));
            this._bindingsList.Add(this.SetBinding(() => PointCheckoutViewModel.Mode).WhenSourceChanges(() =>
            {
                this.SetModeText(PointCheckoutViewModel.Mode);
            }));

            // The two extra info lines depend on type. AI and AO show device type and terminal
            // address, and BI and BO show polarity and terminal address. MI, MO and MV show the
            // number of states. ACC shows the terminal address in the first line, and AV and BV
            // hide both lines. Any unused line is hidden.
            switch (DataPointType)
            {
                case DbPointType.AI:
                    this._bindingsList.Add(this.SetBinding(() => this._pointCheckoutViewModelAsAI.DeviceType).WhenSourceChanges(() =>
                    {
                        this._firstDynamicTextView.Text = string.Format(this.Resources.GetString(Resource.String.deviceTypeLabel), this._pointCheckoutViewModelAsAI.DeviceType);
                    }));
                    this._bindingsList.Add(this.SetBinding(() => this._pointCheckoutViewModelAsAI.TerminalAddress).WhenSourceChanges(() =>
                    {
                        this._secondDynamicTextView.Text = string.Format(this.Resources.GetString(Resource.String.terminalAddressLabel), this._pointCheckoutViewModelAsAI.TerminalAddress);
                    }));
                    break;
                case DbPointType.AO:
                    this._bindingsList.Add(this.SetBinding(() => this._pointCheckoutViewModelAsAO.DeviceType).WhenSourceChanges(() =>
                    {
                        this._firstDynamicTextView.Text = string.Format(this.Resources.GetString(Resource.String.deviceTypeLabel), this._pointCheckoutViewModelAsAO.DeviceType);
                    }));
                    this._bindingsList.Add(this.SetBinding(() => this._pointCheckoutViewModelAsAO.TerminalAddress).WhenSourceChanges(() =>
                    {
                        this._secondDynamicTextView.Text = string.Format(this.Resources.GetString(Resource.String.terminalAddressLabel), this._pointCheckoutViewModelAsAO.TerminalAddress);
                    }));
                    break;
                case DbPointType.AV:
                    this._firstDynamicTextView.Visibility = ViewStates.Gone;
                    this._secondDynamicTextView.Visibility = ViewStates.Gone;
                    break;
                case DbPointType.BI:
                    this._bindingsList.Add(this.SetBinding(() => this._pointCheckoutViewModelAsBI.Polarity).WhenSourceChanges(() =>
                    {
                        this._firstDynamicTextView.Text = string.Format(this.Resources.GetString(Resource.String.polarityLabel), this._pointCheckoutViewModelAsBI.Polarity);
                    }));
                    this._bindingsList.Add(this.SetBinding(() => this._pointCheckoutViewModelAsBI.TerminalAddress).WhenSourceChanges(() =>
                    {
                        this._secondDynamicTextView.Text = string.Format(this.Resources.GetString(Resource.String.terminalAddressLabel), this._pointCheckoutViewModelAsBI.TerminalAddress);
                    }));
                    break;
                case DbPointType.BO:
                    this._bindingsList.Add(this.SetBinding(() => this._pointCheckoutViewModelAsBO.Polarity).WhenSourceChanges(() =>
                    {
                        this._firstDynamicTextView.Text = string.Format(this.Resources.GetString(Resource.String.polarityLabel), this._pointCheckoutViewModelAsBO.Polarity);
                    }));
                    this._bindingsList.Add(this.SetBinding(() => this._pointCheckoutViewModelAsBO.TerminalAddress).WhenSourceChanges(() =>
                    {
                        this._secondDynamicTextView.Text = string.Format(this.Resources.GetString(Resource.String.terminalAddressLabel), this._pointCheckoutViewModelAsBO.TerminalAddress);
                    }));
                    break;
                case DbPointType.BV:
                    this._firstDynamicTextView.Visibility = ViewStates.Gone;
                    this._secondDynamicTextView.Visibility = ViewStates.Gone;
                    break;
                case DbPointType.MI:
                    this._bindingsList.Add(this.SetBinding(() => this._pointCheckoutViewModelAsMI.NumberOfStates).WhenSourceChanges(() =>
                    {
                        this._firstDynamicTextView.Text = string.Format(this.Resources.GetString(Resource.String.numberOfStateLabel), this._pointCheckoutViewModelAsMI.NumberOfStates);
                    }));
                    this._secondDynamicTextView.Visibility = ViewStates.Gone;
                    break;
                case DbPointType.MO:
                    this._bindingsList.Add(this.SetBinding(() => this._pointCheckoutViewModelAsMO.NumberOfStates).WhenSourceChanges(() =>
                    {
                        this._firstDynamicTextView.Text = string.Format(this.Resources.GetString(Resource.String.numberOfStateLabel), this._pointCheckoutViewModelAsMO.NumberOfStates);
                    }));
                    this._secondDynamicTextView.Visibility = ViewStates.Gone;
                    break;
                case DbPointType.MV:
                    this._bindingsList.Add(this.SetBinding(() => this._pointCheckoutViewModelAsMV.NumberOfStates).WhenSourceChanges(() =>
                    {
                        this._firstDynamicTextView.Text = string.Format(this.Resources.GetString(Resource.String.numberOfStateLabel), this._pointCheckoutViewModelAsMV.NumberOfStates);
                    }));
                    this._secondDynamicTextView.Visibility = ViewStates.Gone;
                    break;
                case DbPointType.ACC:
                    this._bindingsList.Add(this.SetBinding(() => this._pointCheckoutViewModelAsACC.TerminalAddress).WhenSourceChanges(() =>
                    {
                        this._firstDynamicTextView.Text = string.Format(this.Resources.GetString(Resource.String.terminalAddressLabel), this._pointCheckoutViewModelAsACC.TerminalAddress);
                    }));
                    this._secondDynamicTextView.Visibility = ViewStates.Gone;
                    break;
            }
        }

        /// <summary>
        /// Detaches every binding and empties the list, so a second call does nothing.
        /// </summary>
        private void UnsetBindings()
        {
            this._bindingsList.ForEach(obj => obj.Detach());
            this._bindingsList.Clear();
        }

        /// <summary>
        /// Subscribes to the typed view model's mode-related events. Every type gets the
        /// out-of-service event, and AO, AV, BO, BV, MO and MV also get priority-array changes.
        /// UnregisterViewModelEvents must mirror this switch exactly.
        /// </summary>
        private void RegisterViewModelEvents()
        {
            switch (DataPointType)
            {
                case DbPointType.AI:
                    _pointCheckoutViewModelAsAI.RaiseOutOfServicePropertyChanged += this.OutOfServicePropertyChangedHandler;
                    break;
                case DbPointType.AO:
                    _pointCheckoutViewModelAsAO.RaiseOutOfServicePropertyChanged += this.OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsAO.PriorityArrayChanged += this.PriorityArrayChanged;
                    break;
                case DbPointType.AV:
                    _pointCheckoutViewModelAsAV.RaiseOutOfServicePropertyChanged += this.OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsAV.PriorityArrayChanged += this.PriorityArrayChanged;
                    break;
                case DbPointType.BI:
                    _pointCheckoutViewModelAsBI.RaiseOutOfServicePropertyChanged += this.OutOfServicePropertyChangedHandler;
                    break;
                case DbPointType.BO:
                    _pointCheckoutViewModelAsBO.RaiseOutOfServicePropertyChanged += this.OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsBO.PriorityArrayChanged += this.PriorityArrayChanged;
                    break;
                case DbPointType.BV:
                    _pointCheckoutViewModelAsBV.RaiseOutOfServicePropertyChanged += this.OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsBV.PriorityArrayChanged += this.PriorityArrayChanged;
                    break;
                case DbPointType.MI:
                    _pointCheckoutViewModelAsMI.RaiseOutOfServicePropertyChanged += this.OutOfServicePropertyChangedHandler;
                    break;
                case DbPointType.MO:
                    _pointCheckoutViewModelAsMO.RaiseOutOfServicePropertyChanged += this.OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsMO.PriorityArrayChanged += this.PriorityArrayChanged;
                    break;
                case DbPointType.MV:
                    _pointCheckoutViewModelAsMV.RaiseOutOfServicePropertyChanged += this.OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsMV.PriorityArrayChanged += this.PriorityArrayChanged;
                    break;
                case DbPointType.ACC:
                    _pointCheckoutViewModelAsACC.RaiseOutOfServicePropertyChanged += this.OutOfServicePropertyChangedHandler;
                    break;
            }
        }

        /// <summary>
        /// Mirror of RegisterViewModelEvents. It selects the view model by DataPointType again, so
        /// that property must not change between the two calls.
        /// </summary>
        private void UnregisterViewModelEvents()
        {
            switch (DataPointType)
            {
                case DbPointType.AI:
                    _pointCheckoutViewModelAsAI.RaiseOutOfServicePropertyChanged -= this.OutOfServicePropertyChangedHandler;
                    break;
                case DbPointType.AO:
                    _pointCheckoutViewModelAsAO.RaiseOutOfServicePropertyChanged -= this.OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsAO.PriorityArrayChanged -= this.PriorityArrayChanged;
                    break;
                case DbPointType.AV:
                    _pointCheckoutViewModelAsAV.RaiseOutOfServicePropertyChanged -= this.OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsAV.PriorityArrayChanged -= this.PriorityArrayChanged;
                    break;
                case DbPointType.BI:
                    _pointCheckoutViewModelAsBI.RaiseOutOfServicePropertyChanged -= this.OutOfServicePropertyChangedHandler;
                    break;
                case DbPointType.BO:
                    _pointCheckoutViewModelAsBO.RaiseOutOfServicePropertyChanged -= this.OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsBO.PriorityArrayChanged -= this.PriorityArrayChanged;
                    break;
                case DbPointType.BV:
                    _pointCheckoutViewModelAsBV.RaiseOutOfServicePropertyChanged -= this.OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsBV.PriorityArrayChanged -= this.PriorityArrayChanged;
                    break;
                case DbPointType.MI:
                    _pointCheckoutViewModelAsMI.RaiseOutOfServicePropertyChanged -= this.OutOfServicePropertyChangedHandler;
                    break;
                case DbPointType.MO:
                    _pointCheckoutViewModelAsMO.RaiseOutOfServicePropertyChanged -= this.OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsMO.PriorityArrayChanged -= this.PriorityArrayChanged;
                    break;
                case DbPointType.MV:
                    _pointCheckoutViewModelAsMV.RaiseOutOfServicePropertyChanged -= this.OutOfServicePropertyChangedHandler;
                    _pointCheckoutViewModelAsMV.PriorityArrayChanged -= this.PriorityArrayChanged;
                    break;
                case DbPointType.ACC:
                    _pointCheckoutViewModelAsACC.RaiseOutOfServicePropertyChanged -= this.OutOfServicePropertyChangedHandler;
                    break;
            }
        }

        /// <summary>
        /// True shows the out-of-service label as the mode, and false shows the auto-mode label.
        /// Either way it overwrites whatever the Mode binding last wrote.
        /// </summary>
        private void OutOfServicePropertyChangedHandler(object sender, EventArgs<bool> e)
        {
            if (e.Value)
            {
                this.SetModeText(this.Resources.GetString(Resource.String.outOfServiceLabel));
            }
            else
            {
                this.SetModeText(this.Resources.GetString(Resource.String.autoMode));
            }
        }

        /// <summary>
        /// Converts the priority-array text to a Mode and shows that enum member's name, so the
        /// mode line shows the member name rather than a string resource.
        /// </summary>
        private void PriorityArrayChanged(object sender, EventArgs<string> e)
        {
            Mode newMode = PointDataConverter.GetMode(e.Value);
            this.SetModeText(newMode.ToString());
        }

        /// <summary>
        /// Implemented by the host activity, as OnAttach checks. This fragment calls
        /// UpdatePointPropertiesInPresenter from a background task and SetCheckoutStatusPresenter
        /// on the UI thread. It calls UpdateHistoryCountValue from the status binding and
        /// GetPointCheckoutInformation to read the current reason and comment.
        /// </summary>
        public interface IPointCheckoutFragmentCallback
        {
            void EnqueueAction(Action action);
            void FillSpecificPointCheckoutPropertiesPresenter();
            void FillPointCheckoutPropertiesPresenter();
            void UpdatePointPropertiesInPresenter(ParameterDataForUpdate parameterDataForUpdate, bool isControllerOnline);
            void UpdateHistoryCountValue();
            bool SetCheckoutStatusPresenter(PointCheckoutStatus status);
            CheckoutInfo GetPointCheckoutInformation();
        }
    }
}
