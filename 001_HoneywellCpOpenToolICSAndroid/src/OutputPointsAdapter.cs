using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Honeywell.CPOpen.Tool.Configurator.Android;
using Honeywell.CpOpen.Tool.ICS.Android.Dialogs;
using Honeywell.CpOpen.Tool.ICS.Android.Utils;
using Honeywell.CPOpen.Tool.ICS.Core.Constants;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.ItemModel;
using Object = Java.Lang.Object;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Lists output points as flat, non-expandable rows with a single selected row.
    /// </summary>
    public class OutputPointsAdapter : BasePointAdapter
    {
        // Click on the Output point has to redraw the ListView.
        private readonly IFCOutputPointCallback fcOutputCallback;

        /// <summary>
        /// The callback may be null; the click handler checks for that before asking for a redraw.
        /// </summary>
        public OutputPointsAdapter(Activity activity, FunctionalCheckoutOutputFragment fragment, List<FCPointSummaryViewModel> dataPoints, IFCOutputPointCallback callback) : base(activity, fragment, dataPoints)
        {
            fcOutputCallback = callback;
            _fragment = fragment;
            // The expand state is taken from the fragment once, at construction.
            _expandState = _fragment.ExpandState;
        }

        /// <summary>
        /// Every point is a group with no children, so the group count equals the item count.
        /// </summary>
        public override int GroupCount => Count;
        public override bool HasStableIds => true;

        /// <summary>
        /// In Outputs fragment, the point values tab is not expandable - so no child are present in the list.
        /// </summary>
        /// <param name="groupPosition"></param>
        /// <param name="childPosition"></param>
        /// <returns></returns>
        public override bool IsChildSelectable(int groupPosition, int childPosition) => false;

        /// <summary>
        /// In Outputs fragment, the point values tab is not expandable - so no child are present in the list.
        /// </summary>
        /// <param name="groupPosition"></param>
        /// <param name="childPosition"></param>
        /// <returns></returns>
        public override Object GetChild(int groupPosition, int childPosition) => null;
        /// <summary>
        /// The row data comes from the indexer, not from GetGroup, so null here does not affect
        /// rendering.
        /// </summary>
        public override Object GetGroup(int groupPosition) => null;

        /// <summary>
        /// /// In Outputs fragment, the point values tab is not expandable - so no child are present in the list.
        /// </summary>
        /// <param name="groupPosition"></param>
        /// <param name="childPosition"></param>
        /// <returns></returns>
        public override long GetChildId(int groupPosition, int childPosition) => childPosition;
        /// <summary>
        /// Group ids are positions; HasStableIds is true, so these ids stay valid only while the
        /// list is not reordered.
        /// </summary>
        public override long GetGroupId(int groupPosition) => groupPosition;

        /// <summary>
        /// /// In Outputs fragment, the point values tab is not expandable - so no child are present in the list.
        /// </summary>
        /// <param name="groupPosition"></param>
        /// <returns></returns>
        public override int GetChildrenCount(int groupPosition) => 0;

        /// <summary>
        /// /// In Outputs fragment, the point values tab is not expandable - so no child are present in the list.
        /// </summary>
        /// <param name="groupPosition"></param>
        /// <param name="childPosition"></param>
        /// <param name="isLastChild"></param>
        /// <param name="convertView"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent) => null;

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View outputRowView = convertView;
            ViewPointHolder outputRowHolder;

            if (outputRowView == null)
            {
                outputRowHolder = new ViewPointHolder();
                // The view is inflated with a null parent, so the list supplies the layout
                // parameters when it adds the row.
                outputRowView = _activity.LayoutInflater.Inflate(Resource.Layout.view_extendedlistview_mainrow, null);

                outputRowHolder.TypeTextView = outputRowView.FindViewById<TextView>(Resource.Id.MainRowView_TypeTextView);
                outputRowHolder.NameTextView = outputRowView.FindViewById<TextView>(Resource.Id.MainRowView_NameTextView);
                outputRowHolder.ModeTextView = outputRowView.FindViewById<TextView>(Resource.Id.MainRowView_ModeTextView);
                outputRowHolder.EditValueTextView = outputRowView.FindViewById<ExtendedEditText>(Resource.Id.MainRowView_EditValueTextView);
                outputRowHolder.EventStateTextView = outputRowView.FindViewById<TextView>(Resource.Id.MainRowView_EventStateTextView);
                outputRowHolder.UnitTextView = outputRowView.FindViewById<TextView>(Resource.Id.MainRowView_UnitTextView);
                outputRowHolder.PinImageView = outputRowView.FindViewById<ImageView>(Resource.Id.MainRowView_PinImageView);
                outputRowHolder.SpinnerRelativeLayout = outputRowView.FindViewById<RelativeLayout>(Resource.Id.MainRowView_ValueLayout);
                outputRowHolder.HolderViewLL = outputRowView.FindViewById<LinearLayout>(Resource.Id.MainRowView_HolderViewLL);
                outputRowHolder.ValueSpinnerView = outputRowView.FindViewById<CustomSpinner>(Resource.Id.MainRowView_ValueSpinner);
                outputRowHolder.PinRelativeLayout = outputRowView.FindViewById<RelativeLayout>(Resource.Id.MainRowView_PinLayout);
                outputRowHolder.InfoRelativeLayout = outputRowView.FindViewById<RelativeLayout>(Resource.Id.MainRowView_InfoLayout);
                outputRowHolder.LastPinnedItemSeparator = outputRowView.FindViewById<View>(Resource.Id.MainRowView_LastPinnedItemSeparator);
                outputRowHolder.IsItemSelectedView = outputRowView.FindViewById<View>(Resource.Id.MainRowView_IsItemSelectedView);
                outputRowHolder.PointInfoLL = outputRowView.FindViewById<LinearLayout>(Resource.Id.PointInfoLayout);
                outputRowHolder.PinPropertiesInfoLL = outputRowView.FindViewById<LinearLayout>(Resource.Id.MainRowView_PinProperiesInfo);
                outputRowHolder.PresentValueRL = outputRowView.FindViewById<RelativeLayout>(Resource.Id.MainRowView_PresentValueContainer);

                outputRowView.Tag = outputRowHolder;

                // Set type faces.
                outputRowHolder.TypeTextView.Typeface = _typeBook;
                outputRowHolder.ModeTextView.Typeface = _typeBook;
                outputRowHolder.EventStateTextView.Typeface = _typeBook;
                outputRowHolder.NameTextView.Typeface = _typeMedium;
                outputRowHolder.EditValueTextView.Typeface = _typeMedium;
                outputRowHolder.UnitTextView.Typeface = _typeBook;

                // Set Event handlers
                SetChangeListeners(outputRowHolder);
            }
            else
            {
                // Recycled rows carry their holder in Tag from the branch above, so no view
                // lookups are repeated.
                outputRowHolder = outputRowView.Tag as ViewPointHolder;
            }

            // The row is filled from this[groupPosition] on both branches, so recycled rows never
            // show stale values.
            UpdateViewHolder(outputRowHolder, groupPosition, this[groupPosition]);
            // Only one row shows the selection marker, the one whose position equals the stored
            // selection. Invisible rather than Gone keeps every row the same width.
            outputRowHolder.IsItemSelectedView.Visibility = _selectedItemPosition == groupPosition ? ViewStates.Visible : ViewStates.Invisible;
            // A new listener is attached on every bind because recycled rows move between
            // positions; each listener stores the position it was bound for, so a reused row never
            // opens its earlier point.
            outputRowHolder.HolderViewLL.SetOnClickListener(new ItemClickListener(_activity, this, groupPosition));

            return outputRowView;
        }

        private class ItemClickListener : Object, View.IOnClickListener
        {
            private readonly Activity _context = null;
            private readonly OutputPointsAdapter _adapter = null;
            /// <summary>
            /// Fixed when the listener is created; it indexes the adapter when clicked.
            /// </summary>
            private int _itemPosition = -1;

            public ItemClickListener(Activity activity, OutputPointsAdapter adapter, int position)
            {
                _context = activity;
                _adapter = adapter;
                _itemPosition = position;
            }

            public void OnClick(View v)
            {
                // Clicks are ignored unless the activity implements IFunctionalCheckoutActivity,
                // so the selection does not change in any other host.
                if (_context is IFunctionalCheckoutActivity)
                {
                    // The redraw is requested before the selected position changes, so the marker
                    // moves only if the callback's redraw runs after this method returns; an
                    // immediate redraw would still show the old row. With no callback set, the
                    // click still selects and opens the point, and the marker updates on the next
                    // redraw.
                    _adapter.fcOutputCallback?.RedrawListView();
                    // Read the new selected item position from the row model.
                    _adapter._selectedItemPosition = _itemPosition;
                    (_context as IFunctionalCheckoutActivity).OnOutputPointSelected(_adapter[_itemPosition]);
                }
                return;
            }
        }

        public interface IFCOutputPointCallback
        {
            void RedrawListView();
        }
    }
}
