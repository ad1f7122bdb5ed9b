// Stand-in for Android.Widget's adapters and adapter views (Mono.Android). A list, spinner or
// expandable list lays out its rows by asking its adapter for each row's view (posted to the UI
// thread after the adapter is set or changes, as Android's layout pass is), and keeps them as
// its children, so the device program reads rows as it reads any view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Database;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged()
        {
        }

        public virtual void OnInvalidated()
        {
        }
    }

    /// <summary>An adapter's observers; a change or invalidation is told to each one registered when it happens.</summary>
    internal sealed class DataSetObservable
    {
        private readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

        /// <summary>
        /// Registering the same observer again adds it a second time, so it is told twice;
        /// Android's Observable throws IllegalStateException for an observer already registered.
        /// </summary>
        public void RegisterObserver(DataSetObserver observer) => _observers.Add(observer);

        /// <summary>
        /// Removing an observer that is not registered does nothing here; Android's Observable
        /// throws IllegalStateException for it.
        /// </summary>
        public void UnregisterObserver(DataSetObserver observer) => _observers.Remove(observer);

        /// <summary>
        /// Observers are told in the order they registered; Android's DataSetObservable walks them
        /// in reverse order.
        /// </summary>
        public void NotifyChanged() => _observers.ToList().ForEach(observer => observer.OnChanged());

        public void NotifyInvalidated() => _observers.ToList().ForEach(observer => observer.OnInvalidated());
    }
}

namespace Android.Widget
{
    public interface IAdapter : IJavaObject
    {
        int Count { get; }

        Java.Lang.Object GetItem(int position);

        long GetItemId(int position);

        View GetView(int position, View convertView, ViewGroup parent);

        void RegisterDataSetObserver(DataSetObserver observer);

        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public interface IFilterable : IJavaObject
    {
        Filter Filter { get; }
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        private readonly DataSetObservable _observers = new DataSetObservable();

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public virtual bool HasStableIds => false;

        public void RegisterDataSetObserver(DataSetObserver observer) => _observers.RegisterObserver(observer);

        public void UnregisterDataSetObserver(DataSetObserver observer) => _observers.UnregisterObserver(observer);

        public virtual void NotifyDataSetChanged() => _observers.NotifyChanged();

        public virtual void NotifyDataSetInvalidated() => _observers.NotifyInvalidated();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object;
    }

    /// <summary>Rows of a TextView layout, each showing its item's ToString().</summary>
    public class ArrayAdapter : BaseAdapter
    {
        private readonly Context _context;
        private readonly int _resource;
        private readonly IList _objects;

        public ArrayAdapter(Context context, int resource, IList objects)
        {
            _context = context;
            _resource = resource;
            _objects = objects;
        }

        public Context Context => _context;

        public override int Count => _objects.Count;

        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId)
        {
            return new ArrayAdapter(context, textViewResId, context.Resources.GetStringArray(textArrayResId).ToList());
        }

        public override Java.Lang.Object GetItem(int position)
        {
            var item = _objects[position];
            return item as Java.Lang.Object ?? (item is string text ? new Java.Lang.String(text) : (Java.Lang.Object)new Java.Lang.Object.Value(item));
        }

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A layout whose root is not a TextView fails here with an InvalidCastException;
            // Android's ArrayAdapter throws IllegalStateException instead.
            var view = (TextView)(convertView ?? LayoutInflater.From(_context).Inflate(_resource, parent, false));
            // A null item shows as empty text here; Android's ArrayAdapter calls toString on it
            // and throws.
            view.Text = _objects[position]?.ToString();
            return view;
        }
    }

    public interface IExpandableListAdapter : IJavaObject
    {
        int GroupCount { get; }

        int GetChildrenCount(int groupPosition);

        Java.Lang.Object GetGroup(int groupPosition);

        Java.Lang.Object GetChild(int groupPosition, int childPosition);

        long GetGroupId(int groupPosition);

        long GetChildId(int groupPosition, int childPosition);

        bool HasStableIds { get; }

        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        bool IsChildSelectable(int groupPosition, int childPosition);

        void RegisterDataSetObserver(DataSetObserver observer);

        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        private readonly DataSetObservable _observers = new DataSetObservable();

        public abstract int GroupCount { get; }

        public abstract int GetChildrenCount(int groupPosition);

        public abstract Java.Lang.Object GetGroup(int groupPosition);

        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);

        public abstract long GetGroupId(int groupPosition);

        public abstract long GetChildId(int groupPosition, int childPosition);

        public abstract bool HasStableIds { get; }

        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);

        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);

        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public void RegisterDataSetObserver(DataSetObserver observer) => _observers.RegisterObserver(observer);

        public void UnregisterDataSetObserver(DataSetObserver observer) => _observers.UnregisterObserver(observer);

        public virtual void NotifyDataSetChanged() => _observers.NotifyChanged();

        public virtual void NotifyDataSetInvalidated() => _observers.NotifyInvalidated();
    }

    /// <summary>A view whose children are rows its adapter makes; the rows are laid out on the UI thread.</summary>
    public abstract class AdapterView : ViewGroup
    {
        public interface IOnItemSelectedListener : IJavaObject
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);

            void OnNothingSelected(AdapterView parent);
        }

        public sealed class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        public sealed class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }

        private sealed class Observer : DataSetObserver
        {
            private readonly AdapterView _view;

            public Observer(AdapterView view)
            {
                _view = view;
            }

            public override void OnChanged() => _view.OnDataChanged();

            public override void OnInvalidated() => _view.RequestLayout();
        }

        private bool _layoutRequested;
        private DataSetObserver _observer;

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal DataSetObserver DataObserver => _observer ?? (_observer = new Observer(this));

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public IOnItemSelectedListener OnItemSelectedListener { get; set; }

        public abstract int Count { get; }

        /// <summary>
        /// Always 0 here, and LastVisiblePosition is the last row, because every row is a child; on
        /// Android both follow the scroll position.
        /// </summary>
        public int FirstVisiblePosition => 0;

        public int LastVisiblePosition => ChildCount - 1;

        /// <summary>Lays the rows out on the UI thread, once for any number of requests before it runs.</summary>
        public override void RequestLayout()
        {
            if (_layoutRequested)
            {
                return;
            }
            _layoutRequested = true;
            Looper.MainLooper.Post(() =>
            {
                // Rows that ask for a layout while they are bound do not start another one.
                LayoutRows();
                _layoutRequested = false;
            }, 0);
        }

        /// <summary>The adapter's data changed: the rows are laid out again.</summary>
        internal virtual void OnDataChanged() => RequestLayout();

        /// <summary>Rebuilds the children from the adapter's rows.</summary>
        internal abstract void LayoutRows();

        internal void SetRows(IEnumerable<View> rows)
        {
            var list = rows.ToList();
            RemoveAllViews();
            foreach (var row in list)
            {
                (row.Parent as ViewGroup)?.RemoveView(row);
                base.AddView(row, -1);
            }
        }

        public override void AddView(View child, int index)
        {
            throw new NotSupportedException("addView(View, int) is not supported in AdapterView");
        }

        /// <summary>A tap on a row: the item-click listener and ItemClick handlers.</summary>
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            var handled = ItemClick != null;
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return handled;
        }

        internal void FireItemSelected(int position, long id)
        {
            var view = GetChildAt(position);
            if (position < 0)
            {
                OnItemSelectedListener?.OnNothingSelected(this);
                return;
            }
            OnItemSelectedListener?.OnItemSelected(this, view, position, id);
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id));
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        private T _adapter;

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual T Adapter
        {
            get => _adapter;
            set
            {
                _adapter?.UnregisterDataSetObserver(DataObserver);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(DataObserver);
                RequestLayout();
            }
        }

        public override int Count => _adapter?.Count ?? 0;

        public Java.Lang.Object GetItemAtPosition(int position) => _adapter?.GetItem(position);

        internal override void LayoutRows()
        {
            var adapter = _adapter;
            // GetView is called once for each position with no convertView, and every row is kept
            // as a child. Android's lists make only the rows on screen and pass recycled views
            // back as convertView, and its spinner shows only the selected row.
            SetRows(adapter == null ? Enumerable.Empty<View>() : Enumerable.Range(0, adapter.Count).Select(i => adapter.GetView(i, null, this)).ToList());
        }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>Lays the rows out again from the adapter.</summary>
        public void InvalidateViews() => RequestLayout();
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context)
        {
        }

        public GridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    /// <summary>
    /// Rows are the groups, each expanded group followed by its children. A tap on a group row
    /// (PerformItemClick with its flat position) expands or collapses it.
    /// </summary>
    public class ExpandableListView : ListView
    {
        private readonly HashSet<int> _expanded = new HashSet<int>();
        private readonly List<long> _flat = new List<long>();
        private IExpandableListAdapter _expandableAdapter;

        public ExpandableListView(Context context) : base(context)
        {
        }

        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public IExpandableListAdapter ExpandableListAdapter => _expandableAdapter;

        public override int Count => _flat.Count;

        public Drawable GroupIndicator { get; private set; }

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            _expandableAdapter?.UnregisterDataSetObserver(DataObserver);
            _expandableAdapter = adapter;
            _expandableAdapter?.RegisterDataSetObserver(DataObserver);
            RequestLayout();
        }

        public void SetGroupIndicator(Drawable groupIndicator) => GroupIndicator = groupIndicator;

        /// <summary>The group count is read at once, as the list's connector to the adapter does, then the rows are laid out.</summary>
        internal override void OnDataChanged()
        {
            _ = _expandableAdapter?.GroupCount;
            base.OnDataChanged();
        }

        public bool IsGroupExpanded(int groupPosition) => _expanded.Contains(groupPosition);

        public bool ExpandGroup(int groupPosition)
        {
            var added = _expanded.Add(groupPosition);
            RequestLayout();
            return added;
        }

        public bool CollapseGroup(int groupPosition)
        {
            var removed = _expanded.Remove(groupPosition);
            RequestLayout();
            return removed;
        }

        /// <summary>The packed position (group in the high 32 bits, child or -1 below) of a flat row.</summary>
        public long GetExpandableListPosition(int flatListPosition) => flatListPosition >= 0 && flatListPosition < _flat.Count ? _flat[flatListPosition] : -1;

        internal override void LayoutRows()
        {
            var adapter = _expandableAdapter;
            var rows = new List<View>();
            _flat.Clear();
            if (adapter != null)
            {
                _expanded.RemoveWhere(g => g >= adapter.GroupCount);
                for (var group = 0; group < adapter.GroupCount; group++)
                {
                    var expanded = _expanded.Contains(group);
                    rows.Add(adapter.GetGroupView(group, expanded, null, this));
                    // Packing differs from Android here. A group row has all 32 low bits set, a
                    // child row has no type bit, and a position out of range gives -1. Android
                    // packs a group with zero low bits and marks a child by the top bit. It gives
                    // PACKED_POSITION_VALUE_NULL for no position. Android's static packed-position
                    // helpers would therefore misread these values.
                    _flat.Add(((long)group << 32) | 0xFFFFFFFFL);
                    // A group the adapter expands while binding its row shows its children too.
                    if (!_expanded.Contains(group))
                    {
                        continue;
                    }
                    var count = adapter.GetChildrenCount(group);
                    for (var child = 0; child < count; child++)
                    {
                        rows.Add(adapter.GetChildView(group, child, child == count - 1, null, this));
                        _flat.Add(((long)group << 32) | (uint)child);
                    }
                }
            }
            SetRows(rows);
        }

        public override bool PerformItemClick(View view, int position, long id)
        {
            var packed = GetExpandableListPosition(position);
            if (packed == -1 || (packed & 0xFFFFFFFFL) != 0xFFFFFFFFL)
            {
                return base.PerformItemClick(view, position, id);
            }
            var group = (int)(packed >> 32);
            return IsGroupExpanded(group) ? CollapseGroup(group) : ExpandGroup(group);
        }
    }

    /// <summary>Shows one item of its adapter; a new adapter or selection raises ItemSelected on the UI thread.</summary>
    public class Spinner : AdapterView<ISpinnerAdapter>
    {
        private int _selected = -1;
        private int _reported = -1;

        public Spinner(Context context) : base(context)
        {
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override ISpinnerAdapter Adapter
        {
            get => base.Adapter;
            set
            {
                base.Adapter = value;
                _reported = -1;
                _selected = value != null && value.Count > 0 ? 0 : -1;
                PostSelectionCheck();
            }
        }

        public int SelectedItemPosition => _selected;

        public Java.Lang.Object SelectedItem => _selected < 0 ? null : Adapter?.GetItem(_selected);

        public void SetSelection(int position)
        {
            _selected = position;
            PostSelectionCheck();
        }

        internal override void LayoutRows()
        {
            if (Adapter != null && _selected >= Adapter.Count)
            {
                _selected = Adapter.Count - 1;
            }
            base.LayoutRows();
        }

        private void PostSelectionCheck()
        {
            Looper.MainLooper.Post(() =>
            {
                if (_selected != _reported)
                {
                    _reported = _selected;
                    FireItemSelected(_selected, _selected < 0 ? long.MinValue : Adapter.GetItemId(_selected));
                }
            }, 0);
        }
    }

    public class FilterResults : Java.Lang.Object
    {
        public int Count { get; set; }

        public Java.Lang.Object Values { get; set; }
    }

    /// <summary>Filters off the UI thread (PerformFiltering), then publishes on it (PublishResults).</summary>
    public abstract class Filter : Java.Lang.Object
    {
        protected abstract FilterResults PerformFiltering(ICharSequence constraint);

        protected abstract void PublishResults(ICharSequence constraint, FilterResults results);

        public void InvokeFilter(ICharSequence constraint)
        {
            if (Looper.MainLooper.Thread == null)
            {
                PublishResults(constraint, PerformFiltering(constraint));
                return;
            }
            // Every call is filtered here, each on its own task, so results may be published out
            // of order. Android's Filter runs requests one at a time on a worker thread and drops
            // a waiting request when a newer one arrives.
            Task.Run(() =>
            {
                var results = PerformFiltering(constraint);
                Looper.MainLooper.Post(() => PublishResults(constraint, results), 0);
            });
        }

        public void InvokeFilter(string constraint) => InvokeFilter(constraint == null ? null : new Java.Lang.String(constraint));
    }

    /// <summary>A menu shown over a view; shown ones are in <see cref="Showing"/> until dismissed or an item is chosen.</summary>
    public class PopupMenu : Java.Lang.Object
    {
        public sealed class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }

            public IMenuItem Item { get; }
        }

        private static readonly List<PopupMenu> ShowingMenus = new List<PopupMenu>();
        private readonly Context _context;

        public PopupMenu(Context context, View anchor)
        {
            _context = context;
            Anchor = anchor;
            Menu = new Menu(context, ItemClicked);
        }

        public static IList<PopupMenu> Showing
        {
            get
            {
                lock (ShowingMenus)
                {
                    return ShowingMenus.ToList();
                }
            }
        }

        public View Anchor { get; }

        public IMenu Menu { get; }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public MenuInflater MenuInflater => new MenuInflater(_context);

        public void Inflate(int menuRes) => MenuInflater.Inflate(menuRes, Menu);

        /// <summary>
        /// Only records the menu in Showing; nothing is displayed, whereas Android shows the menu
        /// over its anchor.
        /// </summary>
        public void Show()
        {
            lock (ShowingMenus)
            {
                ShowingMenus.Add(this);
            }
        }

        public void Dismiss()
        {
            lock (ShowingMenus)
            {
                ShowingMenus.Remove(this);
            }
        }

        private bool ItemClicked(IMenuItem item)
        {
            Dismiss();
            if (MenuItemClick == null)
            {
                return false;
            }
            var args = new MenuItemClickEventArgs(true, item);
            MenuItemClick(this, args);
            return args.Handled;
        }
    }
}
