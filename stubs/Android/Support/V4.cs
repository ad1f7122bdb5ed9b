// Stand-in for the Android Support v4 library (Xamarin.Android.Support.v4): fragments and their
// manager with transactions and a back stack, the fragment activity, pager adapters and the
// view pager, the drawer layout and its toggle, ContextCompat, ActivityCompat and FileProvider.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    /// <summary>An activity with fragments; they follow its lifecycle and share its options menu.</summary>
    public class FragmentActivity : Activity
    {
        public FragmentActivity()
        {
            SupportFragmentManager = new FragmentManager(this, null);
        }

        public FragmentManager SupportFragmentManager { get; }

        /// <summary>How far the activity has come: 0 none, 1 created, 2 after OnCreate, 3 started, 4 resumed.</summary>
        internal int State { get; private set; }

        private void MoveTo(int state)
        {
            State = state;
            SupportFragmentManager.MoveAll(state);
        }

        public override void PerformCreate(Bundle savedInstanceState)
        {
            State = 1;
            OnCreate(savedInstanceState);
            MoveTo(2);
        }

        public override void PerformStart()
        {
            OnStart();
            MoveTo(3);
        }

        public override void PerformResume()
        {
            OnResume();
            MoveTo(4);
        }

        public override void PerformPause()
        {
            MoveTo(3);
            OnPause();
        }

        public override void PerformStop()
        {
            MoveTo(2);
            OnStop();
        }

        public override void PerformDestroy()
        {
            MoveTo(0);
            base.PerformDestroy();
        }

        /// <summary>A result for a fragment (request code with its index above 16 bits) goes to that fragment.</summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            var index = (requestCode >> 16) - 1;
            if (index >= 0)
            {
                SupportFragmentManager.ForResult(index)?.OnActivityResult(requestCode & 0xFFFF, (int)resultCode, data);
            }
        }

        internal void StartActivityFromFragment(Fragment fragment, Intent intent, int requestCode)
        {
            // Request codes wider than 16 bits silently lose their high bits here. The library
            // throws IllegalArgumentException for them, because only the low 16 bits are free for
            // a fragment's code.
            base.StartActivityForResult(intent, requestCode == -1 ? -1 : ((SupportFragmentManager.IndexForResult(fragment) + 1) << 16) + (requestCode & 0xFFFF));
        }

        /// <summary>The back key: the last fragment transaction on the back stack is undone, else the activity closes.</summary>
        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate())
            {
                Finish();
            }
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            foreach (var fragment in SupportFragmentManager.Active())
            {
                fragment.OnConfigurationChanged(newConfig);
            }
        }

        internal override void CreateFragmentOptionsMenus(IMenu menu)
        {
            foreach (var fragment in SupportFragmentManager.Active().Where(f => f.HasOptionsMenu && f.MenuVisible && !f.IsHidden))
            {
                fragment.OnCreateOptionsMenu(menu, MenuInflater);
            }
        }

        public override bool PerformOptionsItemSelected(IMenuItem item)
        {
            return OnOptionsItemSelected(item)
                || SupportFragmentManager.Active().Where(f => f.HasOptionsMenu && f.MenuVisible && !f.IsHidden).Any(f => f.OnOptionsItemSelected(item));
        }
    }

    public class Fragment : Java.Lang.Object
    {
        private FragmentManager _childFragmentManager;

        public FragmentActivity Activity { get; internal set; }

        public Context Context => Activity;

        public Bundle Arguments { get; set; }

        /// <summary>The manager this fragment was added to.</summary>
        public FragmentManager FragmentManager { get; internal set; }

        public FragmentManager ChildFragmentManager => _childFragmentManager ?? (_childFragmentManager = new FragmentManager(Activity, this));

        public View View { get; internal set; }

        public int Id { get; internal set; }

        public string Tag { get; internal set; }

        public bool HasOptionsMenu { get; set; }

        /// <summary>Whether the fragment's options menu is shown (a pager hides other pages' menus).</summary>
        public bool MenuVisible { get; set; } = true;

        public bool IsAdded => Activity != null && State > 0 && FragmentManager != null && FragmentManager.IsAdded(this);

        public bool IsHidden { get; internal set; }

        public bool IsVisible => IsAdded && !IsHidden && View != null && View.Visibility == ViewStates.Visible;

        public Resources Resources => (Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to Activity")).Resources;

        public LayoutInflater LayoutInflater => new LayoutInflater(Activity, ChildFragmentManager);

        /// <summary>0 none, 1 created, 2 view and activity created, 3 started, 4 resumed.</summary>
        internal int State { get; set; }

        internal int ContainerId { get; set; }

        internal bool FromLayout { get; set; }

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartActivityFromFragment(this, intent, requestCode);

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnHiddenChanged(bool hidden)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
            _childFragmentManager?.Active().ToList().ForEach(f => f.OnConfigurationChanged(newConfig));
        }

        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        internal void MoveChildren(int state) => _childFragmentManager?.MoveAll(state);
    }

    /// <summary>A fragment showing a list (the ListView with id android.R.id.list).</summary>
    public class ListFragment : Fragment
    {
        private IListAdapter _adapter;

        public ListView ListView { get; private set; }

        /// <summary>Set before the view exists, the adapter is given to the list once it does.</summary>
        public IListAdapter ListAdapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                if (ListView != null)
                {
                    ListView.Adapter = value;
                }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return new ListView(Activity) { Id = Android.Resource.Id.List };
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            EnsureList(view);
        }

        internal void EnsureList(View view)
        {
            if (ListView != null || view == null)
            {
                return;
            }
            ListView = view as ListView ?? view.FindViewById<ListView>(Android.Resource.Id.List)
                ?? throw new Java.Lang.RuntimeException("Your content must have a ListView whose id attribute is 'android.R.id.list'");
            ListView.ItemClick += (sender, e) => OnListItemClick(ListView, e.View, e.Position, e.Id);
            if (_adapter != null)
            {
                ListView.Adapter = _adapter;
            }
        }

        internal void ReleaseList() => ListView = null;

        public virtual void OnListItemClick(ListView l, View v, int position, long id)
        {
        }
    }

    /// <summary>Adds, replaces and removes fragments, moving each through its lifecycle to the host's state.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity _activity;
        private readonly List<Fragment> _added = new List<Fragment>();
        private readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();
        private readonly List<Fragment> _forResult = new List<Fragment>();

        internal FragmentManager(FragmentActivity activity, Fragment parent)
        {
            _activity = activity;
            Parent = parent;
        }

        internal Fragment Parent { get; }

        public IList<Fragment> Fragments => _added.ToList();

        private int HostState => Parent?.State ?? _activity.State;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentById(int id) => _added.LastOrDefault(f => f.Id == id) ?? _added.Select(f => f.ChildFragmentManager.FindFragmentById(id)).FirstOrDefault(f => f != null);

        public Fragment FindFragmentByTag(string tag) => _added.LastOrDefault(f => f.Tag == tag);

        /// <summary>Undoes the last transaction put on the back stack; false when there is none.</summary>
        public bool PopBackStackImmediate()
        {
            // Transactions posted by Commit that have not run yet are not on the back stack, so
            // this can return false or pop an older one. The library runs pending transactions
            // before it pops.
            if (_backStack.Count == 0)
            {
                return false;
            }
            var transaction = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            transaction.Undo();
            return true;
        }

        internal bool IsAdded(Fragment fragment) => _added.Contains(fragment);

        /// <summary>The added fragments and, depth first, their children.</summary>
        internal IEnumerable<Fragment> Active() => _added.ToList();

        internal int IndexForResult(Fragment fragment)
        {
            if (!_forResult.Contains(fragment))
            {
                _forResult.Add(fragment);
            }
            return _forResult.IndexOf(fragment);
        }

        internal Fragment ForResult(int index) => index < _forResult.Count ? _forResult[index] : null;

        internal void PushBackStack(FragmentTransaction transaction) => _backStack.Add(transaction);

        internal void Add(Fragment fragment, int containerId, string tag)
        {
            if (_added.Contains(fragment))
            {
                throw new Java.Lang.IllegalStateException("Fragment already added: " + fragment);
            }
            fragment.ContainerId = containerId;
            fragment.Id = containerId;
            // A new tag replaces the old one here, and a fragment may move to another container.
            // The library's transaction throws IllegalStateException when either of these changes
            // for a fragment that already has one.
            fragment.Tag = tag ?? fragment.Tag;
            fragment.FragmentManager = this;
            _added.Add(fragment);
            MoveToState(fragment, HostState);
        }

        internal void Remove(Fragment fragment, bool keepInstance)
        {
            if (_added.Remove(fragment))
            {
                MoveToState(fragment, keepInstance ? 1 : 0);
            }
        }

        internal IList<Fragment> InContainer(int containerId) => _added.Where(f => f.ContainerId == containerId).ToList();

        internal void SetHidden(Fragment fragment, bool hidden)
        {
            if (fragment.IsHidden == hidden)
            {
                return;
            }
            fragment.IsHidden = hidden;
            if (fragment.View != null)
            {
                fragment.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            }
            fragment.OnHiddenChanged(hidden);
        }

        /// <summary>A &lt;fragment&gt; of a layout: created now, its view returned for the layout to hold.</summary>
        internal View AddFromLayout(Fragment fragment, int id, string tag, ViewGroup parent)
        {
            fragment.FromLayout = true;
            fragment.ContainerId = parent.Id;
            fragment.Id = id;
            fragment.Tag = tag;
            fragment.FragmentManager = this;
            _added.Add(fragment);
            Attach(fragment);
            fragment.View = fragment.OnCreateView(new LayoutInflater(_activity, fragment.ChildFragmentManager), parent, null);
            if (fragment.View != null)
            {
                fragment.OnViewCreated(fragment.View, null);
            }
            MoveToState(fragment, Math.Max(HostState, 1));
            return fragment.View;
        }

        internal void MoveAll(int state)
        {
            foreach (var fragment in _added.ToList())
            {
                MoveToState(fragment, state);
            }
        }

        private void Attach(Fragment fragment)
        {
            fragment.Activity = _activity;
            fragment.OnAttach(_activity);
            fragment.OnCreate(null);
            fragment.State = 1;
        }

        private void MoveToState(Fragment fragment, int target)
        {
            if (fragment.State < 1 && target >= 1)
            {
                Attach(fragment);
            }
            if (fragment.State < 2 && target >= 2)
            {
                if (!fragment.FromLayout)
                {
                    var container = fragment.ContainerId == 0 ? null
                        : (ViewGroup)(Parent != null ? Parent.View?.FindViewById(fragment.ContainerId) : _activity.FindViewById(fragment.ContainerId))
                          ?? throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + fragment.ContainerId.ToString("x") + " for fragment " + fragment);
                    fragment.View = fragment.OnCreateView(new LayoutInflater(_activity, fragment.ChildFragmentManager), container, null);
                    if (fragment.View != null)
                    {
                        if (fragment.IsHidden)
                        {
                            fragment.View.Visibility = ViewStates.Gone;
                        }
                        container?.AddView(fragment.View);
                        fragment.OnViewCreated(fragment.View, null);
                    }
                }
                fragment.OnActivityCreated(null);
                fragment.State = 2;
                fragment.MoveChildren(2);
            }
            if (fragment.State < 3 && target >= 3)
            {
                fragment.OnStart();
                fragment.State = 3;
                fragment.MoveChildren(3);
            }
            if (fragment.State < 4 && target >= 4)
            {
                fragment.OnResume();
                fragment.State = 4;
                fragment.MoveChildren(4);
            }
            if (fragment.State > 3 && target <= 3)
            {
                fragment.MoveChildren(3);
                fragment.OnPause();
                fragment.State = 3;
            }
            if (fragment.State > 2 && target <= 2)
            {
                fragment.MoveChildren(2);
                fragment.OnStop();
                fragment.State = 2;
            }
            if (fragment.State > 1 && target <= 1)
            {
                fragment.MoveChildren(1);
                fragment.OnDestroyView();
                (fragment.View?.Parent as ViewGroup)?.RemoveView(fragment.View);
                fragment.View = null;
                (fragment as ListFragment)?.ReleaseList();
                fragment.FromLayout = false;
                fragment.State = 1;
            }
            if (fragment.State > 0 && target <= 0)
            {
                fragment.MoveChildren(0);
                fragment.OnDestroy();
                fragment.OnDetach();
                fragment.State = 0;
            }
        }
    }

    /// <summary>A set of fragment changes, run on the UI thread when committed.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private readonly List<Action> _do = new List<Action>();
        private readonly List<Action> _undo = new List<Action>();
        private bool _addToBackStack;

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);

        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            _do.Add(() =>
            {
                _manager.Add(fragment, containerViewId, tag);
                _undo.Insert(0, () => _manager.Remove(fragment, false));
            });
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        /// <summary>Removes the fragments in the container, then adds this one.</summary>
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            _do.Add(() =>
            {
                var removed = _manager.InContainer(containerViewId);
                foreach (var old in removed)
                {
                    _manager.Remove(old, _addToBackStack);
                }
                _manager.Add(fragment, containerViewId, tag);
                _undo.Insert(0, () =>
                {
                    _manager.Remove(fragment, false);
                    foreach (var old in removed)
                    {
                        _manager.Add(old, containerViewId, old.Tag);
                    }
                });
            });
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            _do.Add(() =>
            {
                var containerId = fragment.ContainerId;
                _manager.Remove(fragment, _addToBackStack);
                _undo.Insert(0, () => _manager.Add(fragment, containerId, fragment.Tag));
            });
            return this;
        }

        public FragmentTransaction Hide(Fragment fragment)
        {
            _do.Add(() =>
            {
                _manager.SetHidden(fragment, true);
                _undo.Insert(0, () => _manager.SetHidden(fragment, false));
            });
            return this;
        }

        public FragmentTransaction Show(Fragment fragment)
        {
            _do.Add(() =>
            {
                _manager.SetHidden(fragment, false);
                _undo.Insert(0, () => _manager.SetHidden(fragment, true));
            });
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            _addToBackStack = true;
            return this;
        }

        public int Commit()
        {
            Looper.MainLooper.Post(CommitNow, 0);
            // Always 0 here, and committing the same transaction twice is allowed. The library
            // returns the back-stack entry's id after AddToBackStack, else a negative number, and
            // throws IllegalStateException on a second commit.
            return 0;
        }

        public void CommitNow()
        {
            foreach (var step in _do)
            {
                step();
            }
            // CommitNow pushes a transaction marked with AddToBackStack here. The library's
            // CommitNow throws IllegalStateException for such a transaction.
            if (_addToBackStack)
            {
                _manager.PushBackStack(this);
            }
        }

        internal void Undo()
        {
            foreach (var step in _undo.ToList())
            {
                step();
            }
        }
    }

    /// <summary>Pages that are fragments, added to the pager's own fragment manager.</summary>
    public abstract class FragmentPagerAdapter : V4.View.PagerAdapter
    {
        private readonly FragmentManager _fragmentManager;
        private FragmentTransaction _transaction;
        private Fragment _primaryItem;

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            _fragmentManager = fm;
        }

        public abstract Fragment GetItem(int position);

        public virtual long GetItemId(int position) => position;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var tag = "android:switcher:" + container.Id + ":" + GetItemId(position);
            var fragment = _fragmentManager.FindFragmentByTag(tag);
            if (fragment == null)
            {
                fragment = GetItem(position);
                (_transaction ?? (_transaction = _fragmentManager.BeginTransaction())).Add(container.Id, fragment, tag);
            }
            // As on a phone, only the current page's fragment shows its options menu.
            if (fragment != _primaryItem)
            {
                fragment.MenuVisible = false;
            }
            return fragment;
        }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = (Fragment)@object;
            if (fragment != _primaryItem)
            {
                if (_primaryItem != null)
                {
                    _primaryItem.MenuVisible = false;
                }
                fragment.MenuVisible = true;
                _primaryItem = fragment;
                fragment.Activity?.InvalidateOptionsMenu();
            }
        }

        /// <summary>
        /// Removes the page's fragment. The library's FragmentPagerAdapter detaches it instead and
        /// attaches the same instance again when the page comes back, so its state is kept.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            (_transaction ?? (_transaction = _fragmentManager.BeginTransaction())).Remove((Fragment)@object);
        }

        public override void FinishUpdate(ViewGroup container)
        {
            _transaction?.CommitNow();
            _transaction = null;
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }

    /// <summary>Opens and closes a drawer from the action bar's home button.</summary>
    public class ActionBarDrawerToggle : Java.Lang.Object, V4.Widget.DrawerLayout.IDrawerListener
    {
        private readonly Activity _activity;
        private readonly V4.Widget.DrawerLayout _drawerLayout;

        /// <summary>
        /// The image and the two content-description resources are ignored in this stub.
        /// </summary>
        public ActionBarDrawerToggle(Activity activity, V4.Widget.DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            _activity = activity;
            _drawerLayout = drawerLayout;
        }

        public bool DrawerIndicatorEnabled { get; set; } = true;

        public virtual void OnDrawerOpened(View drawerView)
        {
        }

        public virtual void OnDrawerClosed(View drawerView)
        {
        }

        /// <summary>
        /// Does nothing here. The library's SyncState brings the drawer indicator in line with
        /// whether the drawer is open.
        /// </summary>
        public void SyncState()
        {
        }

        public void OnConfigurationChanged(Configuration newConfig)
        {
        }

        /// <summary>The home item toggles the start drawer.</summary>
        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item == null || item.ItemId != Android.Resource.Id.Home || !DrawerIndicatorEnabled)
            {
                return false;
            }
            if (_drawerLayout.IsDrawerOpen((int)GravityFlags.Start))
            {
                _drawerLayout.CloseDrawer((int)GravityFlags.Start);
            }
            else
            {
                _drawerLayout.OpenDrawer((int)GravityFlags.Start);
            }
            return true;
        }
    }

    /// <summary>
    /// RequestPermissions never leads to a call of the activity's OnRequestPermissionsResult here.
    /// On a device the results always arrive there, also when every permission was already granted.
    /// </summary>
    public static class ActivityCompat
    {
        /// <summary>Every permission is already granted (ContextCompat.CheckSelfPermission), so nothing is asked.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
        }
    }
}

namespace Android.Support.V4.Content
{
    using View = Android.Views.View;

    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);

        /// <summary>
        /// The context goes unused and the drawable is made from the id alone. The library loads it
        /// through the context's resources.
        /// </summary>
        public static Drawable GetDrawable(Context context, int id) => new Drawable(id);

        public static string GetString(Context context, int id) => context.GetString(id);

        /// <summary>Every permission is granted on this device.</summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
    }

    public static class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            // The URI path is the file's absolute path, and no configured roots are checked. The
            // library maps the file to a name from the provider's paths XML and throws
            // IllegalArgumentException for a file outside them.
            return Android.Net.Uri.Parse("content://" + authority + new System.Uri(file.AbsolutePath).AbsolutePath);
        }
    }
}

namespace Android.Support.V4.View
{
    using View = Android.Views.View;

    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal event EventHandler Changed;

        public abstract int Count { get; }

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        /// <summary>
        /// Throws NotSupportedException here. The library throws Java's
        /// UnsupportedOperationException when this method is not overridden.
        /// </summary>
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new NotSupportedException();

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public virtual void FinishUpdate(ViewGroup container)
        {
        }

        /// <summary>Called with the current page whenever it may have changed.</summary>
        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public virtual void NotifyDataSetChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Pages side by side, one current. Every page is made at once (its fragment runs as the
    /// activity does); GetPageView gives the view of a page for the device program to show.
    /// </summary>
    public class ViewPager : ViewGroup
    {
        public sealed class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        private readonly List<Java.Lang.Object> _pages = new List<Java.Lang.Object>();
        private PagerAdapter _adapter;
        private int _currentItem;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        /// <summary>
        /// Kept but never read. Every page is made, whereas the library keeps only this many pages
        /// on each side of the current one.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = 1;

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    _adapter.Changed -= OnAdapterChanged;
                    for (var i = 0; i < _pages.Count; i++)
                    {
                        _adapter.DestroyItem(this, i, _pages[i]);
                    }
                    _adapter.FinishUpdate(this);
                    _pages.Clear();
                }
                _adapter = value;
                _currentItem = 0;
                if (_adapter != null)
                {
                    _adapter.Changed += OnAdapterChanged;
                    Populate();
                }
            }
        }

        public int CurrentItem
        {
            get => _currentItem;
            set => SetCurrentItem(value, true);
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // An item out of range is ignored here, and smoothScroll has no effect. The library
            // clamps the item to the first or last page.
            if (_adapter == null || item < 0 || item >= _adapter.Count || item == _currentItem)
            {
                return;
            }
            _currentItem = item;
            _adapter.SetPrimaryItem(this, item, _pages[item]);
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        /// <summary>The view of the page at a position, or null before its fragment has a view.</summary>
        public View GetPageView(int position)
        {
            if (position < 0 || position >= _pages.Count)
            {
                return null;
            }
            return Enumerable.Range(0, ChildCount).Select(GetChildAt).FirstOrDefault(v => _adapter.IsViewFromObject(v, _pages[position]));
        }

        private void OnAdapterChanged(object sender, EventArgs e) => Populate();

        private void Populate()
        {
            // Only pages past those already made are added. When Count shrinks, the extra pages
            // stay here, while the library destroys pages the adapter no longer has.
            for (var i = _pages.Count; i < _adapter.Count; i++)
            {
                _pages.Add(_adapter.InstantiateItem(this, i));
            }
            if (_currentItem < _pages.Count)
            {
                _adapter.SetPrimaryItem(this, _currentItem, _pages[_currentItem]);
            }
            _adapter.FinishUpdate(this);
        }
    }
}

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    /// <summary>Holds the content and drawers (children whose layout_gravity is start/left/end/right).</summary>
    public class DrawerLayout : ViewGroup
    {
        public interface IDrawerListener : IJavaObject
        {
            void OnDrawerClosed(View drawerView);

            void OnDrawerOpened(View drawerView);
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public int Gravity
            {
                get => (int)LayoutGravity;
                set => LayoutGravity = (GravityFlags)value;
            }
        }

        private readonly HashSet<View> _open = new HashSet<View>();
        private readonly List<IDrawerListener> _listeners = new List<IDrawerListener>();

        public DrawerLayout(Context context) : base(context)
        {
        }

        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);

        protected internal override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        public void SetDrawerListener(IDrawerListener listener)
        {
            _listeners.Clear();
            if (listener != null)
            {
                _listeners.Add(listener);
            }
        }

        public void SetDrawerShadow(int resId, GravityFlags gravity)
        {
        }

        private View FindDrawer(int gravity)
        {
            var side = (GravityFlags)gravity;
            bool IsStart(GravityFlags g) => g == GravityFlags.Start || g == GravityFlags.Left;
            return Enumerable.Range(0, ChildCount).Select(GetChildAt).FirstOrDefault(v =>
            {
                var g = ((LayoutParams)v.LayoutParameters).LayoutGravity;
                return g != GravityFlags.NoGravity && IsStart(g) == IsStart(side);
            }) ?? throw new Java.Lang.IllegalArgumentException("No drawer view found with gravity " + side);
        }

        public bool IsDrawerOpen(View drawer) => _open.Contains(drawer);

        /// <summary>
        /// A gravity with no drawer throws here, from FindDrawer. The library's IsDrawerOpen
        /// returns false in that case.
        /// </summary>
        public bool IsDrawerOpen(int drawerGravity) => _open.Contains(FindDrawer(drawerGravity));

        public void OpenDrawer(int gravity) => OpenDrawer(FindDrawer(gravity));

        /// <summary>
        /// Any view is taken as a drawer here. The library throws IllegalArgumentException for a
        /// view that is not a sliding drawer.
        /// </summary>
        public void OpenDrawer(View drawerView)
        {
            if (_open.Add(drawerView))
            {
                _listeners.ToList().ForEach(l => l.OnDrawerOpened(drawerView));
            }
        }

        public void CloseDrawer(int gravity) => CloseDrawer(FindDrawer(gravity));

        public void CloseDrawer(View drawerView)
        {
            if (_open.Remove(drawerView))
            {
                _listeners.ToList().ForEach(l => l.OnDrawerClosed(drawerView));
            }
        }

        public void CloseDrawers()
        {
            foreach (var drawer in _open.ToList())
            {
                CloseDrawer(drawer);
            }
        }
    }
}
