/*
 * Shows the terms-and-conditions page from a bundled HTML asset in a WebView and reports the
 * user's choice back to the activity that started it. OnCreate sets up the action bar from the
 * isModal extra, loads the layout, and calls InitializeView. InitializeView wires the accept and
 * decline buttons. Each button records the decision through the presenter, tags an analytics
 * event, and calls NavigateBack. NavigateBack always returns Result.Ok, so a caller must start
 * this screen for result and read the EULA_Status extra to tell acceptance from decline.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Android.Net;
using Android.Support.V7.App;
using Android.Support.V4.Content;
using Android.Graphics;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    [Activity(Label = "Terms and Conditions", Icon = "@mipmap/icon", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme")]
    public class EULAActivity : BaseActionBarActivity
    {
        #region Def
        /// <summary>
        /// Extra key under which NavigateBack stores true for accept or false for decline in the
        /// result intent.
        /// </summary>
        public static readonly string EULA_Status = "EULA_Status";
        /// <summary>
        /// Extra key read in OnCreate; when the caller sets it to true, the action bar shows no up
        /// arrow.
        /// </summary>
        public static readonly string isModal = "isModal";

        /// <summary>
        /// Resolved from the IoC container when the activity object is constructed, so it is ready
        /// before OnCreate runs.
        /// </summary>
        private IEulaPresenter _eulaPresenter = InversionOfControlWrapper.GetInstance().Create<IEulaPresenter>();
        #endregion

        #region Methods
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var fromMenu = Intent.GetBooleanExtra(isModal, false);
            // A missing extra reads as false, so the up arrow is shown unless the caller passes
            // true.
            SupportActionBar.SetDisplayHomeAsUpEnabled(!fromMenu);
            using (var zoomOut = ContextCompat.GetDrawable(this, Resource.Drawable.back))
                SupportActionBar.SetHomeAsUpIndicator(zoomOut);

            SetContentView(Resource.Layout.Activity_EULA);
            InitializeView();
            AnalyticsManager.TagScreen("EULA");
        }

        private void InitializeView()
        {
            var eulaView = FindViewById<WebView>(Resource.Id.View_Eula);
            var acceptBtn = FindViewById<Button>(Resource.Id.Button_EulaAccept);
            var declineBtn = FindViewById<Button>(Resource.Id.Button_EulaDecline);

            using (StreamReader streamReader = new StreamReader(Assets.Open("EULA.htm")))
                streamReader.ReadToEnd();

            eulaView.Settings.BuiltInZoomControls = true;
            // Loads the page from the app's asset folder through a file URL; with built-in zoom
            // enabled, the user can pinch-zoom long text.
            eulaView.LoadUrl(global::Android.Net.Uri.Parse("file:///android_asset/EULA.htm").ToString());

            var robotoTypeFace = Typeface.CreateFromAsset(Assets, "fonts/HoneywellSans-Medium.otf");
            acceptBtn.Typeface = robotoTypeFace;
            declineBtn.Typeface = robotoTypeFace;

            acceptBtn.Click += (s, e) =>
            {
                _eulaPresenter.AcceptEula();
                AnalyticsManager.TagEvent("EULA Accepted");
                NavigateBack(true);
            };

            declineBtn.Click += (s, e) =>
            {
                _eulaPresenter.RejectEula();
                AnalyticsManager.TagEvent("EULA Rejected");
                NavigateBack(false);
            };
        }

        private void NavigateBack(bool result)
        {
            var DetailsActivityIntent = new Intent();
            DetailsActivityIntent.PutExtra(EULA_Status, result);
            // The result code is Ok for both buttons; the decision travels only in the EULA_Status
            // extra.
            SetResult(Result.Ok, DetailsActivityIntent);
            Finish();
        }

        #endregion
    }
}
