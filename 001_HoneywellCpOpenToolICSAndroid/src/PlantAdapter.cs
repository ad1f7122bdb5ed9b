/*
 * Shows plants as groups and their segments as children in an expandable list, with
 * checkout-percentage bars on both levels, and routes taps back to the hosting PlantActivity.
 * Plants come from the list given to the constructor, which the adapter edits in place. Segments
 * are supplied separately per plant Id through SetSegments and kept in a dictionary. Child counts
 * and child rows look segments up by the group's plant Id, so a plant whose segments were never
 * set shows no children. Every group is forced open when drawn, and group and child taps both hide
 * the keyboard before calling HandlePlantClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using Honeywell.CPOpen.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class PlantAdapter : BaseExpandableListAdapter, IFilterable
    {
        /// <summary>
        /// Must be a PlantActivity: group drawing and both click listeners cast it to that type,
        /// which throws InvalidCastException for any other activity.
        /// </summary>
        private readonly Activity _context;
        private List<PlantCoreModel> _plantsList;
        /// <summary>
        /// Keyed by plant Id rather than group position, so reordering plants does not detach their
        /// segments.
        /// </summary>
        private Dictionary<int, List<SegmentCoreModel>> _segmentsList;
        private Typeface _typeBook;
        private Typeface _typeMedium;
        private GroupViewHolder _groupViewHolder;
        private ISegmentService _segmentService;

        public PlantAdapter(Activity context, List<PlantCoreModel> plantsList)
        {
            _context = context;
            _plantsList = plantsList;
            TypefaceProvider typefaceProvider = InversionOfControlWrapper.GetInstance().Create<TypefaceProvider>();
            _segmentService = InversionOfControlWrapper.GetInstance().Create<ISegmentService>();
            _segmentsList = new Dictionary<int, List<SegmentCoreModel>>();

            _typeBook = typefaceProvider.GetBookFontPath();
            _typeMedium = typefaceProvider.GetMediumFontPath();
        }
        /// <summary>
        /// Each plant Id can be set once: Dictionary.Add throws ArgumentException on a repeated Id,
        /// and ClearList does not remove entries from this dictionary.
        /// </summary>
        public void SetSegments(int plantId, List<SegmentCoreModel> segments)
        { _segmentsList.Add(plantId, segments); }
        //Only Required if Plant SoftKey Search is Planned
        public Filter Filter { get; private set; }
        public SegmentCoreModel GetSegmentById(int id)
        {
            // Searches the segments of all plants and returns the first with a matching Id, or
            // null if none matches.
            return _segmentsList.Values.SelectMany(l => l).FirstOrDefault(s => s.Id == id);
        }
        public PlantCoreModel GetPlantById(int id)
        {
            // Returns null when no plant has the Id.
            return _plantsList.FirstOrDefault(p => p.Id == id);
        }
        /// <summary>
        /// Empties the list object passed to the constructor, so the caller's list is cleared too.
        /// A null list is ignored.
        /// </summary>
        public void ClearList()
        {
            if (_plantsList == null)
                return;
            _plantsList.Clear();
            NotifyDataSetChanged();
        }
        /// <summary>
        /// Appends to that same shared list and redraws. Does nothing if the constructor received
        /// null.
        /// </summary>
        public void AddPlants(List<PlantCoreModel> plants)
        {
            if (_plantsList == null)
                return;
            _plantsList.AddRange(plants);
            NotifyDataSetChanged();
        }
        private void SetPointCheckoutPercentage(ChildViewHolder holder, SegmentCoreModel segment)
        {
            // A percentage of 75 moves the bar to 75 and shows "75%".
            holder.SegmentFunctionalCheckoutProgressValue.Progress = segment.FunctionalCheckoutPercentage;
            holder.SegmentFunctionalCheckoutPercentageValue.Text = $"{segment.FunctionalCheckoutPercentage}%";
            // Invisible, unlike Gone, still takes its layout space, so segment rows keep the same
            // layout whether or not the segment has SOOs.
            holder.SegmentFunctionalCheckoutPercentageLayout.Visibility = segment.HasSOOs ?
                ViewStates.Visible : ViewStates.Invisible;
        }
        private void SetPointCheckoutPercentage(GroupViewHolder holder, PlantCoreModel plant)
        {
            holder.PlantFunctionalCheckoutProgressValue.Progress = plant.FunctionalCheckoutPercentage;
            holder.PlantFunctionalCheckoutPercentageValue.Text = $"{plant.FunctionalCheckoutPercentage}%";
            // Plants show the bar unconditionally, unlike segments, whose bar depends on HasSOOs.
            holder.PlantFunctionalCheckoutPercentageLayout.Visibility = ViewStates.Visible;
        }
        public override int GroupCount => _plantsList.Count;
        /// <summary>
        /// Group and child ids are positions, so they stay stable only while the plant and segment
        /// lists keep their order.
        /// </summary>
        public override bool HasStableIds => true;
        /// <summary>
        /// GetChild and GetGroup return null. The row builders read plants and segments straight
        /// from the adapter's own collections instead.
        /// </summary>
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
            // With an empty plant list the Id becomes -1, whose dictionary lookup below fails and
            // yields zero children.
            var plantId = _plantsList.Count > 0 && _plantsList.Count >= groupPosition ? _plantsList[groupPosition].Id : -1;

            int count = 0;
            try
            {
                // A plant Id with no segments set throws KeyNotFoundException here. It is logged
                // as fatal and the group reports zero children, so GetChildView is never asked for
                // rows of that plant.
                count = _segmentsList[plantId].Count;
            }
            catch (Exception ex)
            {
                Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
            }
            return count;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View convertedView = convertView;
            if (convertedView == null)
            {
                // The holder is kept in a field shared by all group rows and overwritten on every
                // call, so it refers only to the row being built in this call.
                _groupViewHolder = new GroupViewHolder();
                convertedView = _context.LayoutInflater.Inflate(Resource.Layout.PlantExpandableListItem, null);

                _groupViewHolder.PlantName = convertedView.FindViewById<TextView>(Resource.Id.plant_expandable_list_textView);
                _groupViewHolder.PlantLayout = convertedView.FindViewById<LinearLayout>(Resource.Id.plant_parent_layout);
                _groupViewHolder.PlantFunctionalCheckoutPercentageLayout = convertedView.FindViewById<LinearLayout>(Resource.Id.PlantFunctionalCheckoutPercentageLayout);
                _groupViewHolder.PlantFunctionalCheckoutPercentageValue = convertedView.FindViewById<TextView>(Resource.Id.PlantFunctionalCheckoutPercentageValue);
                _groupViewHolder.PlantFunctionalCheckoutProgressValue = convertedView.FindViewById<ProgressBar>(Resource.Id.PlantFunctionalCheckoutProgressValue);
                _groupViewHolder.PlantName.Typeface = _typeMedium;
                // Storing the holder in Tag lets a recycled group view skip the FindViewById
                // lookups.
                convertedView.Tag = _groupViewHolder;
            }
            else
            {
                _groupViewHolder = convertedView.Tag as GroupViewHolder;
            }

            var plant = _plantsList.Count > 0 && _plantsList.Count >= groupPosition ? _plantsList[groupPosition] : null;

            // A missing plant, or a view whose Tag is not a GroupViewHolder, is returned unbound.
            if (plant == null || _groupViewHolder == null)
            {
                return convertedView;
            }

            //Setting the Function Checkout Percentage
            SetPointCheckoutPercentage(_groupViewHolder, plant);

            //Set the Plant Name Based on the Array for Particular Index
            _groupViewHolder.PlantName.Text = plant.PlantName;
            //Clickable Layout
            _groupViewHolder.PlantLayout.SetOnClickListener(new PlantClickListener(_context, this, groupPosition));

            // A group drawn collapsed is expanded on PlantActivity's list, which redraws it with
            // isExpanded true, so groups cannot stay collapsed.
            if (!isExpanded)
            {
                ((PlantActivity)_context).PlantViewExpandableListView.ExpandGroup(groupPosition);
            }
            return convertedView;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView,
            ViewGroup parent)
        {
            View convertedView = convertView;
            ChildViewHolder childViewHolder;
            if (convertedView == null)
            {
                childViewHolder = new ChildViewHolder();
                convertedView = _context.LayoutInflater.Inflate(Resource.Layout.SegmentExpandableListItem, null);

                childViewHolder.SegmentLayout = convertedView.FindViewById<LinearLayout>(Resource.Id.segment_parent_layout);
                childViewHolder.SegmentName = convertedView.FindViewById<TextView>(Resource.Id.segment_expandable_list_textView);
                childViewHolder.Separator = convertedView.FindViewById<View>(Resource.Id.segment_list_separator);
                childViewHolder.SegmentFunctionalCheckoutPercentageLayout =
                    convertedView.FindViewById<LinearLayout>(Resource.Id.SegmentFunctionalCheckoutPercentageLayout);
                childViewHolder.SegmentFunctionalCheckoutPercentageValue =
                    convertedView.FindViewById<TextView>(Resource.Id.SegmentFunctionalCheckoutPercentageValue);
                childViewHolder.SegmentFunctionalCheckoutProgressValue =
                    convertedView.FindViewById<ProgressBar>(Resource.Id.SegmentFunctionalCheckoutProgressValue);
                convertedView.Tag = childViewHolder;
            }
            else
            {
                childViewHolder = convertedView.Tag as ChildViewHolder;
            }

            //Identify Plant it clicked
            var plantId = this._plantsList[groupPosition].Id;
            // Child rows are only requested below the count from GetChildrenCount, which is zero
            // without a dictionary entry, so this plant Id's segment list is present here.
            var segment = _segmentsList[plantId].Count > 0 && _segmentsList[plantId].Count >= childPosition ? _segmentsList[plantId][childPosition] : null;

            if (segment == null || childViewHolder == null)
            {
                return convertedView;
            }

            childViewHolder.SegmentName.Text = segment.Name;
            SetPointCheckoutPercentage(childViewHolder, segment);

            //Add Panel at Start and End of Section
            if (isLastChild)
            {
                // The last child hides its separator so no line is drawn below a group's final
                // segment. Other children set it visible again, since a recycled view may have had
                // it hidden.
                childViewHolder.Separator.Visibility = ViewStates.Gone;
            }
            else
            {
                childViewHolder.Separator.Visibility = ViewStates.Visible;
            }

            // Click Event Handling for Segment Layout

            PlantCoreModel plant = this._plantsList[groupPosition];
            // The listener captures names and Ids at bind time, so a tap reports the plant and
            // segment this row showed when it was last bound.
            childViewHolder.SegmentLayout.SetOnClickListener(new SegmentClickListener(this._context, this, childPosition, plant.PlantName, plant.Id, segment.Name, segment.Id));

            return convertedView;
        }
        /// <summary>
        /// Holds a child row's views so they are looked up once per inflated view.
        /// </summary>
        private class ChildViewHolder : Java.Lang.Object
        {
            public TextView SegmentName { get; set; }
            public View Separator { get; set; }
            public LinearLayout SegmentLayout { get; set; }
            public TextView SegmentFunctionalCheckoutPercentageValue { get; set; }
            public LinearLayout SegmentFunctionalCheckoutPercentageLayout { get; set; }
            public ProgressBar SegmentFunctionalCheckoutProgressValue { get; set; }
        }

        private class GroupViewHolder : Java.Lang.Object
        {
            public TextView PlantFunctionalCheckoutPercentageValue { get; set; }
            public LinearLayout PlantFunctionalCheckoutPercentageLayout { get; set; }
            public ProgressBar PlantFunctionalCheckoutProgressValue { get; set; }
            public TextView PlantName { get; set; }
            public ImageView ExpansionArrow { get; set; }
            public LinearLayout PlantLayout { get; set; }
        }
        private class SegmentClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly Activity _context;
            private readonly PlantAdapter _plantAdapter;
            private readonly int _segmentPosition;
            private int _segmentId;
            private int _plantId;
            private string _plantName;
            private string _segmentName;
            public SegmentClickListener(Activity context, PlantAdapter plantAdapter, int segmentPosition, string plantName, int plantId, string segmentName, int segmentId)
            {
                _context = context;
                _plantAdapter = plantAdapter;
                _segmentPosition = segmentPosition;
                _segmentId = segmentId;
                _plantId = plantId;
                _plantName = plantName;
                _segmentName = segmentName;
            }
            /// <summary>
            /// Hides the keyboard, then passes both the plant and the segment to
            /// PlantActivity.HandlePlantClick.
            /// </summary>
            public void OnClick(View view)
            {
                //Hide Keyboard
                ((PlantActivity)_context).HideKeyboard();
                ((PlantActivity)_context).HandlePlantClick(_plantName, _plantId, _segmentName, _segmentId);

            }
        }
        private class PlantClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly Activity _context;
            private readonly PlantAdapter _plantAdapter;
            private readonly int _plantPosition;

            public PlantClickListener(Activity context, PlantAdapter plantAdapter, int plantPosition)
            {
                _context = context;
                _plantAdapter = plantAdapter;
                _plantPosition = plantPosition;
            }
            public void OnClick(View view)
            {
                ((PlantActivity)_context).HideKeyboard();
                // Click on Plant Layout
                var plantList = _plantAdapter._plantsList;
                // The adapter's current plant list is read at click time, so the Id and name match
                // whatever plant now sits at the stored position.
                var plantId = plantList.Count > 0 && plantList.Count >= _plantPosition ? plantList[_plantPosition].Id : -1;
                var plantName = plantList.Count > 0 && plantList.Count >= _plantPosition ? plantList[_plantPosition].PlantName : null;
                // With an empty list the Id is -1 and the click is ignored. Otherwise
                // HandlePlantClick gets a null segment name and segment Id -1, since no segment
                // was tapped.
                if (plantId >= 0)
                {
                    ((PlantActivity)_context).HandlePlantClick(plantName, plantId, null, -1);
                }

            }
        }
    }
}
