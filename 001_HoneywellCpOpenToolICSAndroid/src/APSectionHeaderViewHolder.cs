using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Title row of a group of advanced properties.
    /// </summary>
    public class APSectionHeaderViewHolder : APBaseViewHolder
    {
        public TextView SectionTitleTextView { get; private set; }

        public APSectionHeaderViewHolder(View itemView) : base(itemView)
        {
            SectionTitleTextView = itemView.FindViewById<TextView>(Resource.Id.tv_ap_section_header);
        }

        protected override void SetTypeface()
        {
            using (var typeface = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "fonts/HoneywellSans-Bold.otf"))
            {
                SectionTitleTextView.Typeface = typeface;
            }
        }

        public void SetData(string title)
        {
            SetTypeface();
            SectionTitleTextView.Text = title;
        }
    }
}
