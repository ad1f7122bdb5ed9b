/*
 * Lists a point's test history and shows a details dialog for one chosen record. RefreshData reads
 * the view model's history, sorts it descending by DateTime, hands the new list to the adapter and
 * then, through UITaskExecutor, updates the activity's history count and redraws the list.
 * ShowHistoryDetails builds a fresh dialog each time, fills its fields from the record, adds one
 * row per checkout reason and shows it. OnCreate must run before anything reads the view model,
 * and OnCreateView must run before RefreshData, because that is where the adapter is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class TestHistoryFragment : BaseFragment
    {
        #region Private member variables

        private RecyclerView _recyclerView;
        private LinearLayoutManager _layoutManager;

        private PointTestHistoryAdapter _recyclerViewAdapter;

        /// <summary>
        /// Host activity, cast in OnCreate; used for the view model, the history count, assets, the
        /// layout inflater and the dialog.
        /// </summary>
        private PointCheckoutActivity _context;

        /// <summary>
        /// Starts empty so the adapter has a list before the first refresh; RefreshData later
        /// replaces it with a new list rather than filling this one.
        /// </summary>
        private List<PointTestRecord> _pointTestHistoryRecords = new List<PointTestRecord>();
        /// <summary>
        /// StateText with fewer ';'-separated entries than this is replaced by a default pair of
        /// state names in FillPopup.
        /// </summary>
        private const int MIN_STATES_COUNT = 2;
        private const string ANALOG_PV_FORMAT = "{0} {1}";
        private const string MV_PV_FORMAT = "{0} ({1})";
        /// <summary>
        /// SetReason puts a space before each match, so a value printed as "SensorFault" becomes "
        /// Sensor Fault", then "Sensor Fault" after Trim.
        /// </summary>
        private const string ENG_CAP_CHARS_REG_PATTERN = "[A-Z]";

        private Dialog _historyDetailsDialog;
        private Typeface _typeMedium;

        private Button _dialogOkButton;

        private TextView _historyDetailsTitle;
        private TextView _historyDetailsReasonsTitle;
        private TextView _historyDetailsCommentsTitle;

        private TextView _historyDetailsName;
        private TextView _historyDetailsStatus;
        private TextView _historyDetailsPv;
        private TextView _historyDetailsOffset;
        private TextView _historyDetailsTime;
        private TextView _historyDetailsComment;
        private LinearLayout _historyDetailsReasonLL;

        #endregion private member variables

        #region Properties

        public PointCheckoutBase PointCheckoutViewModel
        {
            get
            {
                return _context.PointCheckoutViewModel;
            }
        }

        #endregion Properties

        #region Public Functions

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The cast throws InvalidCastException if the fragment is hosted by any other activity
            // type.
            _context = (PointCheckoutActivity)Activity;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment framework attaches the returned view
            // itself.
            var view = inflater.Inflate(Resource.Layout.frag_pointcheckout_test_history, container, false);

            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.pointTestHistoryRecyclerView);

            InitializeUI();

            return view;
        }

        private void InitializeUI()
        {
            // The adapter gets the current list, which is empty until RefreshData runs.
            _recyclerViewAdapter = new PointTestHistoryAdapter(this, _pointTestHistoryRecords);
            _recyclerView.SetAdapter(_recyclerViewAdapter);

            _layoutManager = new LinearLayoutManager(_context);
            _recyclerView.SetLayoutManager(_layoutManager);
        }

        public void RefreshData()
        {
            // ToList builds a new list, so the adapter keeps the old one unless UpdateData is
            // called next.
            _pointTestHistoryRecords = PointCheckoutViewModel.PointTestHistory.OrderByDescending(x => x.DateTime, new DateComparer()).ToList();

            _recyclerViewAdapter.UpdateData(_pointTestHistoryRecords);
            // The count update and NotifyDataSetChanged touch views, which Android allows only on
            // the UI thread, so they are queued through UITaskExecutor instead of running on the
            // caller's thread.
            UITaskExecutor.Execute(() =>
            {
                _context.UpdateHistoryCountValue();
                _recyclerViewAdapter.NotifyDataSetChanged();
            });
        }

        public void ShowHistoryDetails(PointTestRecord model)
        {
            // A null record does nothing and no dialog appears.
            if (model != null)
            {
                // A new dialog is built on every call, so reason rows added for an earlier record
                // do not pile up in the one shown now.
                InitializeViews();
                FillPopup(model);
                SetReason(model, _historyDetailsReasonLL);

                _historyDetailsDialog.Show();
            }
        }

        private void InitializeViews()
        {
            _historyDetailsDialog = new Dialog(_context);
            // Android requires RequestFeature to be called before SetContentView; in the other
            // order it throws.
            _historyDetailsDialog.Window.RequestFeature(WindowFeatures.NoTitle);
            _historyDetailsDialog.SetContentView(Resource.Layout.dialog_details_point_test);

            _historyDetailsTitle = _historyDetailsDialog.FindViewById<TextView>(Resource.Id.historyDetailsTitle);
            _historyDetailsReasonsTitle = _historyDetailsDialog.FindViewById<TextView>(Resource.Id.historyDetailsReasonsTitle);
            _historyDetailsCommentsTitle = _historyDetailsDialog.FindViewById<TextView>(Resource.Id.historyDetailsCommentsTitle);
            _historyDetailsName = _historyDetailsDialog.FindViewById<TextView>(Resource.Id.historyDetailsName);
            _historyDetailsStatus = _historyDetailsDialog.FindViewById<TextView>(Resource.Id.historyDetailsStatus);
            _historyDetailsPv = _historyDetailsDialog.FindViewById<TextView>(Resource.Id.historyDetailsPv);
            _historyDetailsOffset = _historyDetailsDialog.FindViewById<TextView>(Resource.Id.historyDetailsOffset);
            _historyDetailsTime = _historyDetailsDialog.FindViewById<TextView>(Resource.Id.historyDetailsTime);
            _historyDetailsComment = _historyDetailsDialog.FindViewById<TextView>(Resource.Id.historyDetailsComment);
            _historyDetailsReasonLL = _historyDetailsDialog.FindViewById<LinearLayout>(Resource.Id.historyDetailsReasonLL);
            _dialogOkButton = (Button)_historyDetailsDialog.FindViewById(Resource.Id.okButton);

            SetTypeFace();

            // The handler belongs to this dialog's own button, so each new dialog gets exactly one
            // handler.
            _dialogOkButton.Click += (s, e) =>
            {
                _historyDetailsDialog.Dismiss();
            };
        }

        private void SetTypeFace()
        {
            // The medium face is kept in a field because SetReason uses it for reason rows after
            // this method returns.
            _typeMedium = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-Medium.otf");
            using (var _typeBold = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-Bold.otf"))
            {
                _dialogOkButton.Typeface = _typeBold;
                _historyDetailsTitle.Typeface = _typeBold;
            }
            _historyDetailsStatus.Typeface = _typeMedium;
            _historyDetailsPv.Typeface = _typeMedium;
            _historyDetailsOffset.Typeface = _typeMedium;
            _historyDetailsTime.Typeface = _typeMedium;
            _historyDetailsComment.Typeface = _typeMedium;
            _historyDetailsName.Typeface = _typeMedium;
            _historyDetailsReasonsTitle.Typeface = _typeMedium;
            _historyDetailsCommentsTitle.Typeface = _typeMedium;

            _historyDetailsDialog.FindViewById<TextView>(Resource.Id.historyDetailsNameTitle).Typeface = _typeMedium;
            _historyDetailsDialog.FindViewById<TextView>(Resource.Id.historyDetailsStatusTitle).Typeface = _typeMedium;
            _historyDetailsDialog.FindViewById<TextView>(Resource.Id.historyDetailsOffsetTitle).Typeface = _typeMedium;
            _historyDetailsDialog.FindViewById<TextView>(Resource.Id.historyDetailsPvTitle).Typeface = _typeMedium;
            _historyDetailsDialog.FindViewById<TextView>(Resource.Id.historyDetailsTimeTitle).Typeface = _typeMedium;
        }

        private void SetReason(PointTestRecord pointTestRecord, LinearLayout reasonLL)
        {
            // With no reasons, the reason layout is left as inflated and no rows are added.
            if (pointTestRecord.CheckoutReasons.Count > 0)
            {
                foreach (var reason in pointTestRecord.CheckoutReasons)
                {
                    // Each row is inflated with no parent and then added to the reason layout by
                    // AddView.
                    using (var view = _context.LayoutInflater.Inflate(Resource.Layout.reason_layout_checkout_details, null))
                    {
                        var reasonText = view.FindViewById<TextView>(Resource.Id.test);
                        reasonText.Typeface = _typeMedium;
                        reasonText.Text = Regex.Replace(reason.ToString(), ENG_CAP_CHARS_REG_PATTERN, " $0").Trim();

                        reasonLL.AddView(view);
                    }
                }
            }
        }

        private void FillPopup(PointTestRecord pointTestRecord)
        {
            int presentValue = 0;
            string[] states = null;

            _historyDetailsName.Text = pointTestRecord.Name;
            // The adapter's own helper sets the status text, so it matches the way status is shown
            // in the list.
            _recyclerViewAdapter.SetCheckoutStatus(pointTestRecord.CheckoutStatusValue, _historyDetailsStatus);
            _historyDetailsOffset.Text = pointTestRecord.SensorOffset;
            _historyDetailsTime.Text = pointTestRecord.DateTime.ToDisplayStringICS();
            _historyDetailsComment.Text = pointTestRecord.Comment;

            if (!string.IsNullOrEmpty(pointTestRecord.StateText))
            {
                // StateText is split on ';', so "Off;On" gives states[0] = "Off" and states[1] =
                // "On"; any result with fewer than two entries is replaced by the default pair.
                states = TypeCast.ToString(pointTestRecord.StateText).Split(';');
                if (states == null || states.Count() < MIN_STATES_COUNT)
                {
                    states = new string[] { "State{0}", "State1" };
                }
            }

            // The present value is shown with its state name only when it parses as an integer
            // below the state count, so "1" with "Off;On" becomes "1 (On)". A non-numeric value,
            // missing StateText or an index past the end leaves the raw text.
            if (int.TryParse(pointTestRecord.PresentValue, out presentValue) && states != null && states.Length != 0 &&
                presentValue < states.Length)
            {
                _historyDetailsPv.Text = string.Format(MV_PV_FORMAT, presentValue.ToString(), states[presentValue]);
            }
            else
            {
                _historyDetailsPv.Text = pointTestRecord.PresentValue;
            }

            // This runs after the present value text is set, because the unit is appended to
            // whatever that text holds.
            SetEngineeringUnit(pointTestRecord);
        }

        private void SetEngineeringUnit(PointTestRecord pointTestRecord)
        {
            DbPointType dbPointType = pointTestRecord.DataPointType;
            // Only Ai, Ao, Av and Accumulator points get the unit. For them, text such as "72.5"
            // with unit "degF" becomes "72.5 degF"; any other point type is left unchanged.
            if (dbPointType == DbPointType.Ai || dbPointType == DbPointType.Ao || dbPointType == DbPointType.Av ||
                dbPointType == DbPointType.Accumulator)
            {
                _historyDetailsPv.Text = string.Format(ANALOG_PV_FORMAT, _historyDetailsPv.Text, pointTestRecord.EngineeringUnit);
            }
        }
        #endregion Public Functions
    }
}
