/*
 * Lets the user pick a stored local user and log in, but only after the EULA is accepted. OnCreate
 * resolves the user service and EULA presenter, loads every user into _users and builds the
 * spinner from their full names, so spinner positions line up with list indexes. UpdateUI rewires
 * the two buttons based on EULA state: before acceptance the login button opens EULAActivity, and
 * after it the button logs in the selected user while the add-user button opens UserActivity.
 * OnActivityResult handles both child screens by request code. A new user is appended and can be
 * logged in at once, and an accepted EULA triggers UpdateUI again. OnResume and OnPause register
 * and clear this activity's RunOnUiThread with UITaskExecutor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;


namespace Honeywell.CpOpen.Tool.ICS.Android
{
    [Activity(
        Label = "Login",
        Icon = "@mipmap/icon",
        Theme = "@style/AppTheme",
        ScreenOrientation = ScreenOrientation.Portrait
    )]
    public class LoginActivity : AppCompatActivity
    {
        private IUserService _userService;
        private IEulaPresenter _eulaPresenter;

        /// <summary>
        /// Index i here matches spinner position i, because each adapter is built from this list in
        /// the same order.
        /// </summary>
        private IList<UserCoreModel> _users;
        private Spinner _usersSpinner;

        /// <summary>
        /// Request codes let OnActivityResult tell a UserActivity result from an EULAActivity
        /// result.
        /// </summary>
        private const int ADD_USER_CODE = 1;
        private const int EULA = 2;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Login);

            _userService = InversionOfControlWrapper.GetInstance().Create<IUserService>();
            // The presenter must be resolved before InitialiseView, because UpdateUI reads
            // IsEulaAccepted.
            _eulaPresenter = InversionOfControlWrapper.GetInstance().Create<IEulaPresenter>();
            // ToList gives a growable list, which OnActivityResult appends to.
            _users = _userService.GetAll().ToList<UserCoreModel>();
            InitialiseView();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == ADD_USER_CODE && resultCode == Result.Ok && data != null)
            {
                // The id comes from the "UserDataKey" extra and defaults to 0 when absent;
                // appending at the end keeps the spinner and list indexes aligned.
                var user = _userService.GetById(data.GetIntExtra("UserDataKey", 0));
                _users.Add(user);

                // The adapter is rebuilt because the old one was given a separate name list from
                // ToList, which the Add above does not change.
                _usersSpinner.Adapter = new SpinnerCustomAdapter(
                this, Resource.Layout.SpinnerItem, _users.Select(u => u.FullName).ToList(), true);


                // Logs in straight away only when the caller set "LoginKey"; otherwise the user
                // stays on this screen with the new entry listed.
                if (data.GetBooleanExtra("LoginKey", false))
                {
                    PerformLogin(user);
                }
            }

            if (requestCode == EULA && resultCode == Result.Ok && data != null)
            {
                // Switches the login button from accept-EULA to login once the EULA screen returns
                // OK.
                UpdateUI();
            }
        }


        void InitialiseView()
        {
            _usersSpinner = FindViewById<Spinner>(Resource.Id.userSpinner);
            _usersSpinner.Adapter = new SpinnerCustomAdapter(this, Resource.Layout.SpinnerItem, _users.Select(u => u.FullName).ToList(), true);
            UpdateUI();
        }

        /// <summary>
        /// Makes the UI ready based on EULA acceptance
        /// </summary>
        void UpdateUI()
        {
            var logInButton = FindViewById<TextView>(Resource.Id.loginButton);
            var addUserButton = FindViewById<TextView>(Resource.Id.addUserButton);
            var userLayout = FindViewById<LinearLayout>(Resource.Id.userLayout);

            // Every handler is detached first because UpdateUI runs on create and again after the
            // EULA returns. Without this, a second call would attach OnLogInPressed twice and one
            // press would log in twice. Removing a handler that was never added does nothing.
            logInButton.Click -= OnLogInPressed;
            logInButton.Click -= OnEULAPressed;
            addUserButton.Click -= OnAddUserPressed;

            if (_eulaPresenter.IsEulaAccepted())
            {
                logInButton.Click += OnLogInPressed;
                logInButton.Text = this.Resources.GetString(Resource.String.login);
                addUserButton.Click += OnAddUserPressed;
                addUserButton.Visibility = ViewStates.Visible;
                userLayout.Visibility = ViewStates.Visible;
            }
            else
            {
                logInButton.Click += OnEULAPressed;
                logInButton.Text = this.Resources.GetString(Resource.String.acceptEula);
                // Invisible hides these views but keeps their layout space.
                addUserButton.Visibility = ViewStates.Invisible;
                userLayout.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Overiding Onbackpressed to prevent navigation to EULA screen.
        /// </summary>
        public override void OnBackPressed()
        {
            // FinishAffinity also finishes the activities below this one with the same affinity in
            // the task, so back leaves the app instead of revealing the EULA screen.
            FinishAffinity();
            base.OnBackPressed();
        }

        /// <summary>
        /// Performs logic for successful login
        /// </summary>
        void PerformLogin(UserCoreModel user)
        {
            // Marks the user as logged in by id before tagging analytics and opening HomeActivity.
            // This activity is not finished, so back from home returns here.
            _userService.Login(user.Id);

            AnalyticsManager.TagUserLogin(user.FirstName, user.LastName);
            var intent = new Intent(Application.Context, typeof(HomeActivity));
            StartActivity(intent);
        }

        void OnEULAPressed(object sender, EventArgs args)
        {
            var intent = new Intent(Application.Context, typeof(EULAActivity));
            StartActivityForResult(intent, EULA);
        }

        void OnLogInPressed(object sender, EventArgs args)
        {
            // With an empty list SelectedItemPosition is invalid, so nothing is done.
            var position = _usersSpinner.SelectedItemPosition;
            // The upper bound also guards against a position the spinner reports beyond the
            // current list.
            if (position < 0 || position >= _users.Count)
            {
                return;
            }
            PerformLogin(_users[position]);
        }

        void OnAddUserPressed(object sender, EventArgs args)
        {
            var intent = new Intent(Application.Context, typeof(UserActivity));
            StartActivityForResult(intent, ADD_USER_CODE);
        }

        /// <summary>
        /// Method to set null to UIRunner and to free up memory.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            // Clears the runner so UITaskExecutor holds no reference to this paused activity.
            UITaskExecutor.SetRunner(null);

        }

        /// <summary>
        /// Method to set current UiRunner and to give you access of runOnUiThread().
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            AnalyticsManager.TagScreen(Title);
            // Registers this activity's RunOnUiThread, so work queued through UITaskExecutor runs
            // on this activity's UI thread while it is in front.
            UITaskExecutor.SetRunner(RunOnUiThread);
        }
    }
}
