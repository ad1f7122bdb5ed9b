using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// The plants of one subnet (SELECTED_SUBNET_ID extra) with their channels and controllers,
    /// to tick the controllers whose binaries to import. The ticks are kept on the controller view
    /// models of the shared network subscription named by the SharedNetworkPresenterSubscriberId
    /// extra; the search box narrows the list by controller name or instance.
    /// </summary>
    [Activity(Label = "Plants", Icon = "@mipmap/icon", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ImportBinariesPlantsActivity : BaseActionBarActivity
    {
        /// <summary>
        /// The adapter's value for no subnet filter.
        /// </summary>
        private const int AllSubnetsId = -1;

        private IBPlantsActivityExpandableListAdapter _adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.import_binaries_plants);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = GetString(Resource.String.PlantsHeader);
            SetActionbarTypeface();

            var subscriberId = Guid.Parse(Intent.GetStringExtra(ConstantsAndroid.SHARED_NETWORK_PRESENTER_SUBSCRIBER_ID));
            _adapter = new IBPlantsActivityExpandableListAdapter(this, InversionOfControlWrapper.GetInstance().Create<ISharedNetworkPresenter>(),
                subscriberId, Intent.GetIntExtra(ConstantsAndroid.SUBNET_ID, AllSubnetsId));
            FindViewById<ExpandableListView>(Resource.Id.plantsExpandableListView).SetAdapter(_adapter);

            var searchEditText = FindViewById<EditText>(Resource.Id.plantsSearchEditText);
            searchEditText.TextChanged += (sender, e) => _adapter.ReloadData(searchEditText.Text);
            FindViewById<Button>(Resource.Id.plantsDoneButton).Click += (sender, e) => Finish();
        }

        protected override void OnResume()
        {
            base.OnResume();
            AnalyticsManager.TagScreen(Title);
        }
    }
}
