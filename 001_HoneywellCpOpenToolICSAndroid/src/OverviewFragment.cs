/*
 * Shows the controller overview for the open project: the total, plant and unitary counts, and a
 * horizontal two-row grid of overview items with a page indicator on non-phone devices. Each
 * OnResume calls Refresh. Refresh reads the open project id and header data on a background task,
 * then asks the presenter for the items with OverviewDataReady as the callback. OverviewDataReady
 * hands the view updates to the UI thread. The grid gets its layout manager and adapter only while
 * the activity requests portrait orientation; in any other case both are detached.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Creuna.MonoDroid.PageHelper;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Honeywell.CpOpen.Tool.ICS.Android.Adapter;
using Android.Support.V7.Widget.Helper;
using Android.Content.PM;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class OverviewFragment : BaseFragment
    {
        /// <summary>
        /// Positions repeat the page pattern every 8 items; SetActiveDot uses this together with
        /// the first-page count of 4.
        /// </summary>
        private const int ALL_UNIC_ELEMENTS_IN_RV = 8;
        private const int UNIC_ELEMENTS_COUNT_IN_FIRST_PAGE = 4;

        private List<OverviewItemViewModel> _checkoutInfo;
        /// <summary>
        /// Written on the background task before GetOverviewData is called, so it is already set
        /// when OverviewDataReady reads it.
        /// </summary>
        private OverviewHeaderViewModel _overviewHeader;
        private View _fragmentView;
        private Typeface _typeMedium;
        private RecyclerView _overviewRecyclerView;
        private OverviewAdapter _overviewAdapter;
        private GridLayoutManager _overviewLayoutManager;

        private TextView _totalCountTextView;
        private TextView _plantsCountTextView;
        private TextView _unitaryCountTextView;

        private PageIndicator _pageIndicator;

        private IOpenProjectManager OpenProjectManager;

        private IOverviewPresenter OverviewPresenter;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            OpenProjectManager = InversionOfControlWrapper.GetInstance().Create<IOpenProjectManager>(); 
            OverviewPresenter  = InversionOfControlWrapper.GetInstance().Create<IOverviewPresenter>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _fragmentView = inflater.Inflate(Resource.Layout.OverviewDeviceListFragment,
                container, false);
            _totalCountTextView = _fragmentView.FindViewById<TextView>(Resource.Id.overview_rectangle_total_number_text_view);
            _plantsCountTextView = _fragmentView.FindViewById<TextView>(Resource.Id.overview_rectangle_plants_number_text_view);
            _unitaryCountTextView = _fragmentView.FindViewById<TextView>(Resource.Id.overview_rectangle_unitary_number_text_view);
            // A single Medium typeface is applied to the three count views, and the finally block
            // disposes it.
            _typeMedium = Typeface.CreateFromAsset(Activity.Assets, "fonts/HoneywellSans-Medium.otf");
            try
            {
                _totalCountTextView.Typeface = _typeMedium;
                _plantsCountTextView.Typeface = _typeMedium;
                _unitaryCountTextView.Typeface = _typeMedium;
            }
            finally
            {
                if (_typeMedium != null)
                {
                    _typeMedium.Dispose();
                }
            }

            _overviewAdapter = new OverviewAdapter(Activity);
            _overviewRecyclerView = _fragmentView.FindViewById<RecyclerView>(Resource.Id.controllers_recycler_view);
            // Two rows laid out horizontally, not reversed, so the items scroll sideways in
            // columns of two.
            _overviewLayoutManager = new GridLayoutManager(Activity, 2, GridLayoutManager.Horizontal, false);

            _pageIndicator = _fragmentView.FindViewById<PageIndicator>(Resource.Id.page_indicators);
            // The page indicator is hidden on phones and shown on other devices.
            _pageIndicator.Visibility = Activity.Resources.GetBoolean(Resource.Boolean.Phone) ? ViewStates.Gone : ViewStates.Visible;

            // The adapter reports the page index while scrolling, and the indicator follows it.
            _overviewAdapter.ScrollEventHandler += delegate (object sender, EventArgs<int> e)
            {
                _pageIndicator.ActiveDot = e.Value;
            };

            SetupRecyclerView();

            HasOptionsMenu = true;
            return _fragmentView;
        }

        /// <summary>
        /// Re-evaluates the requested orientation, so the grid's layout manager and adapter are
        /// attached or detached again.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            SetupRecyclerView();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Clears any menu items left by other fragments, so this screen shows no options menu
            // of its own.
            menu.Clear();
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnResume()
        {
            Refresh();
            base.OnResume();
        }

        /// <summary>
        /// Runs off the UI thread; the data callback OverviewDataReady does the UI work.
        /// </summary>
        public void Refresh()
        {
            BackgroundTaskExecutor.Execute(() =>
            {
                var openProjectId = OpenProjectManager.GetOpenProjectId();
                _overviewHeader = OverviewPresenter.GetOverviewHeaderData(openProjectId);
                OverviewPresenter.GetOverviewData(openProjectId, OverviewDataReady);
            });
        }

        private void SetupRecyclerView()
        {
            // Checks the orientation the activity requests, not the current device orientation.
            if (Activity.RequestedOrientation == ScreenOrientation.Portrait)
            {
                _overviewRecyclerView.SetLayoutManager(_overviewLayoutManager);
                _overviewRecyclerView.SetAdapter(_overviewAdapter);
            }
            else
            {
                _overviewRecyclerView.SetLayoutManager(null);
                _overviewRecyclerView.SetAdapter(null);
            }
        }

        /// <summary>
        /// Derives the active dot from the first visible grid position modulo 8. Values 0–3 select
        /// dot zero, and higher values give value minus 3: position 5 gives dot 2, and position 12
        /// (12 % 8 = 4) gives dot 1. With no grid attached, dot zero is used.
        /// </summary>
        private void SetActiveDot()
        {
            if (_overviewRecyclerView == null || _pageIndicator == null)
            {
                return;
            }

            if (_overviewRecyclerView.GetLayoutManager() is GridLayoutManager gridLayoutManager)
            {
                var firstPositionFromRv = gridLayoutManager.FindFirstVisibleItemPosition();
                if (firstPositionFromRv % ALL_UNIC_ELEMENTS_IN_RV == 0 ||
                    firstPositionFromRv % ALL_UNIC_ELEMENTS_IN_RV < UNIC_ELEMENTS_COUNT_IN_FIRST_PAGE)
                {
                    _pageIndicator.ActiveDot = (int)PageCountIndecator.Zero;
                    return;
                }

                _pageIndicator.ActiveDot = firstPositionFromRv % ALL_UNIC_ELEMENTS_IN_RV - 3;
            }
            else
            {
                _pageIndicator.ActiveDot = (int)PageCountIndecator.Zero;
            }
        }

        /// <summary>
        /// Stores the list, then updates the counts, the adapter and the indicator on the UI
        /// thread. The header read here is the one the same Refresh stored before requesting the
        /// data.
        /// </summary>
        private void OverviewDataReady(List<OverviewItemViewModel> data)
        {
            _checkoutInfo = data;
            UITaskExecutor.Execute(() =>
            {
                _totalCountTextView.Text = _overviewHeader.TotalControllersCount.ToString();
                _plantsCountTextView.Text = _overviewHeader.PlantControllersCount.ToString();
                _unitaryCountTextView.Text = _overviewHeader.UnitaryControllersCount.ToString();
                _overviewAdapter?.SetOverviewData(_checkoutInfo);
                // One dot more than the number of items: five items give six dots.
                _pageIndicator.DotCount = _checkoutInfo.Count + 1;
                SetActiveDot();
            });
        }

        /// <summary>
        /// Resets the adapter to its start page and moves the indicator to match.
        /// </summary>
        public void SetDefaultStartPage()
        {
            _overviewAdapter?.SetDefaultStartPage();
            SetActiveDot();
        }
    }
}
