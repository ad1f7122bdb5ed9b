/*
 * Shows the states of a binary or multistate point as a horizontal chain of numbered circles, with
 * the current state drawn larger. It keeps the caller's list and changes it in place.
 * UpdateAdapterData appends states and sets the selection, and ClearList empties the list; each
 * then refreshes the view. Multistate point types number their states from 1 and others from 0,
 * and the stored selected index is compared with that displayed number. Tapping a row sends its
 * list position back to the fragment.
 */
using System.Collections.Generic;

using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class BiBoBvMvAdapter : RecyclerView.Adapter
    {
        private readonly List<string> _data;
        private int _selectedIndex;
        private readonly BiBoBvMvPointCheckoutFragment _fragment;
        private readonly Typeface _typeMedium;
        /// <summary>
        /// Both circle sizes are read once in the constructor as pixel values from dimension
        /// resources.
        /// </summary>
        private float _unselectedCircleDimension;
        private float _selectedCircleDimension;

        public BiBoBvMvAdapter(BiBoBvMvPointCheckoutFragment fragment, List<string> dataPoints, int inputSelectedNumber)
        {
            _data = dataPoints;
            _fragment = fragment;
            _selectedIndex = inputSelectedNumber;
            _typeMedium = Typeface.CreateFromAsset(_fragment.Activity.Assets, "fonts/HoneywellSans-Medium.otf");
            _selectedCircleDimension = _fragment.Context.Resources.GetDimension(Resource.Dimension.common_radio_mediumcircle_width);
            _unselectedCircleDimension = _fragment.Context.Resources.GetDimension(Resource.Dimension.mainscreen_state_circle_small_size);
        }

        /// <summary>
        /// Appends to the existing list rather than replacing it, so calling ClearList first gives
        /// a fresh set of states. selectedIndex uses the displayed number, which starts at 1 for
        /// multistate points.
        /// </summary>
        public void UpdateAdapterData(List<string> points, int selectedIndex)
        {
            if (_data == null)
            {
                return;
            }

            _data.AddRange(points);
            _selectedIndex = selectedIndex;
            NotifyDataSetChanged();
        }

        public void ClearList()
        {
            if (_data == null)
            {
                return;
            }

            _data.Clear();
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_item_state, parent, false);
            return new ViewPointHolder(itemView);
        }

        public override int ItemCount => _data.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var holder = viewHolder as ViewPointHolder;
            if (_data != null && _data.Count > 0 && position < _data.Count && position >= 0)
            {
                var data = _data[position];
                var number = position;
                // Multistate states are shown from 1, so position 0 is labelled 1. Binary, value
                // and other types keep the position as the label.
                if ((_fragment.Activity as PointCheckoutActivity).DataPointType == DbPointType.MultiStateInput ||
                    (_fragment.Activity as PointCheckoutActivity).DataPointType == DbPointType.MultiStateOutput ||
                    (_fragment.Activity as PointCheckoutActivity).DataPointType == DbPointType.MultiStateValue)
                {
                    number = position + 1;
                }

                holder.StateNumberTextView.Text = number.ToString();
                holder.StateDescriptionTextView.Text = data;

                holder.StateNumberTextView.Typeface = _typeMedium;
                holder.StateDescriptionTextView.Typeface = _typeMedium;

                // A new listener is made at each bind and holds the list position, not the
                // displayed number. For a multistate point, position 2 (shown as 3) reports 2.
                holder.ItemView.SetOnClickListener(new ItemClickListener(_fragment, position));
                // The connector lines link neighbouring circles, so the first row hides its left
                // line and the last row hides its right line. A single-item list hides both.
                holder.LeftLineView.Visibility = position == 0 ? ViewStates.Invisible : ViewStates.Visible;
                holder.RightLineView.Visibility = position == _data.Count - 1 ? ViewStates.Invisible : ViewStates.Visible;

                var normalColor = new Color(ContextCompat.GetColor(_fragment.Activity, Resource.Color.medium_bluegray));
                var disabledColor = new Color(ContextCompat.GetColor(_fragment.Activity, Resource.Color.light_bluegray));

                // Offline controllers grey out both texts.
                holder.StateDescriptionTextView.SetTextColor(_fragment.IsControllerOnline ? normalColor : disabledColor);
                holder.StateNumberTextView.SetTextColor(_fragment.IsControllerOnline ? normalColor : disabledColor);

                // The match uses the displayed number. On a multistate point with _selectedIndex
                // 3, the row at position 2 is highlighted; on a binary point with _selectedIndex
                // 1, the row at position 1 is highlighted.
                if (_selectedIndex == number)
                {
                    holder.StateNumberTextView.SetTextSize(ComplexUnitType.Px, _fragment.Activity.Resources.GetDimension(Resource.Dimension.mainscreen_state_number_large_textsize));
                    holder.StateDescriptionTextView.SetTextSize(ComplexUnitType.Px, _fragment.Activity.Resources.GetDimension(Resource.Dimension.mainscreen_state_description_large_textsize));
                    // The selected circle is dark green while the controller is online and dark
                    // red while it is offline.
                    holder.CircleImageView.SetBackgroundResource(_fragment.IsControllerOnline ? Resource.Drawable.circle_dark_green : Resource.Drawable.circle_dark_red);
                }
                else
                {
                    holder.StateNumberTextView.SetTextSize(ComplexUnitType.Px,
                        _fragment.Activity.Resources.GetDimension(Resource.Dimension.mainscreen_state_number_small_textsize));
                    holder.StateDescriptionTextView.SetTextSize(ComplexUnitType.Px,
                        _fragment.Activity.Resources.GetDimension(Resource.Dimension.mainscreen_state_description_small_textsize));
                    holder.CircleImageView.SetBackgroundResource(Resource.Drawable.circle_green_inactive);
                }

                // Casting to int drops any fractional pixel.
                float circleSize = _selectedIndex == number ? _selectedCircleDimension : _unselectedCircleDimension;
                var layoutParams = holder.CircleImageView.LayoutParameters;
                layoutParams.Width = (int)circleSize;
                layoutParams.Height = (int)circleSize;
                holder.CircleImageView.LayoutParameters = layoutParams;
                // Requests a new layout so the changed circle size takes effect.
                holder.CircleImageView.RequestLayout();
            }
        }

        public class ViewPointHolder : RecyclerView.ViewHolder
        {
            public TextView StateDescriptionTextView { get; private set; }

            public TextView StateNumberTextView { get; private set; }

            public View LeftLineView { get; private set; }

            public View RightLineView { get; private set; }

            public View CircleImageView { get; private set; }

            public ViewPointHolder(View itemView) : base(itemView)
            {
                StateDescriptionTextView = itemView.FindViewById<TextView>(Resource.Id.bibobvmv_state_description_textView);
                StateNumberTextView = itemView.FindViewById<TextView>(Resource.Id.bibobvmv_state_number_textView);
                LeftLineView = itemView.FindViewById<View>(Resource.Id.state_left_line);
                RightLineView = itemView.FindViewById<View>(Resource.Id.state_right_line);
                CircleImageView = itemView.FindViewById<View>(Resource.Id.state_circle);
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be passed to the Java click API as an
        /// IOnClickListener.
        /// </summary>
        private class ItemClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly BiBoBvMvPointCheckoutFragment _fragment;
            private readonly int _position;

            public ItemClickListener(BiBoBvMvPointCheckoutFragment fragment, int position)
            {
                _fragment = fragment;
                _position = position;
            }

            public void OnClick(View view)
            {
                _fragment.RecyclerViewItemClick(_position);
            }
        }
    }
}
