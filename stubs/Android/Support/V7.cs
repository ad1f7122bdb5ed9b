// Stand-in for the Android Support v7 libraries (Xamarin.Android.Support.v7.AppCompat and
// .RecyclerView): the app-compat activity with its action bar, the recycler view that asks its
// adapter for view holders and binds them, its layout managers, the search view and toolbar.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : V4.App.FragmentActivity
    {
        private ActionBar _actionBar;

        /// <summary>The action bar, put above the content when first asked for.</summary>
        public ActionBar SupportActionBar
        {
            get
            {
                if (_actionBar == null)
                {
                    _actionBar = new ActionBar(this);
                    Window.AddBar(_actionBar.Toolbar);
                    _actionBar.Title = Title;
                }
                return _actionBar;
            }
        }

        protected override void OnTitleChanged(string title)
        {
            if (_actionBar != null)
            {
                _actionBar.Title = title;
            }
        }
    }

    /// <summary>The bar at the top of an activity: a title or a custom view, held in a toolbar.</summary>
    public class ActionBar : Java.Lang.Object
    {
        public const int NavigationModeStandard = 0;

        public class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }
        }

        private readonly Context _context;
        private View _customView;

        internal ActionBar(Context context)
        {
            _context = context;
            Toolbar = new Widget.Toolbar(context);
        }

        internal Widget.Toolbar Toolbar { get; }

        public string Title
        {
            get => Toolbar.Title;
            set => Toolbar.Title = value;
        }

        public Java.Lang.ICharSequence TitleFormatted
        {
            get => new Java.Lang.String(Title);
            set => Title = value?.ToString();
        }

        public bool IsShowing => Toolbar.Visibility == ViewStates.Visible;

        public int NavigationMode { get; set; }

        public View CustomView => _customView;

        public bool DisplayShowCustomEnabled { get; private set; }

        public bool DisplayShowTitleEnabled { get; private set; } = true;

        public bool DisplayHomeAsUpEnabled { get; private set; }

        public Drawable HomeAsUpIndicator { get; private set; }

        public void SetCustomView(int resId) => SetCustomView(LayoutInflater.From(_context).Inflate(resId, Toolbar, false));

        public void SetCustomView(View view) => SetCustomView(view, view.LayoutParameters as LayoutParams ?? new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));

        public void SetCustomView(View view, LayoutParams layoutParams)
        {
            if (_customView != null)
            {
                Toolbar.RemoveView(_customView);
            }
            _customView = view;
            Toolbar.AddView(view, layoutParams);
        }

        /// <summary>
        /// Only stores the flag, and SetCustomView shows the view whatever it holds, unlike the
        /// support library, which shows a custom view only while this option is on.
        /// </summary>
        public void SetDisplayShowCustomEnabled(bool showCustom) => DisplayShowCustomEnabled = showCustom;

        /// <summary>
        /// Only stores the flag, and the toolbar keeps its title either way, unlike the support
        /// library, which hides the title when this is off.
        /// </summary>
        public void SetDisplayShowTitleEnabled(bool showTitle) => DisplayShowTitleEnabled = showTitle;

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUpEnabled = showHomeAsUp;

        /// <summary>
        /// Ignores its argument, unlike the support library, where this turns the home element of
        /// the bar on or off.
        /// </summary>
        public void SetDisplayShowHomeEnabled(bool showHome)
        {
        }

        /// <summary>
        /// Ignores its argument, unlike the support library, which switches between logo and icon.
        /// </summary>
        public void SetDisplayUseLogoEnabled(bool useLogo)
        {
        }

        /// <summary>
        /// Ignores its argument, unlike the support library, which makes the home element
        /// clickable.
        /// </summary>
        public void SetHomeButtonEnabled(bool enabled)
        {
        }

        public void SetHomeAsUpIndicator(Drawable indicator) => HomeAsUpIndicator = indicator;

        /// <summary>
        /// Wraps the id in a Drawable without loading any resource, unlike the support library,
        /// which inflates the drawable from the app's resources.
        /// </summary>
        public void SetHomeAsUpIndicator(int resId) => HomeAsUpIndicator = new Drawable(resId);

        public void Hide() => Toolbar.Visibility = ViewStates.Gone;

        public void Show() => Toolbar.Visibility = ViewStates.Visible;
    }

    public class AlertDialog : Android.App.AlertDialog
    {
        protected AlertDialog(Context context) : base(context)
        {
        }
    }
}

namespace Android.Support.V7.Content.Res
{
    public static class AppCompatResources
    {
        /// <summary>
        /// Wraps the id in a Drawable without loading any resource, unlike the library, which
        /// inflates the drawable from the app's resources.
        /// </summary>
        public static Drawable GetDrawable(Context context, int resId) => new Drawable(resId);
    }
}

namespace Android.Support.V7.Widget.Helper
{
    /// <summary>Present so that the namespace exists for the app's using directive; the app uses none of it.</summary>
    public class ItemTouchHelper : Java.Lang.Object
    {
    }
}

namespace Android.Support.V7.Widget
{
    public class AppCompatCheckBox : CheckBox
    {
        public AppCompatCheckBox(Context context) : base(context)
        {
        }

        public AppCompatCheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Title { get; set; }

        public int ContentInsetStart { get; private set; }

        public int ContentInsetEnd { get; private set; }

        public void SetContentInsetsAbsolute(int contentInsetLeft, int contentInsetRight)
        {
            ContentInsetStart = contentInsetLeft;
            ContentInsetEnd = contentInsetRight;
        }

        public void SetContentInsetsRelative(int contentInsetStart, int contentInsetEnd)
        {
            ContentInsetStart = contentInsetStart;
            ContentInsetEnd = contentInsetEnd;
        }

        protected internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new App.ActionBar.LayoutParams(p);

        protected internal override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is App.ActionBar.LayoutParams;
    }

    /// <summary>A search field: typing sets Query and raises QueryTextChange; submitting raises QueryTextSubmit.</summary>
    public class SearchView : LinearLayout
    {
        public sealed class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText)
            {
                Handled = handled;
                NewText = newText;
            }

            public bool Handled { get; set; }

            public string NewText { get; }
        }

        public sealed class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(bool handled, string query)
            {
                Handled = handled;
                Query = query;
            }

            public bool Handled { get; set; }

            public string Query { get; }
        }

        public SearchView(Context context) : base(context)
        {
            Focusable = true;
        }

        /// <summary>
        /// The attributes are dropped in this stub, unlike the library, which applies them from the
        /// layout.
        /// </summary>
        public SearchView(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

        public string Query { get; private set; } = string.Empty;

        /// <summary>
        /// Submits even an empty query, unlike the library, which submits only when the query is
        /// not empty.
        /// </summary>
        public void SetQuery(string query, bool submit)
        {
            Query = query ?? string.Empty;
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(true, Query));
            if (submit)
            {
                QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(true, Query));
            }
        }
    }

    /// <summary>
    /// Shows its adapter's items: on the UI thread after the adapter is set or changes, it makes or
    /// reuses a view holder per position (CreateViewHolder by view type), binds it, and keeps the
    /// item views as its children; holders it drops are passed to OnViewRecycled.
    /// </summary>
    public class RecyclerView : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;
        public const int NoPosition = -1;

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
            }

            public View ItemView { get; }

            public int ItemViewType { get; internal set; }

            public int AdapterPosition { get; internal set; } = NoPosition;

            public long ItemId { get; internal set; } = -1;
        }

        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged()
            {
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            private readonly List<AdapterDataObserver> _observers = new List<AdapterDataObserver>();

            public abstract int ItemCount { get; }

            public bool HasStableIds { get; set; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => -1;

            public virtual void OnViewRecycled(Java.Lang.Object holder)
            {
            }

            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView)
            {
            }

            public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView)
            {
            }

            public ViewHolder CreateViewHolder(ViewGroup parent, int viewType)
            {
                var holder = OnCreateViewHolder(parent, viewType);
                holder.ItemViewType = viewType;
                return holder;
            }

            public void BindViewHolder(ViewHolder holder, int position)
            {
                holder.AdapterPosition = position;
                holder.ItemId = GetItemId(position);
                OnBindViewHolder(holder, position);
            }

            public void RegisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Add(observer);

            public void UnregisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Remove(observer);

            public void NotifyDataSetChanged() => _observers.ToList().ForEach(o => o.OnChanged());

        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView { get; set; }

            internal virtual LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);

            public int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;

            public void ScrollToPosition(int position) => RecyclerView?.ScrollToPosition(position);
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
            }

            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
            }
        }

        private sealed class Observer : AdapterDataObserver
        {
            private readonly RecyclerView _view;

            public Observer(RecyclerView view)
            {
                _view = view;
            }

            public override void OnChanged() => _view.RequestLayout();
        }

        private readonly List<ViewHolder> _holders = new List<ViewHolder>();
        private readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();
        private readonly Observer _observer;
        private Adapter _adapter;
        private LayoutManager _layoutManager;
        private bool _layoutRequested;
        private int _firstVisible;

        public RecyclerView(Context context) : base(context)
        {
            _observer = new Observer(this);
        }

        public RecyclerView(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public int ScrollState { get; private set; }

        /// <summary>The position shown first: 0, or where the last scroll went; -1 before a layout or when empty.</summary>
        internal int FirstVisible => _holders.Count == 0 ? NoPosition : _firstVisible;

        /// <summary>
        /// Counts every laid-out holder, so after a layout it is ItemCount minus one, whatever fits
        /// on screen, unlike the library, which reports the last item actually visible.
        /// </summary>
        internal int LastVisible => _holders.Count - 1;

        public Adapter GetAdapter() => _adapter;

        public LayoutManager GetLayoutManager() => _layoutManager;

        public void SetAdapter(Adapter adapter)
        {
            if (_adapter != null)
            {
                _adapter.UnregisterAdapterDataObserver(_observer);
                RecycleFrom(0);
                _adapter.OnDetachedFromRecyclerView(this);
            }
            _adapter = adapter;
            if (adapter != null)
            {
                adapter.RegisterAdapterDataObserver(_observer);
                adapter.OnAttachedToRecyclerView(this);
            }
            RequestLayout();
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            if (_layoutManager != null)
            {
                _layoutManager.RecyclerView = null;
            }
            _layoutManager = layout;
            if (layout != null)
            {
                layout.RecyclerView = this;
            }
            RequestLayout();
        }

        public void AddOnScrollListener(OnScrollListener listener) => _scrollListeners.Add(listener);

        /// <summary>Jumps so that the position is shown first; the scroll listeners hear of it.</summary>
        public void ScrollToPosition(int position)
        {
            _firstVisible = Math.Max(0, position);
            _scrollListeners.ToList().ForEach(l => l.OnScrolled(this, 0, 0));
        }

        /// <summary>Scrolls to the position: settling, then idle, as an animated scroll does.</summary>
        public void SmoothScrollToPosition(int position)
        {
            SetScrollState(ScrollStateSettling);
            var from = _firstVisible;
            _firstVisible = Math.Max(0, position);
            _scrollListeners.ToList().ForEach(l => l.OnScrolled(this, _firstVisible - from, 0));
            SetScrollState(ScrollStateIdle);
        }

        private void SetScrollState(int state)
        {
            ScrollState = state;
            _scrollListeners.ToList().ForEach(l => l.OnScrollStateChanged(this, state));
        }

        public override void RequestLayout()
        {
            if (_layoutRequested)
            {
                return;
            }
            _layoutRequested = true;
            OS.Looper.MainLooper.Post(() =>
            {
                _layoutRequested = false;
                LayoutItems();
            }, 0);
        }

        /// <summary>
        /// Creates, binds and adds a holder for every position in the adapter, unlike the library,
        /// which makes holders only for the items that fit on screen.
        /// </summary>
        private void LayoutItems()
        {
            var adapter = _adapter;
            if (adapter == null || _layoutManager == null)
            {
                RecycleFrom(0);
                return;
            }
            var count = adapter.ItemCount;
            RecycleFrom(count);
            for (var position = 0; position < count; position++)
            {
                var type = adapter.GetItemViewType(position);
                var holder = position < _holders.Count ? _holders[position] : null;
                if (holder != null && holder.ItemViewType != type)
                {
                    adapter.OnViewRecycled(holder);
                    holder = null;
                }
                if (holder == null)
                {
                    holder = adapter.CreateViewHolder(this, type);
                    var view = holder.ItemView;
                    view.LayoutParameters = _layoutManager.GenerateLayoutParams(view.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
                    if (position < _holders.Count)
                    {
                        RemoveView(_holders[position].ItemView);
                        _holders[position] = holder;
                    }
                    else
                    {
                        _holders.Add(holder);
                    }
                    (view.Parent as ViewGroup)?.RemoveView(view);
                    AddView(view, position);
                }
                adapter.BindViewHolder(holder, position);
            }
        }

        private void RecycleFrom(int count)
        {
            while (_holders.Count > count)
            {
                var holder = _holders[_holders.Count - 1];
                _holders.RemoveAt(_holders.Count - 1);
                RemoveView(holder.ItemView);
                _adapter?.OnViewRecycled(holder);
            }
        }

        protected internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => _layoutManager?.GenerateLayoutParams(p) ?? new LayoutParams(p);

        protected internal override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        /// <summary>
        /// Orientation and ReverseLayout are only stored, and layout ignores both, unlike the
        /// library, where they set the direction and order of the items.
        /// </summary>
        public int Orientation { get; set; }

        public bool ReverseLayout { get; set; }

        public int FindFirstVisibleItemPosition() => RecyclerView?.FirstVisible ?? RecyclerView.NoPosition;

        public int FindLastVisibleItemPosition() => RecyclerView?.LastVisible ?? RecyclerView.NoPosition;
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public class LayoutParams : RecyclerView.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }
        }

        public abstract class SpanSizeLookup : Java.Lang.Object
        {
            public abstract int GetSpanSize(int position);
        }

        public GridLayoutManager(Context context, int spanCount) : this(context, spanCount, Vertical, false)
        {
        }

        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
        {
            SpanCount = spanCount;
        }

        public int SpanCount { get; set; }

        /// <summary>
        /// Stored but never consulted, and SpanCount has no effect either, unlike the library,
        /// where both decide how items share rows or columns.
        /// </summary>
        public SpanSizeLookup SpanSizeLookupInstance { get; private set; }

        public void SetSpanSizeLookup(SpanSizeLookup spanSizeLookup) => SpanSizeLookupInstance = spanSizeLookup;

        internal override RecyclerView.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);
    }
}
