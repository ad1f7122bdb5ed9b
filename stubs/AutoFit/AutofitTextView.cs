// Stand-in for Grantland's AutoFitTextView library, which no registry serves: a TextView whose
// helper tells listeners when its text size changes. The real helper also shrinks the text to fit
// the measured width; views are not measured here, so the size is the one set.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Grantland.Widget
{
    public class AutofitTextView : TextView
    {
        public AutofitTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            AutofitHelper = new AutofitHelper();
        }

        public AutofitHelper AutofitHelper { get; }

        public new void SetTextSize(ComplexUnitType unit, float size)
        {
            var oldTextSize = TextSize;
            base.SetTextSize(unit, size);
            AutofitHelper.OnTextSizeChanged(TextSize, oldTextSize);
        }
    }

    public class AutofitHelper
    {
        private readonly List<IOnTextSizeChangeListener> _listeners = new List<IOnTextSizeChangeListener>();

        public interface IOnTextSizeChangeListener
        {
            void OnTextSizeChange(float textSize, float oldTextSize);
        }

        public AutofitHelper AddOnTextSizeChangeListener(IOnTextSizeChangeListener listener)
        {
            _listeners.Add(listener);
            return this;
        }

        public AutofitHelper RemoveOnTextSizeChangeListener(IOnTextSizeChangeListener listener)
        {
            _listeners.Remove(listener);
            return this;
        }

        internal void OnTextSizeChanged(float textSize, float oldTextSize)
        {
            if (textSize == oldTextSize)
            {
                return;
            }
            foreach (var listener in _listeners.ToArray())
            {
                listener.OnTextSizeChange(textSize, oldTextSize);
            }
        }
    }
}

namespace AutoFit
{
    // The app imports AutoFit but uses none of its types; this type only makes the namespace exist.
    internal static class Placeholder
    {
    }
}
