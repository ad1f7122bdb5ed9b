/*
 * Lists point test records in a RecyclerView inside TestHistoryFragment, each row showing name,
 * date, present value and a coloured result. Resources and colours come from the fragment's
 * activity, which must be a PointCheckoutActivity. Tapping a row hands the bound record to the
 * fragment's ShowHistoryDetails. The fragment can also fetch a record by position or replace the
 * whole set through UpdateData.
 */
using System;
using System.Collections.Generic;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CpOpen.Tool.ICS.Android;
using Android.Content;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
	public class PointTestHistoryAdapter : RecyclerView.Adapter
	{
        List<PointTestRecord> _data;
        PointCheckoutActivity _context;
        TestHistoryFragment _fragment;

        public PointTestHistoryAdapter(TestHistoryFragment fragment, List<PointTestRecord> records)
        {
            _data = records;
            _fragment = fragment;
            // The fragment's activity must be a PointCheckoutActivity when the adapter is built.
            // Any other activity type makes this cast throw InvalidCastException.
            _context = (PointCheckoutActivity)fragment.Activity;
        }

		public PointTestRecord GetSelectedHistoryRecord(int position)
        {
            PointTestRecord model = null;
            // A negative position returns null. A position at or past the count still throws from
            // the list indexer.
            if(position >= 0)
            {
                 model = _data[position];
            }
            return model;
        }

        /// <summary>
        /// Refills the existing list in place, so the reference held since construction stays
        /// valid. No change notification is raised, so the caller must notify the RecyclerView. A
        /// null list makes this a no-op.
        /// </summary>
        public void UpdateData(List<PointTestRecord> points)
        {
            if (_data == null)
                return;
            _data.Clear();
            _data.AddRange(points);
        }

        /// <summary>
        /// Maps each stored status to its text and colour.
        /// </summary>
        public void SetCheckoutStatus(PointCheckoutStatus status, TextView historyResult)
        {
            // Passes and failures get their own colours and every other listed status is dark
            // gray. An unlisted value leaves the text and colour a recycled view already had.
            switch (status)
            {
                case PointCheckoutStatus.Success:
                    historyResult.Text = _context.Resources.GetString(Resource.String.ui_common_pass);
                    historyResult.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.soft_green)));
                    break;
                case PointCheckoutStatus.Fail:
                    historyResult.Text = _context.Resources.GetString(Resource.String.ui_common_fail);
                    historyResult.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.fail)));
                    break;
                case PointCheckoutStatus.Waived:
                    historyResult.Text = _context.Resources.GetString(Resource.String.ui_Editexit_waive);
                    historyResult.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.very_dark_gray)));
                    break;
                case PointCheckoutStatus.NotComplete:
                    historyResult.Text = _context.Resources.GetString(Resource.String.ui_common_not_complete);
                    historyResult.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.very_dark_gray)));
                    break;
                case PointCheckoutStatus.TestAgain:
                    historyResult.Text = _context.Resources.GetString(Resource.String.TestAgain);
                    historyResult.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.very_dark_gray)));
                    break;
                case PointCheckoutStatus.Blank:
                    historyResult.Text = _context.Resources.GetString(Resource.String.ui_soo_blank);
                    historyResult.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.very_dark_gray)));
                    break;
                default:
                    break;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            HistoryHolder holder;
			// Inflating against the parent without attaching keeps the item layout's own layout
			// parameters, while the RecyclerView adds the view itself.
			holder = new HistoryHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.PointTestHistoryItemChange, parent, false));

            return holder;
        }

        public override int ItemCount
        {
            get
            {
                // Counts the shared list, so records added by UpdateData are included once the
                // RecyclerView is notified.
                return _data.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            HistoryHolder holder = viewHolder as HistoryHolder;
            var model = _data[position];

            // A medium typeface is built from the assets on every bind and applied to all four
            // text fields.
            using (var tf = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                holder.HistoryNameTextView.Typeface = tf;
                holder.HistoryDateTextView.Typeface = tf;
                holder.HistoryStatusTextView.Typeface = tf;
                holder.HistoryValueTextView.Typeface = tf;
            }

            holder.HistoryNameTextView.Text = model.Name;
            holder.HistoryDateTextView.Text = model.DateTime.ToDisplayStringICS();
            // The present value is formatted through a string resource, so its wording and
            // placement come from resources.
            holder.HistoryValueTextView.Text = string.Format(_context.Resources.GetString(Resource.String.ui_history_item_present_value), model.PresentValue);
            SetCheckoutStatus(model.CheckoutStatusValue, holder.HistoryStatusTextView);
            // The listener captures the record itself, not the position, so a tap opens the record
            // the row showed when it was bound.
            holder.ItemView.SetOnClickListener(new ItemClickListener(_fragment, model));
        }

        /// <summary>
        /// Looks up the four text views once per inflated row, so binding only has to set their
        /// contents.
        /// </summary>
        public class HistoryHolder : RecyclerView.ViewHolder
        {
            public TextView HistoryNameTextView { get; private set; }
            public TextView HistoryDateTextView { get; private set; }
            public TextView HistoryStatusTextView { get; private set; }

            public TextView HistoryValueTextView { get; private set; }

            public HistoryHolder(View itemView) : base(itemView)
            {
                HistoryNameTextView = itemView.FindViewById<TextView>(Resource.Id.history_item_name_change);
                HistoryDateTextView = itemView.FindViewById<TextView>(Resource.Id.history_item_date_change);
                HistoryStatusTextView = itemView.FindViewById<TextView>(Resource.Id.history_item_status_change);
                HistoryValueTextView = itemView.FindViewById<TextView>(Resource.Id.history_item_value_change);

            }
        }

        /// <summary>
        /// Holds the fragment and the record bound to one row, so no position lookup happens on
        /// click.
        /// </summary>
        class ItemClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly TestHistoryFragment _fragment;
            private readonly PointTestRecord _model;

            public ItemClickListener(TestHistoryFragment fragment, PointTestRecord model)
            {
                _fragment = fragment;
                _model = model;

            }

            public void OnClick(View view)
            {
                _fragment.ShowHistoryDetails(_model);
            }
        }
    }
}
