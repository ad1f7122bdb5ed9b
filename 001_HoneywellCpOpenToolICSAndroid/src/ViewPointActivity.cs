/*
 * Shows one controller's points and keeps them current. OnCreate reads the controller extras and
 * builds the adapter over the point presenter's list. Each OnResume reloads the points through the
 * filter presenter's context and the search text, then asks for live values, which arrive through
 * PointValuesChanged and redraw the list. Back and the toolbar Home button both take the leave
 * path. Offline it just finishes; online it relinquishes the commanded points first, or asks,
 * depending on the stored auto-relinquish setting.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.Presenters.Filters;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using SearchView = Android.Support.V7.Widget.SearchView;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// The points of one controller with their live values and checkout states; a tap opens the
    /// point's checkout. Leaving an online controller relinquishes its commanded points, at once
    /// or after asking, as the auto-relinquish setting says.
    /// </summary>
    [Activity(Label = "Points", Theme = "@style/AppThemeHome", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ViewPointActivity : BaseActionBarActivity
    {
        /// <summary>
        /// Extras sent by the network tab and the install checklist.
        /// </summary>
        private const string CONTROLLERNAME = "ControllerName";
        private const string CONTROLLERID = "ControllerId";
        private const string ISONLINE = "IsOnline";
        private const string ISWIRINGCHECKOUT = "IsWiringCheckout";

        private LauncherApp _launcherApp;
        private IPointSummaryPresenter _pointSummaryPresenter;
        private PointFiltersPresenter _pointFiltersPresenter;
        private RecyclerView _recyclerView;
        private ViewPointAdapter _adapter;
        private IMenuItem _filterMenuItem;
        /// <summary>
        /// Read once in OnCreate; 0 when the extra is missing. It picks the filters, the points
        /// loaded and the controller whose points are relinquished.
        /// </summary>
        private int _controllerId;
        /// <summary>
        /// Fixed for the activity's life. It drives the connection icon, whether values are
        /// refreshed, what the checkout screen is told, and whether leaving relinquishes anything.
        /// </summary>
        private bool _isControllerOnline;
        /// <summary>
        /// Only handed on, to the adapter and to each point checkout started from here.
        /// </summary>
        private bool _isWiringCheckout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Logger.Debug("ActivityLifeCycleMethod", () => "ViewPointActivity : OnCreate at " + TimeProvider.GetCurrentTime());

            _launcherApp = (LauncherApp)Application;
            HeaderText = Intent.GetStringExtra(CONTROLLERNAME);
            _controllerId = Intent.GetIntExtra(CONTROLLERID, 0);
            _isControllerOnline = Intent.GetBooleanExtra(ISONLINE, false);
            _isWiringCheckout = Intent.GetBooleanExtra(ISWIRINGCHECKOUT, false);

            _pointSummaryPresenter = InversionOfControlWrapper.GetInstance().Create<IPointSummaryPresenter>();
            _pointFiltersPresenter = new PointFiltersPresenter(_controllerId);

            SetContentView(Resource.Layout.ViewPointView);
            _recyclerView = FindViewById<RecyclerView>(Resource.Id.viewPointRecyclerView);
            // The adapter shows the presenter's own list, which every load refills.
            _adapter = new ViewPointAdapter(this, _pointSummaryPresenter.PointViewModels)
            {
                IsControllerOnline = _isControllerOnline,
                IsWiringCheckout = _isWiringCheckout
            };
            _recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            _recyclerView.SetAdapter(_adapter);

            SetUpActionBar();
        }

        public override void SetUpActionBar()
        {
            base.SetUpActionBar();
            // The using disposes only the managed wrapper of the image view; the view itself stays
            // in the action bar.
            using (var connectionTypeImage = SupportActionBar.CustomView.FindViewById<ImageView>(Resource.Id.ImageView_ConnectionType))
            {
                // Green LAN icon for an online controller, red otherwise.
                connectionTypeImage.SetImageResource(_isControllerOnline ? Resource.Drawable.Lan_Green : Resource.Drawable.Lan_Red);
            }
        }

        /// <summary>
        /// The list is read again on every return, so states changed by a checkout or new filters
        /// show.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // Clears the presenter parked for the filter screen once this screen is back in front.
            _launcherApp.PointFiltersSwap = null;
            // Subscribed here and removed in OnPause, so the list is redrawn only while visible
            // and each resume adds a single handler.
            _pointSummaryPresenter.PointValuesChanged += OnPointValuesChanged;
            // On the first resume the menu may not exist yet and the call does nothing;
            // OnCreateOptionsMenu sets the icon then. On return from the filter screen it shows
            // whether filters are now active.
            UpdateMenuIcon();
            LoadPoints();
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Without this, the handler would be added again on every resume and would redraw a
            // list that is not shown.
            _pointSummaryPresenter.PointValuesChanged -= OnPointValuesChanged;
        }

        /// <summary>
        /// Reads the points that pass the filters and the search text, then asks the controller for
        /// their values.
        /// </summary>
        private void LoadPoints()
        {
            // Before the menu is created the search view is null, so the first load passes a null
            // query.
            var context = _pointFiltersPresenter.GetPointSummaryContext(_controllerId, _supportSearchView?.Query);
            _pointSummaryPresenter.LoadData(context, () =>
            {
                _adapter.NotifyDataSetChanged();
                // Values are asked for only after the list is refilled; what comes back is shown
                // through OnPointValuesChanged.
                _pointSummaryPresenter.RefreshValues(_isControllerOnline);
            });
        }

        private void OnPointValuesChanged(object sender, System.EventArgs e)
        {
            // Redraws the whole list; the event names no point.
            _adapter.NotifyDataSetChanged();
        }

        public void HandleItemClick(PointSummaryViewModel model)
        {
            // The keyboard may still be open from the search box.
            HideKeyboard();
            using (var intent = new Intent(this, typeof(PointCheckoutActivity)))
            {
                intent.PutExtra(PointCheckoutActivity.POINT_ID_KEY, model.DataPointId);
                intent.PutExtra(PointCheckoutActivity.POINT_NAME_KEY, model.DataPointName);
                // The point type goes as its int value.
                intent.PutExtra(PointCheckoutActivity.POINT_TYPE_KEY, (int)model.DataPointType);
                intent.PutExtra(PointCheckoutActivity.IS_CONTROLLER_ONLINE_KEY, _isControllerOnline);
                intent.PutExtra(PointCheckoutActivity.IS_WIRING_CHECKOUT_KEY, _isWiringCheckout);
                StartActivity(intent);
            }
        }

        #region Menu

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_view_point, menu);
            _filterMenuItem = menu.FindItem(Resource.Id.action_filter);
            UpdateMenuIcon();

            var searchItem = menu.FindItem(Resource.Id.action_search);
            _supportSearchView = searchItem.ActionView as SearchView;
            // The expand listener gets the adapter, this activity and the menu.
            searchItem.SetOnActionExpandListener(new SearchViewExpandListener(_adapter, this, menu));
            if (_supportSearchView != null)
            {
                _supportSearchView.QueryTextChange += (sender, e) =>
                {
                    // Every change of the search text reloads the list through the filter context,
                    // one reload per keystroke.
                    LoadPoints();
                    // Marks the change as handled here.
                    e.Handled = true;
                };
            }
            return base.OnCreateOptionsMenu(menu);
        }

        private void UpdateMenuIcon()
        {
            _filterMenuItem?.SetIcon(_pointFiltersPresenter.IsActivated ? Resource.Drawable.MSD_filteron_icon : Resource.Drawable.MSD_filteroff_icon);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    // Home takes the same leave path as the back button.
                    Leave();
                    return true;
                case Resource.Id.action_filter:
                    NavigateToFilters();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The filter screen works on the presenter parked in the application object.
        /// </summary>
        private void NavigateToFilters()
        {
            // Parked before the screen starts, so the filter screen works on this same presenter;
            // OnResume clears it when this screen returns.
            _launcherApp.PointFiltersSwap = _pointFiltersPresenter;
            using (var intent = new Intent(this, typeof(FiltersActivity)))
            {
                // The filter screen is told by the int value of FilterType.Point which kind of
                // filters it shows.
                intent.PutExtra(FiltersActivity.FILTER_TYPE, (int)FilterType.Point);
                StartActivity(intent);
            }
        }

        #endregion

        #region Leaving and relinquish

        public override void OnBackPressed()
        {
            // Replaces the default back handling, so an online controller never closes without the
            // relinquish step.
            Leave();
        }

        private void Leave()
        {
            if (!_isControllerOnline)
            {
                // An offline controller has nothing to relinquish.
                Finish();
                return;
            }
            // When the setting was never saved, the default true relinquishes without asking.
            if (PreferenceManager.GetDefaultSharedPreferences(ApplicationContext).GetBoolean(LauncherApp.AUTORELINQUISH, true))
            {
                RelinquishAllPointsAndFinish();
                return;
            }
            // The relinquish button relinquishes and then finishes; the keep button finishes at
            // once and leaves the points commanded.
            var question = DialogHelper.DisplayRelinquishQuestion(this, GetString(Resource.String.relinquish_title), GetString(Resource.String.relinquish_question),
                new Color(ContextCompat.GetColor(this, Resource.Color.blueTheme)), ok => RelinquishAllPointsAndFinish(), cancel => Finish(),
                GetString(Resource.String.relinquish_button), GetString(Resource.String.keep_button));
            question.Show();
        }

        /// <summary>
        /// A controller that does not answer is reported with Ok, so the network tab shows it
        /// offline.
        /// </summary>
        private void RelinquishAllPointsAndFinish()
        {
            // The spinner blocks the screen until the controller answers.
            var progressDialog = DialogHelper.CreateSpinnerDialogWithMessage(this, GetString(Resource.String.relinquishing_points));
            progressDialog.Show();
            _pointSummaryPresenter.RelinquishAllPoints(_controllerId, relinquished =>
            {
                // The callback is not assumed to run on the UI thread, so dismissing and finishing
                // are passed to it.
                UITaskExecutor.Execute(() =>
                {
                    progressDialog.Dismiss();
                    if (!relinquished)
                    {
                        // When the points were relinquished no result is set, so the caller gets
                        // the activity's default result, Canceled.
                        SetResult(Result.Ok);
                    }
                    Finish();
                });
            });
        }

        #endregion
    }
}
