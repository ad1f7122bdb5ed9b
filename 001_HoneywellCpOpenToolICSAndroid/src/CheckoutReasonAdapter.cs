/*
 * Binds the checkout reason rows and keeps at most one of them selected. The adapter holds the
 * activity's CheckoutReasonModel list by reference. A tap on a row or its checkbox goes through
 * ItemClickListener to UpdateSelectedStatus, which rewrites the selection flags and comments in
 * that list, refreshes the activity's Done button and redraws every row. Tapping the comment icon
 * of the selected row opens the comment screen through the activity; on unselected rows it does
 * nothing.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class CheckoutReasonAdapter : RecyclerView.Adapter
    {
        List<CheckoutReasonActivity.CheckoutReasonModel> _data;
        CheckoutReasonActivity _context;

        public CheckoutReasonAdapter(CheckoutReasonActivity context, List<CheckoutReasonActivity.CheckoutReasonModel> records)
        {
            _data = records;
            _context = context;
        }

        /// <summary>
        /// A negative position yields null, and OnBindViewHolder then leaves the row unbound.
        /// </summary>
        private CheckoutReasonActivity.CheckoutReasonModel GetReasonModel(int position)
        {
            CheckoutReasonActivity.CheckoutReasonModel res = null;
            if(position >= 0)
            {
                res = _data[position];
            }
            return res;
        }

        /// <summary>
        /// Selects exactly the row at index and clears the selection and comment of every other
        /// row. For four rows and index 2, rows 0, 1 and 3 end up unselected with empty comments,
        /// while row 2 keeps its comment. Choosing the row that is already selected keeps it
        /// selected, so a checkbox click never clears the selection; the rebind sets the box back
        /// to checked.
        /// </summary>
        private void UpdateSelectedStatus(int index)
        {
            for(var i = 0; i < _data.Count; i++)
            {
                _data[i].IsSelected = i == index;
                _data[i].Comment = i == index ? _data[i].Comment : string.Empty;
            }
            _context.UpdateMenuUI();
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.checkout_reason_item, parent, false);
            return new CheckoutReasonHolder(itemView);
        }

        public override int ItemCount => _data.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            if (viewHolder is CheckoutReasonHolder holder)
            {
                var model = GetReasonModel(position);
                if(model == null) { return; }

                // Same title rule as the comment screen uses: the service description first, the
                // resource text otherwise.
                holder.ReasonTitle.Text = model.Description ?? _context.GetString(model.GetReasonTextId());
                holder.ReasonComment.Visibility = string.IsNullOrEmpty(model.Comment) ? ViewStates.Gone : ViewStates.Visible;

                // With no comment the title is centered vertically in the row. With a comment the
                // rule is removed so the title and the comment share the row.
                var relativeLayoutParams = holder.ReasonTitle.LayoutParameters as RelativeLayout.LayoutParams;
                if (string.IsNullOrEmpty(model.Comment))
                {
                    relativeLayoutParams.AddRule(LayoutRules.CenterVertical);
                }
                else
                {
                    relativeLayoutParams.RemoveRule(LayoutRules.CenterVertical);
                }

                holder.ReasonComment.Text = model.Comment;
                holder.ReasonCheckBox.Checked = model.IsSelected;

                // Shows the active icon whenever the row has a comment.
                holder.ReasonImageView.SetBackgroundResource(!string.IsNullOrEmpty(model.Comment)
                    ? Resource.Drawable.icon_comment_active
                    : Resource.Drawable.icon_comment_default);

                // Listeners are set again on each bind because holders are recycled. The captured
                // position and model belong to the row just bound, and NotifyDataSetChanged
                // rebinds them after every change.
                holder.ImageViewTapableArea.SetOnClickListener(new CommentClickListener(_context, model));
                holder.ReasonImageView.SetOnClickListener(new CommentClickListener(_context, model));
                holder.ReasonCheckBox.SetOnClickListener(new ItemClickListener(_context, this, position));
                holder.ItemView.SetOnClickListener(new ItemClickListener(_context, this, position));
                using (var typeface = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-Medium.otf"))
                {
                    holder.ReasonTitle.Typeface = typeface;
                    holder.ReasonComment.Typeface = typeface;
                }
            }
        }

        private class ItemClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly CheckoutReasonActivity _context;
            private readonly CheckoutReasonAdapter _adapter;
            private readonly int _index;

            public ItemClickListener(CheckoutReasonActivity context, CheckoutReasonAdapter adapter, int index)
            {
                _context = context;
                _adapter = adapter;
                _index = index;
            }

            public void OnClick(View view)
            {
                _adapter.UpdateSelectedStatus(_index);
            }
        }

        private class CommentClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly CheckoutReasonActivity _context;
            private readonly CheckoutReasonActivity.CheckoutReasonModel _model;

            public CommentClickListener(CheckoutReasonActivity context, CheckoutReasonActivity.CheckoutReasonModel model)
            {
                _context = context;
                _model = model;
            }

            public void OnClick(View view)
            {
                // Comments can be edited only for the selected row. NavigateToCommentActivity
                // takes the first selected row, which under single selection is this model.
                if (_model.IsSelected)
                {
                    _context.NavigateToCommentActivity();
                }
            }
        }

        public class CheckoutReasonHolder : RecyclerView.ViewHolder
        {
            public CheckBox ReasonCheckBox { get; private set; }
            public TextView ReasonTitle { get; private set; }
            public TextView ReasonComment { get; private set; }
            public ImageView ReasonImageView { get; private set; }
            /// <summary>
            /// Larger tap area around the comment icon, wired in OnBindViewHolder to the same kind
            /// of listener as the icon.
            /// </summary>
            public RelativeLayout ImageViewTapableArea;

            public CheckoutReasonHolder(View itemView) : base(itemView)
            {
                ReasonCheckBox = itemView.FindViewById<CheckBox>(Resource.Id.reasonCheckBox);
                ReasonTitle = itemView.FindViewById<TextView>(Resource.Id.reasonTextView);
                ReasonComment = itemView.FindViewById<TextView>(Resource.Id.commentTextView);
                ReasonImageView = itemView.FindViewById<ImageView>(Resource.Id.commentImageView);
                ImageViewTapableArea = itemView.FindViewById<RelativeLayout>(Resource.Id.commentImageViewTapableArea);
            }
        }
    }
}
