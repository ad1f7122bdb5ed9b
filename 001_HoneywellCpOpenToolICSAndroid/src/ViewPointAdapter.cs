/*
 * Feeds a RecyclerView with a list of point summary models, one row per model. OnCreateViewHolder
 * inflates a row layout, and ViewPointHolder looks up the row's child views once. OnBindViewHolder
 * then fills the row from the model at that position by calling helpers in a fixed order: type
 * badge with value and unit, both checkout icons, then text colours from the event state and
 * IsControllerOnline. The adapter keeps the very list given to its constructor. AddDataPoints and
 * ClearList change that list and then ask the RecyclerView to redraw every row. A row click goes
 * back to the activity through ItemClickListener, which carries the model bound to that row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Common;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Row data comes only from _data. The activity supplies fonts and colour resources and
    /// receives clicks.
    /// </summary>
    public class ViewPointAdapter : RecyclerView.Adapter, IFilterable
        {

        /// <summary>
        /// Wraps the present value in parentheses, so "1" becomes "(1)". Binary and multistate
        /// points show it in the unit slot next to their state text.
        /// </summary>
        private const string PRESENT_VALUE_FORMAT = "({0})";
        /// <summary>
        /// Puts a space before the engineering unit so it does not run into the value, e.g. "72.5"
        /// followed by " %" reads "72.5 %".
        /// </summary>
        private const string UNIT_VALUE_FORMAT = " {0}";

        /// <summary>
        /// Holds the same list reference the caller passed in, not a copy, so the caller and this
        /// adapter share one list.
        /// </summary>
        private readonly List<PointSummaryViewModel> _data;
        private readonly ViewPointActivity _viewPointActivity;

        /// <summary>
        /// Both typefaces are loaded once per adapter from the activity's assets.
        /// </summary>
        private readonly global::Android.Graphics.Typeface _typeBook;
        private readonly global::Android.Graphics.Typeface _typeMedium;

        public Filter Filter { get; private set; }

        /// <summary>
        /// Read on every bind by SetTextColor; when false, value, unit and event state are drawn
        /// light grey whatever the event state. Setting it does not redraw rows by itself, so
        /// visible rows change only when they are next bound.
        /// </summary>
        public bool IsControllerOnline { get; set; }

        public bool IsWiringCheckout { get; set; }

        /// <summary>
        /// The activity is kept for colour lookups during binding and as the target of row clicks.
        /// </summary>
        public ViewPointAdapter(ViewPointActivity activity, List<PointSummaryViewModel> dataPoints)
        {
            _data = dataPoints;
            _viewPointActivity = activity;
            _typeBook = global::Android.Graphics.Typeface.CreateFromAsset(activity.Assets, "fonts/HoneywellSans-Book.otf");
            _typeMedium = global::Android.Graphics.Typeface.CreateFromAsset(activity.Assets, "fonts/HoneywellSans-Medium.otf");
        }

        /// <summary>
        /// RecyclerView uses this count to decide how many positions to bind.
        /// </summary>
        public override int ItemCount => _data.Count;

        /// <summary>
        /// Unlike ItemCount, this reports 0 when there is no list instead of reading from it.
        /// </summary>
        public int Count
        {
            get
            {
                if (_data == null)
                {
                    return 0;
                }
                return _data.Count;
            }
        }

        /// <summary>
        /// Returns null for any position outside the list, e.g. position 5 in a list of 5, or -1.
        /// </summary>
        public PointSummaryViewModel GetItemAtPosition(int position)
        {
            if (_data != null && (position >= 0 && _data.Count > position))
            {
                return _data[position];
            }
            return null;
        }

        /// <summary>
        /// Appends to the shared list and redraws every row. Does nothing when the adapter has no
        /// list.
        /// </summary>
        public void AddDataPoints(List<PointSummaryViewModel> points)
        {
            if (_data == null)
            {
                return;
            }
            _data.AddRange(points);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Returns the first model whose DataPointId matches, or null when none does.
        /// </summary>
        public PointSummaryViewModel GetModelById(int id)
        {
            return _data.FirstOrDefault(m => m.DataPointId == id);
        }

        /// <summary>
        /// Empties the shared list, so the caller's reference is emptied too, then redraws so no
        /// stale rows remain.
        /// </summary>
        public void ClearList()
        {
            if (_data == null)
            {
                return;
            }
            _data.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Picks one of three colour schemes: offline rows are light grey. Online rows whose event
        /// state is non-empty and differs from the Normal state string are red. All other online
        /// rows get black value and unit with a dark grey event state. For example, an online row
        /// with event state "" is black.
        /// </summary>
        private void SetTextColor(ViewPointHolder holder, string eventState, bool isOnline)
        {
            if (!isOnline)
            {
                ChangeTextColor(Color.LightGray, holder);
            }
            else
            {
                // The comparison is on text, against the string PointPresenterHelper produces for
                // Normal, so it only matches if the model's EventState uses that same wording.
                if ((!string.IsNullOrEmpty(eventState)) && (!eventState.Equals(PointPresenterHelper.GetEventStateString(EventState.Normal))))
                {
                    ChangeTextColor(Color.Red, holder);
                }
                else
                {
                    // The normal colours are resolved from resources on each bind, so a recycled
                    // row that was red or grey is reset.
                    holder.DatapointValueTextView.SetTextColor(new Color(ContextCompat.GetColor(_viewPointActivity, Resource.Color.black)));
                    holder.DatapointUnitTextView.SetTextColor(new Color(ContextCompat.GetColor(_viewPointActivity, Resource.Color.black)));
                    holder.EventStateTextView.SetTextColor(new Color(ContextCompat.GetColor(_viewPointActivity, Resource.Color.dark_grey)));
                }
            }
        }

        /// <summary>
        /// Maps a wiring checkout status to an icon on the wiring image. NoStatus passes resource
        /// 0, which removes the background so a recycled row does not keep an earlier icon. A
        /// status not listed here leaves the background as it was.
        /// </summary>
        private void SetWiringCheckoutStatus(PointCheckoutStatus status, ViewPointHolder holder)
        {
            switch (status)
            {
                case PointCheckoutStatus.CheckedOut:
                    holder.WiringStatusImageView.SetBackgroundResource(Resource.Drawable.ic_checkout);
                    break;
                case PointCheckoutStatus.PartiallyCheckedOut:
                    holder.WiringStatusImageView.SetBackgroundResource(Resource.Drawable.ic_partial_checkout);
                    break;
                case PointCheckoutStatus.Pass:
                    holder.WiringStatusImageView.SetBackgroundResource(Resource.Drawable.ic_complete);
                    break;
                case PointCheckoutStatus.NoStatus:
                    holder.WiringStatusImageView.SetBackgroundResource(0);
                    break;
                case PointCheckoutStatus.Fail:
                    holder.WiringStatusImageView.SetBackgroundResource(Resource.Drawable.ic_error);
                    break;
            }
        }

        /// <summary>
        /// Same status-to-icon mapping as SetWiringCheckoutStatus, applied to the point checkout
        /// image instead.
        /// </summary>
        private void SetPointCheckoutStatus(PointCheckoutStatus status, ViewPointHolder holder)
        {
            switch (status)
            {
                case PointCheckoutStatus.CheckedOut:
                    holder.CheckoutStatusImageView.SetBackgroundResource(Resource.Drawable.ic_checkout);
                    break;
                case PointCheckoutStatus.PartiallyCheckedOut:
                    holder.CheckoutStatusImageView.SetBackgroundResource(Resource.Drawable.ic_partial_checkout);
                    break;
                case PointCheckoutStatus.Pass:
                    holder.CheckoutStatusImageView.SetBackgroundResource(Resource.Drawable.ic_complete);
                    break;
                case PointCheckoutStatus.NoStatus:
                    holder.CheckoutStatusImageView.SetBackgroundResource(0);
                    break;
                case PointCheckoutStatus.Fail:
                    holder.CheckoutStatusImageView.SetBackgroundResource(Resource.Drawable.ic_error);
                    break;
            }
        }

        /// <summary>
        /// Sets the type badge text and colour, and chooses what fills the value and unit slots.
        /// Analog, accumulator and AF points show PresentValue plus the engineering unit. Binary,
        /// multistate and BF points show StateText with the present value in parentheses. A
        /// BinaryInput with StateText "On" and PresentValue "1" reads "On" then "(1)".
        /// </summary>
        private void SetPointTypeValueAndUnit(PointSummaryViewModel model, ViewPointHolder holder)
        {
            // Defaults: white text on a white background. A viewId of -1 means no drawable badge.
            var textColor = Color.White;
            var viewColor = Color.White;
            var viewId = -1;

            switch (model.DataPointType)
            {
                case DataPointType.AnalogInput:
                    holder.PointTypeTextView.Text = "AI";
                    viewColor = new Color(ContextCompat.GetColor(_viewPointActivity, Resource.Color.point_type_tab_ai));

                    holder.DatapointValueTextView.Text = model.PresentValue;
                    holder.DatapointUnitTextView.Text = string.Format(UNIT_VALUE_FORMAT, model.EngineeringUnit);
                    break;
                case DataPointType.AnalogOutput:
                    holder.PointTypeTextView.Text = "AO";
                    viewColor = new Color(ContextCompat.GetColor(_viewPointActivity, Resource.Color.point_type_tab_ao));

                    holder.DatapointValueTextView.Text = model.PresentValue;
                    holder.DatapointUnitTextView.Text = string.Format(UNIT_VALUE_FORMAT, model.EngineeringUnit);
                    break;
                case DataPointType.AnalogValue:
                    holder.PointTypeTextView.Text = "AV";
                    // AV, BV and MV badges use black text on a shared drawable shape instead of a
                    // solid colour.
                    textColor = Color.Black;
                    viewId = Resource.Drawable.point_type_av_shape;

                    holder.DatapointValueTextView.Text = model.PresentValue;
                    holder.DatapointUnitTextView.Text = string.Format(UNIT_VALUE_FORMAT, model.EngineeringUnit);
                    break;
                case DataPointType.BinaryInput:
                    holder.PointTypeTextView.Text = "BI";
                    viewColor = new Color(ContextCompat.GetColor(_viewPointActivity, Resource.Color.point_type_tab_bi));

                    holder.DatapointValueTextView.Text = model.StateText;
                    holder.DatapointUnitTextView.Text = string.Format(PRESENT_VALUE_FORMAT, model.PresentValue);
                    break;
                case DataPointType.BinaryOutput:
                    holder.PointTypeTextView.Text = "BO";
                    viewColor = new Color(ContextCompat.GetColor(_viewPointActivity, Resource.Color.point_type_tab_bo));

                    holder.DatapointValueTextView.Text = model.StateText;
                    holder.DatapointUnitTextView.Text = string.Format(PRESENT_VALUE_FORMAT, model.PresentValue);
                    break;
                case DataPointType.BinaryValue:
                    holder.PointTypeTextView.Text = "BV";
                    textColor = Color.Black;
                    viewId = Resource.Drawable.point_type_av_shape;

                    holder.DatapointValueTextView.Text = model.StateText;
                    holder.DatapointUnitTextView.Text = string.Format(PRESENT_VALUE_FORMAT, model.PresentValue);
                    break;
                case DataPointType.MutiStateValue:
                    holder.PointTypeTextView.Text = "MV";
                    textColor = Color.Black;
                    viewId = Resource.Drawable.point_type_av_shape;

                    holder.DatapointValueTextView.Text = model.StateText;
                    holder.DatapointUnitTextView.Text = string.Format(PRESENT_VALUE_FORMAT, model.PresentValue);
                    break;
                case DataPointType.ACC:
                    holder.PointTypeTextView.Text = "ACC";
                    viewColor = new Color(ContextCompat.GetColor(_viewPointActivity, Resource.Color.point_type_tab_acc));

                    holder.DatapointValueTextView.Text = model.PresentValue;
                    holder.DatapointUnitTextView.Text = string.Format(UNIT_VALUE_FORMAT, model.EngineeringUnit);
                    break;
                case DataPointType.AnalogPID:
                    holder.PointTypeTextView.Text = "AF";
                    viewColor = new Color(ContextCompat.GetColor(_viewPointActivity, Resource.Color.point_type_tab_ai));

                    holder.DatapointValueTextView.Text = model.PresentValue;
                    holder.DatapointUnitTextView.Text = string.Format(UNIT_VALUE_FORMAT, model.EngineeringUnit);
                    break;
                case DataPointType.BinaryPID:
                    holder.PointTypeTextView.Text = "BF";
                    viewColor = new Color(ContextCompat.GetColor(_viewPointActivity, Resource.Color.point_type_tab_bi));

                    holder.DatapointValueTextView.Text = model.StateText;
                    holder.DatapointUnitTextView.Text = string.Format(PRESENT_VALUE_FORMAT, model.PresentValue);
                    break;
                case DataPointType.MultiStateInput:
                    holder.PointTypeTextView.Text = "MI";
                    viewColor = new Color(ContextCompat.GetColor(_viewPointActivity, Resource.Color.point_type_tab_ao));

                    holder.DatapointValueTextView.Text = model.StateText;
                    holder.DatapointUnitTextView.Text = string.Format(PRESENT_VALUE_FORMAT, model.PresentValue);
                    break;
                case DataPointType.MultiStateOuput:
                    holder.PointTypeTextView.Text = "MO";
                    viewColor = new Color(ContextCompat.GetColor(_viewPointActivity, Resource.Color.point_type_tab_ai));

                    holder.DatapointValueTextView.Text = model.StateText;
                    holder.DatapointUnitTextView.Text = string.Format(PRESENT_VALUE_FORMAT, model.PresentValue);
                    break;
            }
            // The solid colour is applied first. For the value types, the drawable set below then
            // replaces it as the background.
            holder.PointTypeTextView.SetBackgroundColor(viewColor);
            holder.PointTypeTextView.SetTextColor(textColor);
            // -1 is the marker for no drawable, so badges with a solid colour keep the colour just
            // set.
            if (viewId != -1)
            {
                holder.PointTypeTextView.SetBackgroundResource(viewId);
            }
        }

        /// <summary>
        /// Colours only the value, unit and event state views. The name and type badge keep their
        /// own colours.
        /// </summary>
        private void ChangeTextColor(Color color, ViewPointHolder holder)
        {
            holder.DatapointValueTextView.SetTextColor(color);
            holder.DatapointUnitTextView.SetTextColor(color);
            holder.EventStateTextView.SetTextColor(color);
        }



        /// <summary>
        /// Passes false for attach-to-root because RecyclerView adds the inflated row to its parent
        /// itself.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ViewPointHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.viewpoint_cell_layout, parent, false));
        }

        /// <summary>
        /// Binds only when the position is inside the list. If the model is null, or the holder is
        /// not a ViewPointHolder, it returns early and the recycled row keeps whatever it last
        /// showed.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var holder = viewHolder as ViewPointHolder;
            if (_data != null && _data.Count > 0 && position < _data.Count && position >= 0)
            {
                var model = _data[position];
                if (model == null || holder == null)
                {
                    return;
                }

                holder.DatapointNameTextView.Text = model.DataPointName;

                // The manual-mode label is shown only for OutOfService points. Otherwise it is
                // hidden and takes no space.
                holder.ManualModeTextView.Visibility = model.DataPointMode == Mode.OutOfService ? ViewStates.Visible : ViewStates.Gone;
                // An empty or null event state hides its label, so the row does not show a blank
                // line.
                holder.EventStateTextView.Visibility = string.IsNullOrEmpty(model.EventState) ? ViewStates.Gone : ViewStates.Visible;
                holder.EventStateTextView.Text = model.EventState;

                // A new listener is attached on each bind, so a recycled view always reports the
                // model it currently shows, not one from an earlier position.
                holder.ItemView.SetOnClickListener(new ItemClickListener(_viewPointActivity, model));

                // Type, value and unit come first. Checkout icons and then colours follow.
                SetPointTypeValueAndUnit(model, holder);

                SetPointCheckoutStatus(model.PointCheckoutStatus, holder);
                SetWiringCheckoutStatus(model.WiringCheckoutStatus, holder);

                // Uses the adapter-wide IsControllerOnline rather than anything on the model, so
                // every row shares one online state.
                SetTextColor(holder, model.EventState, IsControllerOnline);

            }
        }

        /// <summary>
        /// Looks up the row's child views once per inflated row, so binding does not search the
        /// view tree again.
        /// </summary>
        public class ViewPointHolder : RecyclerView.ViewHolder
        {
            public TextView PointTypeTextView { get; private set; }

            public TextView DatapointNameTextView { get; private set; }

            public TextView ManualModeTextView { get; private set; }

            public TextView DatapointValueTextView { get; private set; }

            public TextView EventStateTextView { get; private set; }

            public TextView DatapointUnitTextView { get; private set; }

            public ImageView CheckoutStatusImageView { get; private set; }

            public ImageView WiringStatusImageView { get; private set; }

            /// <summary>
            /// Every id must exist in viewpoint_cell_layout, or the matching property is null and
            /// binding fails when it touches it.
            /// </summary>
            public ViewPointHolder(View itemView) : base(itemView)
            {
                PointTypeTextView = itemView.FindViewById<TextView>(Resource.Id.txtPointType);
                DatapointNameTextView = itemView.FindViewById<TextView>(Resource.Id.tv_datapoint_name);
                ManualModeTextView = itemView.FindViewById<TextView>(Resource.Id.txt_manual_mode);
                DatapointValueTextView = itemView.FindViewById<TextView>(Resource.Id.tv_datapoint_value);
                EventStateTextView = itemView.FindViewById<TextView>(Resource.Id.tv_event_state);
                DatapointUnitTextView = itemView.FindViewById<TextView>(Resource.Id.tv_datapoint_unit);
                CheckoutStatusImageView = itemView.FindViewById<ImageView>(Resource.Id.img_status_checkout);
                WiringStatusImageView = itemView.FindViewById<ImageView>(Resource.Id.img_wiring_status);
            }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so Android can hold it as a native click listener.
        /// </summary>
        class ItemClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly ViewPointActivity _activity;
            private readonly PointSummaryViewModel _model;

            /// <summary>
            /// Captures the activity and the model bound at the time of binding.
            /// </summary>
            public ItemClickListener(ViewPointActivity activity, PointSummaryViewModel model)
            {
                _activity = activity;
                _model = model;
            }

            /// <summary>
            /// Hands the captured model to the activity's HandleItemClick, which decides what the
            /// click does.
            /// </summary>
            public void OnClick(View view)
            {
                _activity.HandleItemClick(_model);
            }
        }
    }
}
