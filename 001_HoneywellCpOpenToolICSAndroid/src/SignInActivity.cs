/*
 * Signs the user in through a LoginManager and then hands over to the LoginActivity user-selection
 * screen. OnCreate resolves the user service, hides the action bar and calls
 * InitialiseLoginModule. That method builds the manager with the app label, subscribes to its two
 * events, and either loads the sign-in page under request code 1 or, when the service already
 * reports a signed-in user, goes straight to LoginActivity. The completion handler continues only
 * when both the event flag and IsSignedIn are true. Otherwise it shows a failure toast through
 * UITaskExecutor and finishes. The first-time event closes the sign-in page and reloads it.
 * OnResume and OnPause set and clear the UI runner that those toasts depend on.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using System;
using Android.Widget;
using Android.Preferences;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CpOpen.Tool.ICS.Android.Authentication;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Model;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    [Activity(
        Label = "LoginActivity",
        Icon = "@mipmap/icon",
        Theme = "@style/AppTheme",
        ScreenOrientation = ScreenOrientation.Portrait
    )]
    public class SignInActivity : AppCompatActivity
    {
        const string PROFILENAME = "ProfileName";
        const string EID = "EID";

        /// <summary>
        /// Stays null until InitialiseLoginModule creates it; both event handlers use it.
        /// </summary>
        LoginManager _loginmngr = null;


        private IUserService _userService;
        /// <summary>
        /// The same request code goes to FinishActivity and LoadSigninPage, so a sign-in page
        /// started earlier can be closed by it.
        /// </summary>
        int loginValue = 1; // Request code used for the sign in page
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _userService = InversionOfControlWrapper.GetInstance().Create<IUserService>();
            SetContentView(Resource.Layout.LoginActivity);
            SupportActionBar.Hide();
            InitialiseLoginModule();

            Logger.Debug("ActivityLifeCycleMethod", () => "LoginActivity : OnCreate at " + TimeProvider.GetCurrentTime());
        }

        /// <summary>
        /// Disable' the back press. Login screen should not navigate back.
        /// </summary>
        public override void OnBackPressed()
        {
            this.Finish();
            base.OnBackPressed();
        }

        /// <summary>
        /// Initializes the Login.
        /// </summary>
        void InitialiseLoginModule()
        {
            // Finishes any activity this one started with request code 1, so an earlier sign-in
            // page is closed before a new one is loaded.
            this.FinishActivity(loginValue);
            _loginmngr = new LoginManager(this, ApplicationInfo.LoadLabel(PackageManager));
            // Handlers are attached before LoadSigninPage so no completion raised during sign-in
            // is missed.
            _loginmngr.OnSignInCompleted += Loginmngr_OnSignInCompleted;
            _loginmngr.OnFirstTimeGoogleSignIn += Loginmngr_OnFirstTimeGoogleSignIn;
            try
            {
                if (_userService.IsSignedIn == false)
                {
                    _loginmngr.LoadSigninPage(loginValue);
                }
                else
                {
                    StartLogIn();
                }
            }
            catch (System.Exception ex)
            {
                Logger.Fatal("Exception", () => string.Format($"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}"));
            }
        }

        /// <summary>
        /// Opens the user selection screen.
        /// </summary>
        void StartLogIn()
        {           
            using (ISharedPreferences settings = PreferenceManager.GetDefaultSharedPreferences(Application.Context))
            {
                // This activity is not finished here, so it stays beneath LoginActivity in the
                // back stack.
                StartActivity(new Intent(Application.Context, typeof(LoginActivity)));
            }
        }

        public void ShowAlertDialog(bool isSuccessful)
        {
            Toast.MakeText(this, Resources.GetString(Resource.String.authFailed), ToastLength.Short).Show();
        }

        /// <summary>
        /// Handles the OnFirstTimeGoogleSignIn of loginManager.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="isSignInSuccessFul"></param>
        void Loginmngr_OnFirstTimeGoogleSignIn(object sender, bool isSignInSuccessFul)
        {
            // The isSignInSuccessFul value is not read. The user gets a long toast, the current
            // sign-in page with code 1 is closed, and a fresh one is loaded.
            Toast.MakeText(this,"For first time sign in please use Honeywell EID", ToastLength.Long).Show();
            this.FinishActivity(loginValue);
            StartChildActivity(loginValue);
        }

        /// <summary>
        /// Start new activity. Login screen is loaded
        /// </summary>
        void StartChildActivity(int loginVaue)
        {
            // Loads the page with the loginValue field, code 1, which is what FinishActivity
            // targets.
            _loginmngr.LoadSigninPage(loginValue);
        }

        /// <summary>
        /// Handles the OnSignInCompleted of loginManager.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="isSignInSuccessFul"></param>
        void Loginmngr_OnSignInCompleted(object sender, bool isSignInSuccessFul)
        {
            Logger.Debug("Login", () => "isSignInSuccessFul value = " + isSignInSuccessFul + "IsSigned in value  " + _userService.IsSignedIn + TimeProvider.GetCurrentTime());
            // Two checks must pass. For example, a true flag with IsSignedIn false still takes the
            // failure path: a toast, then Finish.
            if (isSignInSuccessFul)
            {
                if (_userService.IsSignedIn)
                {
                    // Looks up the user by LoggedUserId. If none is found, the null-conditional
                    // passes null names to analytics instead of throwing.
                    UserCoreModel loggedUserDetails = _userService.GetById(_userService.LoggedUserId);
                    AnalyticsManager.TagUserRegister(loggedUserDetails?.FirstName, loggedUserDetails?.LastName);
                    StartLogIn();
                }
                else
                {
                    // The toast is queued through UITaskExecutor and Finish is called right after,
                    // without waiting for it to show.
                    UITaskExecutor.Execute(() =>
                    {
                        ShowAlertDialog(_userService.IsSignedIn);
                    });
                    this.Finish();
                }

            }
            else
            {
                UITaskExecutor.Execute(() =>
                {
                    ShowAlertDialog(isSignInSuccessFul);
                });
                this.Finish();
            }
        }

        /// <summary>
        /// LifeCycle method that is invoked when login Activity is destroyed.
        /// Serves as garbage collector
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Logger.Debug("ActivityLifeCycleMethod", () => "SignInActivity : OnDestroy at " + TimeProvider.GetCurrentTime());
        }


        /// <summary>
        /// Method to set null to UIRunner and to free up memory.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            // Clears the runner while paused, so UITaskExecutor no longer targets this activity.
            UITaskExecutor.SetRunner(null);

        }

        /// <summary>
        /// Method to set current UiRunner and to give you access of runOnUiThread().
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            AnalyticsManager.TagScreen("Sign In");
            // Restores RunOnUiThread as the runner that the sign-in handlers' UITaskExecutor calls
            // depend on.
            UITaskExecutor.SetRunner(RunOnUiThread);
        }
    }
}
