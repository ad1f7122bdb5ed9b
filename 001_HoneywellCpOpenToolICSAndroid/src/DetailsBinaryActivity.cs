/*
 * Two portrait-only screens built on BaseActionBarActivity. DetailsBinaryActivity fetches the
 * default shared preferences once in SetActionBar, titles the action bar with the stored project
 * name, inflates its layout, looks up its views, applies the bundled font, and then fills the
 * views from the same preferences. Its button opens ImportBinaryLogin. About shows the app's
 * version name and code, read from the package manager. In both screens SetContentView must run
 * before the view lookups, and the lookups must run before the font and text setters, because
 * those setters dereference the fields the lookups fill.
 */
namespace Honeywell.CpOpen.Tool.ICS.Android
{
	using System;

    using global::Android.App;
    using global::Android.Content;
    using global::Android.Graphics;
    using global::Android.OS;
    using global::Android.Views;
    using global::Android.Widget;
    using global::Android.Graphics.Drawables;
    using global::Android.Preferences;
    using global::Android.Support.V4.Content;

	using Honeywell.CpOpen.Tool.ICS.Android.Utility;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
    using global::Android.Content.PM;

    /// <summary>
    /// The Activity attribute registers the screen with its label, icon and theme, and fixes it to
    /// portrait orientation.
    /// </summary>
    [Activity(Label = "Details & Binaries", Icon = "@mipmap/icon", Theme ="@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class DetailsBinaryActivity: BaseActionBarActivity
    {
        /// <summary>
        /// Keys into the default shared preferences; a value is found only if it was stored under
        /// exactly this string.
        /// </summary>
        const string PROJECTNAME = "ProjectName";
        const string PROJECTDESCRIPTION = "ProjectDescription";
        const string LASTSYNCEDDATETIME = "LastSyncedDateTime";

        /// <summary>
        /// These view fields stay null until InitLayout assigns them from the inflated layout.
        /// </summary>
        TextView detail_binaries_txt;
        TextView detail_binaries_desc;
        TextView total_cntrlr_val;
        TextView plant_cntrlr_val;
        TextView unitary_cntrlr_val;
        TextView total_cntrlr_txt;
        TextView plant_cntrlr_txt;
        TextView unitary_cntrlr_txt;

        TextView import_from;
        TextView import_from_val;
        TextView last_import;
        TextView last_import_val;
        TextView last_synced;
        TextView last_synced_val;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // SetActionBar returns the preferences it opened, so the same instance feeds both the
            // title and SetPreferencesData.
            var preferences = SetActionBar();

            // The layout must be inflated first, because FindViewById in InitLayout searches this
            // content view and would return null before it exists.
            SetContentView(Resource.Layout.DetailsBinaryView);
            InitLayout();
            SetTypeFace();
            // This runs last, after InitLayout has assigned the fields it writes to.
            SetPreferencesData(preferences);

            var ImportFromBackupBtn = FindViewById<Button>(Resource.Id.btn_import_backup);
            // ContextCompat.GetColor resolves the color resource to an ARGB int, which is wrapped
            // in a Color for SetTextColor.
            ImportFromBackupBtn.SetTextColor(new global::Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.honeywell_red)));

            // Every tap starts a new ImportBinaryLogin activity on top of this one.
            ImportFromBackupBtn.Click += (sender, e) =>
            {
                Intent intent = new Intent(this, typeof(ImportBinaryLogin));
                StartActivity(intent);
            };

            Logger.Debug("ActivityLifeCycleMethod", () => "DetailsBinaryActivity : OnCreate at " + TimeProvider.GetCurrentTime());
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The screen is reported to analytics under the activity's Title on every resume, not
            // only on first creation.
            AnalyticsManager.TagScreen(Title);
        }

        #region Private Methods

        /// <summary>
        /// GetString with a null default means a missing key leaves the view's text null, which
        /// displays as empty.
        /// </summary>
        private void SetPreferencesData(ISharedPreferences preferences)
        {
            detail_binaries_desc.Text = preferences.GetString(PROJECTNAME, null);
            // The description goes into detail_binaries_txt, which InitLayout sets to Gone, so it
            // is stored in the view but not shown.
            detail_binaries_txt.Text = preferences.GetString(PROJECTDESCRIPTION, null); ;

            last_synced_val.Text = preferences.GetString(LASTSYNCEDDATETIME, null);
        }

        /// <summary>
        /// Each field is bound to its view by resource id, and detail_binaries_txt is hidden right
        /// after it is found.
        /// </summary>
        private void InitLayout()
        {
            detail_binaries_txt = FindViewById<TextView>(Resource.Id.detail_binaries_txt);
            detail_binaries_txt.Visibility = ViewStates.Gone;
            detail_binaries_desc = FindViewById<TextView>(Resource.Id.detail_binaries_desc);

            total_cntrlr_val = FindViewById<TextView>(Resource.Id.total_cntrlr_val);
            plant_cntrlr_val = FindViewById<TextView>(Resource.Id.plant_cntrlr_val);
            unitary_cntrlr_val = FindViewById<TextView>(Resource.Id.unitary_cntrlr_val);

            total_cntrlr_txt = FindViewById<TextView>(Resource.Id.total_cntrlr_txt);
            plant_cntrlr_txt = FindViewById<TextView>(Resource.Id.plant_cntrlr_txt);
            unitary_cntrlr_txt = FindViewById<TextView>(Resource.Id.unitary_cntrlr_txt);

            // A repeated lookup by the same id returns the same view, so the Gone visibility set
            // above still applies.
            detail_binaries_txt = FindViewById<TextView>(Resource.Id.detail_binaries_txt);

            import_from = FindViewById<TextView>(Resource.Id.import_from);
            import_from_val = FindViewById<TextView>(Resource.Id.import_from_val);
            last_import = FindViewById<TextView>(Resource.Id.last_import);
            last_import_val = FindViewById<TextView>(Resource.Id.last_import_val);
            last_synced = FindViewById<TextView>(Resource.Id.last_synced);
            last_synced_val = FindViewById<TextView>(Resource.Id.last_synced_val);
        }

        private ISharedPreferences SetActionBar()
        {
            // Default shared preferences are per package, so reading them through the application
            // context gives the same file as the activity context would.
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(global::Android.App.Application.Context);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // The action bar title is the stored project name, or null when none has been saved.
            SupportActionBar.Title = prefs.GetString(PROJECTNAME, null);

            // Disposing the managed wrapper releases only its handle; the action bar keeps its own
            // reference to the drawable.
            using (Drawable drawable = ContextCompat.GetDrawable(this, Resource.Drawable.menu_bar))
            {
                SupportActionBar.SetHomeAsUpIndicator(drawable);
            }

            SetActionbarTypeface();
            return prefs;
        }
        private void SetTypeFace()
        {
            // The font is loaded from the app's assets once and assigned to every view; disposing
            // the wrapper afterwards does not undo those assignments.
            using (Typeface myTypeface = Typeface.CreateFromAsset(Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                detail_binaries_txt.Typeface = myTypeface;
                detail_binaries_desc.Typeface = myTypeface;
                total_cntrlr_val.Typeface = myTypeface;
                plant_cntrlr_val.Typeface = myTypeface;
                unitary_cntrlr_val.Typeface = myTypeface;
                total_cntrlr_txt.Typeface = myTypeface;
                plant_cntrlr_txt.Typeface = myTypeface;
                unitary_cntrlr_txt.Typeface = myTypeface;
                detail_binaries_txt.Typeface = myTypeface;
                import_from.Typeface = myTypeface;
                import_from_val.Typeface = myTypeface;
                last_import.Typeface = myTypeface;
                last_import_val.Typeface = myTypeface;
                last_synced.Typeface = myTypeface;
                last_synced_val.Typeface = myTypeface;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// After base.Dispose, each view wrapper is disposed; the ?. skips any field InitLayout
        /// never set. An ObjectDisposedException is logged as Fatal and stops disposal of the
        /// remaining views in the list.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            try
            {
                detail_binaries_txt?.Dispose();
                detail_binaries_desc?.Dispose();
                total_cntrlr_val?.Dispose();
                plant_cntrlr_val?.Dispose();
                unitary_cntrlr_val?.Dispose();
                total_cntrlr_txt?.Dispose();
                plant_cntrlr_txt?.Dispose();
                unitary_cntrlr_txt?.Dispose();
                import_from?.Dispose();
                import_from_val?.Dispose();
                last_import?.Dispose();
                last_import_val?.Dispose();
                last_synced?.Dispose();
                last_synced_val?.Dispose();
            }
            catch (ObjectDisposedException ex)
            {
                Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Logger.Debug("ActivityLifeCycleMethod", () => "DetailsBinaryActivity : OnDestroy at " + TimeProvider.GetCurrentTime());
            // Disposing the activity's own managed peer runs Dispose(bool) above, which releases
            // the view wrappers.
            Dispose();
        }

        #endregion
    }

    /// <summary>
    /// Portrait-only screen that shows the app's version together with fixed text views.
    /// </summary>
    [Activity(Label = "About", Icon = "@mipmap/icon", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class About : BaseActionBarActivity
    {
        TextView install_comm_service;
        TextView version;
        TextView copyright;
        TextView trademark_appname;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetActionBar();

            SetContentView(Resource.Layout.AboutView);
            InitLayout();
            SetTypeFace();

            Logger.Debug("ActivityLifeCycleMethod", () => "About : OnCreate at " + TimeProvider.GetCurrentTime());
        }

        /// <summary>
        /// Only the up indicator is configured here; unlike DetailsBinaryActivity, no title is
        /// taken from preferences.
        /// </summary>
        private void SetActionBar()
        {
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            
            using (Drawable drawable = ContextCompat.GetDrawable(this, Resource.Drawable.menu_bar))
            {
                SupportActionBar.SetHomeAsUpIndicator(drawable);
            }
        }

        private void InitLayout()
        {
            install_comm_service = FindViewById<TextView>(Resource.Id.install_comm_service);

            version = FindViewById<TextView>(Resource.Id.version);

            // The version text is built as the install_comm_title string, a space, VersionName,
            // then VersionCode in parentheses with no space before it. Flag 0 asks for no extra
            // package data.
            version.Text = Resources.GetString(Resource.String.install_comm_title) + " " +
                PackageManager.GetPackageInfo(PackageName, 0).VersionName +
                "(" +
                PackageManager.GetPackageInfo(PackageName, 0).VersionCode.ToString() +
                ")";

            copyright = FindViewById<TextView>(Resource.Id.copyright);

            trademark_appname = FindViewById<TextView>(Resource.Id.trademark_appname);
        }

        private void SetTypeFace()
        {
            // This uses the same asset font as DetailsBinaryActivity; the views keep the typeface
            // after the wrapper is disposed.
            using (Typeface myTypeface = Typeface.CreateFromAsset(Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                install_comm_service.Typeface = myTypeface;
                version.Typeface = myTypeface;
                trademark_appname.Typeface = myTypeface;
                copyright.Typeface = myTypeface;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            AnalyticsManager.TagScreen(Title);
        }

        /// <summary>
        /// Unlike DetailsBinaryActivity, this screen only logs on destroy and disposes nothing
        /// itself.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Logger.Debug("ActivityLifeCycleMethod", () => "About : OnDestroy at " + TimeProvider.GetCurrentTime());
        }
    }
}
