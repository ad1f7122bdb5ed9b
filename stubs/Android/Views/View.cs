// Stand-in for Android.Views.View and ViewGroup (Mono.Android): a tree of views that keeps its
// state (id, tag, visibility, enabled, focus, layout params), calls its listeners and events on
// clicks, and finds views by id. Nothing is drawn; the device program reads the tree.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        Top = 48,
        Bottom = 80,
        CenterVertical = 16,
        Center = 17,
        FillHorizontal = 7,
        FillVertical = 112,
        Fill = 119,
        Start = 8388611,
        End = 8388613,
    }

    public interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
    }

    public class View : Java.Lang.Object
    {
        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public interface IOnFocusChangeListener : IJavaObject
        {
            void OnFocusChange(View v, bool hasFocus);
        }

        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public interface IOnKeyListener : IJavaObject
        {
            bool OnKey(View v, Keycode keyCode, KeyEvent e);
        }

        public sealed class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public sealed class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public sealed class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        private IOnClickListener _onClickListener;
        private IOnTouchListener _onTouchListener;
        private bool _focused;
        private int _measuredWidth;
        private int _measuredHeight;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        public Context Context { get; }

        public Content.Res.Resources Resources => Context.Resources;

        public virtual int Id { get; set; } = -1;

        public Java.Lang.Object Tag { get; set; }

        public virtual ViewStates Visibility { get; set; }

        public virtual bool Enabled { get; set; } = true;

        public bool Clickable { get; set; }

        public bool Focusable { get; set; }

        public string ContentDescription { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public IViewParent Parent { get; internal set; }

        /// <summary>The window this view's tree is shown in, once attached.</summary>
        internal Window AttachedWindow { get; set; }

        public View RootView
        {
            get
            {
                var view = this;
                while (view.Parent is View parent)
                {
                    view = parent;
                }
                return view;
            }
        }

        public Drawable Background { get; set; }

        public Color BackgroundColor { get; private set; }

        public Animation Animation { get; private set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        /// <summary>The laid-out size; this device lays nothing out, so it is the size the layout params fix, else 0.</summary>
        public int Width => LayoutParameters != null && LayoutParameters.Width > 0 ? LayoutParameters.Width : _measuredWidth;

        public int Height => LayoutParameters != null && LayoutParameters.Height > 0 ? LayoutParameters.Height : _measuredHeight;

        public int MeasuredWidth => _measuredWidth;

        public int MeasuredHeight => _measuredHeight;

        public bool IsFocused => _focused;

        public bool IsShown
        {
            get
            {
                // A view whose ancestors are all visible counts as shown here even when it is not
                // attached to a window; Android's isShown returns false for a view with no
                // attached parent chain.
                for (var view = this; view != null; view = view.Parent as View)
                {
                    if (view.Visibility != ViewStates.Visible)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public OS.IBinder WindowToken => RootView.AttachedWindow?.Token;

        public IOnFocusChangeListener OnFocusChangeListener { get; set; }

        private EventHandler _click;

        /// <summary>A handler makes the view clickable, as a click listener does.</summary>
        public event EventHandler Click
        {
            add { _click += value; Clickable = true; }
            remove { _click -= value; }
        }

        public event EventHandler<LongClickEventArgs> LongClick;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public event EventHandler<TouchEventArgs> Touch;

        public bool HasOnClickListeners => _onClickListener != null || _click != null;

        /// <summary>Whether app code subscribed to Click, which on a phone replaces the view's click listener.</summary>
        internal bool HasClickHandlers => _click != null;

        public void SetOnClickListener(IOnClickListener l)
        {
            _onClickListener = l;
            Clickable = Clickable || l != null;
        }

        public void SetOnTouchListener(IOnTouchListener l) => _onTouchListener = l;

        /// <summary>
        /// The listener is dropped in this stub, so no key event reaches it; Android keeps it and
        /// calls it for key events sent to the view.
        /// </summary>
        public void SetOnKeyListener(IOnKeyListener l)
        {
        }

        /// <summary>A tap: touch listeners first (down, up), then the click listener and Click handlers.</summary>
        public virtual void OnWindowFocusChanged(bool hasWindowFocus) { }

        /// <summary>
        /// Android's PerformClick neither checks Enabled nor sends touch events. This stub does
        /// both: a disabled view returns false, and a Down and an Up event go to the touch listener
        /// and Touch handlers first. If either event is handled, the click listener and Click
        /// handlers are not called.
        /// </summary>
        public virtual bool PerformClick()
        {
            if (!Enabled)
            {
                return false;
            }
            if (_onTouchListener != null || Touch != null)
            {
                if (DispatchTouch(new MotionEvent(MotionEventActions.Down)) | DispatchTouch(new MotionEvent(MotionEventActions.Up)))
                {
                    return true;
                }
            }
            return CallOnClick();
        }

        private bool DispatchTouch(MotionEvent e)
        {
            if (_onTouchListener != null && _onTouchListener.OnTouch(this, e))
            {
                return true;
            }
            if (Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                return args.Handled;
            }
            return false;
        }

        /// <summary>Calls the click listener and Click handlers, without touch handling.</summary>
        public bool CallOnClick()
        {
            var handled = HasOnClickListeners;
            _onClickListener?.OnClick(this);
            _click?.Invoke(this, EventArgs.Empty);
            return handled;
        }

        public bool PerformLongClick()
        {
            if (LongClick != null)
            {
                var args = new LongClickEventArgs(true);
                LongClick(this, args);
                return args.Handled;
            }
            return false;
        }

        /// <summary>Takes the focus of the window, telling the view that had it.</summary>
        public bool RequestFocus()
        {
            if (!Focusable || !IsShown)
            {
                return false;
            }
            var window = RootView.AttachedWindow;
            var previous = window?.CurrentFocus;
            if (previous == this)
            {
                return true;
            }
            previous?.SetFocused(false);
            if (window != null)
            {
                window.CurrentFocus = this;
            }
            SetFocused(true);
            return true;
        }

        public void ClearFocus()
        {
            if (!_focused)
            {
                return;
            }
            var window = RootView.AttachedWindow;
            if (window != null && window.CurrentFocus == this)
            {
                window.CurrentFocus = null;
            }
            SetFocused(false);
        }

        private void SetFocused(bool focused)
        {
            _focused = focused;
            OnFocusChangeListener?.OnFocusChange(this, focused);
            FocusChange?.Invoke(this, new FocusChangeEventArgs(focused));
        }

        public virtual View FindFocus() => _focused ? this : null;

        public View FindViewById(int id) => id == -1 ? null : FindViewTraversal(id);

        /// <summary>The view with this id in this tree, cast as Xamarin's FindViewById&lt;T&gt; does.</summary>
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        public bool Post(Action action)
        {
            // Posts to the main looper even before the view is attached; Android's View.post holds
            // the action until the view is attached to a window.
            Looper.MainLooper.Post(action, 0);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.MainLooper.Post(action, delayMillis);
            return true;
        }

        /// <summary>
        /// Does nothing in this stub; Android schedules a measure and layout pass.
        /// </summary>
        public virtual void RequestLayout()
        {
        }

        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : new Drawable(resid);

        public virtual void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
            // Android's SetBackgroundColor sets the background to a ColorDrawable of that color;
            // this stub clears Background and keeps the color only in BackgroundColor.
            Background = null;
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void StartAnimation(Animation animation)
        {
            Animation = animation;
            animation?.Start();
        }

        public virtual void Draw(Canvas canvas)
        {
        }

        /// <summary>Measures the view with Android's MeasureSpec ints (mode in the top two bits).</summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The size bits of each spec are taken whatever the mode, so an UNSPECIFIED spec gives
            // its size bits here; Android's default OnMeasure gives the suggested minimum size for
            // that mode instead.
            SetMeasuredDimension(widthMeasureSpec & 0x3FFFFFFF, heightMeasureSpec & 0x3FFFFFFF);
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            _measuredWidth = measuredWidth;
            _measuredHeight = measuredHeight;
        }

        /// <summary>Sets what a layout element's attributes say; subclasses add their own.</summary>
        internal virtual void ApplyAttributes(Dictionary<string, string> attributes)
        {
            if (attributes.TryGetValue("id", out var id))
            {
                Id = ResourceRegistry.ResolveId(id);
            }
            if (attributes.TryGetValue("tag", out var tag))
            {
                Tag = new Java.Lang.String(ResourceRegistry.ResolveText(tag));
            }
            if (attributes.TryGetValue("contentDescription", out var description))
            {
                ContentDescription = ResourceRegistry.ResolveText(description);
            }
            if (attributes.TryGetValue("visibility", out var visibility))
            {
                Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            }
            if (attributes.TryGetValue("enabled", out var enabled))
            {
                Enabled = enabled == "true";
            }
            if (attributes.TryGetValue("clickable", out var clickable))
            {
                Clickable = clickable == "true";
            }
            if (attributes.TryGetValue("focusable", out var focusable))
            {
                Focusable = focusable == "true";
            }
            if (attributes.TryGetValue("background", out var background))
            {
                var resource = ResourceRegistry.GetReferenceId(background);
                if (background.StartsWith("#", StringComparison.Ordinal))
                {
                    BackgroundColor = new Color(Content.Res.Resources.ParseColor(background));
                }
                else if (resource != 0)
                {
                    Background = new Drawable(resource);
                }
            }
        }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        public interface IOnGlobalLayoutListener : IJavaObject
        {
            void OnGlobalLayout();
        }
    }

    public abstract class ViewGroup : View, IViewParent
    {
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height)
            {
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams margins)
                {
                    SetMargins(margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin);
                    LayoutGravity = margins.LayoutGravity;
                }
            }

            /// <summary>The layout_gravity a layout gave; each kind of params shows it as its Gravity.</summary>
            internal GravityFlags LayoutGravity { get; set; }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }

        private readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context) : base(context)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child) => AddView(child, -1);

        public void AddView(View child, LayoutParams @params)
        {
            child.LayoutParameters = @params;
            AddView(child, -1);
        }

        public virtual void AddView(View child, int index)
        {
            if (child.Parent != null)
            {
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            if (!(child.LayoutParameters is LayoutParams) || !CheckLayoutParams(child.LayoutParameters))
            {
                child.LayoutParameters = GenerateLayoutParams(child.LayoutParameters ?? new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));
            }
            child.Parent = this;
            _children.Insert(index < 0 ? _children.Count : index, child);
        }

        public virtual void RemoveView(View child)
        {
            if (_children.Remove(child))
            {
                child.Parent = null;
            }
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in _children)
            {
                child.Parent = null;
            }
            _children.Clear();
        }

        /// <summary>Layout params of this group's own kind, as Android gives a child added to it.</summary>
        protected internal virtual LayoutParams GenerateLayoutParams(LayoutParams p) => new MarginLayoutParams(p);

        /// <summary>
        /// Android's base ViewGroup accepts any non-null params, and its GenerateLayoutParams
        /// returns them unchanged. This stub requires MarginLayoutParams and copies other params
        /// into that kind, so every child of a plain ViewGroup ends up with MarginLayoutParams.
        /// </summary>
        protected internal virtual bool CheckLayoutParams(LayoutParams p) => p is MarginLayoutParams;

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var child in _children.ToList())
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public override View FindFocus() => base.FindFocus() ?? _children.Select(c => c.FindFocus()).FirstOrDefault(v => v != null);
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action)
        {
            Action = action;
        }

        public MotionEventActions Action { get; }
    }

    public enum Keycode
    {
        Back = 4,
        Enter = 66,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    public sealed class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }

    public enum WindowFeatures
    {
        NoTitle = 1,
    }

    [Flags]
    public enum SoftInput
    {
        AdjustPan = 32,
        AdjustResize = 16,
        StateHidden = 2,
    }

    /// <summary>
    /// The window of an activity or dialog. Its root (DecorView) holds the action bar, if any,
    /// then the content frame (android.R.id.content) that SetContentView fills.
    /// </summary>
    public sealed class Window : Java.Lang.Object
    {
        private readonly Widget.LinearLayout _decor;

        internal Window(Context context)
        {
            // The decor is a vertical LinearLayout here, with any bar inserted above the content
            // frame; Android's DecorView is a FrameLayout.
            _decor = new Widget.LinearLayout(context) { Orientation = Widget.Orientation.Vertical, AttachedWindow = this };
            ContentParent = new Widget.FrameLayout(context) { Id = 16908290 };
            _decor.AddView(ContentParent, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public View DecorView => _decor;

        internal ViewGroup ContentParent { get; }

        public View CurrentFocus { get; internal set; }

        public SoftInput SoftInputMode { get; private set; }

        internal OS.IBinder Token { get; } = new OS.Binder();

        /// <summary>
        /// Always returns true and changes nothing in this stub; Android's RequestFeature reports
        /// whether the feature is supported, can remove the title, and throws if content was
        /// already added.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => true;

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;

        internal void SetContent(View view)
        {
            ContentParent.RemoveAllViews();
            if (view != null)
            {
                ContentParent.AddView(view, view.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            }
        }

        internal void SetContent(int layoutResID)
        {
            ContentParent.RemoveAllViews();
            LayoutInflater.From(ContentParent.Context).Inflate(layoutResID, ContentParent, true);
        }

        /// <summary>Puts a bar (the action bar's toolbar) above the content.</summary>
        internal void AddBar(View bar) => _decor.AddView(bar, 0);
    }
}

namespace Android.OS
{
    public interface IBinder : IJavaObject
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }
}
