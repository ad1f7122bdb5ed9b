// Stand-in for the Android Support design and constraint-layout libraries
// (Xamarin.Android.Support.Design, .Constraint.Layout): the coordinator layout, snackbars shown
// at the bottom of it, tab layouts tied to a view pager, and the constraint layout.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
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

        public CoordinatorLayout(Context context) : base(context)
        {
        }

        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);

        protected internal override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;
    }

    /// <summary>
    /// A message bar added to the nearest coordinator layout (else the window's content frame) while
    /// shown; it dismisses itself when its duration (ms, or a Length constant) has passed.
    /// </summary>
    public sealed class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        private readonly ViewGroup _parent;
        private readonly TextView _text;
        private readonly Button _action;
        private int _shownCount;

        private Snackbar(ViewGroup parent, string text, int duration)
        {
            _parent = parent;
            Duration = duration;
            var bar = new LinearLayout(parent.Context) { Orientation = Orientation.Horizontal };
            _text = new TextView(parent.Context) { Text = text };
            _action = new Button(parent.Context) { Visibility = ViewStates.Gone };
            bar.AddView(_text);
            bar.AddView(_action);
            bar.LayoutParameters = parent.GenerateLayoutParams(new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            View = bar;
        }

        public View View { get; }

        public int Duration { get; set; }

        public bool IsShown => View.Parent != null;

        /// <summary>
        /// Snackbars are not queued here, so several can show at once and IsShownOrQueued equals
        /// IsShown. The library shows one snackbar at a time and counts a waiting one as queued.
        /// </summary>
        public bool IsShownOrQueued => IsShown;

        public static Snackbar Make(View view, string text, int duration)
        {
            ViewGroup fallback = null;
            for (var current = view; current != null; current = current.Parent as View)
            {
                if (current is CoordinatorLayout coordinator)
                {
                    return new Snackbar(coordinator, text, duration);
                }
                if (current.Id == 16908290 && current is ViewGroup content)
                {
                    fallback = content;
                }
                if (current.Parent == null && fallback == null)
                {
                    fallback = current as ViewGroup;
                }
            }
            return new Snackbar(fallback ?? throw new Java.Lang.IllegalArgumentException("No suitable parent found from the given view. Please provide a valid view."), text, duration);
        }

        public Snackbar SetText(string message)
        {
            _text.Text = message;
            return this;
        }

        public Snackbar SetAction(string text, Action<View> clickHandler)
        {
            _action.Text = text;
            // Only a null handler hides the action here, so empty text with a handler still shows
            // the button. The library hides the action when either the text is empty or the
            // listener is null.
            _action.Visibility = clickHandler == null ? ViewStates.Gone : ViewStates.Visible;
            _action.SetOnClickListener(clickHandler == null ? null : new ActionListener(this, clickHandler));
            return this;
        }

        public Snackbar SetAction(int resId, Action<View> clickHandler) => SetAction(_parent.Context.GetString(resId), clickHandler);

        public void Show()
        {
            if (!IsShown)
            {
                _parent.AddView(View);
            }
            var shown = ++_shownCount;
            if (Duration != LengthIndefinite)
            {
                var milliseconds = Duration == LengthShort ? 1500 : Duration == LengthLong ? 2750 : Duration;
                Looper.MainLooper.Post(() =>
                {
                    if (shown == _shownCount)
                    {
                        Dismiss();
                    }
                }, milliseconds);
            }
        }

        public void Dismiss()
        {
            _shownCount++;
            (View.Parent as ViewGroup)?.RemoveView(View);
        }

        private sealed class ActionListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly Snackbar _snackbar;
            private readonly Action<View> _handler;

            public ActionListener(Snackbar snackbar, Action<View> handler)
            {
                _snackbar = snackbar;
                _handler = handler;
            }

            public void OnClick(View v)
            {
                _handler(v);
                _snackbar.Dismiss();
            }
        }
    }

    /// <summary>A row of tabs; tied to a view pager, its tabs are the pages and choosing one turns the pager.</summary>
    public class TabLayout : FrameLayout
    {
        public sealed class Tab : Java.Lang.Object
        {
            internal Tab(TabLayout parent)
            {
                Parent = parent;
            }

            public TabLayout Parent { get; }

            public int Position => Parent.IndexOf(this);

            public string Text { get; private set; }

            public int IconResourceId { get; private set; }

            public View CustomView { get; private set; }

            public bool IsSelected => Parent.SelectedTabPosition == Position;

            public Tab SetText(string text)
            {
                Text = text;
                return this;
            }

            public Tab SetIcon(int resId)
            {
                IconResourceId = resId;
                return this;
            }

            public Tab SetCustomView(View view)
            {
                CustomView = view;
                return this;
            }

            public Tab SetCustomView(int layoutResId) => SetCustomView(LayoutInflater.From(Parent.Context).Inflate(layoutResId, Parent, false));

            public void Select() => Parent.SelectTab(this);
        }

        public sealed class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab)
            {
                Tab = tab;
            }

            public Tab Tab { get; }
        }

        private readonly List<Tab> _tabs = new List<Tab>();
        private V4.View.ViewPager _viewPager;

        public TabLayout(Context context) : base(context)
        {
        }

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<TabSelectedEventArgs> TabSelected;

        public int TabCount => _tabs.Count;

        public int SelectedTabPosition { get; private set; } = -1;

        internal int IndexOf(Tab tab) => _tabs.IndexOf(tab);

        public Tab NewTab() => new Tab(this);

        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        public void AddTab(Tab tab)
        {
            _tabs.Add(tab);
            if (SelectedTabPosition == -1)
            {
                SelectTab(tab);
            }
        }

        public void RemoveAllTabs()
        {
            _tabs.Clear();
            SelectedTabPosition = -1;
        }

        /// <summary>One tab per page (untitled: the app titles them); choosing a tab and turning the pager stay in step.</summary>
        public void SetupWithViewPager(V4.View.ViewPager viewPager)
        {
            if (_viewPager != null)
            {
                _viewPager.PageSelected -= OnPageSelected;
            }
            _viewPager = viewPager;
            RemoveAllTabs();
            if (viewPager?.Adapter == null)
            {
                return;
            }
            viewPager.PageSelected += OnPageSelected;
            for (var i = 0; i < viewPager.Adapter.Count; i++)
            {
                AddTab(NewTab());
            }
            SelectTab(GetTabAt(viewPager.CurrentItem));
        }

        private void OnPageSelected(object sender, V4.View.ViewPager.PageSelectedEventArgs e) => SelectTab(GetTabAt(e.Position));

        internal void SelectTab(Tab tab)
        {
            if (tab == null)
            {
                return;
            }
            // Choosing the selected tab again does nothing here. On a change, only TabSelected is
            // raised. The library raises TabReselected in the first case and TabUnselected for the
            // old tab in the second, and this stub has neither event.
            if (GetTabAt(SelectedTabPosition) == tab)
            {
                return;
            }
            SelectedTabPosition = tab.Position;
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
            _viewPager?.SetCurrentItem(tab.Position, true);
        }
    }
}

namespace Android.Support.Constraints
{
    public class ConstraintLayout : ViewGroup
    {
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }
        }

        public ConstraintLayout(Context context) : base(context)
        {
        }

        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);

        protected internal override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;
    }
}
