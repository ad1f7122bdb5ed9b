/*
 * Settings screen that persists a log level and an auto-relinquish switch in the default shared
 * preferences, and opens the About, Support and EULA screens. It also shares log files through a
 * chooser and clears archived logs. InitializeView binds the views, restores the stored values and
 * then attaches the button handlers; OnDestroy detaches those same handlers. The request codes
 * LOG_SHARE and EULA route results back through OnActivityResult. After any log share, the
 * archived logs are cleaned. After the EULA screen returns, a declined EULA ends this activity
 * with Result.Ok.
 */
namespace Honeywell.CpOpen.Tool.ICS.Android
{
    using System;
    using System.Collections.Generic;

    using Honeywell.CpOpen.Tool.ICS.Android.Utility;
    using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
    using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;

    using global::Android.Content;
    using global::Android.Graphics;
    using global::Android.OS;
    using global::Android.Support.V4.App;
    using global::Android.Support.V4.Content;
    using global::Android.Widget;
    using global::Android.Preferences;
    using global::Android.Net;

    using global::Android.App;
    using global::Android.Runtime;

    using global::Android.Graphics.Drawables;
    using global::Android.Content.PM;

    [Activity(Label = "Settings", Icon = "@mipmap/icon", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SettingsActivity : BaseActionBarActivity
    {
        /// <summary>
        /// Every view field is assigned in InitializeView and stays null before OnCreate runs.
        /// </summary>
        Button btn_about, btn_support, btn_share, btn_clear;
        Spinner spn_logLevel;
        TextView tv_logLevel;
        Switch swt_relinquish;
        TextView tv_preferences, tv_logs, tv_information;

        /// <summary>
        /// Resolved from the IoC container in OnCreate rather than at construction.
        /// </summary>
        IUserService _userService;

        Button btn_eula;
        /// <summary>
        /// Field initializers run when the activity object is constructed, so both the presenter
        /// and the exporter are resolved before OnCreate.
        /// </summary>
        IEulaPresenter _eulaPresenter = InversionOfControlWrapper.GetInstance().Create<IEulaPresenter>();

        /// <summary>
        /// Recipient list placed in the share intent's ExtraEmail by PrepareMessageBody.
        /// </summary>
        readonly string[] _mailTo = { "ics.support@mail.example" };

        /// <summary>
        /// Request codes that tell OnActivityResult which launched screen is returning, so the two
        /// must stay distinct.
        /// </summary>
        const int LOG_SHARE = 1;
        const int EULA = 2;

        /// <summary>
        /// Preference key for the spinner position; InitializeView falls back to position 3 when
        /// the key is absent.
        /// </summary>
        const string LOGGERLEVEL = "LoggerLevel";
        /// <summary>
        /// Supplies log file paths for sharing and deletes archived logs.
        /// </summary>
        ILogExporter exporter = InversionOfControlWrapper.GetInstance().Create<ILogExporter>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _userService = InversionOfControlWrapper.GetInstance().Create<IUserService>();

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            using (Drawable drawable = ContextCompat.GetDrawable(this, Resource.Drawable.menu_bar))
            {
                SupportActionBar.SetHomeAsUpIndicator(drawable);
            }

            // The layout must be set before InitializeView, whose FindViewById calls search this
            // content view.
            SetContentView(Resource.Layout.SettingsView);
            InitializeView();
        }

        /// <summary>
        /// Each handler attached in ButtonClickListener is detached here, one for one.
        /// </summary>
        protected override void OnDestroy()
        {
            btn_about.Click -= About_btn_Click;
            btn_support.Click -= Btn_support_Click;
            btn_share.Click -= Share_btn_Click;
            btn_clear.Click -= Clear_btn_Click;
            btn_eula.Click -= EULA_btn_Click;
            base.OnDestroy();
        }

        /// <summary>
        /// This is called once from InitializeView; a second call would attach every handler again,
        /// so each tap would fire its handler twice.
        /// </summary>
        private void ButtonClickListener()
        {
            btn_about.Click += About_btn_Click;
            btn_support.Click += Btn_support_Click;
            btn_share.Click += Share_btn_Click;
            btn_clear.Click += Clear_btn_Click;
            btn_eula.Click += EULA_btn_Click;
        }

        private void Btn_support_Click(object sender, EventArgs e)
        {
            Intent myIntent = new Intent(this, typeof(Support));
            StartActivity(myIntent);
        }

        private void About_btn_Click(object sender, EventArgs e)
        {
            Intent myIntent = new Intent(this, typeof(About));
            StartActivity(myIntent);
        }

        private void EULA_btn_Click(object sender, EventArgs e)
        {
            // The EULA request code makes OnActivityResult check acceptance when that screen
            // closes.
            StartActivityForResult(new Intent(global::Android.App.Application.Context, typeof(EULAActivity)), EULA);
        }

        private void Share_btn_Click(object sender, EventArgs e)
        {
            // When write permission is missing on API levels below 30, the user is prompted and
            // the tap ends. On API 30 and above, or if the check throws, the flow falls through to
            // the share dialog.
            if (ContextCompat.CheckSelfPermission(global::Android.App.Application.Context, global::Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                try 
                {
                    // Below API 30 the user is asked to grant access first, and this tap shares
                    // nothing.
                    if ((int)Build.VERSION.SdkInt < 30) {
                        DialogHelper.DisplayMessage(this, "Permission Required", "For writing logs, file access permission is required", obj =>
                        {
                            AskPermission();
                        });
                        return;
                    }
                }
                catch (System.Exception ec) 
                {
                    // Any failure in the check is only logged at Debug level, and sharing
                    // continues.
                    Logger.Debug("ICS Android App", ()=>ec.Message);
                }
            }
            // The first button shares every log file and the second shares only the current log.
            DialogHelper.DisplayTwoButtonsDialog(this,Resources.GetString(Resource.String.share_logs), Resources.GetString(Resource.String.ask_share_logs), Resources.GetString(Resource.String.all_logs), obj => 
            {
                ShareAllLogs();
            }, Resources.GetString(Resource.String.current_log), obj => 
            {
                ShareLatestLog();
            });
        }

        private void Clear_btn_Click(object sender, EventArgs e)
        {
            // The logs are cleared only when the user confirms the question dialog.
            DialogHelper.DisplayQuestion(this, Resources.GetString(Resource.String.clear_conformation), Resources.GetString(Resource.String.clear_logs_notice), obj =>
            {
                ClearAllLogs();
            });
        }

        void SetTextTypefaceValue()
        {
            // One asset font is loaded and applied to all buttons, labels and the switch.
            using (Typeface myTypeface = Typeface.CreateFromAsset(Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                btn_about.Typeface = myTypeface;
                btn_support.Typeface = myTypeface;
                btn_eula.Typeface = myTypeface;
                btn_share.Typeface = myTypeface;
                btn_clear.Typeface = myTypeface;
                swt_relinquish.Typeface = myTypeface;
                tv_logLevel.Typeface = myTypeface;
                tv_logs.Typeface = myTypeface;
                tv_information.Typeface = myTypeface;
                tv_preferences.Typeface = myTypeface;
            }
        }

        void InitializeView()
        {
            btn_about = FindViewById<Button>(Resource.Id.btn_about);
            btn_support = FindViewById<Button>(Resource.Id.btn_support);
            btn_share = FindViewById<Button>(Resource.Id.btn_share);
            btn_clear = FindViewById<Button>(Resource.Id.btn_clear);
            spn_logLevel = FindViewById<Spinner>(Resource.Id.spn_logLevel);
            tv_logLevel = FindViewById<TextView>(Resource.Id.tv_logLevel);
            swt_relinquish = FindViewById<Switch>(Resource.Id.swt_relinquish);
            tv_logs = FindViewById<TextView>(Resource.Id.tv_logs);
            tv_information = FindViewById<TextView>(Resource.Id.tv_information);
            tv_preferences = FindViewById<TextView>(Resource.Id.tv_preferences);
            btn_eula = FindViewById<Button>(Resource.Id.btn_eula);

            // The spinner entries come from the log_level_list array resource, and the
            // SpinnerSelected layout renders the closed spinner.
            var adapter = ArrayAdapter.CreateFromResource(this, Resource.Array.log_level_list, Resource.Layout.SpinnerSelected);
            spn_logLevel.Adapter = adapter;

            var prefs = PreferenceManager.GetDefaultSharedPreferences(global::Android.App.Application.Context);
            // The stored index is restored before the listener is attached; with no stored value,
            // the fourth entry (index 3) is selected.
            spn_logLevel.SetSelection(prefs.GetInt(LOGGERLEVEL, 3));
            spn_logLevel.ItemSelected += (sender, e) =>
            {
                // The spinner position is passed straight through as the log level, so the array
                // order must match the levels FileLogger expects.
                FileLogger.SetLogLevel(e.Position);
                ISharedPreferencesEditor editor = prefs.Edit();
                editor.PutInt(LOGGERLEVEL, e.Position);
                // Apply updates the in-memory preferences at once and writes to disk in the
                // background.
                editor.Apply();
            };
            // The AutoRelinquish setting is on by default when it has never been stored.
            swt_relinquish.Checked = prefs.GetBoolean("AutoRelinquish", true);
            swt_relinquish.CheckedChange += (sender, e) =>
            {
                // The new state is sent as bool.ToString(), so analytics receives "True" or
                // "False".
                AnalyticsManager.TagEvent("Autorelinquish", "New value", ((Switch)sender).Checked.ToString());
                ISharedPreferencesEditor editor = prefs.Edit();
                editor.PutBoolean("AutoRelinquish", ((Switch)sender).Checked);
                editor.Apply();
            };

            SetTextTypefaceValue();
            // The handlers are attached only after every button field has been assigned, since
            // each += dereferences its button.
            ButtonClickListener();
        }

        /// <summary>
        /// The result code is ignored for both requests. Archived logs are cleaned after any return
        /// from the share chooser, including a cancel.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == LOG_SHARE)
            {
                exporter.CleanArchivedLogs();
            }
            if (requestCode == EULA)
            {
                // If the EULA is not accepted, this screen returns Result.Ok with an empty intent
                // and closes, leaving the next step to its caller.
                if (!_eulaPresenter.IsEulaAccepted())
                {
                    Intent intent = new Intent();
                    SetResult(Result.Ok, intent);
                    this.Finish();
                }
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            AnalyticsManager.TagScreen(Title);
        }

        private void ClearAllLogs()
        {
            // This calls the same cleanup that runs after a share, then confirms with a long
            // toast.
            exporter.CleanArchivedLogs();
            Toast.MakeText(this, GetString(Resource.String.all_logs_cleared), ToastLength.Long).Show();
        }

        private void AskPermission()
        {
            // The permission is requested only when it is missing and the API level is below 30,
            // using request code 0.
            if (ContextCompat.CheckSelfPermission(global::Android.App.Application.Context, global::Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                try 
                {
                    if ((int)Build.VERSION.SdkInt < 30) {
                        ActivityCompat.RequestPermissions(this, new string[] { global::Android.Manifest.Permission.WriteExternalStorage }, 0);
                    }
                }
                catch (System.Exception ec) 
                {
                    Logger.Debug("ICS Android App", ()=>ec.Message);
                }
            }
        }

        /// <summary>
        /// This sends several attachments in one share intent, as content URIs of the app's file
        /// provider.
        /// </summary>
        private void ShareAllLogs()
        {
            // ActionSendMultiple carries a list of streams, unlike the single ExtraStream used in
            // ShareLatestLog.
            Intent shareIntent = new Intent(Intent.ActionSendMultiple);
            shareIntent.SetType("text/plain");
            PrepareMessageBody(shareIntent);
            // Each returned path is turned into a content URI through FileProvider. GetUriForFile
            // throws if the authority string does not match a provider declared for the app.
            var logs = exporter.PrepareAllLogs();

            IList<IParcelable> uris = new List<IParcelable>();
            foreach (var log in logs)
            {
                var file = new Java.IO.File(log);
                var logUri = FileProvider.GetUriForFile(this, "com.honeywell.ics.provider", file);
                uris.Add(logUri);
            }

            // When there are no log files, a toast is shown and no chooser opens.
            if (uris.Count == 0)
            {
                Toast.MakeText(this, GetString(Resource.String.unavailable_to_share_log), ToastLength.Long).Show();
                return;
            }
            shareIntent.PutParcelableArrayListExtra(Intent.ExtraStream, uris);
            // Launching with LOG_SHARE makes OnActivityResult clean archived logs when the chooser
            // returns.
            StartActivityForResult(Intent.CreateChooser(shareIntent, GetString(Resource.String.share_logs)), LOG_SHARE);
        }

        private void ShareLatestLog()
        {
            Intent shareIntent = new Intent(Intent.ActionSend);
            shareIntent.SetType("text/plain");
            PrepareMessageBody(shareIntent);
            var log = exporter.PrepareCurrentLog();

            Java.IO.File logFile = new Java.IO.File(log);

            // IsFile is false both when the path does not exist and when it names a directory, and
            // either case ends with a toast.
            if (!logFile.IsFile)
            {
                Toast.MakeText(this, GetString(Resource.String.unavailable_to_share_log), ToastLength.Long).Show();
                return;
            }

            global::Android.Net.Uri uri = FileProvider.GetUriForFile(this, "com.honeywell.ics.provider", logFile);
            shareIntent.PutExtra(Intent.ExtraStream, uri);

            StartActivityForResult(Intent.CreateChooser(shareIntent, GetString(Resource.String.share_logs)), LOG_SHARE);
        }

        /// <summary>
        /// Fills in the recipient, a timestamped subject and a build-info body, which mail apps
        /// show as a prefilled message.
        /// </summary>
        private void PrepareMessageBody(Intent intent)
        {
            intent.PutExtra(Intent.ExtraEmail, _mailTo);
            intent.PutExtra(Intent.ExtraSubject, LogInfo());
            intent.PutExtra(Intent.ExtraText, BuildInfo());
        }

        private string BuildInfo()
        {
            // The header is added without a newline, so the AppendLine("") call that follows ends
            // it. The result is the header, the app version line, the code version line and a
            // blank line.
            var buildInformation = new System.Text.StringBuilder("ICS Android Build Information");
            buildInformation.AppendLine("");
            buildInformation.AppendLine("App Version " + PackageManager.GetPackageInfo(PackageName, 0).VersionName);
            buildInformation.AppendLine("Code Version " + PackageManager.GetPackageInfo(PackageName, 0).VersionCode.ToString());
            buildInformation.AppendLine("");

            return buildInformation.ToString();
        }

        private string LogInfo()
        {
            // The local time is formatted with a 24-hour hour that has no leading zero, so a time
            // of 09:05:07 appears as 9.05.07.
            return "ICS Android - Log " + System.DateTime.Now.ToString("MM-dd-yy H.mm.ss");
        }
    }
}
