// Stand-in for the plain widgets and layouts of Android.Widget and Android.Webkit (Mono.Android):
// text views keep text (through their input filters), compound buttons keep their checked state
// and raise CheckedChange, radio groups keep one button checked, layouts hold children.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public class TextView : View
    {
        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }

        public interface IOnEditorActionListener : IJavaObject
        {
            bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
        }

        public sealed class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }

            public ImeAction ActionId { get; }

            public KeyEvent Event { get; }
        }

        private ICharSequence _text = new Java.Lang.String(string.Empty);
        private IInputFilter[] _filters = new IInputFilter[0];
        private IOnEditorActionListener _editorActionListener;

        /// <summary>The layout's autoLink makes the text's web addresses links.</summary>
        private bool _webLinks;

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public string Text
        {
            get => _text.ToString();
            set => TextFormatted = new Java.Lang.String(value);
        }

        /// <summary>Setting text runs it through the input filters and raises TextChanged.</summary>
        public ICharSequence TextFormatted
        {
            get => _text;
            set
            {
                value = value ?? new Java.Lang.String(string.Empty);
                foreach (var filter in _filters)
                {
                    value = filter.FilterFormatted(value, 0, value.Length(), new SpannedString(string.Empty), 0, 0) ?? value;
                }
                var before = _text.Length();
                _text = value;
                TextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(value.ToString()), 0, before, value.Length()));
            }
        }

        public string Hint { get; set; }

        public Typeface Typeface { get; set; }

        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

        public Color CurrentTextColor { get; private set; } = Color.Black;

        /// <summary>The text size in pixels.</summary>
        public float TextSize { get; private set; } = 14f;

        public int MaxLines { get; private set; } = int.MaxValue;

        public IMovementMethod MovementMethod { get; set; }

        public ImeAction ImeOptions { get; set; }

        public InputTypes InputType { get; set; } = InputTypes.ClassText;

        public bool IsCursorVisible { get; private set; } = true;

        public int Length() => _text.Length();

        public void SetText(int resid) => Text = Context.Resources.GetString(resid);

        /// <summary>
        /// The buffer type is ignored in this stub, and the text is stored as given. Android uses
        /// it to decide whether the stored text is spannable or editable.
        /// </summary>
        public void SetText(string text, BufferType type) => Text = text;

        public void Append(string text)
        {
            var current = Text;
            var dest = new SpannedString(current);
            ICharSequence source = new Java.Lang.String(text);
            foreach (var filter in _filters)
            {
                source = filter.FilterFormatted(source, 0, source.Length(), dest, current.Length, current.Length) ?? source;
            }
            var filters = _filters;
            _filters = new IInputFilter[0];
            Text = current + source;
            _filters = filters;
        }

        public void SetTextColor(Color color) => CurrentTextColor = color;

        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension(unit, size, Context.Resources.DisplayMetrics);

        public void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : int.MaxValue;

        public void SetMaxLines(int maxLines) => MaxLines = maxLines;

        /// <summary>
        /// This stub ignores the argument and does nothing, unlike Android, where true lets the
        /// text run wider than the view and scroll sideways instead of wrapping.
        /// </summary>
        public void SetHorizontallyScrolling(bool whether)
        {
        }

        public void SetCursorVisible(bool visible) => IsCursorVisible = visible;

        public void SetFilters(IInputFilter[] filters) => _filters = filters ?? new IInputFilter[0];

        public void SetOnEditorActionListener(IOnEditorActionListener l) => _editorActionListener = l;

        /// <summary>The keyboard's action key (Done, Next, ...): the listener first, then EditorAction handlers.</summary>
        public virtual void OnEditorAction(ImeAction actionCode)
        {
            if (_editorActionListener != null && _editorActionListener.OnEditorAction(this, actionCode, null))
            {
                return;
            }
            if (EditorAction != null)
            {
                var args = new EditorActionEventArgs(true, actionCode, null);
                EditorAction(this, args);
                if (args.Handled)
                {
                    return;
                }
            }
            if (actionCode == ImeAction.Done)
            {
                new InputMethodManager().HideSoftInputFromWindow(WindowToken, HideSoftInputFlags.None);
            }
        }

        internal override void ApplyAttributes(Dictionary<string, string> attributes)
        {
            base.ApplyAttributes(attributes);
            if (attributes.TryGetValue("text", out var text))
            {
                Text = ResourceRegistry.ResolveText(text);
            }
            if (attributes.TryGetValue("hint", out var hint))
            {
                Hint = ResourceRegistry.ResolveText(hint);
            }
            if (attributes.TryGetValue("autoLink", out var autoLink))
            {
                _webLinks = autoLink.Contains("web") || autoLink == "all";
            }
        }

        /// <summary>A tap on a text with a web link opens the link's address in another app (a browser).</summary>
        public override bool PerformClick()
        {
            var link = System.Text.RegularExpressions.Regex.Match(Text, @"https?://\S+");
            if (_webLinks && Enabled && link.Success)
            {
                Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(link.Value)));
                return true;
            }
            return base.PerformClick();
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
            Clickable = true;
        }

        public EditText(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        public void SetSelection(int index) => SetSelection(index, index);

        /// <summary>
        /// Only a negative start and a stop beyond the length are rejected here, with an
        /// IndexOutOfRangeException. Android also rejects a range that ends before it starts, and
        /// it raises a Java IndexOutOfBoundsException.
        /// </summary>
        public void SetSelection(int start, int stop)
        {
            if (start < 0 || stop > Length())
            {
                throw new IndexOutOfRangeException("setSpan (" + start + " ... " + stop + ") ends beyond length " + Length());
            }
            SelectionStart = start;
            SelectionEnd = stop;
        }

        /// <summary>A key press before the keyboard handles it; true if consumed.</summary>
        public virtual bool OnKeyPreIme(Keycode keyCode, KeyEvent e) => false;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
            Focusable = true;
        }

        public Button(Context context, IAttributeSet attrs) : this(context)
        {
        }
    }

    public abstract class CompoundButton : Button
    {
        public sealed class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }

        private bool _checked;

        protected CompoundButton(Context context) : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs) : base(context)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>Setting a new state raises CheckedChange.</summary>
        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                {
                    return;
                }
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                (Parent as RadioGroup)?.OnChildChecked(this, value);
            }
        }

        public virtual void Toggle() => Checked = !Checked;

        /// <summary>A tap toggles the button, then calls the click listeners.</summary>
        public override bool PerformClick()
        {
            if (!Enabled)
            {
                return false;
            }
            Toggle();
            return base.PerformClick();
        }

        internal override void ApplyAttributes(Dictionary<string, string> attributes)
        {
            base.ApplyAttributes(attributes);
            if (attributes.TryGetValue("checked", out var isChecked))
            {
                Checked = isChecked == "true";
            }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }

        public Switch(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>A radio button is checked by a tap but never unchecked by one.</summary>
        public override void Toggle()
        {
            if (!Checked)
            {
                Checked = true;
            }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public float Weight { get; set; }

            public GravityFlags Gravity
            {
                get => LayoutGravity;
                set => LayoutGravity = value;
            }
        }

        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Orientation Orientation { get; set; }

        protected internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);

        protected internal override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;

        internal override void ApplyAttributes(Dictionary<string, string> attributes)
        {
            base.ApplyAttributes(attributes);
            if (attributes.TryGetValue("orientation", out var orientation))
            {
                Orientation = orientation == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
            }
        }
    }

    /// <summary>Keeps one of its radio buttons checked and raises CheckedChange with its id.</summary>
    public class RadioGroup : LinearLayout
    {
        public sealed class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }

        public RadioGroup(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public RadioGroup(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public int CheckedRadioButtonId { get; private set; } = -1;

        private IEnumerable<RadioButton> Buttons() => Enumerable.Range(0, ChildCount).Select(GetChildAt).OfType<RadioButton>().ToList();

        public override void AddView(View child, int index)
        {
            base.AddView(child, index);
            if (child is RadioButton button && button.Checked)
            {
                OnChildChecked(button, true);
            }
        }

        internal void OnChildChecked(CompoundButton button, bool isChecked)
        {
            if (!isChecked)
            {
                if (CheckedRadioButtonId == button.Id)
                {
                    CheckedRadioButtonId = -1;
                }
                return;
            }
            foreach (var other in Buttons().Where(b => b != button && b.Checked))
            {
                other.Checked = false;
            }
            CheckedRadioButtonId = button.Id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(button.Id));
        }
    }

    public enum LayoutRules
    {
        LeftOf = 0,
        RightOf = 1,
        Below = 3,
        AlignParentLeft = 9,
        AlignParentBottom = 12,
        CenterInParent = 13,
        CenterVertical = 15,
    }

    public class RelativeLayout : ViewGroup
    {
        public new class LayoutParams : MarginLayoutParams
        {
            private readonly int[] _rules = new int[16];

            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                if (source is LayoutParams relative)
                {
                    Array.Copy(relative._rules, _rules, _rules.Length);
                }
            }

            /// <summary>A rule with the "true" anchor (-1), such as AlignParentBottom.</summary>
            public void AddRule(LayoutRules verb) => _rules[(int)verb] = -1;

            /// <summary>A rule relative to the view with id subject, such as Below.</summary>
            public void AddRule(LayoutRules verb, int subject) => _rules[(int)verb] = subject;

            public void RemoveRule(LayoutRules verb) => _rules[(int)verb] = 0;
        }

        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);

        protected internal override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;
    }

    public class FrameLayout : ViewGroup
    {
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
            }

            public GravityFlags Gravity
            {
                get => LayoutGravity;
                set => LayoutGravity = value;
            }
        }

        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected internal override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p) => new LayoutParams(p);

        protected internal override bool CheckLayoutParams(ViewGroup.LayoutParams p) => p is LayoutParams;
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>The image shown, or null.</summary>
        public Drawable Drawable { get; private set; }

        public void SetImageResource(int resId) => Drawable = resId == 0 ? null : new Drawable(resId);

        internal override void ApplyAttributes(Dictionary<string, string> attributes)
        {
            base.ApplyAttributes(attributes);
            if (attributes.TryGetValue("src", out var src))
            {
                SetImageResource(ResourceRegistry.GetReferenceId(src));
            }
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
            Focusable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs) : this(context)
        {
        }
    }

    public class ProgressBar : View
    {
        private int _progress;

        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Lowering Max here leaves an earlier Progress above the new Max. Android's setMax lowers
        /// the progress to the new maximum.
        /// </summary>
        public int Max { get; set; } = 100;

        /// <summary>Kept between 0 and Max.</summary>
        public int Progress
        {
            get => _progress;
            set => _progress = System.Math.Max(0, System.Math.Min(Max, value));
        }

        internal override void ApplyAttributes(Dictionary<string, string> attributes)
        {
            base.ApplyAttributes(attributes);
            if (attributes.TryGetValue("max", out var max))
            {
                Max = int.Parse(max);
            }
            if (attributes.TryGetValue("progress", out var progress))
            {
                Progress = int.Parse(progress);
            }
        }
    }

    public class Space : View
    {
        public Space(Context context) : base(context)
        {
        }

        public Space(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>A short message. Shown toasts are kept in <see cref="Shown"/> for the device program to print.</summary>
    public class Toast : Java.Lang.Object
    {
        private static readonly List<Toast> ShownToasts = new List<Toast>();

        private Toast(string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        public string Text { get; private set; }

        public ToastLength Duration { get; set; }

        /// <summary>The toasts shown so far, oldest first; the device program may clear it.</summary>
        public static IList<Toast> Shown => ShownToasts;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);

        public static Toast MakeText(Context context, ICharSequence text, ToastLength duration) => new Toast(text?.ToString(), duration);

        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.Resources.GetString(resId), duration);

        public void SetText(string text) => Text = text;

        public void Show()
        {
            lock (ShownToasts)
            {
                ShownToasts.Add(this);
            }
        }
    }
}

namespace Android.Webkit
{
    public sealed class WebSettings : Java.Lang.Object
    {
        public bool BuiltInZoomControls { get; set; }
    }

    /// <summary>Keeps the address it was asked to load; this device shows no pages.</summary>
    public class WebView : View
    {
        public WebView(Context context) : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        public void LoadUrl(string url) => Url = url;
    }
}
