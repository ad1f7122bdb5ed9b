/*
 * Draws a ring chart. Each value is an arc's sweep in degrees, and the arcs are laid end to end
 * clockwise from the top of the view. Arc i uses COLORS[i] with a 20 px stroke, on an oval inset
 * 35 px from every edge and recomputed on each measure.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class GraphView : View
    {
        /// <summary>
        /// One color per value, by position; the palette holds four colors.
        /// </summary>
        Color[] COLORS = { Color.Argb(255, 47, 172, 102), Color.Argb(255, 245, 140, 77), Color.Argb(255, 159, 159, 159), Color.Argb(255, 232, 234, 237) };
        private RectF rectf;
        float[] value_degree;
        Paint paint;
        /// <summary>
        /// Android measures arc angles clockwise from 3 o'clock, so 270 starts the first arc at 12
        /// o'clock.
        /// </summary>
        private float startAngle = 270;
        private int strokeWidth = 20;
        /// <summary>
        /// Running sum of the sweeps already drawn; it is reset at the end of Draw so each redraw
        /// starts from zero.
        /// </summary>
        private float temp;


        public GraphView(Context context, float[] values) : base(context)
        {
            rectf = new RectF();
            paint = new Paint();
            paint.AntiAlias = true;

            // The values are copied, so later changes to the caller's array do not alter the
            // chart.
            value_degree = new float[values.Length];

            for (int i = 0; i < values.Length; i++)
            {
                value_degree[i] = values[i];
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            int measuredWidth = MeasuredWidth;
            int measuredHeight = MeasuredHeight;
            // For a 200 x 200 view, the oval spans 35 to 165 on both axes.
            rectf.Set(35, 35, measuredWidth - 35, measuredHeight - 35);
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            for (int i = 0; i < value_degree.Length; i++)
            {
                paint.StrokeWidth = strokeWidth;
                paint.SetStyle(Paint.Style.Stroke);

                if (i == 0)
                {
                    Path path = new Path();
                    paint.Color = COLORS[i];
                    path.AddArc(rectf, startAngle, value_degree[i]);
                    canvas.DrawPath(path, paint);

                }
                else
                {
                    // For values {90, 180}, the second arc starts at 270 + 90 = 360 and sweeps 180
                    // degrees.
                    temp += value_degree[i - 1];
                    paint.Color = COLORS[i];
                    Path path = new Path();
                    path.AddArc(rectf, temp + startAngle, value_degree[i]);
                    canvas.DrawPath(path, paint);

                }
            }
            temp = 0;
        }
    }
}
