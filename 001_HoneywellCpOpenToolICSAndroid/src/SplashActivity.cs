/*
 * Launcher screen that decides where the app starts. OnResume first asks the EULA presenter
 * whether the agreement is accepted, and if not, opens EULAActivity modally for a result.
 * OnActivityResult repeats the routing once an Ok result with data comes back and acceptance is
 * recorded. Routing goes to sign-in when no user is signed in, and to login when a user is signed
 * in but not logged in. Otherwise it logs the stored user in and opens the home screen, finishing
 * the splash each time.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Support.V7.App;

using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    [Activity(Theme = "@style/MyTheme.Splash", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : AppCompatActivity
    {
        private IUserService _userService;

        private IEulaPresenter _eulaPresenter;

        /// <summary>
        /// Request code that ties the EULA result back to this activity in OnActivityResult.
        /// </summary>
        private const int EULA = 1;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // These are resolved in OnCreate because both OnResume and OnActivityResult use them.
            _userService = InversionOfControlWrapper.GetInstance().Create<IUserService>();
            _eulaPresenter = InversionOfControlWrapper.GetInstance().Create<IEulaPresenter>();

            Logger.Debug("ActivityLifeCycleMethod", () => { return "SplashActivity : OnCreate at " + TimeProvider.GetCurrentTime(); });
        }

        protected override void OnPause()
        {
            base.OnPause();
            // The UI runner is registered only between OnResume and OnPause, so this activity
            // supplies no runner to UITaskExecutor while it is paused.
            UITaskExecutor.SetRunner(null);
        }

        protected override void OnResume()
        {
            base.OnResume();

            UITaskExecutor.SetRunner(RunOnUiThread);

            var prefs = PreferenceManager.GetDefaultSharedPreferences(global::Android.App.Application.Context);
            if (!_eulaPresenter.IsEulaAccepted())
            {
                var myIntent = new global::Android.Content.Intent(global::Android.App.Application.Context, typeof(EULAActivity));
                myIntent.PutExtra(EULAActivity.isModal, true);

                // Once acceptance is recorded, OnActivityResult routes and finishes; OnResume,
                // which may still run after that, then skips the routing.
                StartActivityForResult(myIntent, EULA);
            }
            else if (!IsFinishing)
            {
                // Calling Finish after each StartActivity removes the splash from the back stack,
                // so pressing Back on the next screen does not return here.
                if (!_userService.IsSignedIn)
                {
                    StartActivity(new global::Android.Content.Intent(global::Android.App.Application.Context, typeof(SignInActivity)));
                    Finish();
                }
                else if (!_userService.IsLoggedIn)
                {
                    StartActivity(new global::Android.Content.Intent(global::Android.App.Application.Context, typeof(LoginActivity)));
                    Finish();
                }
                else
                {
                     // The already logged-in user is logged in again with its stored id before
                     // HomeActivity is started.
                     _userService.Login(_userService.LoggedUserId);
                    StartActivity(new global::Android.Content.Intent(global::Android.App.Application.Context, typeof(HomeActivity)));
                    Finish();
                }
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, global::Android.Content.Intent data)
        {
            // Only the EULA request is handled. A result that is not Ok, has null data or leaves
            // the EULA unaccepted falls through and leaves the splash open, so the next OnResume
            // shows the EULA again.
            if (requestCode == EULA)
            {
                // Make sure the request was successful
                if (resultCode == Result.Ok)
                {
                    if (data != null)
                    {
                        var prefs = PreferenceManager.GetDefaultSharedPreferences(global::Android.App.Application.Context);

                        if (_eulaPresenter.IsEulaAccepted())
                        {
                            // This uses the same routing order as OnResume, and both copies must
                            // change together to keep the start screen consistent.
                            if (!_userService.IsSignedIn)
                            {
                                StartActivity(new global::Android.Content.Intent(global::Android.App.Application.Context, typeof(SignInActivity)));
                                Finish();
                            }
                            else if (!_userService.IsLoggedIn)
                            {
                                StartActivity(new global::Android.Content.Intent(global::Android.App.Application.Context, typeof(LoginActivity)));
                                Finish();
                            }
                            else
                            {
                                _userService.Login(_userService.LoggedUserId);
                                StartActivity(new global::Android.Content.Intent(global::Android.App.Application.Context, typeof(HomeActivity)));
                                Finish();
                            }
                        }
                    }
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Logger.Debug("ActivityLifeCycleMethod", () => { return "SplashActivity : OnDestroy at " + TimeProvider.GetCurrentTime(); });
        }        
    }
}
