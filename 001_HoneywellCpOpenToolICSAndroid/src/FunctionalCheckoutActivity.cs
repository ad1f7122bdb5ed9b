using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Functional checkout of a plant or one of its segments: its sequences of operation, the
    /// controller's output points, and the inputs of the output point chosen.
    /// </summary>
    [Activity(Label = "Functional Checkout", Theme = "@style/AppThemeHome", ScreenOrientation = ScreenOrientation.Landscape)]
    public class FunctionalCheckoutActivity : BaseActionBarActivity, IFunctionalCheckoutActivity
    {
        /// <summary>
        /// Extras sent by the plant list, which reads the plant and segment ids back from the
        /// result; the fragments read the same names from their arguments.
        /// </summary>
        private const string PLANTNAME = "plantName";
        private const string SEGMENTNAME = "segmentName";
        private const string PLANT_ID = "plantId";
        private const string SEGMENT_ID = "segmentId";
        private const string CONTROLLERID = "ControllerId";
        private const string ISCONTROLLERONLINE = "IsControllerOnline";
        private const string PROJECTID = "ProjectId";
        private const string OUTPUTPOINT = "Output_Point";
        private const string SOO_ID = "SooId";

        private int _plantId;
        private int _segmentId;
        private int _controllerId;
        private bool _isControllerOnline;
        private View _sooContainer;
        private FunctionalCheckoutFragment _sooFragment;

        public int ProjectId { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Logger.Debug("ActivityLifeCycleMethod", () => "FunctionalCheckoutActivity : OnCreate at " + TimeProvider.GetCurrentTime());

            _plantId = Intent.GetIntExtra(PLANT_ID, 0);
            _segmentId = Intent.GetIntExtra(SEGMENT_ID, -1);
            _controllerId = Intent.GetIntExtra(CONTROLLERID, 0);
            _isControllerOnline = Intent.GetBooleanExtra(ISCONTROLLERONLINE, false);
            ProjectId = Intent.GetIntExtra(PROJECTID, 0);
            HeaderText = Intent.GetStringExtra(SEGMENTNAME) ?? Intent.GetStringExtra(PLANTNAME);

            // The plant list refreshes the percentage of this plant or segment when this screen
            // closes.
            var result = new Intent();
            result.PutExtra(PLANT_ID, _plantId);
            result.PutExtra(SEGMENT_ID, _segmentId);
            SetResult(Result.Ok, result);

            SetContentView(Resource.Layout.FunctionalCheckoutView);
            _sooContainer = FindViewById(Resource.Id.fcSooContainer);
            SetUpActionBar();
            using (var imageView = SupportActionBar.CustomView.FindViewById<ImageView>(Resource.Id.customTitleImgPlus))
            {
                imageView.SetImageResource(_isControllerOnline ? Resource.Mipmap.OnlineControllerIcon : Resource.Mipmap.OfflineControllerIcon);
            }

            var sooArguments = new Bundle();
            sooArguments.PutInt(PLANT_ID, _plantId);
            sooArguments.PutInt(SEGMENT_ID, _segmentId);
            _sooFragment = new FunctionalCheckoutFragment { Arguments = sooArguments };
            // The sequence pane is hidden while the plant or segment has no sequence.
            _sooFragment.SooDataLoaded = () => _sooContainer.Visibility = _sooFragment.GetSOOCount() > 0 ? ViewStates.Visible : ViewStates.Gone;

            var outputFragment = new FunctionalCheckoutOutputFragment { Arguments = CreatePointArguments() };
            SupportFragmentManager.BeginTransaction()
                .Add(Resource.Id.fcSooContainer, _sooFragment)
                .Add(Resource.Id.fcOutputContainer, outputFragment)
                .Commit();
        }

        private Bundle CreatePointArguments()
        {
            var arguments = new Bundle();
            arguments.PutInt(PLANT_ID, _plantId);
            arguments.PutInt(CONTROLLERID, _controllerId);
            arguments.PutBoolean(ISCONTROLLERONLINE, _isControllerOnline);
            return arguments;
        }

        public void OnSooSelected(SOOCoreModel selectedSoo)
        {
            using (var intent = new Intent(this, typeof(SooCheckoutActivity)))
            {
                intent.PutExtra(SOO_ID, selectedSoo.Id);
                StartActivity(intent);
            }
        }

        /// <summary>
        /// Shows the inputs and parameters of the output point in place of the previous ones.
        /// </summary>
        public void OnOutputPointSelected(FCPointSummaryViewModel outputModel)
        {
            var arguments = CreatePointArguments();
            arguments.PutInt(OUTPUTPOINT, outputModel.DataPointId);
            var inputFragment = new FunctionalCheckoutInputFragment { Arguments = arguments };
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fcInputContainer, inputFragment).Commit();
        }
    }
}
