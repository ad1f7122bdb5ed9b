/*
 * Lets the user choose whether to filter controllers by subnet or by plant, and shows how many
 * filters are set at each level. The screen works on the controller filter presenter held by the
 * application object. Tapping a row stores the level and starts FiltersActivity for result with
 * that level. When FiltersActivity returns Ok, this screen finishes too. OnResume recomputes both
 * counts, so they reflect any edits made in FiltersActivity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Util;
using Android.Support.Constraints;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Presenters;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    [Activity(Label = "Filter", Icon = "@mipmap/icon", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FilterTypeActivity : BaseActionBarActivity
    {
        #region Def

        private LauncherApp _launcherApp;
        /// <summary>
        /// Taken from the application's ControllerFiltersSwap. NavigateToFiltersActivity sends no
        /// FILTER_TYPE extra, so FiltersActivity defaults to Controller and edits this same
        /// presenter.
        /// </summary>
        private IFiltersPresenter _filtersPresenter { get; set; }
        /// <summary>
        /// Set by the row tap just before navigation and sent to FiltersActivity as an int extra.
        /// </summary>
        private FilterLevel _filterLevel;

        //Controller Filter UI
        private LinearLayout _selectSubnetsLL;
        private LinearLayout _selectPlantsLL;
        private TextView _filteredSubnetsCount;
        private TextView _filteredPlantsCount;

        /// <summary>
        /// Used as the request code when starting FiltersActivity and matched again in
        /// OnActivityResult.
        /// </summary>
        public static int FILTERS_APPLIED_RESULT_CODE = 123;
        #endregion

        #region Methods
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _launcherApp = (LauncherApp)Application.Context;
            _filtersPresenter = _launcherApp.ControllerFiltersSwap;
            InitializeView();
            InitializeButtons();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, including the return from FiltersActivity, so both badges show
            // the presenter's current counts.
            UpdateUI();
        }

        /// <summary>
        /// On Activity Result. The intent is used to navigate for subnet/plant filter setting.
        /// </summary>
        /// <param name="requestCode">Request code.</param>
        /// <param name="resultCode">Result code.</param>
        /// <param name="data">Data.</param>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == FILTERS_APPLIED_RESULT_CODE)
            {
                // FiltersActivity returns Ok only after a successful Set tap on controller
                // filters; this screen then closes as well instead of staying on the level
                // chooser.
                if (resultCode == Result.Ok)
                    Finish();
            }
        }

        /// <summary>
        /// Initializes the buttons.
        /// </summary>
        private void InitializeButtons()
        {
            _selectSubnetsLL.Click += (object sender, System.EventArgs e) =>
             {
                 _filterLevel = FilterLevel.SubnetLevel;
                 NavigateToFiltersActivity();
             };

            _selectPlantsLL.Click += (object sender, System.EventArgs e) =>
            {
                _filterLevel = FilterLevel.PlantLevel;
                NavigateToFiltersActivity();
            };
        }

        /// <summary>
        /// Initializes Activity UI components (Title, Buttons,...).
        /// </summary>
        private void InitializeView()
        {
            SetContentView(Resource.Layout.Activity_FilterType);
            _selectSubnetsLL = FindViewById<LinearLayout>(Resource.Id.Linearlayout_SelectSubnets);
            _selectPlantsLL = FindViewById<LinearLayout>(Resource.Id.LinearLayout_SelectPlants);
            _filteredSubnetsCount = FindViewById<TextView>(Resource.Id.TextView_FilteredSubnetsCount);
            _filteredPlantsCount = FindViewById<TextView>(Resource.Id.TextView_FilteredPlantsCount);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SupportActionBar.Title = GetString(Resource.String.FilterHeader);
            SetActionbarTypeface();
        }

        /// <summary>
        /// Updates UI components by retrieving data from filters presenter
        /// </summary>
        private void UpdateUI()
        {
            if (_filtersPresenter != null)
            {
                // The subnet badge counts through TotalFiltersExceptFirstSelectedNumber, while the
                // plant badge counts only PlantLevel selections.
                var _filteredSubnetsNumber = _filtersPresenter.TotalFiltersExceptFirstSelectedNumber();
                // A badge is hidden when its count is zero or filtering is not activated; for
                // example, 3 plants selected while IsActivated is false shows no plant badge.
                _filteredSubnetsCount.Visibility = _filteredSubnetsNumber == 0 || !_filtersPresenter.IsActivated ? ViewStates.Gone : ViewStates.Visible;
                _filteredSubnetsCount.Text = _filteredSubnetsNumber.ToString();
                var _filteredPlantsNumber = _filtersPresenter.SelectedFiltersNumber(FilterLevel.PlantLevel);
                _filteredPlantsCount.Visibility = _filteredPlantsNumber == 0 || !_filtersPresenter.IsActivated ? ViewStates.Gone : ViewStates.Visible;
                _filteredPlantsCount.Text = _filteredPlantsNumber.ToString();
            }
        }

        /// <summary>
        /// Navigates to filters activity for plant/subnet filtering.
        /// </summary>
        private void NavigateToFiltersActivity()
        {
            // The intent is disposed once StartActivityForResult has been called.
            using (var _filtersActivityIntent = new Intent(this, typeof(FiltersActivity)))
            {
                _filtersActivityIntent.PutExtra(FiltersActivity.FILTER_LEVEL, (int)_filterLevel);
                StartActivityForResult(_filtersActivityIntent, FILTERS_APPLIED_RESULT_CODE);
            }
        }

        #endregion
    }
}
