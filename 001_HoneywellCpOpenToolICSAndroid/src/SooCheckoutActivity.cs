using Android.App;
using Android.Content.PM;
using Android.OS;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Checkout of one sequence of operation beside its checkout history; every result recorded
    /// reloads the history.
    /// </summary>
    [Activity(Label = "Sequence of operation", Theme = "@style/AppThemeHome", ScreenOrientation = ScreenOrientation.Landscape)]
    public class SooCheckoutActivity : BaseActionBarActivity
    {
        /// <summary>
        /// Extra sent by the sequence list of the functional checkout.
        /// </summary>
        private const string SOO_ID = "SooId";

        private SooCheckoutFragment _checkoutFragment;
        private SooCheckoutHistoryFragment _historyFragment;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Logger.Debug("ActivityLifeCycleMethod", () => "SooCheckoutActivity : OnCreate at " + TimeProvider.GetCurrentTime());

            var sooModel = InversionOfControlWrapper.GetInstance().Create<ISOOService>().GetById(Intent.GetIntExtra(SOO_ID, 0));

            SetContentView(Resource.Layout.SooCheckoutView);
            HeaderText = GetString(Resource.String.soo_checkout_title);
            SetUpActionBar();

            // Both fragments need the sequence before their views are made.
            _checkoutFragment = new SooCheckoutFragment { SOOModel = sooModel };
            _historyFragment = new SooCheckoutHistoryFragment { SOOModel = sooModel };
            _checkoutFragment.HistoryUpdatedEvent += (sender, e) => _historyFragment.RefreshData();
            SupportFragmentManager.BeginTransaction()
                .Add(Resource.Id.sooCheckoutContainer, _checkoutFragment)
                .Add(Resource.Id.sooHistoryContainer, _historyFragment)
                .CommitNow();
        }

        /// <summary>
        /// The history list exists once the fragments have started with this screen.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            _historyFragment.RefreshData();
        }
    }
}
