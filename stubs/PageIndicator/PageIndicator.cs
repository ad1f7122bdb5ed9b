// Stand-in for Creuna's page helper library (Creuna.MonoDroid.PageHelper), which no registry
// serves: the page indicator view, a row of dots with one per page and the current one marked.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Creuna.MonoDroid.PageHelper
{
    public class PageIndicator : View
    {
        public PageIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>How many dots (pages) are shown.</summary>
        public int DotCount { get; set; }

        /// <summary>The index of the marked dot (the page shown).</summary>
        public int ActiveDot { get; set; }
    }
}
