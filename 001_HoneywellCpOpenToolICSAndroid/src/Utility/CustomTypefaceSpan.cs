/*
 * Text span that measures and draws its text in a font loaded from the app assets. It sets the
 * same typeface and the subpixel-text flag in both the measure pass and the draw pass, so the
 * measured width matches the drawn glyphs.
 */
using Android.Content;
using Android.Graphics;
using Android.Text.Style;
using Android.Text;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    public class CustomTypefaceSpan : MetricAffectingSpan
	{
		private Typeface mTypeface;
		public CustomTypefaceSpan(Context context, string typefaceName)
		{
			if (mTypeface == null)
			{
				mTypeface = Typeface.CreateFromAsset(context.Assets, typefaceName);
			}
		}

		public override void UpdateMeasureState(TextPaint p)
		{
			p.SetTypeface(mTypeface);
			p.Flags |= PaintFlags.SubpixelText;
        }

		public override void UpdateDrawState(TextPaint tp)
		{
			tp.SetTypeface(mTypeface);
			tp.Flags |= PaintFlags.SubpixelText;
        }
	}
}
