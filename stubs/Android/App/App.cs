// Stand-in for Android.App (Mono.Android): the application, activities with their lifecycle and
// options menu, dialogs and alert dialogs. What a phone decides (which activity runs, when an
// activity closes) goes to the device program through Android.Runtime.Device.Host; shown
// dialogs are kept in Dialog.Showing for it to print.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }
    }

    /// <summary>The app's process-wide context; the last one constructed is Application.Context.</summary>
    public class Application : Context
    {
        private static Application _current;

        public Application()
        {
            _current = this;
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : this()
        {
        }

        /// <summary>
        /// Xamarin's Application.Context is the app context set up at start-up; in this stub it is
        /// the last Application constructed, and reading it before any exists builds a new one,
        /// which then becomes the current one.
        /// </summary>
        public static Context Context => _current ?? new Application();

        public override Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }
    }

    /// <summary>
    /// A screen. The device program creates it, sets Intent, and runs its lifecycle with the
    /// Perform* methods; fragments follow the activity's state.
    /// </summary>
    public class Activity : Context
    {
        private readonly Window _window;
        private string _title;
        private ScreenOrientation _requestedOrientation = ScreenOrientation.Unspecified;

        public Activity()
        {
            Application = Application.Context as Application;
            _window = new Window(this);
        }

        public Application Application { get; }

        public override Context ApplicationContext => Application;

        public Intent Intent { get; set; }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnTitleChanged(value);
            }
        }

        public Window Window => _window;

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        public View CurrentFocus => _window.CurrentFocus;

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed { get; private set; }

        /// <summary>Setting it turns the screen: the configuration's orientation follows.</summary>
        public ScreenOrientation RequestedOrientation
        {
            get => _requestedOrientation;
            set
            {
                _requestedOrientation = value;
                if (value != ScreenOrientation.Unspecified)
                {
                    // Android applies an orientation request through a later configuration change
                    // handled by the system; this stub changes the configuration at once, and
                    // every value other than Landscape and Unspecified, sensor and reverse
                    // landscape included, gives Portrait.
                    Resources.Configuration.Orientation = value == ScreenOrientation.Landscape ? Content.Res.Orientation.Landscape : Content.Res.Orientation.Portrait;
                }
            }
        }

        /// <summary>What SetResult set, for the device program to hand to the caller.</summary>
        public Result ResultCode { get; private set; } = Result.Canceled;

        public Intent ResultData { get; private set; }

        /// <summary>The options menu made by the last PerformCreateOptionsMenu, or null.</summary>
        public IMenu OptionsMenu { get; private set; }

        public virtual void SetContentView(int layoutResID) => _window.SetContent(layoutResID);

        public virtual void SetContentView(View view) => _window.SetContent(view);

        public View FindViewById(int id) => _window.DecorView.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => _window.DecorView.FindViewById<T>(id);

        protected virtual void OnTitleChanged(string title)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        /// <summary>The back key: closes the activity.</summary>
        public virtual void OnBackPressed() => Finish();

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public void InvalidateOptionsMenu()
        {
            if (OptionsMenu != null)
            {
                Looper.MainLooper.Post(() => PerformCreateOptionsMenu(), 0);
            }
        }

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public override void StartActivity(Intent intent) => Device.RequireHost().StartActivity(this, intent, -1);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => Device.RequireHost().StartActivity(this, intent, requestCode);

        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            Device.Host?.FinishActivity(this);
        }

        /// <summary>Closes this activity and those below it in its task.</summary>
        public void FinishAffinity()
        {
            IsFinishing = true;
            Device.RequireHost().FinishAffinity(this);
        }

        /// <summary>Closes the activity this one started with requestCode.</summary>
        public void FinishActivity(int requestCode) => Device.RequireHost().FinishActivity(this, requestCode);

        /// <summary>Runs the action now on the UI thread, else posts it there.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                action();
            }
            else
            {
                Looper.MainLooper.Post(action, 0);
            }
        }

        // The device program's entry points, called where Android's activity thread calls in.

        public virtual void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public virtual void PerformStart() => OnStart();

        public virtual void PerformRestart() => OnRestart();

        public virtual void PerformResume() => OnResume();

        public virtual void PerformPause() => OnPause();

        public virtual void PerformStop() => OnStop();

        public virtual void PerformDestroy()
        {
            foreach (var dialog in Dialog.Showing.Where(d => d.Context == this).ToList())
            {
                dialog.Dismiss();
            }
            OnDestroy();
            IsDestroyed = true;
        }

        public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        /// <summary>Makes the options menu (activity, then fragments), or null when OnCreateOptionsMenu declines.</summary>
        public IMenu PerformCreateOptionsMenu()
        {
            var menu = new Menu(this, PerformOptionsItemSelected);
            var shown = OnCreateOptionsMenu(menu);
            CreateFragmentOptionsMenus(menu);
            shown &= OnPrepareOptionsMenu(menu);
            OptionsMenu = shown ? menu : null;
            return OptionsMenu;
        }

        internal virtual void CreateFragmentOptionsMenus(IMenu menu)
        {
        }

        /// <summary>A chosen options item: the activity first, then its fragments.</summary>
        public virtual bool PerformOptionsItemSelected(IMenuItem item) => OnOptionsItemSelected(item);
    }

    /// <summary>The plain (non-support) fragment, which the app only passes around.</summary>
    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
    }

    /// <summary>A window over an activity. Shown dialogs are in <see cref="Showing"/>, oldest first.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private static readonly List<Dialog> ShowingDialogs = new List<Dialog>();
        private bool _cancelable = true;

        public Dialog(Context context)
        {
            Context = context;
            Window = new Window(context);
        }

        /// <summary>
        /// The theme id is ignored in this stub, unlike Android, which applies that theme to the
        /// dialog.
        /// </summary>
        public Dialog(Context context, int themeResId) : this(context)
        {
        }

        /// <summary>The dialogs shown and not yet hidden or dismissed.</summary>
        public static IList<Dialog> Showing
        {
            get
            {
                lock (ShowingDialogs)
                {
                    return ShowingDialogs.ToList();
                }
            }
        }

        public Context Context { get; }

        public Window Window { get; }

        public bool IsShowing { get; private set; }

        public event EventHandler DismissEvent;

        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        /// <summary>
        /// Always true in this stub, unlike Android, which returns whether the window supports the
        /// feature and throws once content has been added.
        /// </summary>
        public bool RequestWindowFeature(int featureId) => true;

        public void SetCancelable(bool flag) => _cancelable = flag;

        public void SetContentView(int layoutResID) => Window.SetContent(layoutResID);

        public void SetContentView(View view) => Window.SetContent(view);

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        private bool _created;

        public virtual void Show()
        {
            if (!_created)
            {
                _created = true;
                OnCreate(null);
            }
            if (IsShowing)
            {
                return;
            }
            IsShowing = true;
            lock (ShowingDialogs)
            {
                ShowingDialogs.Add(this);
            }
        }

        public void Hide()
        {
            IsShowing = false;
            lock (ShowingDialogs)
            {
                ShowingDialogs.Remove(this);
            }
        }

        public void Dismiss()
        {
            var wasShowing = IsShowing;
            Hide();
            if (wasShowing)
            {
                DismissEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Cancel() => Dismiss();

        /// <summary>The back key: a cancelable dialog is cancelled.</summary>
        public virtual void OnBackPressed()
        {
            if (_cancelable)
            {
                Cancel();
            }
        }
    }

    /// <summary>
    /// A dialog of a title, a message, a custom view and up to three buttons. Its buttons are
    /// made on first Show; GetButton(-1/-2/-3) gives positive/negative/neutral, and a tap calls
    /// the button's handler, then dismisses the dialog.
    /// </summary>
    public class AlertDialog : Dialog
    {
        private readonly Dictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>, IDialogInterfaceOnClickListener>> _buttons
            = new Dictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>, IDialogInterfaceOnClickListener>>();
        private readonly Dictionary<int, Button> _buttonViews = new Dictionary<int, Button>();
        private string _title;
        private string _message;
        private View _view;

        protected AlertDialog(Context context) : base(context)
        {
        }

        public string Title => _title;

        public string Message => _message;

        public void SetTitle(string title) => _title = title;

        public void SetMessage(string message) => _message = message;

        public void SetView(View view) => _view = view;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => _buttons[whichButton] = Tuple.Create(text, handler, (IDialogInterfaceOnClickListener)null);

        internal void SetButton(int whichButton, string text, IDialogInterfaceOnClickListener listener) => _buttons[whichButton] = Tuple.Create(text, (EventHandler<DialogClickEventArgs>)null, listener);

        /// <summary>The button (-1 positive, -2 negative, -3 neutral) once shown, or null.</summary>
        public Button GetButton(int whichButton) => _buttonViews.TryGetValue(whichButton, out var button) ? button : null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            var content = new LinearLayout(Context) { Orientation = Widget.Orientation.Vertical };
            if (_title != null)
            {
                content.AddView(new TextView(Context) { Text = _title });
            }
            if (_message != null)
            {
                content.AddView(new TextView(Context) { Text = _message });
            }
            if (_view != null)
            {
                (_view.Parent as ViewGroup)?.RemoveView(_view);
                content.AddView(_view);
            }
            var bar = new LinearLayout(Context) { Orientation = Widget.Orientation.Horizontal };
            _buttonViews.Clear();
            foreach (var which in new[] { -3, -2, -1 }.Where(_buttons.ContainsKey))
            {
                var spec = _buttons[which];
                var button = new Button(Context) { Text = spec.Item1, Id = 16908312 - which };
                // The dialog's own listener; Click handlers the app adds to the button replace it.
                button.SetOnClickListener(new ButtonListener(() =>
                {
                    if (button.HasClickHandlers)
                    {
                        return;
                    }
                    spec.Item2?.Invoke(this, new DialogClickEventArgs(which));
                    spec.Item3?.OnClick(this, which);
                    Dismiss();
                }));
                _buttonViews[which] = button;
                bar.AddView(button);
            }
            content.AddView(bar);
            SetContentView(content);
        }

        private sealed class ButtonListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly Action _onClick;

            public ButtonListener(Action onClick)
            {
                _onClick = onClick;
            }

            public void OnClick(View v) => _onClick();
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Context _context;
            private readonly List<Action<AlertDialog>> _steps = new List<Action<AlertDialog>>();
            private bool _cancelable = true;

            public Builder(Context context)
            {
                _context = context;
            }

            public Context Context => _context;

            private Builder Step(Action<AlertDialog> step)
            {
                _steps.Add(step);
                return this;
            }

            public Builder SetTitle(string title) => Step(d => d.SetTitle(title));

            public Builder SetTitle(int titleId) => SetTitle(_context.GetString(titleId));

            public Builder SetMessage(string message) => Step(d => d.SetMessage(message));

            public Builder SetMessage(int messageId) => SetMessage(_context.GetString(messageId));

            public Builder SetView(View view) => Step(d => d.SetView(view));

            public Builder SetCancelable(bool cancelable)
            {
                _cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.SetButton(-1, text, handler));

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(_context.GetString(textId), handler);

            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Step(d => d.SetButton(-1, text, listener));

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Step(d => d.SetButton(-2, text, handler));

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(_context.GetString(textId), handler);

            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => Step(d => d.SetButton(-2, text, listener));

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(_context);
                dialog.SetCancelable(_cancelable);
                foreach (var step in _steps)
                {
                    step(dialog);
                }
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}

namespace Android.Content
{
    public enum DialogButtonType
    {
        Neutral = -3,
        Negative = -2,
        Positive = -1,
    }
}
