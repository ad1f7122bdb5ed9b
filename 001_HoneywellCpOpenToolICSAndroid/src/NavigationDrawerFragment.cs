/*
 * Builds the navigation drawer: the signed-in user's name and email, a project count, entries for
 * settings, the project list and import, and a sign-out button. Taps on the entries are forwarded
 * to the hosting activity through INavigationDrawerListener. Confirming sign-out clears the stored
 * account data, logs the user out, starts the login screen and finishes the task. The calls must
 * come in order: OnAttach captures the host and loads the typefaces that OnCreateView applies, and
 * HomeActivity must call SetUp before any configuration change or options item reaches the drawer
 * toggle. On first use the drawer opens itself until the nested toggle records in preferences that
 * the user has opened it once.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Authentication;
using Honeywell.CpOpen.Tool.ICS.Android.ViewHolder;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Fragment = Android.Support.V4.App.Fragment;
using View = Android.Views.View;
using ActionBar = Android.Support.V7.App.ActionBar;
using ActionBarDrawerToggle = Android.Support.V4.App.ActionBarDrawerToggle;
using AlertDialog = Android.App.AlertDialog;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class NavigationDrawerFragment : BaseFragment, View.IOnClickListener
    {

        /// <summary>
        /// Root of the inflated layout, kept so OnConfigurationChanged can look up the
        /// navigationItems view after creation.
        /// </summary>
        private View view;
        //Constant

        public interface INavigationDrawerListener
        {
            void ProjectItemSelected();
            void StartImportCPOStudioActivity();

            void StartSettingsActivity();

            void StartLoginActivity();

            void StartProjectListActivity();
        }

        /// <summary>
        /// Bundle key under which OnSaveInstanceState stores the selected position and OnCreate
        /// reads it back.
        /// </summary>
        private const string STATE_SELECTED_POSITION = "selected_navigation_drawer_position";
        /// <summary>
        /// Preference key read into UserLearnedDrawer in OnCreate and set to true by
        /// MyActionBarDrawerToggle the first time the drawer is opened.
        /// </summary>
        private const string PREF_USER_LEARNED_DRAWER = "navigation_drawer_learned";

        private const string PREF_PROJECT_GUID = "IsProjectGuid";

        /// <summary>
        /// Sentinel for AddOrRemoveProperty meaning "add the rule without an anchor view id".
        /// </summary>
        private const int NO_VALUE_TO_ADD_TO_RULE = -1;

        /// <summary>
        /// The margin pairs below are in density-independent units, converted by pixelsToDp and
        /// applied only on non-phone devices in OnConfigurationChanged.
        /// </summary>
        private const int ACTIONS_TOP_MARGIN_NORMAL = 24;
        private const int ACTIONS_TOP_MARGIN_PHONE_LAND = 0;

        private const int SIGN_OUT_BOT_MARGIN_NORMAL = 50;
        private const int SIGN_OUT_BOT_MARGIN_PHONE_LAND = 10;

        private const int USER_PART_TOP_MARGIN_NORMAL = 50;
        private const int USER_PART_TOP_MARGIN_PHONE_LAND = 0;

        private const int USER_PART_LEFT_MARGIN_NORMAL = 10;
        private const int USER_PART_LEFT_MARGIN_PHONE_LAND = 0;

        private const int USER_DATA_LEFT_MARGIN_NORMAL = 10;
        private const int USER_DATA_LEFT_MARGIN_PHONE_LAND = 0;

        //Variable
        private int _mCurrentSelectedPosition;
        /// <summary>
        /// Created in SetUp and null until then, so OnConfigurationChanged and
        /// OnOptionsItemSelected depend on SetUp having run.
        /// </summary>
        private ActionBarDrawerToggle _mDrawerToggle;
        /// <summary>
        /// True when the fragment was recreated from saved state; SetUp then skips opening the
        /// drawer automatically.
        /// </summary>
        private bool _mFromSavedInstanceState;
        private DrawerLayout _drawerLayout;
        /// <summary>
        /// The drawer panel view that OpenDrawer, CloseDrawer and IsDrawerOpen act on, found by id
        /// in SetUp.
        /// </summary>
        private View _fragmentContainerView;

        private View _footerView;

        private Button _signoutButton;
        private TextView _userName;
        private TextView _userEmailId;
        private TextView _projectList;
        private TextView _importText;

        /// <summary>
        /// Loaded in OnAttach and assigned to the text views in OnCreateView, which the fragment
        /// lifecycle runs after attach.
        /// </summary>
        private Typeface _typeMedium;
        private Typeface _typeBold;
        private Typeface _typeBook;

        /// <summary>
        /// Set only when the host implements INavigationDrawerListener and cleared in OnDetach; the
        /// null-conditional calls make the entry taps do nothing when it is absent.
        /// </summary>
        private INavigationDrawerListener _navDrawerCallback;

        public DrawerLayout NavDrawLayout { get => _drawerLayout; set => _drawerLayout = value; }
        /// <summary>
        /// Assigned by a direct cast in OnAttach, so any host that is not a HomeActivity throws an
        /// InvalidCastException there.
        /// </summary>
        private HomeActivity _homeActivity;
        private IOpenProjectManager _openProjectManager;

        /// <summary>
        /// A new dialog is built each time ShowLogOutDialog runs; both handlers dismiss whichever
        /// one was built last.
        /// </summary>
        private AlertDialog _logOutDialog;
        private Button _dialogPositiveButton;
        private Button _dialogNegativeButton;

        private IProjectService _projectService;
        IUserPreferences _preferences;
        private IUserService _userService;

        private LinearLayout _settingsLL = null;
        private LinearLayout _projectLL = null;
        private LinearLayout _importLL = null;
        private RelativeLayout _userPartRL = null;
        private LinearLayout _userDataLL = null;
        private ImageView _userImage = null;
        /// <summary>
        /// Read from preferences in OnCreate and passed to the drawer toggle in SetUp. It decides
        /// whether the drawer opens on its own and whether the first open still has to be recorded.
        /// </summary>
        public bool UserLearnedDrawer;

        public NavigationDrawerFragment()
        {
        }

        string _serviceId;


        /// <summary>
        /// Supplies the context and service id that the logout handler passes to LoginManager. The
        /// same context resolves the button colors in ShowLogOutDialog, so this must be called
        /// before the sign-out dialog is shown.
        /// </summary>
        public void SetServiceId(Context context, string serviceId)
        {
            _context = context;
            _serviceId = serviceId;
        }

        /// <summary>
        /// Resolves the services from the IoC container and reads the "learned drawer" flag. Only
        /// on recreation does it restore the saved position and mark the instance as restored.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            Logger.Debug("ActivityLifeCycleMethod", () => "NavigationDrawerFragment : OnCreate at " + TimeProvider.GetCurrentTime());
            base.OnCreate(savedInstanceState);
            _projectService = InversionOfControlWrapper.GetInstance().Create<IProjectService>();
            _userService = InversionOfControlWrapper.GetInstance().Create<IUserService>();
            HasOptionsMenu = true;
            _preferences = InversionOfControlWrapper.GetInstance().Create<IUserPreferences>();
            UserLearnedDrawer = _preferences.GetValue<bool>(PREF_USER_LEARNED_DRAWER);

            if (savedInstanceState != null)
            {
                _mCurrentSelectedPosition = savedInstanceState.GetInt(STATE_SELECTED_POSITION);
                _mFromSavedInstanceState = true;
            }
        }

        private Context _context = null;

        private LoginManager _loginmngr;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                Bundle savedInstanceState)
        {
            // Inflated without attaching to the container, because the fragment manager adds the
            // returned view itself.
            view = inflater.Inflate(Resource.Layout.fragment_navigation_drawer,
                container, false);

            _footerView = (Activity.GetSystemService(Context.LayoutInflaterService) as LayoutInflater)
                   .Inflate(Resource.Layout.nav_drawer_footer_layout, null, false);

            _userName = view.FindViewById<TextView>(Resource.Id.userFullName);
            _userEmailId = view.FindViewById<TextView>(Resource.Id.userEmail);

            // The user's name and email are copied only once, at view creation; nothing in this
            // class refreshes them later.
            _userName.Text = CurrentUser.FullName;
            _userEmailId.Text = CurrentUser.Email;

            _projectList = view.FindViewById<TextView>(Resource.Id.textViewProjectList);
            _importText = view.FindViewById<TextView>(Resource.Id.textViewImportCPOStudio);
            _openProjectManager = InversionOfControlWrapper.GetInstance().Create<IOpenProjectManager>();

            _settingsLL = (LinearLayout)view.FindViewById(Resource.Id.settingsLayout);
            _importLL = (LinearLayout)view.FindViewById(Resource.Id.importLayout);
            _projectLL = (LinearLayout)view.FindViewById(Resource.Id.projectlayout);
            _userPartRL = (RelativeLayout)view.FindViewById(Resource.Id.userPart);
            _userDataLL = (LinearLayout)view.FindViewById(Resource.Id.userData);
            _userImage = (ImageView)view.FindViewById(Resource.Id.userImage);
            // The settings, project and import entries only forward taps to the host callback;
            // this fragment starts no activity itself.
            _settingsLL.Click += delegate
            {
                _navDrawerCallback?.StartSettingsActivity();
            };

            _userName.Typeface = _typeBold;
            _userEmailId.Typeface = _typeBook;
            _projectList.Typeface = _typeMedium;
            _importText.Typeface = _typeMedium;
            _projectLL.Click += delegate
            {
                _navDrawerCallback?.StartProjectListActivity();
            };

            _importLL.Click += delegate
            {
                _navDrawerCallback?.StartImportCPOStudioActivity();
            };

            _signoutButton = view.FindViewById<Button>(Resource.Id.signoutButton);
            _signoutButton.Typeface = _typeMedium;

            _signoutButton.Click += delegate
            {
                ShowLogOutDialog();
            };

            // Counts projects by materializing GetAll; with three stored projects, the count
            // string is formatted with 3. UpdateTextData repeats this step so the host can refresh
            // the count.
            _projectList.Text = string.Format(Resources.GetString(Resource.String.parametrize_projects_count), _projectService.GetAll().ToList().Count);

            return view;
        }

        /// <summary>
        /// Copies the project name into the host's ProjectName and action bar title, then reapplies
        /// the action bar typeface so the new title uses it.
        /// </summary>
        private void SetTitleOnSelectionChanged(ProjectCoreModel project)
        {
            _homeActivity.ProjectName = project.ProjectName;
            _homeActivity.SupportActionBar.Title = project.ProjectName;
            _homeActivity.SetActionbarTypeface();
        }

        /// <summary>
        /// Captures the callback when the host implements it, then casts the host and loads the
        /// three font assets from its AssetManager.
        /// </summary>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            if (context is INavigationDrawerListener)
            {
                _navDrawerCallback = (INavigationDrawerListener)context;
            }

            _homeActivity = (HomeActivity)context;

            _typeMedium = Typeface.CreateFromAsset(_homeActivity.Assets, "fonts/HoneywellSans-Medium.otf");
            _typeBold = Typeface.CreateFromAsset(_homeActivity.Assets, "fonts/HoneywellSans-Bold.otf");
            _typeBook = Typeface.CreateFromAsset(_homeActivity.Assets, "fonts/HoneywellSans-Book.otf");
        }

        public override void OnDetach()
        {
            base.OnDetach();
            _navDrawerCallback = null;
        }

        /// <summary>
        /// Persists the selected position under STATE_SELECTED_POSITION so OnCreate can restore it
        /// after recreation.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutInt(STATE_SELECTED_POSITION, _mCurrentSelectedPosition);
        }

        /// <summary>
        /// Forwards the change to the drawer toggle. On non-phone devices it then rearranges the
        /// user header: in landscape the image aligns left and the user data sits to its right; in
        /// portrait the data sits below the image, centered. Traced in portrait, the margins are
        /// user data left 0, user part left 0 and top 50, items top 24, sign-out bottom 50; in
        /// landscape they are 10, 10, 0, 0 and 10. RequestLayout runs on every device.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            _mDrawerToggle.OnConfigurationChanged(newConfig);
            bool isPortrait = newConfig.Orientation == global::Android.Content.Res.Orientation.Portrait;
            if (!Resources.GetBoolean(Resource.Boolean.Phone))
            {
                RelativeLayout.LayoutParams userPartRelParams = (RelativeLayout.LayoutParams)_userPartRL.LayoutParameters;
                RelativeLayout.LayoutParams userDataLinParams = (RelativeLayout.LayoutParams)_userDataLL.LayoutParameters;
                RelativeLayout.LayoutParams userSignOutParams = (RelativeLayout.LayoutParams)_signoutButton.LayoutParameters;

                AddOrRemoveProperty(_userImage, global::Android.Widget.LayoutRules.AlignParentLeft, !isPortrait);
                AddOrRemoveProperty(_userDataLL, global::Android.Widget.LayoutRules.CenterVertical, isPortrait);
                AddOrRemoveProperty(_userDataLL, global::Android.Widget.LayoutRules.RightOf, !isPortrait, Resource.Id.userImage);
                AddOrRemoveProperty(_userDataLL, global::Android.Widget.LayoutRules.Below, isPortrait, Resource.Id.userImage);
                AddOrRemoveProperty(_userDataLL, global::Android.Widget.LayoutRules.CenterInParent, isPortrait);

                userDataLinParams.LeftMargin = isPortrait ? pixelsToDp(USER_DATA_LEFT_MARGIN_PHONE_LAND) : pixelsToDp(USER_DATA_LEFT_MARGIN_NORMAL);

                userPartRelParams.LeftMargin = isPortrait ? pixelsToDp(USER_PART_LEFT_MARGIN_PHONE_LAND) : pixelsToDp(USER_PART_LEFT_MARGIN_NORMAL);
                userPartRelParams.TopMargin = isPortrait ? pixelsToDp(USER_PART_TOP_MARGIN_NORMAL) : pixelsToDp(USER_PART_TOP_MARGIN_PHONE_LAND);

                RelativeLayout.LayoutParams navigationItemsParams = (RelativeLayout.LayoutParams)view.FindViewById(Resource.Id.navigationItems).LayoutParameters;

                navigationItemsParams.TopMargin = isPortrait ? pixelsToDp(ACTIONS_TOP_MARGIN_NORMAL) : pixelsToDp(ACTIONS_TOP_MARGIN_PHONE_LAND);

                userSignOutParams.BottomMargin = isPortrait ? pixelsToDp(SIGN_OUT_BOT_MARGIN_NORMAL) : pixelsToDp(SIGN_OUT_BOT_MARGIN_PHONE_LAND);
            }
            _userPartRL.RequestLayout();
            _userDataLL.RequestLayout();
            _userImage.RequestLayout();
            _signoutButton.RequestLayout();
        }

        /// <summary>
        /// Treats the argument as density-independent units and returns whole pixels for the
        /// current display. At density 2.0, 24 becomes 48; the fraction is truncated by the cast.
        /// </summary>
        private int pixelsToDp(int pixelsValue)
        {
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, pixelsValue, Resources.DisplayMetrics);
        }

        /// <summary>
        /// Adds the rule when flag is true, with subjectToAdd as the anchor view id when one is
        /// given; otherwise it removes the rule. Reassigning LayoutParameters makes the view pick
        /// up the edited rules. For example, RightOf with Resource.Id.userImage places the view to
        /// the right of the image.
        /// </summary>
        private void AddOrRemoveProperty(View view, LayoutRules property, Boolean flag, int subjectToAdd = NO_VALUE_TO_ADD_TO_RULE)
        {
            RelativeLayout.LayoutParams rulelayParam = (RelativeLayout.LayoutParams)view.LayoutParameters;
            if (flag)
            {
                if (subjectToAdd == NO_VALUE_TO_ADD_TO_RULE)
                {
                    rulelayParam.AddRule(property);
                }
                else
                {
                    rulelayParam.AddRule(property, subjectToAdd);
                }
            }
            else
            {
                rulelayParam.RemoveRule(property);
            }
            view.LayoutParameters = rulelayParam;
        }

        /// <summary>
        /// Returns false before SetUp has supplied the drawer layout.
        /// </summary>
        public bool IsDrawerOpen()
        {
            return _drawerLayout != null && _drawerLayout.IsDrawerOpen(_fragmentContainerView);
        }

        /// <summary>
        /// While the drawer is open, the action bar shows the title in standard navigation mode.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            if (_drawerLayout != null && IsDrawerOpen())
            {
                ShowGlobalContextActionBar();
            }

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Lets the toggle consume taps on the hamburger (home) item before normal menu
            // handling.
            if (_mDrawerToggle.OnOptionsItemSelected(item))
            {
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public void UpdateTextData()
        {
            _projectList.Text = string.Format(Resources.GetString(Resource.String.parametrize_projects_count), _projectService.GetAll().ToList().Count);
        }

        /// <summary>
        /// Does nothing before SetUp, because the null-conditional call skips a missing layout.
        /// </summary>
        public void CloseDrawerFragment()
        {
            _drawerLayout?.CloseDrawer(_fragmentContainerView);
        }

        private void ShowGlobalContextActionBar()
        {
            using (ActionBar actionBar = GetActionBar())
            {
                actionBar.SetDisplayShowTitleEnabled(true);
                actionBar.NavigationMode = ActionBar.NavigationModeStandard;
            }
        }

        private ActionBar GetActionBar()
        {
            return ((AppCompatActivity)Activity).SupportActionBar;
        }

        /// <summary>
        /// Guarded on the container view, which SetUp assigns together with _drawerLayout.
        /// </summary>
        private void OpenNavView()
        {
            if (_fragmentContainerView != null)
            {
                _drawerLayout.OpenDrawer(_fragmentContainerView);
            }
        }

        /// <summary>
        /// Order matters: the views and action bar come first, then the toggle built from
        /// UserLearnedDrawer. The drawer opens on its own only when the user has never opened it,
        /// the fragment is not restored, and no project is open (id 0). SyncState then matches the
        /// hamburger indicator to the drawer state before the toggle is registered as the drawer
        /// listener.
        /// </summary>
        public void SetUp(HomeActivity homeActivity, int fragmentId, DrawerLayout drawerLayout)
        {
            _fragmentContainerView = homeActivity.FindViewById(fragmentId);
            _drawerLayout = drawerLayout;
            SetActionBar();

            drawerLayout.SetDrawerShadow(Resource.Drawable.drawer_shadow, GravityFlags.Start);
            _mDrawerToggle = new MyActionBarDrawerToggle(homeActivity, this, drawerLayout,
                Resource.Drawable.hamburger, Resource.String.drawer_open_text, Resource.String.drawer_close_text, UserLearnedDrawer);

            int openProjectId = _openProjectManager.GetOpenProjectId();
            
            if (!UserLearnedDrawer && !_mFromSavedInstanceState && openProjectId == 0)
            {
                OpenNavView();
            }

            _mDrawerToggle.SyncState();
            drawerLayout.SetDrawerListener(_mDrawerToggle);
        }

        private void SetActionBar()
        {
            using (ActionBar actionBar = GetActionBar())
            {
                actionBar.SetDisplayHomeAsUpEnabled(true);
                actionBar.SetHomeButtonEnabled(true);
                actionBar.SetHomeAsUpIndicator(Resource.Drawable.hamburger);
            }
        }

        public void OnClick(View v)
        {
        }

        /// <summary>
        /// Styles the buttons only after Show, because AlertDialog creates its buttons when it is
        /// first shown. Both buttons get 19sp text: the negative one uses the sign-out negative
        /// color and the positive one the app color.
        /// </summary>
        public void ShowLogOutDialog()
        {
            AlertDialog.Builder dialog = new AlertDialog.Builder(Context);
            View messageDialogView = ((LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.custom_message_view, null, false);
            dialog.SetView(messageDialogView);
            dialog.SetPositiveButton(Resources.GetString(Resource.String.posBtnName),
                    HandleLogOutDialogOKButtonClick);
            dialog.SetNegativeButton(Resources.GetString(Resource.String.negBtnName),
                    HandleLogOutDialogCancelButtonClick);
            _logOutDialog = dialog.Create();

            _logOutDialog.Show();

            _dialogPositiveButton = _logOutDialog.GetButton((int)DialogButtonType.Positive);
            _dialogNegativeButton = _logOutDialog.GetButton((int)DialogButtonType.Negative);
            _dialogNegativeButton.SetTextSize(ComplexUnitType.Sp,19);
            _dialogNegativeButton.SetTextColor(new global::Android.Graphics.Color(global::Android.Support.V4.Content.ContextCompat.GetColor(_context, Resource.Color.signout_negative_button_color)));
            _dialogPositiveButton.SetTextSize(ComplexUnitType.Sp, 19);
            _dialogPositiveButton.SetTextColor(new global::Android.Graphics.Color(global::Android.Support.V4.Content.ContextCompat.GetColor(_context, Resource.Color.cpo_app_color)));
        }

        /// <summary>
        /// Runs in order: the analytics tag, dismissing the dialog, deleting the stored account
        /// data, logging out in the user service, and asking the host to start login.
        /// FinishAffinity then closes this activity and the ones below it in the task with the same
        /// affinity.
        /// </summary>
        private void HandleLogOutDialogOKButtonClick(object sender, EventArgs e)
        {
            Utility.AnalyticsManager.TagUserLogout();
            Logger.Debug("Handling", () => "ButtonClicked (HandleLogOutDialogButtonClick)" + " in NavigationDrawerFragment" + " at time " + TimeProvider.GetCurrentTime());
            _logOutDialog.Dismiss();
            _loginmngr = new LoginManager(_context, _serviceId);
            _loginmngr.DeleteAccountStoreData();
            _userService.Logout();
            _navDrawerCallback?.StartLoginActivity();
            Activity.FinishAffinity();
        }

        /// <summary>
        /// Cancelling only logs the click and dismisses the dialog; no state changes.
        /// </summary>
        private void HandleLogOutDialogCancelButtonClick(object sender,
               EventArgs e)
        {
            Logger.Debug(
                    "Handling",
                    () => "ButtonClicked (HandleLogOutDialogCancelButtonClick)"
                            + " in NavigationDrawerFragment" + " at time "
                            + TimeProvider.GetCurrentTime());
            _logOutDialog.Dismiss();
        }

        /// <summary>
        /// Drawer toggle that invalidates the host's options menu on every open and close, so
        /// OnCreateOptionsMenu runs again with the new drawer state.
        /// </summary>
        internal class MyActionBarDrawerToggle : ActionBarDrawerToggle
        {
            private HomeActivity owner;
            private NavigationDrawerFragment fragmentA;
            private bool isDrawer = false;
            IUserPreferences _preferences;
            public MyActionBarDrawerToggle(HomeActivity activity, NavigationDrawerFragment fragment, DrawerLayout layout,
                    int imgRes, int openRes, int closeRes, bool _isDrawer)
                : base(activity, layout, imgRes, openRes, closeRes)
            {
                owner = activity;
                fragmentA = fragment;
                isDrawer = _isDrawer;
                _preferences = InversionOfControlWrapper.GetInstance().Create<IUserPreferences>();
            }

            public override void OnDrawerClosed(View drawerView)
            {
                // Ignores drawer events that arrive once the fragment is no longer added to its
                // activity.
                if (!fragmentA.IsAdded)
                {
                    return;
                }
                owner.InvalidateOptionsMenu();
            }



            public override void OnDrawerOpened(View drawerView)
            {
                if (!fragmentA.IsAdded)
                {
                    return;
                }
                // isDrawer starts as the stored "learned" flag, so the preference is written at
                // most once for each toggle instance.
                if (!isDrawer)
                {
                    isDrawer = true;
                    _preferences.SetValue(PREF_USER_LEARNED_DRAWER, true);
                }
                owner.InvalidateOptionsMenu();
            }
        }

        /// <summary>
        /// Only logs after the base teardown; the fields are not released here.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            Logger.Debug("ActivityLifeCycleMethod", () => "NavigationDrawerFragment : OnDestroy at " + TimeProvider.GetCurrentTime());
        }
    }
}
