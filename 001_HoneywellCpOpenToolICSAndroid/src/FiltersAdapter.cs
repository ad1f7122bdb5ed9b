/*
 * Feeds an expandable list of filter groups from a dictionary the presenter supplies once at
 * construction: each key is a group position and each value holds that group's rows. Group count,
 * child count and header views depend together on the filter type and level. For any type other
 * than Point, group 0 has no visible header and shows children only at Level0, where it is also
 * the only group. Row clicks change selection in the presenter, and NotifyDataSetChanged then
 * redraws rows so checkboxes and group indicators read the new state back.
 */
using System.Collections.Generic;

using Android.Views;
using Android.Widget;

using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.Presenters.Filters;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class FiltersAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// Marks a row that holds the select-all and deselect buttons instead of a single filter
        /// value.
        /// </summary>
        private const int FILTER_OPTION_ID = -1;

        private readonly FiltersActivity _filtersActivity;
        private readonly IFiltersPresenter _presenter;
        private readonly FilterLevel _filterLevel;
        private readonly FilterType _filterType;
        /// <summary>
        /// The view methods index this with the group position directly, so keys are expected to
        /// run from 0 without gaps.
        /// </summary>
        private IDictionary<int, IList<FilterData>> _filterData;

        public FiltersAdapter(FiltersActivity activity, IFiltersPresenter presenter, FilterLevel level, FilterType filterType)
        {
            _filtersActivity = activity;
            _presenter = presenter;
            _filterLevel = level;
            _filterType = filterType;
            PrepareData();
        }

        private void PrepareData()
        {
            // Null when there is no presenter; GroupCount then reports 0, so the list asks for no
            // rows.
            _filterData = _presenter?.GetFilterDictionary();
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // Also guards positions past the last key: with three keys, position 3 gives 0.
            if (groupPosition >= _filterData.Keys.Count || _filterData.Keys.Count == 0)
            {
                return 0;
            }
            // Group 0 of a non-Point filter above Level0 has no children, matching the empty
            // header GetGroupView returns for it. For example, with keys 0 to 2 at Level1, group 0
            // gives 0 rows while groups 1 and 2 give their list counts.
            if (_filterType != FilterType.Point && groupPosition == 0 && _filterLevel != FilterLevel.Level0)
            {
                return 0;
            }
            return _filterData[groupPosition].Count;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override int GroupCount
        {
            get
            {
                if (_filterData == null)
                {
                    return 0;
                }
                // A non-Point filter at Level0 shows only group 0, whose header is hidden, so its
                // rows appear as one flat list.
                if (_filterType != FilterType.Point && _filterLevel == FilterLevel.Level0)
                {
                    return 1;
                }
                return _filterData.Keys.Count;
            }
        }

        /// <summary>
        /// Returning false keeps the list from treating rows as selectable; selection happens only
        /// through the click listeners set in GetChildView.
        /// </summary>
        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return false;
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View child = convertView;
            GroupViewHolder itemView;

            // A Space has no holder in its Tag, so a recycled Space is never reused; a full row is
            // inflated instead.
            if (child == null || child is Space)
            {
                itemView = new GroupViewHolder();
                child = _filtersActivity.LayoutInflater.Inflate(Resource.Layout.row_filter_group, null);
                itemView.FilterNameTextView = child.FindViewById<TextView>(Resource.Id.tv_filterName);
                itemView.IsSelectedImageView = child.FindViewById(Resource.Id.v_isSelected);
                itemView.IsExpandedImageView = child.FindViewById<ImageView>(Resource.Id.iv_isExpanded);
                itemView.BottomSeparatorView = child.FindViewById(Resource.Id.v_bottomSeparatorView);
                child.Tag = itemView;
            }
            else
            {
                itemView = child.Tag as GroupViewHolder;
            }

            // The holder is still filled below. For group 0 of a non-Point filter, though, the
            // list gets an empty Space, so no header is drawn.
            if (groupPosition == 0 && _filterType != FilterType.Point)
            {
                child = new Space(_filtersActivity);
            }

            string headerName = _presenter.GetFilterHeaderName(groupPosition);
            // For point filters, the first four headers come from string resources; any higher
            // position keeps the presenter's name.
            if (_filterType == FilterType.Point && _presenter is PointFiltersPresenter)
            {
                switch (groupPosition)
                {
                    case 0:
                        headerName = _filtersActivity.GetString(Resource.String.correctedPriorityFilter);
                        break;
                    case 1:
                        headerName = _filtersActivity.GetString(Resource.String.pointInterfaceFilter);
                        break;
                    case 2:
                        headerName = _filtersActivity.GetString(Resource.String.pointTypeFilter);
                        break;
                    case 3:
                        headerName = _filtersActivity.GetString(Resource.String.primaryGroupTypeFilter);
                        break;
                    default:
                        break;
                }
            }
            itemView.FilterNameTextView.Text = headerName;
            itemView.IsExpandedImageView.SetBackgroundResource(isExpanded ? Resource.Drawable.up_arrow_icon : Resource.Drawable.down_arrow_icon);
            // The dot shows whenever the presenter reports at least one selected value in this
            // group.
            itemView.IsSelectedImageView.Visibility = _presenter.SelectedFiltersNumber(groupPosition) > 0 ? ViewStates.Visible : ViewStates.Invisible;
            // The header's separator is hidden while the group is expanded; the last child row
            // then shows its own separator instead.
            itemView.BottomSeparatorView.Visibility = isExpanded ? ViewStates.Gone : ViewStates.Visible;

            return child;
        }

        public override View GetChildView(int groupPosition, int childPosition,
            bool isLastChild, View convertView, ViewGroup parent)
        {
            // Child rows are not recycled: each call inflates a new layout, either the options row
            // or the value row. convertView is overwritten and never read.
            FilterData data = _filterData[groupPosition][childPosition];
            var itemView = new ChildViewHolder();
            if (data.Id == FILTER_OPTION_ID)
            {
                convertView = _filtersActivity.LayoutInflater.Inflate(Resource.Layout.row_filter_options, null);
                itemView.SelectAllButton = convertView.FindViewById<TextView>(Resource.Id.tv_select_all);
                itemView.DeselectButton = convertView.FindViewById<TextView>(Resource.Id.tv_deselect);
                // Select all passes true and deselect passes false to ApplyAllFilters, covering
                // this whole group.
                itemView.SelectAllButton.SetOnClickListener(new FilterOptionsButtonClickListener(this, _presenter, groupPosition, true));
                itemView.DeselectButton.SetOnClickListener(new FilterOptionsButtonClickListener(this, _presenter, groupPosition, false));
            }
            else
            {
                convertView = _filtersActivity.LayoutInflater.Inflate(Resource.Layout.row_filter_child, null);
                itemView.ChildLL = convertView.FindViewById<LinearLayout>(Resource.Id.ll_child_wrapper);
                itemView.ItemNameTextView = convertView.FindViewById<TextView>(Resource.Id.tv_childName);
                itemView.IsSelectedCheckBox = convertView.FindViewById<CheckBox>(Resource.Id.cb_isSelected);
                itemView.BottomSeparatorView = convertView.FindViewById<View>(Resource.Id.v_bottomSeparatorView);
                itemView.ItemNameTextView.Text = data.Name;
                itemView.IsSelectedCheckBox.Checked = _presenter.IsSelected(data, groupPosition);
                // The checkbox and the surrounding row get the same toggle, so tapping either one
                // flips the value once.
                itemView.IsSelectedCheckBox.SetOnClickListener(new ChildItemClickListener(this, _presenter, data, groupPosition));
                itemView.ChildLL.SetOnClickListener(new ChildItemClickListener(this, _presenter, data, groupPosition));
                itemView.BottomSeparatorView.Visibility = isLastChild ? ViewStates.Visible : ViewStates.Gone;
            }
            return convertView;
        }

        private class GroupViewHolder : Java.Lang.Object
        {
            public TextView FilterNameTextView { get; set; }
            public View IsSelectedImageView { get; set; }
            public View BottomSeparatorView { get; set; }
            public ImageView IsExpandedImageView { get; set; }

            public GroupViewHolder() : base()
            {

            }
        }

        private class ChildViewHolder : Java.Lang.Object
        {
            public LinearLayout ChildLL { get; set; }
            public TextView ItemNameTextView { get; set; }
            public CheckBox IsSelectedCheckBox { get; set; }
            public TextView SelectAllButton { get; set; }
            public TextView DeselectButton { get; set; }
            public View BottomSeparatorView { get; set; }

            public ChildViewHolder() : base()
            {

            }
        }

        private class FilterOptionsButtonClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly IFiltersPresenter _presenter;

            private readonly FiltersAdapter _adapter;

            private readonly int _groupPosition;

            private readonly bool _apply;

            public FilterOptionsButtonClickListener(FiltersAdapter adapter, IFiltersPresenter presenter,
                int groupPosition, bool apply)
                : base()
            {
                _adapter = adapter;
                _presenter = presenter;
                _apply = apply;
                _groupPosition = groupPosition;
            }

            public void OnClick(View view)
            {
                _presenter.ApplyAllFilters(_groupPosition, _apply);
                // Redraws every row, so each checkbox and each group's indicator picks up the
                // changed selection from the presenter.
                _adapter.NotifyDataSetChanged();
            }
        }

        private class ChildItemClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly IFiltersPresenter _presenter;

            private readonly FiltersAdapter _adapter;
            private readonly FilterData _filterData;

            private readonly int _groupPosition;

            public ChildItemClickListener(FiltersAdapter adapter, IFiltersPresenter presenter,
                FilterData filterData, int groupPosition)
                : base()
            {
                _adapter = adapter;
                _presenter = presenter;
                _filterData = filterData;
                _groupPosition = groupPosition;
            }

            public void OnClick(View view)
            {
                // The new state is the negation of what the presenter holds now, not the
                // checkbox's own state, so the presenter decides what is selected.
                _presenter.ApplyFilter(_groupPosition, _filterData, !_presenter.IsSelected(_filterData, _groupPosition));
                _adapter.NotifyDataSetChanged();
            }
        }

    }
}
