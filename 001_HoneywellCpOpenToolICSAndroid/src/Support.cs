/*
 * Shows a support screen. OnCreate sets the back arrow on the action bar, inflates the support
 * layout and finds its four text views. It then gives all four views one asset font and makes the
 * link view respond to taps on links. OnResume tags the screen for analytics with the activity
 * title. OnDestroy logs and then disposes, which releases the four view wrappers through the
 * Dispose override.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Support.V7.App;
using Android.Support.V4.Content;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using System;
using AndroidOS = Android.OS;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    ///  This class is used to display Support data
    /// </summary>
    [Activity(Label = "Support", Theme = "@style/AppTheme", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait, Icon = "@mipmap/icon")]
    public class Support : BaseActionBarActivity
    {
        #region Private variables
        private TextView textViewHyperLink;
        private TextView textViewHyperLinkInfo;
        private TextView textViewSupportHeader;
        private TextView textViewSupportBody;
        #endregion
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // The drawable wrapper is disposed right after it is handed to the action bar, which
            // keeps the indicator.
            using (var backArrow = ContextCompat.GetDrawable(this, Resource.Drawable.ic_back_24))
            {
                SupportActionBar.SetHomeAsUpIndicator(backArrow);
            }
            // The layout must be set before InitializeView, because FindViewById searches the
            // content view.
            SetContentView(Resource.Layout.Support);
            InitializeView();

            Logger.Debug("ActivityLifeCycleMethod", () => "SupportActivity : OnCreate at " + TimeProvider.GetCurrentTime());
        }
        /// <summary>
        /// This Method is used for InitiliazeView
        /// </summary>
        private void InitializeView()
        {
            textViewSupportHeader = FindViewById<TextView>(Resource.Id.textViewSupportHeader);
            textViewSupportBody = FindViewById<TextView>(Resource.Id.textViewSupportBody);
            textViewHyperLink = FindViewById<TextView>(Resource.Id.textViewHyperLink);
            textViewHyperLinkInfo = FindViewById<TextView>(Resource.Id.textViewHyperLinkInfo);

            // Both helpers use the four fields found just above, so they must run after these
            // lookups.
            this.SetTextTypefaceValue();
            this.SetHyperLink();

        }
        /// <summary>
        /// Method name: Dispose()
        /// Description: This method releases the unmanaged resources used by this class.
        /// </summary>
        /// <param name="disposing">If set to true, disposing is true and if set to false, disposing is false</param>
        protected override void Dispose(bool disposing)
        {
            // Views are released after the base disposal. Null-conditional calls skip fields that
            // were never assigned, and an ObjectDisposedException is logged instead of
            // propagating.
            base.Dispose(disposing);
            try
            {

                textViewHyperLink?.Dispose();
                textViewHyperLinkInfo?.Dispose();
                textViewSupportHeader?.Dispose();
                textViewSupportBody?.Dispose();

            }
            catch (ObjectDisposedException ex)
            {
                Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
            }
        }
        protected override void OnResume()
        {
            base.OnResume();
            // The screen is tagged on every resume, so each return to it is counted again.
            AnalyticsManager.TagScreen(Title);
        }

        /// <summary>
        /// OnDestroy
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Logger.Debug("ActivityLifeCycleMethod", () => "SupportActivity : OnDestroy at " + TimeProvider.GetCurrentTime());
            // Dispose() runs the Dispose(bool) override above with disposing set to true.
            Dispose();
        }
        /// <summary>
        /// This method is used to make the hyperlink text clickable
        /// </summary>
        private void SetHyperLink()
        {
            // LinkMovementMethod lets link spans in the text respond to taps. Without it the links
            // are drawn but do nothing.
            this.textViewHyperLink.MovementMethod = global::Android.Text.Method.LinkMovementMethod.Instance;
        }
        /// <summary>
        /// This method is used to set text typeface value
        /// </summary>
        private void SetTextTypefaceValue()
        {
            // The typeface is loaded from the app assets once and shared by all four views. The
            // using block then disposes the managed wrapper.
            using (var textTypeface = global::Android.Graphics.Typeface.CreateFromAsset(this.Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                this.textViewSupportHeader.Typeface = textTypeface;
                this.textViewSupportBody.Typeface = textTypeface;
                this.textViewHyperLink.Typeface = textTypeface;
                this.textViewHyperLinkInfo.Typeface = textTypeface;
            }
        }
    }
}
