/*
 * An EditText that gives up focus when the back key arrives, before the input method handles it.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class ExtendedEditText : EditText
    {
        public ExtendedEditText(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle) { }
        public ExtendedEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ExtendedEditText(Context context) : base(context) { }

        public override bool OnKeyPreIme([global::Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Returning false leaves the key unconsumed, so the system still closes the keyboard
            // after focus is cleared.
            if (e.KeyCode == Keycode.Back)
            {
                ClearFocus();
                return false;
            }
            return base.OnKeyPreIme(keyCode, e);
        }

    }
}
