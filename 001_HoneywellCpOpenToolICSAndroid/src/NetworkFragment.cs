/*
 * Shows the open project's network of channels and controllers in an expandable list, and lets the
 * user filter and search it, run BACnet discovery, open per-controller screens and change the
 * stored BACnet port. All data comes from a shared network presenter: OnCreate registers for a
 * subscriber id, every later presenter call and the adapter use that id, UpdateData attaches the
 * refresh and online-status handlers, OnPause detaches them and destroying the view unregisters
 * the id. Filter state lives in a ControllerFiltersPresenter; the same object is handed to the
 * filter screen through the application object, and UpdateData reads its filter again on resume.
 * The controller id chosen when navigating away is kept so that the next UpdateData reloads that
 * controller's data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Views;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Dialogs;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.Presenters.Filters;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;


namespace Honeywell.CpOpen.Tool.ICS.Android
{
	public class NetworkFragment : BaseFragment
	{
		#region Constants

		/// <summary>
		/// Key under which the fragment arguments carry the checkout mode as an int; OnCreate falls
		/// back to Point when the key is absent.
		/// </summary>
		public static string CHECKOUT_MODE_KEY = "CheckoutMode";
		private const string BACNET_PORT = "BACNET_PORT";
		private const string OK = "OK";
		private const string CANCEL = "Cancel";
		/// <summary>
		/// Text for the filtered-results bar; a count of 12 gives "12 results".
		/// </summary>
		private const string FILTERED_COUNT_FORMAT = "{0} results";
		#endregion

		#region Private Members

		private Activity _context;
		private LauncherApp _launcherApp;
		private RelativeLayout _filterResultRL;
		private View _networkFragmentView;
		private AlertDialog _bacnetPortDialog;
		private Button _dialogPositiveButton;
		private Button _dialogNegativeButton;
		private Button _cancelFilterButton;
		private TextView _filteredControllersTextView;
		private EditText _editTextBacnetPort;
		private IMenuItem _filterMenuItem;
		private NetworkAdapter.CheckoutMode _checkoutMode;
		private INetworkFragmentListener networkCallback;
		private ISharedNetworkPresenter _networkPresenter;
		private IOpenProjectManager _openProjectManager;
		private IUserPreferences _userPreferences;
		private Guid _fragmentId;
		private ControllerFiltersPresenter _filterPresenter;
		/// <summary>
		/// Filter given to the presenter. UpdateData replaces it with the filter presenter's filter
		/// but carries the current search string over.
		/// </summary>
		private MultiselectNetworkFilter _filter = new MultiselectNetworkFilter();
		/// <summary>
		/// Controller id recorded when navigating to a controller screen; 0 means none, and
		/// UpdateSelectedController resets it to 0 after one reload attempt.
		/// </summary>
		private int _selectedControllerId;
		private NavigationDrawerFragment _navigationDrawerFragment;
		/// <summary>
		/// Cached presenter data for GetNetworkData; null forces the next call to fetch it again.
		/// </summary>
		private List<ChannelDataWithListOfUnitaryControllersViewModel> _networkData;
		/// <summary>
		/// Set only by point-mode navigation and read by ResetLastSelectedController.
		/// </summary>
		private ControllerViewModel _selectedControllerViewModel;
        private string _bacnetPortNumber;
        /// <summary>
        /// Project id at the time the adapter was last built.
        /// </summary>
        private int _currentProjectId;
        private IAsynchronousBacnetRequestSender _asynchronousBacnetRequestSender;
		private DiscoverySnackbar _discoverySnackbar;
		public ExpandableListView NetworkViewExpandableListView;
		public NetworkAdapter NetworkAdapter;
		#endregion

		#region Properties
		public DiscoverySnackbar Snackbar
		{
			// Created lazily on first use. The host activity must be a HomeActivity, since the
			// as-cast gives null otherwise and reading its layout would throw.
			get { return _discoverySnackbar ?? (_discoverySnackbar = new DiscoverySnackbar(Activity, (_context as HomeActivity)._rootCoordinatorLayout, 10000)); }
		}
		public int SelectedControllerId { get; set; }
		public int FilteredControllersCount { get; set; }
		/// <summary>
		/// False until UpdateFilters has created the filter presenter.
		/// </summary>
		public bool IsFilterActivated
		{
			get { return _filterPresenter != null && _filterPresenter.IsActivated; }
		}
		/// <summary>
		/// Starts true so the first OnActivityCreated or OnResume builds the filter presenter;
		/// UpdateFilters clears it, so later resumes keep the user's filter.
		/// </summary>
		public bool ShouldUpdateFilters { get; set; } = true;
		#endregion

		#region Overridden Methods

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			Logger.Debug("ActivityLifeCycleMethod", () => "NetworkFragment : OnCreate at " + TimeProvider.GetCurrentTime());
			if (Arguments != null && Arguments.ContainsKey(CHECKOUT_MODE_KEY))
			{
				_checkoutMode = (NetworkAdapter.CheckoutMode)Arguments.GetInt(CHECKOUT_MODE_KEY);
			}
			else
			{
				_checkoutMode = NetworkAdapter.CheckoutMode.Point;
			}
			HasOptionsMenu = true;
			_launcherApp = (LauncherApp)Application.Context;
			_context = Activity;
			_openProjectManager = InversionOfControlWrapper.GetInstance().Create<IOpenProjectManager>();
			_userPreferences = InversionOfControlWrapper.GetInstance().Create<IUserPreferences>();
			_networkPresenter = InversionOfControlWrapper.GetInstance().Create<ISharedNetworkPresenter>();
			_asynchronousBacnetRequestSender = InversionOfControlWrapper.GetInstance().Create<IAsynchronousBacnetRequestSender>();
			// The id returned here identifies this fragment in every later presenter call.
			_fragmentId = _networkPresenter.Register();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_networkFragmentView = inflater.Inflate(Resource.Layout.fragment_network_layout, container, false);
			NetworkViewExpandableListView = _networkFragmentView.FindViewById<ExpandableListView>(Resource.Id.networkViewExpandableListView);
            _navigationDrawerFragment = (NavigationDrawerFragment)Activity.SupportFragmentManager.FindFragmentById(Resource.Id.navigation_drawer);
			_filterResultRL = _networkFragmentView.FindViewById<RelativeLayout>(Resource.Id.filteredResultsRL);
			_filteredControllersTextView = _networkFragmentView.FindViewById<TextView>(Resource.Id.filteredControllersTextView);
			_cancelFilterButton = _networkFragmentView.FindViewById<Button>(Resource.Id.cancelFilterButton);
			// Hides the snackbar only if one already exists; it reads the field so that a tap
			// never creates one.
			_networkFragmentView.Click += (b, c) =>
			{
				if (_discoverySnackbar != null)
				{
					_discoverySnackbar.Hide();
				}
			};
			// Resetting the filter alone changes nothing on screen; UpdateData applies the empty
			// filter, hides the results bar and sets the menu icon back.
			_cancelFilterButton.Click += (s, e) =>
										  {
											  _filterPresenter.ResetFilter();
											  UpdateData();
										  };
			return _networkFragmentView;
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
			if (ShouldUpdateFilters)
			{
				UpdateFilters();
			}
			// DisposeViewAndObjects clears the presenter and unregisters the id when the view is
			// destroyed, so a fragment whose view is created again needs a new presenter and a new
			// id.
			if (_networkPresenter == null)
			{
				_networkPresenter = InversionOfControlWrapper.GetInstance().Create<ISharedNetworkPresenter>();
			}
			if (!_networkPresenter.IsSubscriberExist(_fragmentId))
			{
				_fragmentId = _networkPresenter.Register();
			}
			// The adapter is rebuilt on every activity creation so it holds the current subscriber
			// id.
			NetworkAdapter = new NetworkAdapter(Activity, this, _fragmentId, _checkoutMode);
			NetworkViewExpandableListView.SetAdapter(NetworkAdapter);
            _currentProjectId = _launcherApp.ProjectId;
		}

		public override void OnResume()
		{
			base.OnResume();
			// Drops the filter presenter that NavigateToFilters handed to the filter screen once
			// this screen is back in front.
			_launcherApp.ControllerFiltersSwap = null;
			// Paired with the unsubscribe in OnPause, so Wi-Fi changes refresh the network only
			// while the fragment is resumed.
			_launcherApp.WifiStatusReporter.WifiConnectedStatusChanged += OnWifiStatusChanged;
			if (ShouldUpdateFilters)
			{
				UpdateFilters();
			}
			// Applies any filter change made on the filter screen and reattaches the handlers that
			// OnPause removed.
			UpdateData();
		}

		public override void OnPause()
		{
			base.OnPause();
			_launcherApp.WifiStatusReporter.WifiConnectedStatusChanged -= OnWifiStatusChanged;
			// Stops presenter events from reaching this fragment while it is paused; UpdateData
			// sets them again.
			_networkPresenter.ResetEventHandler(_fragmentId);
			if (_discoverySnackbar != null)
			{
				_discoverySnackbar.Hide();
			}
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			DisposeViewAndObjects();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			Logger.Debug("ActivityLifeCycleMethod", () => "NetworkFragment : OnDestroy at " + TimeProvider.GetCurrentTime());
		}

		public override void OnAttach(Context context)
		{
			// The callback is set only when the host implements the listener; otherwise it stays
			// null and the import and hide-keyboard requests are skipped through the
			// null-conditional calls.
			if (context is INetworkFragmentListener)
			{
				networkCallback = (INetworkFragmentListener)context;
			}
			base.OnAttach(context);
		}

		public override void OnDetach()
		{
			networkCallback = null;
			base.OnDetach();
		}

		#endregion

		/// <summary>
		/// Changes only the search text of the current filter and lets the presenter apply the
		/// whole filter again.
		/// </summary>
		public void SetSearchString(string searchStr)
		{
			_filter.SearchString = searchStr;
			_networkPresenter.SetFilter(_filter, _fragmentId);
		}

		public void ResetLastSelectedController()
		{
            if (_selectedControllerViewModel != null)
			{
                // The start and end of the range are the same instance number, so only that one
                // controller's online status is reset.
                _networkPresenter.ResetRangeOnlineStatus((uint)_selectedControllerViewModel.InstanceNumber, (uint)_selectedControllerViewModel.InstanceNumber);
				RefreshUiHandler(this, null);
			}
		}

		/// <summary>
		/// Each checkout mode opens its own screen. Only Point mode also updates the public
		/// SelectedControllerId, and mode values outside these three do nothing.
		/// </summary>
		public void HandleControllerClick(ControllerViewModel controllerViewModel)
		{
			switch (_checkoutMode)
			{
				case NetworkAdapter.CheckoutMode.Functional:
					NavigateToPlantActivity(controllerViewModel);
					break;
				case NetworkAdapter.CheckoutMode.Point:
                    SelectedControllerId = controllerViewModel.ControllerId;
					NavigateToViewPointActivity(controllerViewModel);
					break;
				case NetworkAdapter.CheckoutMode.Wiring:
					NavigateToInstallChecklistActivity(controllerViewModel);
					break;
			}
		}

		#region Helper Methods
		/// <summary>
		/// Requires the filter presenter to exist, which means UpdateFilters has run. The results
		/// text shows whatever FilteredControllersCount was last set to from outside.
		/// </summary>
		private void UpdateData()
		{
			var searchString = _filter.SearchString;
			// The filter presenter's filter replaces the local one, so the search string saved
			// above is written back to keep the user's search.
			_filter = _filterPresenter.GetNetworkFilter();
			_filter.SearchString = searchString;
			// The handlers are set again on every update because OnPause reset them.
			_networkPresenter.SetEventHanders(_fragmentId, RefreshUiHandler, OnControllerOnlineStatusReceived);
			_networkPresenter.SetFilter(_filter, _fragmentId);
			UpdateSelectedController();
			if (NetworkAdapter != null)
			{
				NetworkAdapter.NotifyDataSetChanged();
			}
			_filteredControllersTextView.Text = string.Format(FILTERED_COUNT_FORMAT, FilteredControllersCount);
			_filterResultRL.Visibility = _filterPresenter.IsActivated ? ViewStates.Visible : ViewStates.Gone;
			UpdateMenuIcon();
		}

		/// <summary>
		/// Another project was opened: the filters, the search's list and the cached network are
		/// built again from it, as when the screen is created.
		/// </summary>
		public void ReloadProject()
		{
			// A new filter presenter discards any filter set for the previous project.
			UpdateFilters();
			// Clearing the cache makes the next GetNetworkData fetch the new project's channels.
			_networkData = null;
			NetworkAdapter = new NetworkAdapter(Activity, this, _fragmentId, _checkoutMode);
			NetworkViewExpandableListView.SetAdapter(NetworkAdapter);
			_currentProjectId = _launcherApp.ProjectId;
			UpdateData();
		}

		/// <summary>
		/// Replaces any active filter with a fresh presenter and stops OnActivityCreated and
		/// OnResume from doing this again.
		/// </summary>
		private void UpdateFilters()
		{
			_filterPresenter = new ControllerFiltersPresenter();
			ShouldUpdateFilters = false;
		}

		/// <summary>
		/// Runs once per navigation: the finally block clears the id even when the reload throws,
		/// so a failed reload is not retried on the next resume.
		/// </summary>
		private void UpdateSelectedController()
		{
			if (_selectedControllerId == 0)
			{
				return;
			}
			try
			{
				_networkPresenter.ReloadControllerData(_selectedControllerId);
			}
			catch (BaseException ex)
			{
				Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
				DisplayExceptionMessage(ex.UserMessage);
			}
			finally
			{
				_selectedControllerId = 0;
			}
		}
        
		/// <summary>
		/// Collects the unitary controllers of every channel, then each channel's plant controller.
		/// Distinct drops repeated plant controllers, as judged by the type's equality, so two
		/// channels that share one plant controller and hold 3 and 2 unitary controllers give 6
		/// entries.
		/// </summary>
		private List<ControllerViewModel> GetListOfAllControllerViewModels()
		{
			var listOfControllerViewModels = new List<ControllerViewModel>();
			GetNetworkData().ForEach(x =>
			{
				listOfControllerViewModels.AddRange(x.UnitaryControllerList);
			});
			var listOfPlantControllerViewModels = GetNetworkData().Select(y => y.PlantControllerViewModel).Distinct().ToList();
			listOfControllerViewModels.AddRange(listOfPlantControllerViewModels);
			return listOfControllerViewModels;
		}

		/// <summary>
		/// Returns the cached list unless forceLoad is true or nothing is cached yet.
		/// </summary>
		private List<ChannelDataWithListOfUnitaryControllersViewModel> GetNetworkData(bool forceLoad = false)
		{
			if (forceLoad || _networkData == null)
			{
				_networkData = _networkPresenter.GetData(_fragmentId);
			}
			return _networkData;
		}

		/// <summary>
		/// The adapter is invalidated before it is released, and the subscriber id is unregistered
		/// so the presenter stops serving this fragment. An ObjectDisposedException is logged, and
		/// the steps after the one that threw are skipped.
		/// </summary>
		private void DisposeViewAndObjects()
		{
			try
			{
				_networkFragmentView?.Dispose();
				_networkFragmentView = null;
				_discoverySnackbar?.Dispose();
				_discoverySnackbar = null;
				NetworkViewExpandableListView = null;
				_navigationDrawerFragment = null;
				NetworkAdapter.NotifyDataSetInvalidated();
				NetworkAdapter = null;
				_networkPresenter.Unregister(_fragmentId);
				_networkPresenter = null;
				_filterResultRL?.Dispose();
				_filterResultRL = null;
				_cancelFilterButton?.Dispose();
				_cancelFilterButton = null;
				_filteredControllersTextView?.Dispose();
				_filteredControllersTextView = null;
				_filterMenuItem?.Dispose();
				_filterMenuItem = null;
			}
			catch (ObjectDisposedException ex)
			{
				Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
			}
		}

		/// <summary>
		/// Shows nothing when the fragment is detached or the message is empty.
		/// </summary>
		public void DisplayExceptionMessage(string userMessage)
		{
			if (Activity != null && !string.IsNullOrEmpty(userMessage))
			{
				DialogHelper.DisplayMessage(Activity, Activity.Title, userMessage, null, OK);
			}
		}

		private void ShowDiscoverySnackbar(DiscoverySnackbar.Duration duration = DiscoverySnackbar.Duration.SnackBackDefaultDuration)
		{
			try
			{
				// Posted through UITaskExecutor so callers off the UI thread can show the
				// snackbar; any failure is only logged.
				UITaskExecutor.Execute(() => { Snackbar.Show(duration); });
			}
			catch (Exception ex)
			{
				Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
			}
		}
		#endregion

		#region Discovery

		/// <summary>
		/// Being async void, the method returns to the menu handler at the first await, and
		/// BaseExceptions are reported from here. Nothing happens when the project has no
		/// controllers.
		/// </summary>
		private async void DiscoverAllControllers()
		{
			try
			{
				if (GetListOfAllControllerViewModels().Count == 0)
				{
					return;
				}
				AnalyticsManager.TagEvent("Discover All");
				using (var wifiMgr = (WifiManager)Activity.GetSystemService(Context.WifiService))
				{
					await Task.Delay(2000);
					// After the two-second wait the fragment may be detached, or its view may be
					// destroyed, which clears the presenter, so both are checked again.
					if (Activity == null || _networkPresenter == null)
					{
						return;
					}
					var ipAddress = NetworkDetailsHelper.GetIpAddress(wifiMgr);
					var subnetMask = NetworkDetailsHelper.GetSubnetMask(wifiMgr);
					// The BACnet port comes from the default shared preferences through the
					// helper, not from the user-preferences store.
					var bacnetPortNumber = NetworkDetailsHelper.GetBacnetPortNumber(global::Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Activity.ApplicationContext));
					// An address of 0 means Wi-Fi reported no IP address, so the user gets a toast
					// and no discovery runs.
					if (ipAddress == 0)
					{
                        Toast.MakeText(Context, Resources.GetString(Resource.String.cannot_find_ip_address), ToastLength.Long).Show();
                        return;
					}
					ShowDiscoverySnackbar();
					// The presenter reconnects with the current address, mask and port before it
					// discovers.
					_networkPresenter.Reconnect(ipAddress, subnetMask, bacnetPortNumber);
					_networkPresenter.Discover();
				}
			}
			catch (BaseException ex)
			{
				Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
				DisplayExceptionMessage(ex.UserMessage);
			}
		}
         
		/// <summary>
		/// Reads fresh presenter data rather than the cache. It scans the instance range from the
		/// lowest to the highest unitary instance in the channel, so instances 5, 9 and 12 give
		/// DiscoverRange(5, 12), which also covers instances between them. A channel with no
		/// unitary controllers triggers nothing.
		/// </summary>
		public void DiscoverChannel(ChannelDataWithListOfUnitaryControllersViewModel channelModel)
		{
			var channels = _networkPresenter.GetData(_fragmentId)
				.Where(c => c.ChannelCoreModel.Id == channelModel.ChannelCoreModel.Id)
				.SelectMany(c => c.UnitaryControllerList)
				.Select(c => (uint)c.InstanceNumber)
				.ToList();
			if (channels.Any())
			{
				AnalyticsManager.TagEvent("Discover Channel");
				ShowDiscoverySnackbar();
				using ((WifiManager)Activity.GetSystemService(Context.WifiService))
				{
					_networkPresenter.DiscoverRange(channels.Min(), channels.Max());
				}
			}
		}

		/// <summary>
		/// With plant true the model's own instance number is used. Otherwise the instance is read
		/// from the first channel in the presenter's data that lists this controller id, and First
		/// throws InvalidOperationException if no channel has it.
		/// </summary>
		public void DiscoverController(ControllerViewModel controllerModel, bool plant = true)
		{
			uint discoverInstance = 0;
            if (plant)
            {
                discoverInstance = (uint)controllerModel.InstanceNumber;
            }
            else
            {
                discoverInstance = (uint)_networkPresenter.GetData(_fragmentId).First(c => c.UnitaryControllerList.Select(uc => uc.ControllerId).Contains(controllerModel.ControllerId)).UnitaryControllerList.First(uc => uc.ControllerId == controllerModel.ControllerId).InstanceNumber;
            }
            AnalyticsManager.TagEvent("Discover Controller");
			ShowDiscoverySnackbar();
			using ((WifiManager)Activity.GetSystemService(Context.WifiService))
			{
                _networkPresenter.DiscoverId(discoverInstance);
			}
		}
		#endregion

		/// <summary>
		/// The event value is a BACnet device instance. The first view model with that instance
		/// number is marked online on the UI thread, and it counts toward the snackbar's device
		/// total only if a snackbar was already created.
		/// </summary>
		private void OnControllerOnlineStatusReceived(object sender, EventArgs<int> e)
		{
			try
			{
				var deviceInstance = e.Value;
				var listOfControllerViewModels = GetListOfAllControllerViewModels();
				var viewModel = listOfControllerViewModels.FirstOrDefault(x => x.InstanceNumber == deviceInstance);
                if (viewModel != null)
				{
					UITaskExecutor.Execute(() => 
					{
                        viewModel.IsOnline = true;
						if (_discoverySnackbar != null)
						{
                        	Snackbar.DevicesCount++;
						}
					});
				}
			}
			catch (BaseException ex)
			{
				Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
				DisplayExceptionMessage(ex.UserMessage);
			}
		}

		private void RefreshUiHandler(object sender, EventArgs e)
		{
			try
			{
				Logger.Info("Discover", () => $"Refreshing network list");
				// Posted to the UI thread because presenter events can arrive from other threads;
				// the null check covers an adapter released by DisposeViewAndObjects.
				UITaskExecutor.Execute(() => { if (NetworkAdapter != null) { NetworkAdapter.NotifyDataSetChanged(); } });
			}
			catch (BaseException ex)
			{
				Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
				UITaskExecutor.Execute(() => { DisplayExceptionMessage(ex.UserMessage); });
			}
		}

		/// <summary>
		/// After a download the controller is unmapped, the handlers are set again and the list is
		/// refreshed, even when no controller came with the event.
		/// </summary>
		void DownloadCompletedEvent(object sender, EventArgs<ControllerViewModel> e)
		{
			if (e != null && e.Value != null)
			{
				_networkPresenter.UnmapController(e.Value.ControllerId, false);
			}
			_networkPresenter.SetEventHanders(_fragmentId, RefreshUiHandler, OnControllerOnlineStatusReceived);
			RefreshUiHandler(sender, e);
		}

		public void NavigateToFilters()
		{
			if (_launcherApp == null)
			{
				return;
			}
			// Hands this filter presenter to the filter screen through the application object;
			// OnResume clears it again.
			_launcherApp.ControllerFiltersSwap = _filterPresenter;
            using (var filterTypeIntent = new Intent(Activity, typeof(FilterTypeActivity)))
            {
                Activity.StartActivity(filterTypeIntent);
            }
		}

		private void NavigateToPlantActivity(ControllerViewModel controllerViewModel)
		{
            using (var plantActivityIntent = new Intent(Activity, typeof(PlantActivity)))
			{
				plantActivityIntent.PutExtra("ControllerName", controllerViewModel.ControllerName);
				plantActivityIntent.PutExtra("ControllerId", controllerViewModel.ControllerId);
				plantActivityIntent.PutExtra("IsControllerOnline", controllerViewModel.IsOnline);
				plantActivityIntent.PutExtra("ProjectId", controllerViewModel.ProjectId);
				// Stored so UpdateData reloads this controller's data when the user returns.
				_selectedControllerId = controllerViewModel.ControllerId;
				Activity.StartActivity(plantActivityIntent);
			}
		}

		private void NavigateToViewPointActivity(ControllerViewModel controllerViewModel)
		{
            using (var viewPointIntent = new Intent(Activity, typeof(ViewPointActivity)))
            {
                viewPointIntent.PutExtra("ControllerName", controllerViewModel.ControllerName);
                viewPointIntent.PutExtra("ControllerId", controllerViewModel.ControllerId);
                viewPointIntent.PutExtra("IsOnline", controllerViewModel.IsOnline);
                // Also keeps the view model so ResetLastSelectedController can reset its online
                // status afterward.
                _selectedControllerId = controllerViewModel.ControllerId;
                _selectedControllerViewModel = controllerViewModel;
                // Started with request code 1 so a result can come back to the host activity.
                Activity.StartActivityForResult(viewPointIntent, 1);
            }
		}

		private void NavigateToInstallChecklistActivity(ControllerViewModel controllerViewModel)
		{
			using (var installListIntent = new Intent(Activity, typeof(InstallListActivity)))
			{
                installListIntent.PutExtra("controller_status", controllerViewModel.IsOnline);
                installListIntent.PutExtra("ControllerId", controllerViewModel.ControllerId);
				installListIntent.PutExtra("ControllerName", controllerViewModel.ControllerName);
				_selectedControllerId = controllerViewModel.ControllerId;
				Activity.StartActivity(installListIntent);
			}
		}

		#region Menu
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.menu_network, menu);
			// The project id is only brought up to date, and logged, when the drawer is closed and
			// the project has changed.
			if (_navigationDrawerFragment != null && !_navigationDrawerFragment.IsDrawerOpen() && _launcherApp.ProjectId != _currentProjectId) 
			{
				Logger.Debug("NetworkView", () => "NetworkFragment : OnCreateOptionsMenu" + TimeProvider.GetCurrentTime());
				_currentProjectId = _launcherApp.ProjectId;
			}

			_filterMenuItem = menu.FindItem(Resource.Id.action_filter);
			// The filter icon depends on the menu item found just above, so it is set after
			// inflation.
			UpdateMenuIcon();
			base.OnCreateOptionsMenu(menu, inflater);
		}

		private void UpdateMenuIcon()
		{
			_filterMenuItem?.SetIcon(IsFilterActivated ? Resource.Drawable.MSD_filteron_icon : Resource.Drawable.MSD_filteroff_icon);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.action_import:
					// With no open project (id 0) the import is skipped, but the item is still
					// reported as handled.
					if (_openProjectManager.GetOpenProjectId() == 0)
					{
						return true;
					}
					networkCallback?.ImportBinariesOnly();
					return true;
				case Resource.Id.action_streamline:
					// The network is refreshed before the async discovery is started.
					RefreshNetwork();
					DiscoverAllControllers();
					break;
				case Resource.Id.action_settings:
					ShowBacnetPortView();
					break;
			}
			return base.OnOptionsItemSelected(item);
		}

		public void HandleMenuClick(View view, ControllerViewModel controllerViewModel)
		{
			if (view == null)
			{
				return;
			}
			// The host hides the soft keyboard before the popup opens.
			networkCallback?.OnHideKeyboardSelected();
			PopupMenu popup = new PopupMenu(Activity, view);
			popup.Inflate(Resource.Menu.network_menu_popup);
			popup.Show();
			popup.MenuItemClick += async delegate (object sender, PopupMenu.MenuItemClickEventArgs menuItemClickEventArgs)
			{
				switch (menuItemClickEventArgs.Item.ItemId)
				{
					case Resource.Id.properties_sub_menu:
						ViewPropertiesDialog viewPropertiesDialog = new ViewPropertiesDialog(Activity);
						viewPropertiesDialog.ShowControllerProperties(controllerViewModel);
						break;
					case Resource.Id.uid_mapping_sub_menu:
						{
							UidMappingDialog uidMappingDialog = new UidMappingDialog(Activity);
							uidMappingDialog.MappingDialog(controllerViewModel);
							// When the mapping dialog closes, the list is refreshed.
							uidMappingDialog.RefereshUIOnDialogClose += RefereshUIOnDialogClose;
							break;
						}
					case Resource.Id.download_favorite_sub_menu:
						var applicationDownloadDialog = new ApplicationDownloadDialog(Activity, _currentProjectId, controllerViewModel);
						applicationDownloadDialog.RaiseDownloadCompletedEvent += DownloadCompletedEvent;
						// The dialog is shown only for a successful preparation; a failure shows
						// its reason, and a communication failure shows nothing here.
						var prepareDownloadResult = await applicationDownloadDialog.PrepareDownload();
                        switch (prepareDownloadResult.Status)
						{
							case PrepareDownloadResultStatus.CommunicationFailed:
								break;
                            case PrepareDownloadResultStatus.Failed:
                                DialogHelper.DisplayMessage(Activity, GetString(Resource.String.download_failure_title), prepareDownloadResult.FailureReason, null, OK);
								break;
                            case PrepareDownloadResultStatus.Successful:
                                applicationDownloadDialog.DownloadApplication();
								break;
						}
						break;
				}
			};
		}
        
		private void RefereshUIOnDialogClose()
		{
			RefreshUiHandler(null, null);
		}

		private void ShowBacnetPortView()
		{
			var builder = new AlertDialog.Builder(_context);
			var parsedBacnetPortNumber = _userPreferences.GetValue<int>(BACNET_PORT);
            var bacnetPortView = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
			View v = bacnetPortView.Inflate(Resource.Layout.view_bacnet_port, null, false);
			builder.SetView(v);
			// The buttons get null listeners here. Adding Click handlers after Show replaces the
			// dialog's own click handling, so the dialog stays open until a handler calls Dismiss.
			builder.SetPositiveButton(OK, (EventHandler<DialogClickEventArgs>)null);
			builder.SetNegativeButton(CANCEL, (EventHandler<DialogClickEventArgs>)null);
			_bacnetPortDialog = builder.Create();
			_bacnetPortDialog.Show();
            // GetButton returns the buttons only after Show has created them.
            _dialogPositiveButton = _bacnetPortDialog.GetButton((int)DialogButtonType.Positive);
			_dialogPositiveButton.Visibility = ViewStates.Visible;
			_editTextBacnetPort = (EditText)_bacnetPortDialog.FindViewById(Resource.Id.bacnetPortEditText);
			// The field starts with the port currently stored in user preferences.
			_editTextBacnetPort.Text = parsedBacnetPortNumber.ToString();
			_editTextBacnetPort.SetCursorVisible(true);
			_editTextBacnetPort.SetSelection(_editTextBacnetPort.Text.Length);

			_dialogNegativeButton = _bacnetPortDialog.GetButton((int)DialogButtonType.Negative);
			_dialogPositiveButton.Typeface = _dialogNegativeButton.Typeface = global::Android.Graphics.Typeface.CreateFromAsset(Activity.Assets, "fonts/HoneywellSans-Medium.otf");
            _dialogNegativeButton.SetTextColor(new global::Android.Graphics.Color(global::Android.Support.V4.Content.ContextCompat.GetColor(_context, Resource.Color.secondaryColor)));
            _dialogPositiveButton.SetTextColor(new global::Android.Graphics.Color(global::Android.Support.V4.Content.ContextCompat.GetColor(_context, Resource.Color.blueTheme)));
			_dialogPositiveButton.Click += HandlePortNumberDialogOkClick;
			_dialogNegativeButton.Click += HandlePortNumberCancelClick;
		}

		/// <summary>
		/// Empty text leaves the dialog open without a message. Text that isn't a ushort, or that
		/// equals 0, shows a toast; "70000" fails because it is above 65535. A port equal to the
		/// stored one just closes the dialog.
		/// </summary>
		private void HandlePortNumberDialogOkClick(object sender, EventArgs e)
		{
			_bacnetPortNumber = _editTextBacnetPort.Text;
            if (string.IsNullOrEmpty(_bacnetPortNumber))
            {
                return;
            }

            ushort parsedBacnetPortNumber;
            if (!ushort.TryParse(_bacnetPortNumber, out parsedBacnetPortNumber) || parsedBacnetPortNumber == 0)
            {
                Toast.MakeText(Activity, Resources.GetString(Resource.String.port_error_title), ToastLength.Long).Show();
                return;
            }
			var prevPortNumber = _userPreferences.GetValue<int>(BACNET_PORT);
			if (parsedBacnetPortNumber == prevPortNumber)
			{
				_bacnetPortDialog.Dismiss();
				return;
			}
            
			// A new port reconnects with the current Wi-Fi address and mask, refreshes the network
			// and the list, then stores the port as an int. A failure to store it is shown to the
			// user, but the reconnect has already happened.
			Reconnect(parsedBacnetPortNumber);
			_networkPresenter.NetworkRefresh();
			RefreshUiHandler(this, null);
            try
            {
				_userPreferences.SetValue(BACNET_PORT, Convert.ToInt32(parsedBacnetPortNumber));
			}
			catch (Exception exception)
			{
				DisplayExceptionMessage(exception.Message);
			}
			_bacnetPortDialog.Dismiss();
		}

		private void HandlePortNumberCancelClick(object sender, EventArgs e)
		{
			Logger.Debug("Handling", () => $"ButtonClicked (HandleDialogCancelButtonClick) in bacnetPortDialog at time {TimeProvider.GetCurrentTime()}");
			// Cancel detaches both handlers before it closes the dialog.
			_dialogPositiveButton.Click -= HandlePortNumberDialogOkClick;
			_dialogNegativeButton.Click -= HandlePortNumberCancelClick;
			_bacnetPortDialog.Dismiss();
		}

		/// <summary>
		/// Any Wi-Fi state change, whether connected or not, refreshes the network.
		/// </summary>
		private void OnWifiStatusChanged(object sender, NetworkInfo.State args)
		{
			RefreshNetwork();
		}

		private void Reconnect(ushort parsedBacnetPortNumber)
		{
			var wifiMgr = (WifiManager)Activity.GetSystemService(Context.WifiService);
			var ipAddress = NetworkDetailsHelper.GetIpAddress(wifiMgr);
			var subnetMask = NetworkDetailsHelper.GetSubnetMask(wifiMgr);
			// Reconnects with the current Wi-Fi address and mask and the port just entered.
			_networkPresenter.Reconnect(ipAddress, subnetMask, parsedBacnetPortNumber);
		}

		private void RefreshNetwork()
		{
			try
			{
                // A project id of 0 means no project is open, so there is nothing to refresh.
                if (_launcherApp.ProjectId == 0)
				{
					return;
				}
				using (var wifiMgr = (WifiManager)Activity.GetSystemService(Context.WifiService))
				{
					NetworkDetailsHelper.GetIpAddress(wifiMgr);
					NetworkDetailsHelper.GetSubnetMask(wifiMgr);
					_networkPresenter.NetworkRefresh();
					NetworkAdapter.NotifyDataSetChanged();
				}
			}
			catch (BaseException ex)
			{
				Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
				DisplayExceptionMessage(ex.UserMessage);
			}
		}
		#endregion

		/// <summary>
		/// Implemented by the host activity: the import menu item calls ImportBinariesOnly, and a
		/// controller's popup menu calls OnHideKeyboardSelected first.
		/// </summary>
		public interface INetworkFragmentListener
		{
			void ImportBinariesOnly();
			void OnHideKeyboardSelected();
		}
	}
}
