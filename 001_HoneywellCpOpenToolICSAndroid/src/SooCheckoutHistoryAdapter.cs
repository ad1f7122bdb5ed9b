/*
 * Shows checkout history records as RecyclerView rows, each giving who tested, when, and the
 * status. The adapter works on the list the fragment passes in and refills that list in place
 * through UpdateData; the fragment then calls NotifyDataSetChanged. Tapping a row calls the
 * fragment's ShowHistoryDetails with that row's record. The fragment reuses SetCheckoutStatus, so
 * its popup shows the status the same way the row does.
 */
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Android.Content;
using Android.Support.V4.Content;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class SooCheckoutHistoryAdapter : RecyclerView.Adapter
    {
        private List<FunctionalCheckoutHistoryCoreModel> _data;
        private SooCheckoutHistoryFragment _fragment;
        /// <summary>
        /// The fragment's activity, read at construction, so the fragment must already be attached
        /// to one.
        /// </summary>
        private Activity _context;

        #region Constructor

        public SooCheckoutHistoryAdapter(SooCheckoutHistoryFragment fragment, List<FunctionalCheckoutHistoryCoreModel> records)
        {
            _data = records;
            _fragment = fragment;
            _context = fragment.Activity;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// A negative position gives null, and a position at or past the end throws from the list
        /// indexer.
        /// </summary>
        public FunctionalCheckoutHistoryCoreModel GetSelectedHistoryRecord(int position)
        {
            FunctionalCheckoutHistoryCoreModel record = null;

            if (position >= 0)
            {
                record = _data[position];
            }
            return record;
        }

        /// <summary>
        /// Clear runs before AddRange, so historyRecords must be a different list from _data, or
        /// the result is empty. The caller must notify the RecyclerView afterwards.
        /// </summary>
        public void UpdateData(List<FunctionalCheckoutHistoryCoreModel> historyRecords)
        {
            if (_data == null) return;

            _data.Clear();
            _data.AddRange(historyRecords);
        }
        #endregion

        #region RecyclerView.Adapter overrides


        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.checkout_history_row_layout, parent, false);
            return new SooHistoryHolder(view);
        }

        public override int ItemCount
        {
            get { return _data.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var nameHolder = holder as SooHistoryHolder;
            var testRecord = _data[position];

            // The font is loaded from assets on every bind.
            using (var medium = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                nameHolder.HistoryNameTextView.Typeface = medium;
                nameHolder.HistoryDateTextView.Typeface = medium;
                nameHolder.HistoryStatusTextView.Typeface = medium;
            }

            nameHolder.HistoryNameTextView.Text = testRecord.TestedBy;
            nameHolder.HistoryDateTextView.Text = testRecord.TestedOn.ToDisplayStringICS();
            SetCheckoutStatus(testRecord.CheckoutStatus, nameHolder.HistoryStatusTextView);

            // A new listener is set on every bind, so a recycled row opens the record it now
            // shows, not the one it showed before.
            nameHolder.ItemView.SetOnClickListener(new SooItemClickListener(_fragment, testRecord));
        }
        #endregion

        #region ViewHolder classes

        /// <summary>
        /// Looks up the three text views once per inflated row, so binding does not search the view
        /// tree again.
        /// </summary>
        private class SooHistoryHolder : RecyclerView.ViewHolder
        {
            public TextView HistoryNameTextView { get; private set; }
            public TextView HistoryDateTextView { get; private set; }
            public TextView HistoryStatusTextView { get; private set; }

            public SooHistoryHolder(View itemView) : base(itemView)
            {
                HistoryNameTextView = itemView.FindViewById<TextView>(Resource.Id.checkout_history_name_row_textview);
                HistoryDateTextView = itemView.FindViewById<TextView>(Resource.Id.checkout_history_date_row_textview);
                HistoryStatusTextView = itemView.FindViewById<TextView>(Resource.Id.checkout_history_status_row_textview);
            }
        }
        #endregion

        #region Listener classes

        /// <summary>
        /// Holds the fragment and the record of the row it was set on.
        /// </summary>
        private class SooItemClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly SooCheckoutHistoryFragment _fragment;
            private readonly FunctionalCheckoutHistoryCoreModel _model;

            public SooItemClickListener(SooCheckoutHistoryFragment fragment, FunctionalCheckoutHistoryCoreModel model)
            {
                _fragment = fragment;
                _model = model;
            }

            public void OnClick(View view)
            {
                _fragment.ShowHistoryDetails(_model);
            }
        }
        #endregion      

        /// <summary>
        /// Maps a status code to text and colour. Code 1 shows complete in the pass colour and 2
        /// shows pending in the pending colour; 3, 4 and 5 each show their own text, all in the
        /// fail colour. Any other code changes nothing, so the view keeps whatever text and colour
        /// it had, which for a recycled row is its previous record's status.
        /// </summary>
        public void SetCheckoutStatus(int status, TextView historyResult)
        {
            switch (status)
            {
                case 1:
                    historyResult.Text = _context.Resources.GetString(Resource.String.ac_complete);
                    historyResult.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.point_status_pass)));
                    break;

                case 2:
                    historyResult.Text = _context.Resources.GetString(Resource.String.pending);
                    historyResult.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.point_status_pending)));
                    break;

                case 5:
                    historyResult.Text = _context.Resources.GetString(Resource.String.ac_passed);
                    historyResult.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.point_status_fail)));
                    break;
                case 3:
                    historyResult.Text = _context.Resources.GetString(Resource.String.sec_passed);
                    historyResult.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.point_status_fail)));
                    break;
                case 4:
                    historyResult.Text = _context.Resources.GetString(Resource.String.sec_failed);
                    historyResult.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.point_status_fail)));
                    break;
            }
        }
    }


}
