using System.Collections.Generic;
using Android.App;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Android.Views;
using Honeywell.CpOpen.Tool.ICS.Android.Dialogs;
using Java.Lang;


namespace Honeywell.CpOpen.Tool.ICS.Android
{
   /// <summary>
   /// Flattens two expandable groups, points at group 0 and parameters at group 1, into one
   /// positional index so the base adapter and the fragment's visible-point polling can address
   /// children by a single list position.
   /// </summary>
   public  class InputPointsAdapter : BasePointAdapter
   {
      /// <summary>
      /// Stores the parameter points list
      /// </summary>
      private readonly List<FCPointSummaryViewModel> _parameterPointsList;
      /// <summary>
      /// The flat layout reserves one slot per group header, so Count and the indexer both assume
      /// exactly two groups.
      /// </summary>
      private const int _groupCount = 2;
      private const int _parametersIndex = 1;
      private const int _pointsIndex = 0;
      /// <summary>
      /// Holds only the most recently bound group view, so the click listener can change the arrow
      /// of whichever group view was last drawn, not necessarily the clicked one.
      /// </summary>
      private GroupViewHolder _groupViewHolder;

      private class GroupViewHolder : Object
         {
            public TextView GroupName { get; set; }
            public ImageView ExpansionArrow { get; set; }
            public LinearLayout GroupLayout { get; set; }
         }

      private class GroupClickListener : Object, View.IOnClickListener
      {
         private readonly FunctionalCheckoutInputFragment _fragment;
         private readonly InputPointsAdapter _inputPointAdapter;
         private readonly int _groupPosition;

         public GroupClickListener(FunctionalCheckoutInputFragment fragment, InputPointsAdapter inputPointAdapter, int pointPosition)
         {
            _fragment = fragment;
            _inputPointAdapter = inputPointAdapter;
            _groupPosition = pointPosition;
         }

         /// <summary>
         /// Click event handler to collapse/expand group
         /// </summary>
         /// <param name="view">Resource view</param>
         public void OnClick(View view)
         {
            if (_fragment == null)
               return;
            // Collapsing requires the group to be expanded and the holder to exist; if the holder
            // or arrow is null, neither branch runs and the group keeps its state.
            if (_fragment.ExpandableListView.IsGroupExpanded(_groupPosition) && _inputPointAdapter._groupViewHolder != null && _inputPointAdapter._groupViewHolder.ExpansionArrow != null)
            {
               _inputPointAdapter._groupViewHolder.ExpansionArrow.SetBackgroundResource(Resource.Drawable.ExpandArrowDown);
               _fragment.ExpandableListView.CollapseGroup(_groupPosition);
            }
            else if (_inputPointAdapter._groupViewHolder != null && _inputPointAdapter._groupViewHolder.ExpansionArrow != null)
            {
               _inputPointAdapter._groupViewHolder.ExpansionArrow.SetBackgroundResource(Resource.Drawable.ExpandArrowUp);
               _fragment.ExpandableListView.ExpandGroup(_groupPosition);
            }
            // Forces the list to redraw so GetGroupView resets the arrow from the real expansion
            // state.
            _inputPointAdapter.NotifyDataSetChanged();
         }
      }

      public InputPointsAdapter(Activity activity, FunctionalCheckoutInputFragment fragment, List<FCPointSummaryViewModel> dataPoints, List<FCPointSummaryViewModel> parameterPoints)
         : base(activity, fragment, dataPoints)
      {
         _parameterPointsList = parameterPoints;
         _fragment = fragment;
         _expandState = _fragment.ExpandState;
      }

      /// <summary>
      /// returns total count (2 groups + all points)
      /// </summary>
      public override int Count
      {
         // Example: 5 points and 3 parameters give 5 + 3 + 2 = 10 flat positions, two of them
         // headers.
         get { return _outputDataPointsList.Count + _parameterPointsList.Count + GroupCount; }
      }

      /// <summary>
      /// Set the group child as selectable
      /// </summary>
      /// <param name="groupPosition">group position</param>
      /// <param name="childPosition">Child position</param>
      /// <returns></returns>
      public override bool IsChildSelectable(int groupPosition, int childPosition)
      {
         return true;
      }

      /// <summary>
      /// Returns the number of groups
      /// </summary>
      public override int GroupCount
      {
         get { return _groupCount; }
      }

      /// <summary>
      /// Checks whether the adapter has stable id set or not
      /// </summary>
      public override bool HasStableIds
      {
         // Ids come from group and child positions, so they stay stable only while the lists are
         // not reordered.
         get { return true; }
      }

      /// <summary>
      /// Returns the child specified
      /// </summary>
      /// <param name="groupPosition">group position</param>
      /// <param name="childPosition">child position</param>
      /// <returns></returns>
      public override Object GetChild(int groupPosition, int childPosition)
      {
         return null;
      }

      /// <summary>
      /// Returns the child id specified
      /// </summary>
      /// <param name="groupPosition">group position</param>
      /// <param name="childPosition">child position</param>
      /// <returns></returns>
      public override long GetChildId(int groupPosition, int childPosition)
      {
         return childPosition;
      }

      /// <summary>
      /// Returns the count of children in the group specified
      /// </summary>
      /// <param name="groupPosition">group position</param>
      /// <returns></returns>
      public override int GetChildrenCount(int groupPosition)
      {
         switch (groupPosition)
         {
            case _pointsIndex:
            {
               return _outputDataPointsList.Count;
            }
            case _parametersIndex:
            {
               return _parameterPointsList.Count;
            }
         }
         // Any group position other than 0 or 1 reports no children.
         return 0;
      }

      /// <summary>
      /// Returns the group specified
      /// </summary>
      /// <param name="groupPosition">group position</param>
      /// <returns></returns>
      public override Object GetGroup(int groupPosition)
      {
         return null;
      }

      /// <summary>
      /// Returns the group id specified
      /// </summary>
      /// <param name="groupPosition">group position</param>
      /// <returns></returns>
      public override long GetGroupId(int groupPosition)
      {
         return groupPosition;
      }

      /// <summary>
      /// Returns the list value for the position specified
      /// </summary>
      /// <param name="position">Position</param>
      /// <returns>FCPointSummaryViewModel</returns>
      public override FCPointSummaryViewModel this[int position]
      {
         get
         {
            // Flat layout: position 0 is the Points header, 1..P are points, P+1 is the Parameters
            // header, P+2..P+Q+1 are parameters. Example with P = 5, Q = 3: position 3 gives point
            // index 2, position 7 gives parameter index 0.
            if (position > _pointsIndex && position <= GetChildrenCount(_pointsIndex))
               return _outputDataPointsList[position - 1];
            if (position > GetChildrenCount(_pointsIndex) + 1 && position <= GetChildrenCount(_pointsIndex) + GetChildrenCount(_parametersIndex) + 1)
               return _parameterPointsList[position - GetChildrenCount(_pointsIndex) - 2];
            // Header positions and out-of-range positions give null, so callers must check for
            // null.
            return null;
         }
      }

      /// <summary>
      /// Provides the individual list item appearance
      /// </summary>
      /// <param name="groupPosition">group position</param>
      /// <param name="childPosition">child position</param>
      /// <param name="isLastChild">checks whether this is last child or not</param>
      /// <param name="convertView">Resource view</param>
      /// <param name="parent">Parent view</param>
      /// <returns>modified view</returns>
      public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
      {
         View convertedView = convertView;
         ViewPointHolder holder;
         if(convertedView == null)
         {
            holder = new ViewPointHolder();
            // Inflated with no parent, so the row's root layout parameters from the XML are not
            // applied.
            convertedView = _activity.LayoutInflater.Inflate(Resource.Layout.FunctionalCheckoutInputParameterPointsListItem, null);
            holder.TypeTextView = convertedView.FindViewById<TextView>(Resource.Id.PointListItemTypeTextView);
            holder.NameTextView = convertedView.FindViewById<TextView>(Resource.Id.PointListItemNameTextView);
            holder.ModeTextView = convertedView.FindViewById<TextView>(Resource.Id.PointListItemModeTextView);
            holder.ValueSpinnerView = convertedView.FindViewById<CustomSpinner>(Resource.Id.PointListItemValueSpinner);
            holder.EditValueTextView = convertedView.FindViewById<ExtendedEditText>(Resource.Id.PointListItemEditValueTextView);
            holder.EventStateTextView = convertedView.FindViewById<TextView>(Resource.Id.PointListItemEventStateTextView);
            holder.UnitTextView = convertedView.FindViewById<TextView>(Resource.Id.PointListItemUnitTextView);
            holder.InfoRelativeLayout = convertedView.FindViewById<RelativeLayout>(Resource.Id.infoContainerRelativeLayout);
            holder.PinRelativeLayout = convertedView.FindViewById<RelativeLayout>(Resource.Id.PinRelativeLayout);
            holder.PinImageView = convertedView.FindViewById<ImageView>(Resource.Id.PinImageView);
            holder.SpinnerRelativeLayout = convertedView.FindViewById<RelativeLayout>(Resource.Id.PointListItemValueSpinnerRelativeLayout);
            holder.LastPinnedItemSeparator = convertedView.FindViewById<View>(Resource.Id.lastPinnedItemSeparator);
            holder.PointInfoLL = convertedView.FindViewById<LinearLayout>(Resource.Id.PointListItemTextLinearLayout);
            holder.PinPropertiesInfoLL = convertedView.FindViewById<LinearLayout>(Resource.Id.PinnedPropertiesInfoLinearLayout);
            holder.PresentValueRL = convertedView.FindViewById<RelativeLayout>(Resource.Id.PointListItemPresentValueRelativeLayout);
            convertedView.Tag = holder;
            holder.TypeTextView.Typeface = _typeBook;
            holder.ModeTextView.Typeface = _typeBook;
            holder.EventStateTextView.Typeface = _typeBook;
            holder.NameTextView.Typeface = _typeMedium;
            holder.EditValueTextView.Typeface = _typeMedium;
            holder.UnitTextView.Typeface = _typeBook;
            // Listeners are attached once per inflated row and reused when Android recycles the
            // view, so they must read the current view model from the holder rather than capture
            // it.
            SetChangeListeners(holder);
         }
         else
         {
            holder = convertedView.Tag as ViewPointHolder;
         }
      
         // Converts the group and child pair to the flat index that the indexer expects.
         var listPosition = GetListPosition(groupPosition, childPosition);
      
         var viewModel = this[listPosition];
      
         UpdateViewHolder(holder, listPosition, viewModel);
         return convertedView;
      }

      /// <summary>
      /// provides individual group appearance
      /// </summary>
      /// <param name="groupPosition">group position</param>
      /// <param name="isExpanded">checks whether group is exapnded or not</param>
      /// <param name="convertView">Resource view</param>
      /// <param name="parent">Parent view</param>
      /// <returns></returns>
      public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
      {
         View convertedView = convertView;

         if (convertedView == null)
         {
            _groupViewHolder = new GroupViewHolder();
            convertedView = _activity.LayoutInflater.Inflate(Resource.Layout.FunctionalCheckoutPointsGroup, null);
            _groupViewHolder.GroupName = convertedView.FindViewById<TextView>(Resource.Id.PointsGroupTextView);
            _groupViewHolder.ExpansionArrow = convertedView.FindViewById<ImageView>(Resource.Id.PointsGroupExpandArrow);
            _groupViewHolder.GroupLayout = convertedView.FindViewById<LinearLayout>(Resource.Id.groupLinearlayout);
            _groupViewHolder.GroupName.Typeface = _typeMedium;
            convertedView.Tag = _groupViewHolder;
         }
      
         else
         {
            _groupViewHolder = convertedView.Tag as GroupViewHolder;
         }
      
         // The Points group is always kept expanded and hides its arrow, so the user can only
         // collapse Parameters. ExpandGroup runs every time this group is drawn.
         if (groupPosition == 0)
         {
            _groupViewHolder.ExpansionArrow.Visibility = ViewStates.Gone;
            (_fragment as FunctionalCheckoutInputFragment).ExpandableListView.ExpandGroup(groupPosition);
         }
         else
         {
            _groupViewHolder.ExpansionArrow.Visibility = ViewStates.Visible;
         }
      
         // Any group other than index 0 is labelled Parameters.
         _groupViewHolder.GroupName.Text = groupPosition == _pointsIndex ? "Points" : "Parameters";
      
         SetExpansionArrowImage(isExpanded, _groupViewHolder, groupPosition);
      
         // A new listener is created on every bind so it carries the current group position for
         // recycled views.
         _groupViewHolder.GroupLayout.SetOnClickListener(new GroupClickListener(_fragment as FunctionalCheckoutInputFragment, this, groupPosition));
         return convertedView;
      }

      /// <summary>
      /// Disables the editable fields of the checkout point if it is a Parameter type
      /// </summary>
      /// <param name="holder">ViewPointHolder</param>
      private void DisableParameterInputFields(ViewPointHolder holder)
      {
         if (holder.ValueSpinnerView != null)
            holder.ValueSpinnerView.Enabled = false;
         if (holder.EditValueTextView != null)
         {
            holder.EditValueTextView.Focusable = false;
            holder.EditValueTextView.Enabled = false;
         }
      }

      /// <summary>
      /// Sets the group expansion arrow when clicked to expand or collapse the group
      /// </summary>
      /// <param name="isExpanded">whether the group is expanded or not</param>
      /// <param name="holder">group view holder</param>
      /// <param name="groupPosition">group position</param>
      private static void SetExpansionArrowImage(bool isExpanded, GroupViewHolder holder, int groupPosition)
      {
         if(holder == null)
            return;
         if (isExpanded)
            holder.ExpansionArrow.SetBackgroundResource(Resource.Drawable.ExpandArrowUp);
         else
            holder.ExpansionArrow.SetBackgroundResource(Resource.Drawable.ExpandArrowDown);
      }

      /// <summary>
      /// Returns the list position
      /// </summary>
      /// <param name="GroupPosition">Group Position</param>
      /// <param name="ChildPosition">child position</param>
      /// <returns>returns group wise child</returns>
      private int GetListPosition(int GroupPosition, int ChildPosition)
      {
         //Check if it is a point or parameter group and add offset accordingly
         var offset = GroupPosition == 0 ? 1 : 2 + _outputDataPointsList.Count;
         // Example with 5 points: parameter child 0 maps to 0 + 2 + 5 = 7, and point child 0 maps
         // to 0 + 1 = 1, skipping the header slots.
         return ChildPosition + offset;
      }
   }
}
