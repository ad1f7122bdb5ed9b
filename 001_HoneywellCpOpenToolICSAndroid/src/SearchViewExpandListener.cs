using Android.App;
using Android.Views;
using Java.Lang;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Hides the action menu items while the search view is expanded and restores them when it
    /// collapses.
    /// </summary>
    public class SearchViewExpandListener : Java.Lang.Object, IMenuItemOnActionExpandListener
    {
        /// <summary>
        /// Typed as object so one listener serves both activities and fragments; the branches below
        /// test the real type.
        /// </summary>
        private object _activity;
        private object _adapter;
        private readonly IMenu _menu;

        public SearchViewExpandListener(object adapter, object activity, IMenu menu)
        {
            _adapter = adapter;
            _activity = activity;
            _menu = menu;

        }
        /// <summary>
        /// Mehtod Name: OnMenuItemActionCollapse
        /// Description: This method is used to handle the Action menu collapse event
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool OnMenuItemActionCollapse(IMenuItem item)
        {
            // For activities, Up navigation is turned back on when search closes, matching the
            // disable on expand.
            if (_activity is BaseActionBarActivity)
            {
                (_activity as BaseActionBarActivity).SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            else if (_adapter is NavigationDrawerFragment && _activity is NetworkFragment && (_activity as NetworkFragment).NetworkAdapter != null)
            {
                (_activity as NetworkFragment).NetworkAdapter.Filter.InvokeFilter(new String(string.Empty));
            }
            // Runs on every collapse whichever branch was taken; returning true lets the item
            // collapse.
            ShowMenuItems();
            return true;

        }
        /// <summary>
        /// Method NAme : OnMenuItemActionExpand
        /// Method Description : This Method is used to hide them enu items on Search Expand
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool OnMenuItemActionExpand(IMenuItem item)
        {
            // An activity check comes first, so a fragment branch is reached only when the
            // activity argument is not a BaseActionBarActivity.
            if (_activity is BaseActionBarActivity)
            {
                (_activity as BaseActionBarActivity).SupportActionBar.SetDisplayHomeAsUpEnabled(false);
            }
            else if (_adapter is NavigationDrawerFragment && (_activity is NetworkFragment) && (_adapter as NavigationDrawerFragment).IsDrawerOpen())
            {
                // Closes the open drawer so it does not sit over the expanded search view.
                NavigationDrawerFragment navigationDrawerFragment = _adapter as NavigationDrawerFragment;
                navigationDrawerFragment.NavDrawLayout.CloseDrawers();
            }
            // Returning true lets the item expand.
            HideMenuItems();
            return true;
        }
        /// <summary>
        /// Method Name : HideMenuItems
        /// Description : This Method is used to hide the menu items
        /// </summary>
        private void HideMenuItems()
        {
            // Each lookup is null-checked, so menus that lack some of these items are left
            // unchanged.
            _menu?.FindItem(Resource.Id.action_send)?.SetVisible(false);
            _menu?.FindItem(Resource.Id.action_announce)?.SetVisible(false);
            _menu?.FindItem(Resource.Id.action_add)?.SetVisible(false);
            _menu?.FindItem(Resource.Id.action_reminder)?.SetVisible(false);

        }
        /// <summary>
        /// Method Name : ShowMenuItems
        /// Description : This Method is used to dispaly menu items
        /// </summary>
        private void ShowMenuItems()
        {
            _menu?.FindItem(Resource.Id.action_send)?.SetVisible(true);
            _menu?.FindItem(Resource.Id.action_announce)?.SetVisible(true);
            _menu?.FindItem(Resource.Id.action_add)?.SetVisible(true);
            _menu?.FindItem(Resource.Id.action_reminder)?.SetVisible(true);
        }
    }
}
