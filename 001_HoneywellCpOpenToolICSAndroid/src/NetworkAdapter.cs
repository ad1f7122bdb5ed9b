/*
 * Binds a per-fragment list of channels, each paired with a plant controller and a list of unitary
 * controllers, to an Android expandable list. Each channel is a group row and each unitary
 * controller is a child row. Every read of the private Data property fetches the current list from
 * the shared network presenter by fragment id. When the fragment's filter is on, that read also
 * recounts the visible controllers into the fragment. GetGroupView and GetChildView inflate or
 * reuse row layouts through view holders, then fill them according to the CheckoutMode chosen at
 * construction. Small listener classes carry the fragment and a row's view model, and route clicks
 * back into NetworkFragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CpOpen.Tool.ICS.Android.Views;
using Honeywell.CpOpen.Tool.ICS.NAFilters;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// The adapter keeps no copy of the list and reads it through Data on every call. Filtering is
    /// exposed through the NetworkFilter built in the constructor.
    /// </summary>
    public class NetworkAdapter : BaseExpandableListAdapter, IFilterable
    {
        private readonly Activity _context;
        private readonly NetworkFragment _networkFragment;
        /// <summary>
        /// Both typefaces are fetched once in the constructor. They are applied only when a row is
        /// first inflated, and recycled rows keep them.
        /// </summary>
        private Typeface _typeBook;
        private Typeface _typeMedium;
        /// <summary>
        /// Holds the group row most recently bound by GetGroupView, so every group bind replaces
        /// it. ChannelClickListener reaches it through its adapter reference to change the arrow
        /// image.
        /// </summary>
        private GroupViewHolder _groupViewHolder;
        /// <summary>
        /// Fixed at construction. It decides which progress layouts, installation icon and
        /// three-dots visibility every row shows.
        /// </summary>
        private CheckoutMode _checkoutMode;
        private ISharedNetworkPresenter _networkPresenter;
        /// <summary>
        /// Key handed to the presenter so that each fragment gets its own channel list.
        /// </summary>
        private Guid _fragmentId;

        /// <summary>
        /// Fetches a fresh list from the presenter on every access, so the many Data reads in one
        /// bind can each call the presenter. When filtering is active, the getter also writes
        /// FilteredControllersCount on the fragment as a side effect.
        /// </summary>
        private List<ChannelDataWithListOfUnitaryControllersViewModel> Data
        {
            get
            {
                List<ChannelDataWithListOfUnitaryControllersViewModel> data = _networkPresenter.GetData(_fragmentId);
                if (_networkFragment.IsFilterActivated)
                {
                    // Starting at int.MinValue makes the first channel count its plant controller,
                    // unless that controller's id is itself int.MinValue.
                    int prevControllerId = int.MinValue;
                    // The count is reset before counting because this getter runs on every access;
                    // without the reset it would grow with each read.
                    _networkFragment.FilteredControllersCount = 0 ;
                    foreach (ChannelDataWithListOfUnitaryControllersViewModel channelData in data)
                    {
                        _networkFragment.FilteredControllersCount += channelData.UnitaryControllerList.Count;
                        // Only adjacent channels are compared, so a plant controller is counted
                        // once per run of consecutive channels sharing its id. Example: ids 5, 5,
                        // 7 with 2, 1 and 3 unitary controllers give 6 unitary controllers plus 2
                        // runs, a total of 8.
                        if (channelData.PlantControllerViewModel.ControllerId != prevControllerId)
                        {
                            prevControllerId = channelData.PlantControllerViewModel.ControllerId;
                            _networkFragment.FilteredControllersCount++;
                        }
                    } 
                }

                return data;
            }
        }

        /// <summary>
        /// The mode defaults to Point when the caller omits it. The fragment must already support
        /// IsFilterActivated here, because building the filter reads Data.
        /// </summary>
        public NetworkAdapter(Activity context, NetworkFragment networkFragment, Guid fragmentId, CheckoutMode mode = CheckoutMode.Point)
        {
            _fragmentId = fragmentId;
            _context = context;
            _networkFragment = networkFragment;
            // This must run before the filter line, because Data dereferences _networkPresenter.
            _networkPresenter = InversionOfControlWrapper.GetInstance().Create<ISharedNetworkPresenter>();
            // The filter receives this adapter, the list as it stands at construction, and the
            // fragment.
            Filter = new NetworkFilter(this, Data, _networkFragment);
            TypefaceProvider typefaceProvider = InversionOfControlWrapper.GetInstance().Create<TypefaceProvider>();
            _typeBook = typefaceProvider.GetBookFontPath();
            _typeMedium = typefaceProvider.GetMediumFontPath();
            _checkoutMode = mode;
        }

        /// <summary>
        /// Requires the fragment to be attached to a HomeActivity; any other activity type makes
        /// the cast throw InvalidCastException. The listeners below make the same cast.
        /// </summary>
        private void HideKeyboard()
        {
            ((HomeActivity) _networkFragment.Activity).HideKeyboard();
        }

        public Filter Filter { get; private set; }

        /// <summary>
        /// Shows a dialog on the adapter's activity with a single OK button.
        /// </summary>
        public void DisplayMessage(string title, string body)
        {
            DialogHelper.DisplayMessage(_context, title, body, null, "OK");
        }

        /// <summary>
        /// Returns null child.
        /// </summary>
        /// <param name="groupPosition"></param>
        /// <param name="childPosition"></param>
        /// <returns>"null"</returns>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            //Intentionally returning null because Child object is not being used here.
            return null;
        }

        /// <summary>
        /// Returns child id
        /// </summary>
        /// <param name="groupPosition"></param>
        /// <param name="childPosition"></param>
        /// <returns></returns>
        public override long GetChildId(int groupPosition, int childPosition)
        {
            // Child ids are their positions within their group, so the same id repeats across
            // groups.
            return childPosition;
        }

        /// <summary>
        /// Returns 0 for an empty list or for a position past the end of the freshly fetched list,
        /// instead of throwing on the index.
        /// </summary>
        public override int GetChildrenCount(int groupPosition)
        {
            if (groupPosition >= Data.Count || Data.Count == 0)
            {
                return 0;
            }
            return Data[groupPosition].UnitaryControllerList.Count;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            //Intentionally returning null because Group object is not being used here.
            return null;
        }

        /// <summary>
        /// Group ids are group positions.
        /// </summary>
        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        /// <summary>
        /// Each read of the count re-fetches the list, and when a filter is active it also recounts
        /// FilteredControllersCount.
        /// </summary>
        public override int GroupCount
        {
            get { return Data.Count; }
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        public void SetChannelList(List<ChannelDataWithListOfUnitaryControllersViewModel> _channelList)
        {
        }

        #region method to set percentage progress values of controllers

        /// <summary>
        /// Sets the percentage progress values for controller list item
        /// </summary>
        /// <param name="plantControllerViewModel"></param>
        /// <param name="holder"></param>
        private void SetPointCheckoutPercentage(ControllerViewModel plantControllerViewModel, BaseHolder holder)
        {
            // Point mode shows the point and wiring bars, Wiring mode shows only wiring, and
            // Functional mode shows only functional. Hidden layouts use Gone, so they take no
            // space. Example: in Point mode, a controller at 40 point and 75 wiring shows "40%"
            // and "75%". Visibility is written on every bind, not only at inflation, so recycled
            // rows are reset too.
            switch (_checkoutMode)
            {
                case CheckoutMode.Point:
                    holder.PointCheckoutProgressValue.Progress = plantControllerViewModel.PointCheckoutPercentage;
                    holder.PointCheckoutPercentageValue.Text = plantControllerViewModel.PointCheckoutPercentage + "%";

                    // Wiring 
                    holder.WiringCheckoutProgressValue.Progress = plantControllerViewModel.WiringCheckoutPercentage;
                    holder.WiringCheckoutPercentageValue.Text = plantControllerViewModel.WiringCheckoutPercentage + "%";

                    holder.WiringCheckoutPercentageLayout.Visibility = ViewStates.Visible;
                    holder.PointCheckoutPercentageLayout.Visibility = ViewStates.Visible;
                    holder.FunctionalCheckoutPercentageLayout.Visibility = ViewStates.Gone;
                    break;
                case CheckoutMode.Wiring:
                    holder.WiringCheckoutProgressValue.Progress = plantControllerViewModel.WiringCheckoutPercentage;
                    holder.WiringCheckoutPercentageValue.Text = plantControllerViewModel.WiringCheckoutPercentage + "%";

                    holder.WiringCheckoutPercentageLayout.Visibility = ViewStates.Visible;
                    holder.PointCheckoutPercentageLayout.Visibility = ViewStates.Gone;
                    holder.FunctionalCheckoutPercentageLayout.Visibility = ViewStates.Gone;
                    break;
                case CheckoutMode.Functional:
                    holder.FunctionalCheckoutProgressValue.Progress = plantControllerViewModel.FunctionalChekoutPercentage;
                    holder.FunctionalCheckoutPercentageValue.Text = plantControllerViewModel.FunctionalChekoutPercentage + "%";

                    holder.WiringCheckoutPercentageLayout.Visibility = ViewStates.Gone;
                    holder.PointCheckoutPercentageLayout.Visibility = ViewStates.Gone;
                    holder.FunctionalCheckoutPercentageLayout.Visibility = ViewStates.Visible;
                    break;

            }
        }

        /// <summary>
        /// Used for the second and later adjacent channels of the same controller. The plant row is
        /// removed and a separator line starts the new channel instead.
        /// </summary>
        private static void SetPlantControllerLayoutToInvisible(GroupViewHolder holder)
        {
            holder.PlantControllerLayout.Visibility = ViewStates.Gone;
            holder.ChannelTopSeparator.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Used for the first channel of a controller. The plant row appears and the channel
        /// separator is removed, since the plant row already heads the block.
        /// </summary>
        private static void SetPlantControllerLayoutToVisible(GroupViewHolder holder)
        {
            holder.PlantControllerLayout.Visibility = ViewStates.Visible;
            holder.ChannelTopSeparator.Visibility = ViewStates.Gone;
        }

        #endregion

        #region methods to set image drawable on views like Installation status, online status, unmapped and expansion arrow

        /// <summary>
        /// Sets the online status image drawable for controller list item
        /// </summary>
        /// <param name="controllerViewModel"></param>
        /// <param name="holder"></param>
        private static void SetOnlineStatus(ControllerViewModel controllerViewModel, BaseHolder holder)
        {
            // Picks the online or offline drawable from IsOnline alone.
            if (controllerViewModel.IsOnline)
            {
                holder.ControllerOnlineStatus.SetImageResource(Resource.Drawable.OnlineStatus);
            }
            else
            {
                holder.ControllerOnlineStatus.SetImageResource(Resource.Drawable.OfflineStatus);
            }
        }

        /// <summary>
        /// Sets the Unmapped status image drawable for controller list item
        /// </summary>
        /// <param name="plantControllerViewModel"></param>
        /// <param name="holder"></param>
        private static void SetUnmappedStatus(ControllerViewModel plantControllerViewModel, BaseHolder holder)
        {
            // The Unmapped label appears only when all three conditions hold: the controller is
            // offline, UniqueId is null or empty, and MappedDeviceInstance is at most 1. Invisible
            // rather than Gone keeps the label's space in the row either way.
            if (plantControllerViewModel.IsOnline || !string.IsNullOrEmpty(plantControllerViewModel.UniqueId) || plantControllerViewModel.MappedDeviceInstance > 1)
            {
                holder.UnmappedText.Visibility = ViewStates.Invisible;
            }
            else
            {
                holder.UnmappedText.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Sets the Installation status update for controller list item
        /// </summary>
        /// <param name="plantControllerViewModel"></param>
        /// <param name="holder"></param>
        private void SetInstallationCompletedStatus(ControllerViewModel plantControllerViewModel, BaseHolder holder)
        {
            // The wiring icon appears only for InstallationStatus 1 in Wiring mode. Otherwise,
            // Point mode collapses the icon's space with Gone, while Wiring and Functional keep
            // the space with Invisible.
            if (plantControllerViewModel.InstallationStatus == 1 && _checkoutMode == CheckoutMode.Wiring)
            {
                holder.InstallationCompletionStatus.Visibility = ViewStates.Visible;
                holder.InstallationCompletionStatus.SetImageResource(Resource.Drawable.LeftConnectionWiring);
            }
            else
            {
                holder.InstallationCompletionStatus.Visibility = _checkoutMode == CheckoutMode.Point ? ViewStates.Gone : ViewStates.Invisible;
            }
        }

        /// <summary>
        ///  Set Drawable arrow image.
        /// </summary>
        private static void SetExpansionArrowImage(bool isExpanded, GroupViewHolder holder, NetworkFragment networkFragment, int groupPosition)
        {
            // Returns without change when no holder is available.
            if (holder == null)
            {
                return;
            }

            // A green arrow marks an expanded group and a gray arrow marks a collapsed one, the
            // same images ChannelClickListener uses.
            if (isExpanded)
            {
                holder.ExpansionArrow.SetBackgroundResource(Resource.Drawable.GreenExpansionArrow);
            }
            else
            {
                holder.ExpansionArrow.SetBackgroundResource(Resource.Drawable.GrayExpansionArrow);
            }
        }
        #endregion

        /// <summary>
        /// Takes object so both holder kinds can be passed; the argument must derive from
        /// BaseHolder or the first cast throws. In Functional mode the three-dots menu is made
        /// Invisible, keeping its space. Discovery icons are made visible here, and GetGroupView
        /// afterwards may hide the channel icon again, so the call order there matters.
        /// </summary>
        private void SetDiscoveryAndThreeDotsVisibility(object holder)
        {
            // Set visibility of three dots layout
            ((BaseHolder) holder).ThreeDotsMenuLayout.Visibility = _checkoutMode == CheckoutMode.Functional
                ? ViewStates.Invisible
                : ViewStates.Visible;

                if (holder is ChildViewHolder)
            {
                ((ChildViewHolder) holder).ControllerDiscoverIcon.Visibility = ViewStates.Visible;
            }

            if (holder is GroupViewHolder)
                {
                    ((GroupViewHolder) holder).ChannelDiscoverIcon.Visibility = ViewStates.Visible;
                    ((GroupViewHolder) holder).PlantDiscoverIcon.Visibility = ViewStates.Visible;
                }
            
        }

        /// <summary>
        /// Creates the view for a channel with its plant controller
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            // View-holder reuse. A null convertView means a fresh row is inflated and its child
            // views are looked up once; otherwise the holder stored in Tag is reused without
            // lookups.
            View view = convertView;
            if (view == null)
            {
                _groupViewHolder = new GroupViewHolder();
                view = _context.LayoutInflater.Inflate(Resource.Layout.PlantControllerListItem, null);
                _groupViewHolder.PlantControllerLayout = view.FindViewById<RelativeLayout>(Resource.Id.plantControllerLayout);
                _groupViewHolder.ThreeDotsMenuLayout = view.FindViewById<RelativeLayout>(Resource.Id.plantThreeDotsMenuLayout);
                _groupViewHolder.ControllerOnlineStatus = view.FindViewById<ImageView>(Resource.Id.onlineStatusImageView);
                _groupViewHolder.UnmappedText = view.FindViewById<TextView>(Resource.Id.unmappedTextView);
                _groupViewHolder.ControllerName = view.FindViewById<TextView>(Resource.Id.plantControllerNameTextView);
                _groupViewHolder.ExpansionArrow = view.FindViewById<ImageView>(Resource.Id.expansionArrowImageView);
                _groupViewHolder.ChannelName = view.FindViewById<TextView>(Resource.Id.channelNameTextView);
                _groupViewHolder.ChannelTopSeparator = view.FindViewById<View>(Resource.Id.channelTopSeparator);
                _groupViewHolder.DeviceInstance = view.FindViewById<TextView>(Resource.Id.plantDeviceInstanceTextView);
                _groupViewHolder.InstallationCompletionStatus = view.FindViewById<ImageView>(Resource.Id.installationCompletionStatusImageView);
                _groupViewHolder.PointCheckoutPercentageValue = view.FindViewById<TextView>(Resource.Id.plantPointCheckoutPercentageTextView);
                _groupViewHolder.PointCheckoutProgressValue = view.FindViewById<ProgressBar>(Resource.Id.plantPointCheckoutProgressBar);
                _groupViewHolder.PointCheckoutPercentageLayout = view.FindViewById<LinearLayout>(Resource.Id.plantPointCheckoutPercentageLayout);
                _groupViewHolder.WiringCheckoutPercentageLayout = view.FindViewById<LinearLayout>(Resource.Id.plantWiringCheckoutPercentageLayout);
                _groupViewHolder.WiringCheckoutProgressValue = view.FindViewById<ProgressBar>(Resource.Id.plantWiringCheckoutProgressBar);
                _groupViewHolder.WiringCheckoutPercentageValue = view.FindViewById<TextView>(Resource.Id.plantWiringCheckoutPercentageTextView);
                _groupViewHolder.FunctionalCheckoutPercentageLayout = view.FindViewById<LinearLayout>(Resource.Id.plantFunctionalCheckoutPercentageLayout);
                _groupViewHolder.FunctionalCheckoutProgressValue = view.FindViewById<ProgressBar>(Resource.Id.plantFunctionalCheckoutProgressBar);
                _groupViewHolder.FunctionalCheckoutPercentageValue = view.FindViewById<TextView>(Resource.Id.plantFunctionalCheckoutPercentageTextView);
                _groupViewHolder.PlantDiscoverIcon = view.FindViewById<ImageView>(Resource.Id.plantDiscoverIcon);
                _groupViewHolder.ChannelDiscoverIcon = view.FindViewById<ImageView>(Resource.Id.channelDiscoverIcon);
                // This tag is set only when the row is inflated, so a recycled row keeps the
                // position it was first created for.
                _groupViewHolder.ChannelName.Tag = groupPosition;
                _groupViewHolder.DeviceInstance.Typeface = _typeBook;
                _groupViewHolder.ControllerName.Typeface = _typeMedium;
                _groupViewHolder.ChannelName.Typeface = _typeMedium;
                // Storing the holder in Tag lets the else branch skip the lookups. Tag accepts the
                // holder because BaseHolder derives from Java.Lang.Object.
                view.Tag = _groupViewHolder;
            }
            else
            {
                // The as cast yields null if Tag holds something else, and the check below then
                // returns the row unbound.
                _groupViewHolder = view.Tag as GroupViewHolder;
            }

            // This is null for an empty list or an out-of-range position, and the row is then
            // returned without data.
            ChannelDataWithListOfUnitaryControllersViewModel channelData = Data.Count > 0 && Data.Count > groupPosition ? Data[groupPosition] : null;
            // Holds the previous group's controller id, or -1 for group 0, so group 0 shows its
            // plant row unless its id is -1. Example: groups with ids 5, 5, 7 show the plant row
            // at positions 0 and 2 and a separator at position 1.
            int previousControllerId = Data.Count > 0 && Data.Count >= groupPosition && groupPosition > 0 ? Data[groupPosition - 1].ChannelCoreModel.ControllerId : -1;
            if (channelData == null || _groupViewHolder == null)
            {
                return view;
            }

            ControllerViewModel plantControllerViewModel = channelData.PlantControllerViewModel;
            // The label is the channel name followed by its unitary controller count, for example
            // "Name (3)".
            string channelName = string.Format("{0} ({1})", channelData.ChannelCoreModel.ChannelName, channelData.UnitaryControllerList.Count);
            _groupViewHolder.ChannelName.Text = channelName;

            // Show the plant controller only for the first channel of each controller
            if (channelData.ChannelCoreModel.ControllerId != previousControllerId)
            {
                SetPlantControllerLayoutToVisible(_groupViewHolder);
            }
            else
            {
                SetPlantControllerLayoutToInvisible(_groupViewHolder);
            }

            // The arrow follows the isExpanded value supplied by the list view. This rebind
            // therefore replaces any image ChannelClickListener set before calling
            // NotifyDataSetChanged.
            SetExpansionArrowImage(isExpanded, _groupViewHolder, _networkFragment, groupPosition);
            SetDiscoveryAndThreeDotsVisibility(_groupViewHolder);

            // Controller name, instance number, progress and status icons are written only when
            // the channel has a plant controller view model.
            if (plantControllerViewModel != null)
            {
                SetPointCheckoutPercentage(plantControllerViewModel, _groupViewHolder);
                _groupViewHolder.ControllerName.Text = plantControllerViewModel.ControllerName;
                _groupViewHolder.DeviceInstance.Text = plantControllerViewModel.InstanceNumber.ToString();
                SetInstallationCompletedStatus(plantControllerViewModel, _groupViewHolder);
                SetUnmappedStatus(plantControllerViewModel, _groupViewHolder);
                SetOnlineStatus(plantControllerViewModel, _groupViewHolder);
            }

            // Channel discovery is offered only for channels that have unitary controllers. This
            // overrides the Visible set by SetDiscoveryAndThreeDotsVisibility a few lines above.
            if (Data[groupPosition].UnitaryControllerList.Any())
            {
                _groupViewHolder.ChannelDiscoverIcon.SetOnClickListener(new ChannelDiscoverIconOnClickListener(_networkFragment, channelData));
                _groupViewHolder.ChannelDiscoverIcon.Visibility = ViewStates.Visible;
            }
            else
            {
                _groupViewHolder.ChannelDiscoverIcon.Visibility = ViewStates.Gone;
            }

            // Listeners are created anew on every bind because a recycled row now shows a
            // different channel. Each listener captures the current view models and position.
            _groupViewHolder.PlantDiscoverIcon.SetOnClickListener(new PlantDiscoverIconOnClickListener(_networkFragment, plantControllerViewModel, true));
            _groupViewHolder.PlantControllerLayout.SetOnClickListener(new PlantControllerClickListener(_networkFragment, plantControllerViewModel));
            _groupViewHolder.ChannelName.SetOnClickListener(new ChannelClickListener(_networkFragment, this, groupPosition));
            _groupViewHolder.ThreeDotsMenuLayout.SetOnClickListener(new PlantControllerMenuClickListener(_networkFragment, plantControllerViewModel));
            return view;
        }

        /// <summary>
        /// Creates the view for a unitary controller
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // Same holder pattern as GetGroupView, using the unitary controller layout and its own
            // view ids.
            View view = convertView;
            ChildViewHolder holder;
            if (view == null)
            {
                holder = new ChildViewHolder();
                view = _context.LayoutInflater.Inflate(Resource.Layout.UnitaryControllerListItem, null);
                holder.ControllerName = view.FindViewById<TextView>(Resource.Id.unitaryControllerNameTextView);
                holder.DeviceInstance = view.FindViewById<TextView>(Resource.Id.unitaryDeviceInstanceTextView);
                holder.ControllerOnlineStatus = view.FindViewById<ImageView>(Resource.Id.onlineStatusImageView);
                holder.ThreeDotsMenuLayout = view.FindViewById<RelativeLayout>(Resource.Id.unitaryThreeDotsMenuLayout);
                holder.UnmappedText = view.FindViewById<TextView>(Resource.Id.unmappedTextView);
                holder.Separator = view.FindViewById<View>(Resource.Id.unitarySeparator);
                holder.UnitaryControllerLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.unitaryControllerLinearLayout);
                holder.InstallationCompletionStatus = view.FindViewById<ImageView>(Resource.Id.installationCompletionStatusImageView);
                holder.PointCheckoutPercentageValue = view.FindViewById<TextView>(Resource.Id.unitaryPointCheckoutPercentageTextView);
                holder.PointCheckoutProgressValue = view.FindViewById<ProgressBar>(Resource.Id.unitaryPointCheckoutProgressBar);
                holder.PointCheckoutPercentageLayout = view.FindViewById<LinearLayout>(Resource.Id.unitaryPointCheckoutPercentageLayout);
                holder.WiringCheckoutPercentageLayout = view.FindViewById<LinearLayout>(Resource.Id.unitaryWiringCheckoutPercentageLayout);
                holder.WiringCheckoutProgressValue = view.FindViewById<ProgressBar>(Resource.Id.unitaryWiringCheckoutProgressBar);
                holder.WiringCheckoutPercentageValue = view.FindViewById<TextView>(Resource.Id.unitaryWiringCheckoutPercentageTextView);
                holder.FunctionalCheckoutPercentageLayout = view.FindViewById<LinearLayout>(Resource.Id.unitaryFunctionalCheckoutPercentageLayout);
                holder.FunctionalCheckoutPercentageValue = view.FindViewById<TextView>(Resource.Id.unitaryFunctionalCheckoutPercentageTextView);
                holder.FunctionalCheckoutProgressValue = view.FindViewById<ProgressBar>(Resource.Id.unitaryFunctionalCheckoutProgressBar);
                // Fonts are set only at inflation, and recycled rows keep them.
                holder.ControllerName.Typeface = _typeMedium;
                holder.DeviceInstance.Typeface = _typeBook;
                holder.ControllerDiscoverIcon = view.FindViewById<ImageView>(Resource.Id.controllerDiscoverIcon);
                view.Tag = holder;
            }
            else
            {
                holder = view.Tag as ChildViewHolder;
            }

            // A missing list, an out-of-range index, a null controller or a missing holder returns
            // the row as it is, without binding.
            if (groupPosition >= Data.Count
                || Data[groupPosition].UnitaryControllerList == null
                || childPosition >= Data[groupPosition].UnitaryControllerList.Count
                || Data[groupPosition].UnitaryControllerList[childPosition] == null
                || holder == null)
            {
                return view;
            }

            ControllerViewModel unitaryControllerViewModel = Data[groupPosition].UnitaryControllerList[childPosition];

            // Only children that are not last in their group show their bottom separator.
            if (isLastChild)
            {
                holder.Separator.Visibility = ViewStates.Gone;
            }
            else
            {
                holder.Separator.Visibility = ViewStates.Visible;
            }

            // Sets the menu and discovery visibility first; the remaining helpers each write
            // separate views of the holder.
            SetDiscoveryAndThreeDotsVisibility(holder);
            SetPointCheckoutPercentage(unitaryControllerViewModel, holder);
            holder.ControllerName.Text = unitaryControllerViewModel.ControllerName;
            holder.DeviceInstance.Text = unitaryControllerViewModel.InstanceNumber.ToString();
            SetOnlineStatus(unitaryControllerViewModel, holder);
            SetInstallationCompletedStatus(unitaryControllerViewModel, holder);
            SetUnmappedStatus(unitaryControllerViewModel, holder);

            // Passing false marks this as a unitary controller when the fragment runs discovery.
            holder.ControllerDiscoverIcon.SetOnClickListener(new PlantDiscoverIconOnClickListener(_networkFragment, unitaryControllerViewModel, false));
            holder.ThreeDotsMenuLayout.SetOnClickListener(new UnitaryControllerMenuClickListener(_networkFragment, unitaryControllerViewModel));
            holder.UnitaryControllerLinearLayout.SetOnClickListener(new UnitaryControllerClickListener(_networkFragment, unitaryControllerViewModel));
            return view;
        }

        #region GroupViewHolder to hold controls of single Plant Controller

        /// <summary>
        /// Adds channel-level views, the plant row, arrow, separator and discovery icons, to the
        /// controller fields shared with child rows.
        /// </summary>
        private class GroupViewHolder : BaseHolder
        {
            public RelativeLayout PlantControllerLayout { get; set; }
            public ImageView ExpansionArrow { get; set; }
            public TextView ChannelName { get; set; }
            public View ChannelTopSeparator { get; set; }
            public ImageView PlantDiscoverIcon { get; set; }
            public ImageView ChannelDiscoverIcon { get; set; }

        }
        #endregion

        #region ChildViewHolder to hold controls of single Unitary Controller

        /// <summary>
        /// Adds the clickable row layout, the bottom separator and the controller discovery icon to
        /// the shared fields.
        /// </summary>
        private class ChildViewHolder : BaseHolder
        {
            public LinearLayout UnitaryControllerLinearLayout { get; set; }
            public View Separator { get; set; }
            public ImageView ControllerDiscoverIcon { get; set; }
        }
        #endregion

        #region BaseHolder has controls common for both Group (Plant Controller) and Child (Unitary Controller) View Holders

        /// <summary>
        /// Derives from Java.Lang.Object so instances can be stored in View.Tag. It holds the
        /// controls that the status and percentage helpers write for either row kind.
        /// </summary>
        private class BaseHolder : Java.Lang.Object
        {
            public TextView ControllerName { get; set; }
            public TextView DeviceInstance { get; set; }
            public TextView UnmappedText { get; set; }
            public ImageView ControllerOnlineStatus { get; set; }
            public ImageView InstallationCompletionStatus { get; set; }
            public RelativeLayout ThreeDotsMenuLayout { get; set; }
            public TextView PointCheckoutPercentageValue { get; set; }
            public TextView WiringCheckoutPercentageValue { get; set; }
            public TextView FunctionalCheckoutPercentageValue { get; set; }
            public LinearLayout PointCheckoutPercentageLayout { get; set; }
            public LinearLayout WiringCheckoutPercentageLayout { get; set; }
            public LinearLayout FunctionalCheckoutPercentageLayout { get; set; }
            public ProgressBar PointCheckoutProgressValue { get; set; }
            public ProgressBar WiringCheckoutProgressValue { get; set; }
            public ProgressBar FunctionalCheckoutProgressValue { get; set; }
        }
        #endregion

       

        #region Event handlers for list expansion, collapse, 3 dots Overflow menu

        /// <summary>
        /// Handles the click event for expand/collapse icon to expand and collapse the Controller
        /// </summary>
        private class ChannelClickListener : Java.Lang.Object, View.IOnClickListener
        {
            /// <summary>
            /// The fragment supplies the expandable list view whose groups this listener toggles.
            /// </summary>
            private readonly NetworkFragment _networkFragment;
            private readonly NetworkAdapter _networkAdapter;
            private readonly int _groupPosition;

            public ChannelClickListener(NetworkFragment networkFragment, NetworkAdapter networkAdapter, int groupPosition)
            {
                _networkFragment = networkFragment;
                _networkAdapter = networkAdapter;
                _groupPosition = groupPosition;
            }

            /// <summary>
            /// Toggles the group: if it is expanded, the arrow turns gray and the group collapses;
            /// otherwise the arrow turns green and the group expands. The arrow changed is on the
            /// adapter's most recently bound group holder. If that holder or its arrow is null,
            /// nothing is toggled. NotifyDataSetChanged then rebinds the rows, and GetGroupView
            /// redraws each arrow from its group's real state.
            /// </summary>
            public void OnClick(View view)
            {
                ((HomeActivity) _networkFragment.Activity).HideKeyboard();

                // To overcome null reference exception.
                if (_networkFragment.NetworkViewExpandableListView == null)
                {
                    // Returns before touching the list if the fragment has no list view.
                    return;
                }
                if (_networkFragment.NetworkViewExpandableListView.IsGroupExpanded(_groupPosition) && _networkAdapter._groupViewHolder != null && _networkAdapter._groupViewHolder.ExpansionArrow != null)
                {
                    // If Group is Expanded , show Collapse down arrow.
                    _networkAdapter._groupViewHolder.ExpansionArrow.SetBackgroundResource(Resource.Drawable.GrayExpansionArrow);
                    _networkFragment.NetworkViewExpandableListView.CollapseGroup(_groupPosition);
                }
                else if (_networkAdapter._groupViewHolder != null && _networkAdapter._groupViewHolder.ExpansionArrow != null)
                {
                    // If Group is not Expanded , show Expand down arrow.
                    _networkAdapter._groupViewHolder.ExpansionArrow.SetBackgroundResource(Resource.Drawable.GreenExpansionArrow);
                    _networkFragment.NetworkViewExpandableListView.ExpandGroup(_groupPosition);
                }
                _networkAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Handles the discover icon clicked of a plant controller(channel)
        /// </summary>
        private class PlantDiscoverIconOnClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly ControllerViewModel _controllerViewModel;
            private readonly NetworkFragment _networkFragment;
            /// <summary>
            /// True for plant controllers from group rows, false for unitary controllers from child
            /// rows. The flag is passed on to DiscoverController.
            /// </summary>
            private readonly bool _isPlant;


            public PlantDiscoverIconOnClickListener(NetworkFragment networkFragment, ControllerViewModel controllerViewModel, bool isPlant=true)
            {
                _controllerViewModel = controllerViewModel;
                _networkFragment = networkFragment;
                _isPlant = isPlant;
              
            }

            public void OnClick(View view)
            {
                _networkFragment.DiscoverController(_controllerViewModel,_isPlant);
            }
        }


        /// <summary>
        /// Starts discovery for a whole channel. GetGroupView attaches it only to channels that
        /// have unitary controllers.
        /// </summary>
        private class ChannelDiscoverIconOnClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly ChannelDataWithListOfUnitaryControllersViewModel _channelDataViewModel;
            private readonly NetworkFragment _networkFragment;

            public ChannelDiscoverIconOnClickListener(NetworkFragment networkFragment, ChannelDataWithListOfUnitaryControllersViewModel channelDataViewModel)
            {
                _channelDataViewModel = channelDataViewModel;
                _networkFragment = networkFragment;

            }

            public void OnClick(View view)
            {
                _networkFragment.DiscoverChannel(_channelDataViewModel);
            }
        }

        /// <summary>
        /// Handles the three dots overflow menu clicked of a plant controller
        /// </summary>
        private class PlantControllerMenuClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly ControllerViewModel _controllerViewModel;
            private readonly NetworkFragment _networkFragment;

            public PlantControllerMenuClickListener(NetworkFragment networkFragment, ControllerViewModel controllerViewModel)
            {
                _controllerViewModel = controllerViewModel;
                _networkFragment = networkFragment;
            }

            /// <summary>
            /// Passes the clicked view together with the plant controller to the fragment's shared
            /// menu handler.
            /// </summary>
            public void OnClick(View view)
            {
                _networkFragment.HandleMenuClick(view, _controllerViewModel);
            }
        }

        /// <summary>
        /// Handles the three dots overflow menu clicked of a unitary controller
        /// </summary>
        private class UnitaryControllerMenuClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly NetworkFragment _networkFragment;
            private readonly ControllerViewModel _controllerViewModel;

            public UnitaryControllerMenuClickListener(NetworkFragment networkFragment, ControllerViewModel controllerViewModel)
            {
                _networkFragment = networkFragment;
                _controllerViewModel = controllerViewModel;
            }

            /// <summary>
            /// Unlike the plant menu listener, hides the keyboard before forwarding to the same
            /// HandleMenuClick.
            /// </summary>
            public void OnClick(View view)
            {
                ((HomeActivity)_networkFragment.Activity).HideKeyboard();
                _networkFragment.HandleMenuClick(view, _controllerViewModel);
            }
        }

        /// <summary>
        /// Handles the Plant controller(channel) layout clicked
        /// </summary>
        private class PlantControllerClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly NetworkFragment _networkFragment;
            private readonly ControllerViewModel _controllerViewModel;

            public PlantControllerClickListener(NetworkFragment networkFragment, ControllerViewModel controllerViewModel)
            {
                _networkFragment = networkFragment;
                _controllerViewModel = controllerViewModel;
            }

            public void OnClick(View view)
            {
                ((HomeActivity)_networkFragment.Activity).HideKeyboard();
                // Acts only when the click came from the plant controller layout and a view model
                // was captured, since a channel can lack a plant controller.
                if (view.Id == Resource.Id.plantControllerLayout && _controllerViewModel != null)
                {
                    _networkFragment.HandleControllerClick(_controllerViewModel);
                }
            }
        }


        /// <summary>
        /// Handles the Unitary controller layout clicked
        /// </summary>
        private class UnitaryControllerClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly NetworkFragment _networkFragment;
            private readonly ControllerViewModel _controllerViewModel;

            public UnitaryControllerClickListener(NetworkFragment networkFragment, ControllerViewModel controllerViewModel)
            {
                _networkFragment = networkFragment;
                _controllerViewModel = controllerViewModel;
            }

            public void OnClick(View view)
            {
                ((HomeActivity)_networkFragment.Activity).HideKeyboard();
                // Accepts either the unitary layout id or the unitaryImageView id; GetChildView
                // attaches this listener to the layout.
                if (view.Id == Resource.Id.unitaryControllerLinearLayout || view.Id == Resource.Id.unitaryImageView)
                {
                    _networkFragment.HandleControllerClick(_controllerViewModel);
                }
            }
        }
        #endregion
        /// <summary>
        /// Declared in the order Wiring, Point, Functional, so default(CheckoutMode) is Wiring even
        /// though the constructor defaults to Point.
        /// </summary>
        public enum CheckoutMode
        {
            Wiring,
            Point,
            Functional
        }
    }
}
