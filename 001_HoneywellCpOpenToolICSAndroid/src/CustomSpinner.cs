using Android.Content;
using Android.Util;
using Android.Widget;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// A spinner that tells a listener when its drop-down opens (the tap) and when it closes (the
    /// window gets the focus back from the drop-down).
    /// </summary>
    public class CustomSpinner : Spinner
    {
        public interface IOnSpinnerEventsListener
        {
            void OnSpinnerOpened();

            void OnSpinnerClosed();
        }

        private IOnSpinnerEventsListener _listener;
        private bool _isOpened;

        public CustomSpinner(Context context) : base(context)
        {
        }

        public CustomSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetSpinnerEventsListener(IOnSpinnerEventsListener listener)
        {
            _listener = listener;
        }

        public override bool PerformClick()
        {
            _isOpened = true;
            _listener?.OnSpinnerOpened();
            return base.PerformClick();
        }

        public override void OnWindowFocusChanged(bool hasWindowFocus)
        {
            base.OnWindowFocusChanged(hasWindowFocus);
            if (_isOpened && hasWindowFocus)
            {
                _isOpened = false;
                _listener?.OnSpinnerClosed();
            }
        }
    }
}
