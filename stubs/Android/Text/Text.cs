// Stand-in for Android.Text, Android.Text.Style, Android.Text.Method and
// Android.Views.InputMethods (Mono.Android): styled text, input filters, input types, the keyboard.
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
        TextFlagCapWords = 8192,
        TextFlagCapSentences = 16384,
        TextFlagMultiLine = 131072,
        TextVariationPassword = 128,
    }

    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
    }

    public interface ISpanned : ICharSequence
    {
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
    }

    public interface IInputFilter : IJavaObject
    {
        /// <summary>Replacement for source[start..end) put into dest[dstart..dend), or null to keep it.</summary>
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public sealed class SpannedString : Java.Lang.Object, ISpanned
    {
        private readonly string _text;

        public SpannedString(string text)
        {
            _text = text ?? string.Empty;
        }

        public int Length() => _text.Length;

        /// <summary>
        /// Returns a plain Java string, so the slice is no longer a SpannedString as it would be on
        /// Android.
        /// </summary>
        public ICharSequence SubSequenceFormatted(int start, int end) => new Java.Lang.String(_text.Substring(start, end - start));

        public override string ToString() => _text;

        public IEnumerator<char> GetEnumerator() => _text.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Text with spans (colours, sizes, fonts) over ranges of it.</summary>
    public class SpannableString : Java.Lang.Object, ISpannable
    {
        private readonly string _text;
        private readonly List<Tuple<Java.Lang.Object, int, int>> _spans = new List<Tuple<Java.Lang.Object, int, int>>();

        public SpannableString(string source)
        {
            _text = source ?? string.Empty;
        }

        public SpannableString(ICharSequence source) : this(source?.ToString())
        {
        }

        public int Length() => _text.Length;

        /// <summary>
        /// The slice carries no spans here, while Android copies over the spans that overlap the
        /// range.
        /// </summary>
        public ICharSequence SubSequenceFormatted(int start, int end) => new SpannableString(_text.Substring(start, end - start));

        /// <summary>
        /// Flags are ignored, and setting an object that is already attached adds a second entry
        /// instead of moving it. Any bad range throws IndexOutOfRangeException, where Android
        /// throws IndexOutOfBoundsException.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > _text.Length || start > end)
            {
                throw new IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") ends beyond length " + _text.Length);
            }
            _spans.Add(Tuple.Create(what, start, end));
        }

        public override string ToString() => _text;

        public IEnumerator<char> GetEnumerator() => _text.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class TextPaint : Paint
    {
    }

    public sealed class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
        public abstract void UpdateDrawState(TextPaint tp);
    }

    public abstract class MetricAffectingSpan : CharacterStyle
    {
        public abstract void UpdateMeasureState(TextPaint p);
    }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color)
        {
            ForegroundColor = color;
        }

        public Color ForegroundColor { get; }

        public override void UpdateDrawState(TextPaint tp) => tp.Color = ForegroundColor;
    }

    public class RelativeSizeSpan : MetricAffectingSpan
    {
        public RelativeSizeSpan(float proportion)
        {
            SizeChange = proportion;
        }

        public float SizeChange { get; }

        /// <summary>
        /// Both methods are empty, so the text size never changes; Android multiplies the paint's
        /// text size by SizeChange.
        /// </summary>
        public override void UpdateDrawState(TextPaint tp)
        {
        }

        public override void UpdateMeasureState(TextPaint p)
        {
        }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : IJavaObject
    {
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
    }

    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2,
    }

    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2,
    }

    /// <summary>The soft keyboard: shown for one view at a time, hidden per window.</summary>
    public sealed class InputMethodManager : Java.Lang.Object
    {
        /// <summary>The view the keyboard is shown for, or null.</summary>
        public static View ServedView { get; private set; }

        public bool InvokeIsActive(View view) => ServedView == view;

        /// <summary>
        /// Flags are ignored and this always succeeds. The served view is static, so every manager
        /// shares it.
        /// </summary>
        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            ServedView = view;
            return true;
        }

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            if (ServedView == null || (windowToken != null && ServedView.WindowToken != windowToken))
            {
                return false;
            }
            ServedView = null;
            return true;
        }
    }
}
