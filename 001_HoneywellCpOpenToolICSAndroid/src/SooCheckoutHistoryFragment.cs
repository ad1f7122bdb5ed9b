/*
 * Lists the checkout history of the SOO in SOOModel, newest first, and shows a record's details in
 * a popup dialog. OnCreateView builds the RecyclerView and the adapter over
 * _pointTestHistoryRecords. RefreshData then loads the records on a background thread and hands
 * them to the adapter on the UI thread. Tapping a row comes back through ShowHistoryDetails, which
 * builds a new dialog, fills it and shows it. The checkout reason is fetched in the background and
 * added to the dialog after it opens.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class SooCheckoutHistoryFragment : BaseFragment
    {
        #region UI variables

        private RecyclerView _recyclerView;
        private LinearLayoutManager _layoutManager;
        private SooCheckoutHistoryAdapter _recyclerViewAdapter;

        private Dialog _historyDetailsDialog;
        private Typeface _typeMedium;
        private Button _dialogOkButton;
        private TextView _historyDetailsTitle, _historyDetailsReasonsTitle, _historyDetailsCommentsTitle;
        private TextView _historyDetailsName, _historyDetailsStatus, _historyDetailsTime, _historyDetailsComment;
        private LinearLayout _historyDetailsReasonLL;

        #endregion

        /// <summary>
        /// The adapter is built over this first list. RefreshData later points the field at each
        /// new result, and the adapter copies those records into the list it was built with.
        /// </summary>
        private List<FunctionalCheckoutHistoryCoreModel> _pointTestHistoryRecords = new List<FunctionalCheckoutHistoryCoreModel>();

        /// <summary>
        /// Matches each single uppercase ASCII letter; SetReason puts a space before each match.
        /// </summary>
        private const string ENG_CAP_CHARS_REG_PATTERN = @"[A-Z]";
        /// <summary>
        /// Must be set before RefreshData, which reads its Id on the background thread.
        /// </summary>
        public SOOCoreModel SOOModel { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.activity_ac_recycler_view, container, false);

            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.test_history_recycler_view);
            InitializeUI();
            return view;
        }

        /// <summary>
        /// Runs from OnCreateView and creates the adapter that RefreshData uses, so the view must
        /// be created before any refresh.
        /// </summary>
        private void InitializeUI()
        {
            _recyclerViewAdapter = new SooCheckoutHistoryAdapter(this, _pointTestHistoryRecords);
            _recyclerView.SetAdapter(_recyclerViewAdapter);

            _layoutManager = new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false);
            _recyclerView.SetLayoutManager(_layoutManager);
        }

        public void RefreshData()
        {
            // The service query runs off the UI thread. The list update and change notification
            // are posted back to the UI thread.
            BackgroundTaskExecutor.Execute(() =>
            {
                var historyService = InversionOfControlWrapper.GetInstance().Create<IFunctionalCheckoutHistoryService>();
                // Sorted descending by TestedOn through DateComparer, so the newest test is the
                // first row.
                var records =
                    historyService.GetFiltered(new FunctionalCheckoutHistorySearchParameters() { SOOId = SOOModel.Id }).
                        OrderByDescending(t => t.TestedOn, new DateComparer()).ToList();
                UITaskExecutor.Execute(() =>
                {
                    _pointTestHistoryRecords = records;
                    _recyclerViewAdapter.UpdateData(_pointTestHistoryRecords);
                    _recyclerViewAdapter.NotifyDataSetChanged();
                });
            });
        }

        /// <summary>
        /// A null model is ignored. The three steps must follow InitializeViews, which sets the
        /// fields they write to. The dialog is shown before the reason has loaded.
        /// </summary>
        public void ShowHistoryDetails(FunctionalCheckoutHistoryCoreModel model)
        {
            if (model != null)
            {
                InitializeViews();
                FillPopup(model);
                SetReason(model, _historyDetailsReasonLL);
                _historyDetailsDialog.Show();
            }
        }

        /// <summary>
        /// Builds a new dialog and fresh view references on each call; the OK button only dismisses
        /// the dialog.
        /// </summary>
        private void InitializeViews()
        {
            _historyDetailsDialog = new Dialog(Activity);
            _historyDetailsDialog.Window.RequestFeature(WindowFeatures.NoTitle);
            _historyDetailsDialog.SetContentView(Resource.Layout.checkout_data_details_popup);

            _historyDetailsTitle = _historyDetailsDialog.FindViewById<TextView>(Resource.Id.checkout_history_data_details_title);
            _historyDetailsReasonsTitle = _historyDetailsDialog.FindViewById<TextView>(Resource.Id.checkout_history_data_details_reasons_title);
            _historyDetailsCommentsTitle = _historyDetailsDialog.FindViewById<TextView>(Resource.Id.checkout_history_data_details_comments_title);
            _historyDetailsName = _historyDetailsDialog.FindViewById<TextView>(Resource.Id.checkout_history_data_details_name);
            _historyDetailsStatus = _historyDetailsDialog.FindViewById<TextView>(Resource.Id.checkout_history_data_details_result);
            _historyDetailsTime = _historyDetailsDialog.FindViewById<TextView>(Resource.Id.checkout_history_data_details_time);
            _historyDetailsComment = _historyDetailsDialog.FindViewById<TextView>(Resource.Id.checkout_history_data_details_comments);
            _historyDetailsReasonLL = _historyDetailsDialog.FindViewById<LinearLayout>(Resource.Id.checkout_history_data_details_reason_LL);
            _dialogOkButton = _historyDetailsDialog.FindViewById<Button>(Resource.Id.checkout_data_details_ok_button);

            SetTypeFace();
            _dialogOkButton.Click += (s, e) => _historyDetailsDialog.Dismiss();
        }

        /// <summary>
        /// The medium face is kept in a field because SetReason uses it later, after the reason
        /// loads. The bold face is disposed once it is assigned.
        /// </summary>
        private void SetTypeFace()
        {
            _typeMedium = Typeface.CreateFromAsset(Activity.Assets, "fonts/HoneywellSans-Medium.otf");
            using (var typeBold = Typeface.CreateFromAsset(Activity.Assets, "fonts/HoneywellSans-Bold.otf"))
            {
                _dialogOkButton.Typeface = typeBold;
                _historyDetailsTitle.Typeface = typeBold;
            }

            _historyDetailsStatus.Typeface = _typeMedium;
            _historyDetailsTime.Typeface = _typeMedium;
            _historyDetailsComment.Typeface = _typeMedium;
            _historyDetailsName.Typeface = _typeMedium;
            _historyDetailsReasonsTitle.Typeface = _typeMedium;
            _historyDetailsCommentsTitle.Typeface = _typeMedium;

            _historyDetailsDialog.FindViewById<TextView>(Resource.Id.name_title_textview).Typeface = _typeMedium;
            _historyDetailsDialog.FindViewById<TextView>(Resource.Id.checkout_data_details_time_title).Typeface = _typeMedium;
            _historyDetailsDialog.FindViewById<TextView>(Resource.Id.result_title_textview).Typeface = _typeMedium;
        }

        /// <summary>
        /// Sets the popup's name, status, time and comment; the status text and colour come from
        /// the adapter's SetCheckoutStatus.
        /// </summary>
        private void FillPopup(FunctionalCheckoutHistoryCoreModel testRecord)
        {
            _historyDetailsName.Text = testRecord.TestedBy;
            _recyclerViewAdapter.SetCheckoutStatus(testRecord.CheckoutStatus, _historyDetailsStatus);
            _historyDetailsTime.Text = testRecord.TestedOn.ToDisplayStringICS();
            _historyDetailsComment.Text = testRecord.Comment;
        }

        /// <summary>
        /// Looks up the reason mapped to this checkout, then the reason itself, off the UI thread.
        /// With no mapping or no reason, nothing is added; otherwise exactly one reason row is
        /// added per call.
        /// </summary>
        private void SetReason(FunctionalCheckoutHistoryCoreModel testRecord, LinearLayout reasonLL)
        {
            BackgroundTaskExecutor.Execute(() =>
            {
                var mapper= InversionOfControlWrapper.GetInstance().Create<IFunctionalCheckoutReasonMapperService>().GetByCheckoutId(testRecord.Id);
                CheckoutReasonCoreModel reason = null;

                if (mapper != null) {
                    var service = InversionOfControlWrapper.GetInstance().Create<ICheckoutReasonService>();
                    reason = service.GetById(mapper.ReasonId);
                }

                if (reason != null) {
                    // reasonLL was captured when this popup opened, so the row goes into that
                    // dialog even if a newer popup has replaced the field.
                    UITaskExecutor.Execute(() =>
                    {
                        using (var view = Activity.LayoutInflater.Inflate(Resource.Layout.ac_bullet_tick_layout, null))
                        {
                            var bulletText = view.FindViewById<TextView>(Resource.Id.ac_bullet_tick_text);
                            bulletText.Typeface = _typeMedium;
                            // Each capital gets a space before it, and the leading space is then
                            // trimmed. For example, NoResponse becomes No Response.
                            bulletText.Text = Regex.Replace(reason.ReasonDescription, ENG_CAP_CHARS_REG_PATTERN, " $0").Trim();
                            reasonLL.AddView(view);
                        }
                    });                
                }
            });
        }
    }
}
