/*
 * Backs an Android expandable list in which each group is a plant controller and its children are
 * a select/deselect options row, the plant's channels and the unitary controllers under each
 * channel, all shown with checkboxes. Records fetched from the presenter, optionally narrowed to
 * one subnet, go to the nested converter. The converter groups them by plant and builds the
 * CoreViewModel/GroupViewModel tree that the count and view methods read through Convert().
 * ReloadData with a keyword refilters the cached records and rebuilds that tree, carrying over
 * each plant's stored expanded flag. Click listeners change checked flags on the shared controller
 * view models, then call NotifyDataSetChanged so the rows are redrawn from those flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Presentation.Extensions;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class IBPlantsActivityExpandableListAdapter : BaseExpandableListAdapter
    {
        private const int FILTER_OPTION_ID = -1;
        /// <summary>
        /// Sentinel subnet id: when _subnetId equals it, GetNetworkData keeps every record instead
        /// of filtering by subnet.
        /// </summary>
        private const int ALL_SUBNETS_ID = -1;
        /// <summary>
        /// Indent for controller rows in dp; GetChildView converts it to pixels with the display
        /// density, so at density 2.0 it becomes 100 px.
        /// </summary>
        private const int CONTROLLER_VIEW_LEFT_MARGIN_VALUE = 50;

        private readonly ImportBinariesPlantsActivity _context;
        private readonly ISharedNetworkPresenter _presenter;
        private Guid _subsriberId;
        /// <summary>
        /// Created on the first ReloadData call; holds the unfiltered records, the filtered view of
        /// them and the tree that every row is drawn from.
        /// </summary>
        private PlantsDataConverter _converter;
        /// <summary>
        /// Last record list fetched by GetNetworkData; GroupCount treats null here as zero groups.
        /// </summary>
        private List<ChannelDataWithListOfUnitaryControllersViewModel> _presenterData;
        /// <summary>
        /// Starts at the all-subnets sentinel; the constructor sets the real value before any data
        /// is fetched.
        /// </summary>
        private int _subnetId { get; set; } = ALL_SUBNETS_ID;

        /// <summary>
        /// The subnet id is assigned before the fetch so that GetNetworkData filters by it; the
        /// first ReloadData then builds the converter, which fetches from the presenter once more.
        /// </summary>
        public IBPlantsActivityExpandableListAdapter(ImportBinariesPlantsActivity activity, ISharedNetworkPresenter presenter, Guid subsriberId, int subnetId)
        {
            _subsriberId = subsriberId;
            _context = activity;
            _presenter = presenter;
            _subnetId = subnetId;
            GetNetworkData();
            ReloadData();
        }

        /// <summary>
        /// Asks the presenter for this subscriber's records and, unless the subnet is the
        /// all-subnets sentinel, keeps only records whose plant controller has that SubnetId; the
        /// result is cached in _presenterData and also returned.
        /// </summary>
        private List<ChannelDataWithListOfUnitaryControllersViewModel> GetNetworkData()
        {
            _presenterData = _presenter.GetData(_subsriberId);
            if (_subnetId != ALL_SUBNETS_ID)
                _presenterData = _presenterData.Where(c => c.PlantControllerViewModel.SubnetId == _subnetId).ToList();
            return _presenterData;
        }

        /// <summary>
        /// The first call builds the converter from freshly fetched data and ignores the keyword;
        /// later calls only refilter the records the converter already holds, so newer presenter
        /// data is not picked up here. An empty keyword restores the full list, and either way the
        /// view is told to redraw.
        /// </summary>
        public void ReloadData(string keyWord = "")
        {
            if (_converter == null)
            {
                _converter = new PlantsDataConverter(GetNetworkData());
            }
            else
            {
                _converter.PerformFiltering(keyWord);
            }

            NotifyDataSetChanged();
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        /// <summary>
        /// Returns zero when the group position is past the presenter's plant controllers for this
        /// subnet, when there are none, or when the tree is empty. Otherwise it counts the group's
        /// options, channel and controller items, the child types GenerateModel creates. A plant
        /// with channel A holding two controllers and an empty channel B yields options, A, two
        /// controllers and B, so 5.
        /// </summary>
        public override int GetChildrenCount(int groupPosition)
        {
            var retval = 0;
            if (groupPosition >= _presenter.GetPlantControllers(_subnetId).Count ||
                _presenter.GetPlantControllers(_subnetId).Count == 0 ||
                _converter.Convert().Count == 0)
                return retval;
            foreach (var plant in _converter.Convert()[groupPosition].GroupObjects)
            {
                foreach (var obj in plant.ChildObjects)
                {
                    if (obj is IBChannelItem || obj is IBControllerItem || obj is IBPlantOptionsItem)
                        retval++;

                }
            }

            return retval;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        /// <summary>
        /// Zero until GetNetworkData has run; after that, one group per distinct plant in the
        /// current filtered tree.
        /// </summary>
        public override int GroupCount =>
            _presenterData == null ? 0 : _converter.Convert().Count();

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return false;
        }

        public override bool HasStableIds => true;

        /// <summary>
        /// Takes the plant from the group's first GroupViewModel; a group without one is drawn as
        /// an empty Space.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var v = convertView;
            var items = _converter.Convert();
            var plantModel =
                items[groupPosition]
                    .GroupObjects.FirstOrDefault()
                    ?.GroupObject().Plant;
            if (plantModel == null)
                return new Space(_context);
            GroupViewHolder holder;
            // A Space returned earlier carries no holder tag, so it cannot be reused and a fresh
            // group layout is inflated instead.
            if (v == null || v is Space)
            {
                holder = new GroupViewHolder();
                v = _context.LayoutInflater.Inflate(Resource.Layout.ib_plant_activity_group, null);
                holder.FilterNameTextView = v.FindViewById<TextView>(Resource.Id.FilterNameTextView);
                holder.IsSelectedCheckBox = v.FindViewById<CheckBox>(Resource.Id.IsSelectedCheckBox);
                holder.IsExpandedImageView = v.FindViewById<ImageView>(Resource.Id.IsExpandedImageView);
                holder.BottomSeparatorView = v.FindViewById<View>(Resource.Id.BottomSeparatorView);
                v.Tag = holder;
            }
            else
            {
                holder = v.Tag as GroupViewHolder;
            }

            holder.FilterNameTextView.Text = plantModel.ControllerName;

            holder.IsExpandedImageView.SetBackgroundResource(isExpanded
                ? Resource.Drawable.accor_row_expand_arrow
                : Resource.Drawable.accor_row_collapse_arrow);

            if (_converter.Convert().Count() == 0)
                return new Space(_context);

            if (_converter.Convert()[groupPosition].GroupObjects.FirstOrDefault() == null)
                return new Space(_context);

            // Looks the plant up again by ControllerGuid, so the checkbox shows the checked flag
            // stored in the tree's group object for that plant.
            var plant = _converter.Convert().Where(x =>
                x.GroupObjects.FirstOrDefault()?.GroupObject().Plant.ControllerGuid ==
                plantModel.ControllerGuid).FirstOrDefault();
            // The listener is rebound on every call because a recycled row may now be showing a
            // different plant.
            holder.IsSelectedCheckBox.SetOnClickListener(new PlantItemCheckBoxClickListener(this, plantModel, groupPosition));
            var childList = plant?.GroupObjects.FirstOrDefault()?.GroupObject().Plant;
            if (childList == null)
                return new Space(_context);
            holder.IsSelectedCheckBox.Checked = childList.ControllerIsChecked;
            // While expanded, the group separator is hidden and the last child row draws the
            // separator instead.
            holder.BottomSeparatorView.Visibility = isExpanded ? ViewStates.Gone : ViewStates.Visible;

            return v;
        }

        /// <summary>
        /// Child positions index straight into the group's ChildObjects, whose order comes from
        /// GenerateModel: the options item first, then each channel followed by its controllers.
        /// Each call inflates a new layout rather than reusing convertView.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild,
            View convertView, ViewGroup parent)
        {

            var plantOptsObj = _converter.Convert()[groupPosition].GroupObjects.FirstOrDefault();
            if (plantOptsObj == null)
                return new Space(_context);

            var item = plantOptsObj.ChildObjects[childPosition];

            var holder = new ChildViewHolder();
            // Channel and controller rows share one layout; only the text, indent and listeners
            // differ.
            if (item is IBChannelItem || item is IBControllerItem)
            {
                convertView = _context.LayoutInflater.Inflate(Resource.Layout.ib_plant_activity_child, null);

                holder.ChildLL = convertView.FindViewById<LinearLayout>(Resource.Id.ChildLL);
                holder.ItemNameTextView = convertView.FindViewById<TextView>(Resource.Id.ItemNameTextView);
                holder.CheckBox = convertView.FindViewById<CheckBox>(Resource.Id.CheckBox);
                holder.BottomSeparatorView = convertView.FindViewById<View>(Resource.Id.BottomSeparatorView);

                if (item is IBChannelItem channelItem)
                {
                    holder.ItemNameTextView.Text = channelItem.Channel.ChannelName;
                    // Checked only when the channel has at least one controller and every one of
                    // them is checked; with 2 of 3 checked it shows unchecked, and an empty
                    // channel always shows unchecked.
                    holder.CheckBox.Checked = channelItem.ControllersList.Count > 0 && channelItem.ControllersList.Count(c => c.ControllerIsChecked) == channelItem.ControllersList.Count;
                    holder.CheckBox.SetOnClickListener(new ChildChannelItemClickListener(this, channelItem, groupPosition));
                    // Tapping anywhere on the row acts the same as tapping the checkbox.
                    holder.ChildLL.SetOnClickListener(new
                    ChildChannelItemClickListener(this, (IBChannelItem) item,
                        groupPosition));
                }

                if (item is IBControllerItem controllerItem)
                {
                    // Controller checkboxes get the 50 dp left margin so they read as nested under
                    // the channel row above them.
                    var layout = (LinearLayout.LayoutParams)holder.CheckBox.LayoutParameters;
                    layout.LeftMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip,
                        CONTROLLER_VIEW_LEFT_MARGIN_VALUE, _context.Resources.DisplayMetrics);
                    holder.CheckBox.LayoutParameters = layout;

                    holder.ItemNameTextView.Text = controllerItem.Controller.ControllerName;
                    
                    holder.CheckBox.Checked = controllerItem.Controller.ControllerIsChecked;
                    holder.CheckBox.SetOnClickListener(new ChildControllerItemClickListener(this, controllerItem.Controller, groupPosition));
                    holder.ChildLL.SetOnClickListener(new ChildControllerItemClickListener(this, controllerItem.Controller, groupPosition));
                }

                // Only the last child shows its separator, which closes the group's block of rows.
                holder.BottomSeparatorView.Visibility = isLastChild ? ViewStates.Visible : ViewStates.Gone;
            }
            else
            {
                // Any other item, here the IBPlantOptionsItem at position 0, gets the
                // select-all/deselect-all row.
                convertView = _context.LayoutInflater.Inflate(Resource.Layout.ib_plant_activity_child_options, null);
                holder.SelectAllButton = convertView.FindViewById<TextView>(Resource.Id.SelectAllFiltersButton);
                holder.DeselectButton = convertView.FindViewById<TextView>(Resource.Id.DeselectAllFiltersButton);

                // Both buttons capture the group position and the converter; the bool chooses
                // whether the group's channels are checked or unchecked.
                holder.SelectAllButton.SetOnClickListener(new
                    OptionsButtonClickListener(this, this._converter, groupPosition, true));
                holder.DeselectButton.SetOnClickListener(new
                    OptionsButtonClickListener(this, this._converter, groupPosition, false));
            }

            return convertView;
        }

        /// <summary>
        /// Toggles the checked flag of the plant controller in the tree whose ControllerGuid
        /// matches; nothing changes if that plant is absent from the filtered tree.
        /// </summary>
        private void ChangePlantSelectedState(ControllerViewModel plantItem)
        {
            var plant = _converter.Convert().Where(x =>
                x.GroupObjects.FirstOrDefault()?.GroupObject().Plant.ControllerGuid ==
                plantItem.ControllerGuid).FirstOrDefault();
            if (plant != null)
            {
                var singlePlant = plant.GroupObjects.FirstOrDefault()?.GroupObject().Plant;
                if (singlePlant != null)
                    singlePlant.ControllerIsChecked = !singlePlant.ControllerIsChecked;
            }
        }

        /// <summary>
        /// Sets the channel flag and every controller under it to the given state; a channel
        /// without controllers is left untouched, matching its always-unchecked checkbox.
        /// </summary>
        private void ChangeChannelSelectedState(IBChannelItem channel, bool state)
        {
            if (channel.ControllersList.Count > 0)
            {
                channel.IsChecked = state;
                foreach (var controller in channel.ControllersList)
                    ChangeControlerSelectedState(controller, state);
            }
        }

        private void ChangeControlerSelectedState(ControllerViewModel controllerVM, bool state)
        {
            controllerVM.ControllerIsChecked = state;
        }

        /// <summary>
        /// Cached in the group view's Tag so a recycled group row skips the FindViewById lookups.
        /// </summary>
        private class GroupViewHolder : Java.Lang.Object
        {
            public TextView FilterNameTextView { get; set; }

            public CheckBox IsSelectedCheckBox { get; set; }

            public View BottomSeparatorView { get; set; }

            public ImageView IsExpandedImageView { get; set; }
        }

        /// <summary>
        /// Channel and controller rows fill ChildLL, ItemNameTextView, CheckBox and
        /// BottomSeparatorView; the options row fills only the two button fields.
        /// </summary>
        private class ChildViewHolder : Java.Lang.Object
        {
            public LinearLayout ChildLL { get; set; }
            public TextView ItemNameTextView { get; set; }

            public CheckBox CheckBox { get; set; }

            public TextView SelectAllButton { get; set; }

            public TextView DeselectButton { get; set; }

            public View BottomSeparatorView { get; set; }
        }

        /// <summary>
        /// Handles select all and deselect all for one group: every channel in it, and through it
        /// every controller, is set to _apply. The plant's own checkbox is not touched.
        /// </summary>
        private class OptionsButtonClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly PlantsDataConverter _optionsConverter;
            private readonly IBPlantsActivityExpandableListAdapter _adapter;
            private readonly int _groupPosition;
            private readonly bool _apply;

            public OptionsButtonClickListener(IBPlantsActivityExpandableListAdapter adapter,
                PlantsDataConverter converter, int groupPosition, bool apply)
            {
                _optionsConverter = converter;
                _apply = apply;
                this._adapter = adapter;
                this._groupPosition = groupPosition;
            }

            public void OnClick(View view)
            {
                // Reads the converter's tree at click time, so the stored group index must still
                // point at the same plant it had when the row was bound.
                var arg = _optionsConverter.Convert()[_groupPosition];
                foreach (var plant in arg.GroupObjects)
                    foreach (var obj in plant.ChildObjects)
                    {
                        var channel = obj as IBChannelItem;
                        if (channel != null) _adapter.ChangeChannelSelectedState(channel, _apply);
                    }

                _adapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Toggles a single controller; its channel's checkbox follows on the redraw because that
        /// box is computed from the controllers.
        /// </summary>
        private class ChildControllerItemClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly IBPlantsActivityExpandableListAdapter _adapter;
            private readonly ControllerViewModel _controllerVM;
            private readonly int _groupPosition;

            public ChildControllerItemClickListener(IBPlantsActivityExpandableListAdapter adapter,
                ControllerViewModel controllerVM, int groupPosition)
            {
                this._adapter = adapter;
                this._controllerVM = controllerVM;
                this._groupPosition = groupPosition;
            }

            public void OnClick(View view)
            {
                _adapter.ChangeControlerSelectedState(_controllerVM, !_controllerVM.ControllerIsChecked);
                _adapter.NotifyDataSetChanged();
            }
        }

        private class ChildChannelItemClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly IBPlantsActivityExpandableListAdapter _adapter;
            private readonly IBChannelItem _channel;
            private readonly int _groupPosition;

            public ChildChannelItemClickListener(IBPlantsActivityExpandableListAdapter adapter,
                IBChannelItem channel, int groupPosition)
            {
                this._adapter = adapter;
                this._channel = channel;
                this._groupPosition = groupPosition;
            }

            public void OnClick(View view)
            {
                // The new state is the opposite of the computed checkbox, which is checked only
                // when the channel has controllers and every one of them is checked.
                var isShownChecked = _channel.ControllersList.Count > 0 && _channel.ControllersList.All(c => c.ControllerIsChecked);
                // With 2 of 3 controllers checked the box shows unchecked, so this click checks
                // all three; with all three checked it unchecks them.
                this._adapter.ChangeChannelSelectedState(_channel, !isShownChecked);
                this._adapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Toggles the plant controller's own flag only; the channels and controllers under that
        /// plant keep their state.
        /// </summary>
        private class PlantItemCheckBoxClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly IBPlantsActivityExpandableListAdapter _adapter;
            private readonly ControllerViewModel _plant;
            private readonly int _groupPosition;

            public PlantItemCheckBoxClickListener(IBPlantsActivityExpandableListAdapter adapter,
                ControllerViewModel plant, int groupPosition)
            {
                this._adapter = adapter;
                this._plant = plant;
                this._groupPosition = groupPosition;
            }

            public void OnClick(View view)
            {
                this._adapter.ChangePlantSelectedState(_plant);
                this._adapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Holds the unfiltered records and a filtered view of them, and turns the filtered view
        /// into the tree returned by Convert(); each rebuild replaces _model with a new list.
        /// </summary>
        private class PlantsDataConverter
        {
            protected IList<CoreViewModel<IBPlantItem, IBPlantItem, IBBaseItem>> _model;

            private List<ChannelDataWithListOfUnitaryControllersViewModel> _networkData;
            private List<ChannelDataWithListOfUnitaryControllersViewModel> _filteredNetworkData;

            public IList<CoreViewModel<IBPlantItem, IBPlantItem, IBBaseItem>> Convert()
            {
                return _model;
            }

            public PlantsDataConverter(List<ChannelDataWithListOfUnitaryControllersViewModel> networkData)
            {
                this._networkData = networkData;
                this._filteredNetworkData = networkData;
                GenerateModel(_filteredNetworkData);
            }

            /// <summary>
            /// Rebuilds the tree from the given records without changing the stored unfiltered or
            /// filtered lists.
            /// </summary>
            public void ReloadData(List<ChannelDataWithListOfUnitaryControllersViewModel> networkData)
            {
                GenerateModel(networkData);
            }

            /// <summary>
            /// Matching is a case-insensitive substring test on a controller's name or its instance
            /// number as text, so the keyword 12 matches instance 1203. A record with any matching
            /// unitary controller is kept with only those controllers. Otherwise it is kept whole
            /// when its plant controller matches, and dropped when nothing matches.
            /// </summary>
            public void PerformFiltering(string keyWord)
            {
                if (string.IsNullOrEmpty(keyWord))
                {
                    _filteredNetworkData = _networkData;
                    ReloadData(_filteredNetworkData);
                    return;
                }
                _filteredNetworkData = new List<ChannelDataWithListOfUnitaryControllersViewModel>();

                foreach (var _presenterDatum in _networkData)
                {
                    var controllerList = _presenterDatum.UnitaryControllerList;
                    var filteredList = new List<ControllerViewModel>();

                    foreach (var controllerViewModel in controllerList)
                    {
                        var controllerNameLower = controllerViewModel.ControllerName.ToLower();
                        var deviceInstanceLower = controllerViewModel.InstanceNumber.ToString().ToLower();

                        // && binds tighter than ||, so an instance-number match counts even when
                        // the name is empty.
                        if (!string.IsNullOrEmpty(controllerNameLower) && controllerNameLower.Contains(keyWord.ToLower())
                            || deviceInstanceLower.Contains(keyWord.ToLower()))
                        {
                            filteredList.Add(controllerViewModel);
                        }
                    }

                    if (filteredList.Count > 0)
                    {
                        // A new record is built so the cached unfiltered record keeps its full
                        // controller list; the controller view models inside are shared, so
                        // checked flags survive a change of filter.
                        _filteredNetworkData.Add(new ChannelDataWithListOfUnitaryControllersViewModel()
                        {
                            ChannelCoreModel = _presenterDatum.ChannelCoreModel,
                            PlantControllerViewModel = _presenterDatum.PlantControllerViewModel,
                            UnitaryControllerList = filteredList
                        });
                    }
                    else
                    {
                        var controllerNameLower = _presenterDatum.PlantControllerViewModel.ControllerName.ToLower();
                        var deviceInstanceLower = _presenterDatum.PlantControllerViewModel.InstanceNumber.ToString().ToLower();

                        if (!string.IsNullOrEmpty(controllerNameLower) && controllerNameLower.Contains(keyWord.ToLower())
                            || deviceInstanceLower.Contains(keyWord.ToLower()))
                        {
                            _filteredNetworkData.Add(new ChannelDataWithListOfUnitaryControllersViewModel()
                            {
                                ChannelCoreModel = _presenterDatum.ChannelCoreModel,
                                PlantControllerViewModel = _presenterDatum.PlantControllerViewModel,
                                UnitaryControllerList = _presenterDatum.UnitaryControllerList
                            });
                        }
                    }
                }
                
                GenerateModel(_filteredNetworkData);
            }

            /// <summary>
            /// Builds one hidden-header CoreViewModel per distinct plant, in order of first
            /// appearance. Each holds a single GroupViewModel whose children are the options item
            /// and then, for every record of that plant, the channel followed by its controllers.
            /// </summary>
            private void GenerateModel(List<ChannelDataWithListOfUnitaryControllersViewModel> networkData)
            {
                // The previous tree is kept only to copy each plant's IsExpanded flag into the new
                // one.
                var prevModel = _model;
                _model = new List<CoreViewModel<IBPlantItem, IBPlantItem, IBBaseItem>>();

                var uniquePlantList = networkData.Distinct(new UniquePlantsComparer());
                foreach (var plant in uniquePlantList)
                {
                    var plantObj = plant.PlantControllerViewModel;
                    var model = new CoreViewModel<IBPlantItem, IBPlantItem, IBBaseItem>(true);
                    model.HeaderObject(new IBPlantItem()
                    {
                        Plant = plantObj
                    });

                    var childItems = new List<IBBaseItem>();
                    childItems.Add(new IBPlantOptionsItem()
                    {
                        PlantId = plantObj.ControllerId
                    });
                    foreach (var channel in networkData)
                    {
                        // Scans all records, so a plant's channels are gathered even when they are
                        // not next to each other in the list.
                        if (string.Equals(plantObj.ControllerGuid, channel.PlantControllerViewModel.ControllerGuid))
                        {
                            childItems.Add(new IBChannelItem()
                            {
                                Channel = channel.ChannelCoreModel,
                                ControllersList = channel.UnitaryControllerList
                            });
                            
                            foreach (var controllerVM in channel.UnitaryControllerList)
                                childItems.Add(new IBControllerItem()
                                {
                                    Controller = controllerVM
                                });

                        }
                    }
                    // Finds the same plant in the previous tree by guid, then its group by
                    // ControllerId via LinedModels; because the header is hidden, LinedModels
                    // yields only groups and, when expanded, their children.
                    GroupViewModel<IBPlantItem, IBBaseItem> expandedPlant =
                        prevModel?.FirstOrDefault(y => y.HeaderObject().Plant.ControllerGuid.Equals(plantObj.ControllerGuid))?.LinedModels()
                            .Where(y => y is GroupViewModel<IBPlantItem, IBBaseItem>)
                            .FirstOrDefault(y =>
                                ((GroupViewModel<IBPlantItem, IBBaseItem>) y).GroupObject().Plant.ControllerId ==
                                plantObj.ControllerId) as
                            GroupViewModel<IBPlantItem, IBBaseItem>;
                    model.AddGroupObject(new IBPlantItem() {Plant = plantObj}, childItems,
                        expandedPlant != null && expandedPlant.IsExpanded);
                    _model.Add(model);
                }
            }

        }

        /// <summary>
        /// Generic tree node holding an optional header and a list of groups. GroupObjects stays
        /// null until the first AddGroupObject, so VisibleLength and LinedModels need at least one
        /// group to have been added.
        /// </summary>
        public class CoreViewModel<T, K, M>
        {
            private T _headerObject;
            private bool _isHidden;
            public IList<GroupViewModel<K, M>> GroupObjects;

            public CoreViewModel(bool isHidden = false)
            {
                _isHidden = isHidden;
            }

            /// <summary>
            /// Counts the rows a flattened view would show: the header unless it is null or hidden,
            /// plus each group's length; a hidden header with one expanded group of 5 children
            /// gives 6.
            /// </summary>
            public int VisibleLength()
            {
                var acc = 0;
                if (_headerObject != null && !_isHidden) acc++;
                foreach (var groupViewModel in GroupObjects)
                    acc += groupViewModel.VisibleLength();
                return acc;
            }


            /// <summary>
            /// Flattens into display order: this node unless hidden, then each group followed by
            /// its children when expanded.
            /// </summary>
            public IList<object> LinedModels()
            {
                var acc = new List<object>();
                if (!_isHidden)
                    acc.Add(this);

                foreach (var groupViewModel in GroupObjects)
                {
                    acc.AddRange(groupViewModel.LinedModels());
                }

                return acc;
            }

            public void HeaderObject(T headerObjet)
            {
                this._headerObject = headerObjet;
            }

            public T HeaderObject()
            {
                return _headerObject;
            }

            /// <summary>
            /// GenerateModel calls this once on each new CoreViewModel, so there GroupObjects
            /// starts null and ends with a single group.
            /// </summary>
            public void AddGroupObject(K groupObject, IList<M> childObjects, bool isExpanded = false)
            {
                if (GroupObjects == null)
                    GroupObjects = new List<GroupViewModel<K, M>>();

                var presenter = GroupObjects.FirstOrDefault(y => y.GroupObject().Equals(groupObject));
                if (presenter != null)
                {
                    presenter.ChildObject().Concat(childObjects);
                }
                else
                {
                    GroupObjects.Add(new GroupViewModel<K, M>(groupObject, childObjects, isExpanded));
                }
            }
        }

        /// <summary>
        /// A group item with its children and an expanded flag that decides whether those children
        /// count toward VisibleLength and appear in LinedModels.
        /// </summary>
        public class GroupViewModel<T, K>
        {
            private T _groupObject;
            public IList<K> ChildObjects;

            public bool IsExpanded { get; set; }

            public GroupViewModel(T groupObject, IList<K> childObjects, bool isExpanded = false)
            {
                _groupObject = groupObject;
                ChildObjects = childObjects;
                IsExpanded = isExpanded;
            }

            public T GroupObject()
            {
                return _groupObject;
            }

            public IList<K> ChildObject()
            {
                return ChildObjects;
            }

            /// <summary>
            /// One for a non-null group item, plus the children when expanded; a null child list
            /// counts as zero.
            /// </summary>
            public int VisibleLength()
            {
                var acc = 0;
                if (_groupObject != null) acc++;
                if (IsExpanded)
                    acc += (ChildObjects == null ? 0 : ChildObjects.Count);
                return acc;
            }

            /// <summary>
            /// Unlike VisibleLength, this always includes the group item itself, even when it is
            /// null.
            /// </summary>
            public IList<object> LinedModels()
            {
                var acc = new List<object>();
                acc.Add(this);
                if (IsExpanded)
                    foreach (var childle in ChildObjects)
                        acc.Add(childle);
                return acc;
            }
        }

        /// <summary>
        /// Used by Distinct to collapse records to one per plant: equality compares the plant
        /// controller's ControllerGuid, and the hash comes from its ControllerId.
        /// </summary>
        private class UniquePlantsComparer : IEqualityComparer<ChannelDataWithListOfUnitaryControllersViewModel>
        {
            public bool Equals(ChannelDataWithListOfUnitaryControllersViewModel x, ChannelDataWithListOfUnitaryControllersViewModel y)
                => string.Equals(x.PlantControllerViewModel.ControllerGuid, y.PlantControllerViewModel.ControllerGuid);

            public int GetHashCode(ChannelDataWithListOfUnitaryControllersViewModel obj)
                => obj.PlantControllerViewModel.ControllerId;

        }


        /// <summary>
        /// Wraps the plant controller; GenerateModel uses it both as the tree header and as the
        /// group object.
        /// </summary>
        private class IBPlantItem
        {
            public ControllerViewModel Plant { get; set; }
        }

        private class IBBaseItem
        {
        }

        private class IBControllerItem : IBBaseItem
        {
            public ControllerViewModel Controller { get; set; }
        }

        /// <summary>
        /// ControllersList is the list object assigned from the record, so checked flags changed
        /// through it are seen by every row that reads that record.
        /// </summary>
        private class IBChannelItem : IBBaseItem
        {
            public ChannelCoreModel Channel { get; set; }
            public List<ControllerViewModel> ControllersList { get; set; }
            public bool IsChecked { get; set; }
        }

        /// <summary>
        /// Marks the options row that GenerateModel places first in each plant's children.
        /// </summary>
        private class IBPlantOptionsItem : IBBaseItem
        {
            public int PlantId { get; set; }
        }
    }
}
