// Stand-in for Android.Graphics, Android.Graphics.Drawables and Android.Util (Mono.Android).
// Nothing is rendered: views keep colours, typefaces and drawable ids as state.
using System;
using Android.Content.Res;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        private readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public Color(int r, int g, int b) : this(Argb(255, r, g, b))
        {
        }

        public byte A => (byte)(_argb >> 24);

        public byte R => (byte)(_argb >> 16);

        public byte G => (byte)(_argb >> 8);

        public byte B => (byte)_argb;

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public static Color Red => new Color(unchecked((int)0xFFFF0000));

        public static Color LightGray => new Color(unchecked((int)0xFFD3D3D3));

        public static Color Argb(int alpha, int red, int green, int blue) => new Color((alpha << 24) | ((red & 0xFF) << 16) | ((green & 0xFF) << 8) | (blue & 0xFF));

        public bool Equals(Color other) => other._argb == _argb;

        public override bool Equals(object obj) => obj is Color other && Equals(other);

        public override int GetHashCode() => _argb;

        public static bool operator ==(Color a, Color b) => a._argb == b._argb;

        public static bool operator !=(Color a, Color b) => a._argb != b._argb;

        public static implicit operator int(Color color) => color._argb;

        public override string ToString() => "#" + ((uint)_argb).ToString("X8");
    }

    /// <summary>A font; CreateFromAsset keeps the asset path it names.</summary>
    public sealed class Typeface : Java.Lang.Object
    {
        private Typeface(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static Typeface Default { get; } = new Typeface("sans-serif");

        /// <summary>
        /// The asset manager is ignored and no file is read, so any path gives a typeface, unlike
        /// Android, which loads the font from the app's assets and throws when it cannot.
        /// </summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface(path);
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        SubpixelText = 128,
    }

    public class Paint : Java.Lang.Object
    {
        public enum Style
        {
            Fill = 0,
            Stroke = 1,
            FillAndStroke = 2,
        }

        public bool AntiAlias { get; set; }

        public Color Color { get; set; }

        public float StrokeWidth { get; set; }

        public PaintFlags Flags { get; set; }

        public Typeface Typeface { get; private set; }

        public Style PaintStyle { get; private set; }

        public void SetStyle(Style style) => PaintStyle = style;

        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;
    }

    public class RectF : Java.Lang.Object
    {
        public float Left, Top, Right, Bottom;

        public void Set(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    public class Path : Java.Lang.Object
    {
        /// <summary>
        /// Records nothing, so the path stays empty, unlike Android, which adds the arc to the
        /// path's contour.
        /// </summary>
        public void AddArc(RectF oval, float startAngle, float sweepAngle)
        {
        }
    }

    /// <summary>A surface that renders nothing: this device shows text only.</summary>
    public class Canvas : Java.Lang.Object
    {
        public void DrawPath(Path path, Paint paint)
        {
        }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>An image, known by its resource id (0 for one that is not a resource).</summary>
    public class Drawable : Java.Lang.Object
    {
        public Drawable(int resourceId)
        {
            ResourceId = resourceId;
        }

        public int ResourceId { get; }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }

    /// <summary>The screen: a medium-density display, so one dp is one pixel.</summary>
    public sealed class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; } = 1f;

        /// <summary>
        /// Fixed at 1, so sp values are never enlarged, unlike Android, where the scaled density
        /// also follows the user's font-size setting.
        /// </summary>
        public float ScaledDensity { get; } = 1f;

        /// <summary>A resource dimension ("12dp", "14sp", "3px" or a bare number of pixels) in pixels.</summary>
        internal float ToPixels(string dimension)
        {
            var match = System.Text.RegularExpressions.Regex.Match(dimension.Trim(), @"^(-?[\d.]+)\s*(dp|dip|sp|px)?$");
            var value = float.Parse(match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            var unit = match.Groups[2].Value;
            // Only dip and sp are scaled here, and px or any other unit value comes back
            // unchanged; Android also scales pt, in and mm and gives 0 for a unit it does not
            // know.
            return TypedValue.ApplyDimension(unit == "sp" ? ComplexUnitType.Sp : unit.StartsWith("d") ? ComplexUnitType.Dip : ComplexUnitType.Px, value, this);
        }
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip:
                    return value * metrics.Density;
                case ComplexUnitType.Sp:
                    return value * metrics.ScaledDensity;
            }
            return value;
        }
    }

    /// <summary>The attributes of a layout element; the inflater applies them to the view itself.</summary>
    public interface IAttributeSet : Runtime.IJavaObject
    {
    }
}
