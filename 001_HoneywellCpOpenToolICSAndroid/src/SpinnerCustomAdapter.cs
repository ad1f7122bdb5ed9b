/*
 * Styles spinner rows built by ArrayAdapter, giving each row a medium-weight font and an optional
 * single-line limit. The closed view is drawn in ItemOnlineColor when the controller was online at
 * construction, and in light gray otherwise. Drop-down rows always use the yellow color resource
 * and are aligned left and centered vertically.
 */
using System.Collections;

using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class SpinnerCustomAdapter : ArrayAdapter
    {
        private readonly Context _context;
        private readonly Typeface _typeMedium;
        readonly bool _isControllerOnline;

        public Color ItemOnlineColor = Color.Black;

        /// <summary>
        /// These public fields are read on each GetView call, so a change affects only rows bound
        /// afterwards.
        /// </summary>
        public bool IsSingleLine = true;
        public SpinnerCustomAdapter(Context context, int resource, IList objects, bool isOnline) : base(context, resource, objects)
        {
            _typeMedium = Typeface.CreateFromAsset(context.Assets, "fonts/HoneywellSans-Medium.otf");
            _isControllerOnline = isOnline;
            _context = context;

        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var textView = (TextView)base.GetView(position, convertView, parent);
            textView.Typeface = _typeMedium;
            textView.SetSingleLine(IsSingleLine);
            textView.SetTextColor(_isControllerOnline ? ItemOnlineColor : Color.LightGray);

            return textView;
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            // Drop-down rows are built from base.GetView, so they come from the same layout
            // resource as the closed view.
            var textView = (TextView)base.GetView(position, convertView, parent);
            textView.Typeface = _typeMedium;
            textView.SetSingleLine(IsSingleLine);
            textView.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.HWSyellow)));
            textView.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
            return textView;
        }
    }
}
