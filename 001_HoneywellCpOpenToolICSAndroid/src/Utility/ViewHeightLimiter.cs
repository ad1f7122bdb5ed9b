using Android.Views;
using Object = Java.Lang.Object;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    /// <summary>
    /// Layout listener that caps a view's height once it has been laid out taller than the limit.
    /// </summary>
    public class ViewHeightLimiter : Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        private readonly View _view;
        private readonly int _maxHeight;
        private readonly int _viewId;

        public ViewHeightLimiter(View view, int viewId, int maxHeight = 360)
        {
            _view = view;
            _maxHeight = maxHeight;
            _viewId = viewId;
        }

        public void OnGlobalLayout()
        {
            // The id check keeps the cap from applying if the view's id no longer equals the id
            // passed in. The height is in pixels.
            if (_view.Id == _viewId && _view.Height > _maxHeight)
            {
                // The layout parameters are changed and a layout pass is requested. The new height
                // takes effect on the next layout pass.
                _view.LayoutParameters.Height = _maxHeight;
                _view.RequestLayout();
            }
        }
    }
}
