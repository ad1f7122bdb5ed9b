/*
 * Lists the selectable filters for one level (plant or subnet) and one filter type (controller or
 * point) in an expandable list, editing a presenter that the application object shares. The Set
 * button commits only when at least one filter is selected. A commit activates and caches the
 * filters; for controller filters it also clears the other level and returns Ok. Leaving the
 * screen without a commit makes OnDestroy call ResetToCachedFilters, which discards the
 * uncommitted edits.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Presenters;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    [Activity(Label = "FiltersActivity", Icon = "@mipmap/icon", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme")]
    public class FiltersActivity : BaseActionBarActivity
    {
        #region Def
        private LauncherApp _launcherApp;
        private ExpandableListView _filtersListView;
        private Button _setFiltersButton;
        /// <summary>
        /// Raised only by a successful Set tap; OnDestroy reads it to decide whether to roll back
        /// to the cached filters.
        /// </summary>
        private bool _isFilterButtonTapped = false;

        private IFiltersPresenter _filtersPresenter { get; set; }
        private FilterLevel _filterLevel { get; set; }
        private FilterType _filterType { get; set; } = FilterType.Controller;

        public const string FILTER_LEVEL = "FilterLevel";
        public const string FILTER_TYPE = "FilterType";
        #endregion

        #region Methods
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _launcherApp = (LauncherApp)Application.Context;
            ReadIntentData();
            InitializeView();
            InitializeButtons();
            InitializeListView();
        }

        protected override void OnDestroy()
        {
            if (!_isFilterButtonTapped)
                _filtersPresenter.ResetToCachedFilters();
            base.OnDestroy();
        }

        private void ReadIntentData()
        {
            // A missing level extra means PlantLevel and a missing type extra means Controller;
            // the type decides which shared presenter is used.
            _filterLevel = (FilterLevel)Intent.GetIntExtra(FILTER_LEVEL, (int)FilterLevel.PlantLevel);
            _filterType = (FilterType)Intent.GetIntExtra(FILTER_TYPE, (int)FilterType.Controller);
            if (_filterType == FilterType.Controller)
                _filtersPresenter = _launcherApp.ControllerFiltersSwap;
            else
                _filtersPresenter = _launcherApp.PointFiltersSwap;
        }

        private void InitializeView()
        {
            SetContentView(Resource.Layout.Activity_Filter);
            _filtersListView = FindViewById<ExpandableListView>(Resource.Id.ExpandableListView_Filters);
            _setFiltersButton = FindViewById<Button>(Resource.Id.Button_SetFilters);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SupportActionBar.Title = _filterLevel == FilterLevel.PlantLevel ? GetString(Resource.String.PlantsHeader) : GetString(Resource.String.SubnetsHeader);
            SetActionbarTypeface();
        }

        private void InitializeButtons()
        {
            _setFiltersButton.Click += (s, e) =>
            {
                // With zero selections the tap does nothing and the screen stays open.
                if (_filtersPresenter.TotalFiltersSelectedNumber() > 0)
                {
                    _filtersPresenter.IsActivated = true;
                    _filtersPresenter.CacheFilters();
                    _isFilterButtonTapped = true;
                    if (_filterType == FilterType.Controller)
                    {
                        // Controller filters apply at one level at a time: committing plants
                        // clears subnet selections, and committing subnets clears plant
                        // selections.
                        var filterType = _filterLevel == FilterLevel.PlantLevel ? FilterLevel.SubnetLevel : FilterLevel.PlantLevel;
                        _filtersPresenter.ResetFilter(filterType);
                        // Ok tells FilterTypeActivity to close as well; point filters finish
                        // without setting a result.
                        SetResult(Result.Ok);
                    }
                    Finish();
                }
            };
        }

        private void InitializeListView()
        {
            // The adapter edits the shared presenter directly, which is why OnDestroy may need to
            // roll back.
            var _filtersAdapter = new FiltersAdapter(this, _filtersPresenter, _filterLevel, _filterType);
            _filtersListView.SetAdapter(_filtersAdapter);
            // For controller plant filtering, the first group is opened on entry.
            if (_filterType == FilterType.Controller && _filterLevel == FilterLevel.PlantLevel)
                _filtersListView.ExpandGroup(0);
        }
        #endregion
    }
}
