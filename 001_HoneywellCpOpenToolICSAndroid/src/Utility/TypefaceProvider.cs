using Android.Content;
using Android.Graphics;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    /// <summary>
    /// Loads the app's font family from assets and hands out the cached Typeface objects.
    /// </summary>
    public class TypefaceProvider
    {
        private Typeface _typeBlack;
        private Typeface _typeBlackItalic;
        private Typeface _typeBold;
        private Typeface _typeBoldItalic;
        private Typeface _typeBook;
        private Typeface _typeBookItalic;
        private Typeface _typeExtraBold;
        private Typeface _typeExtraBoldItalic;
        private Typeface _typeLight;
        private Typeface _typeLightItalic;
        private Typeface _typeMedium;
        private Typeface _typeMediumItalic;
        private Context _context;
        /// <summary>
        /// Set Typefaces.
        /// </summary>
        /// <param name="context">Context</param>
        public void SetContext(Context context)
        {
            // A null context leaves the previously loaded typefaces in place. Every getter returns
            // null until a non-null context has been set.
            this._context = context;
            if (_context != null)
            {
                SetTypefaces();
            }
        }

        /// <summary>
        /// Set Typefaces.
        /// </summary>
        private void SetTypefaces()
        {

            // Each asset path must match a file under the app's assets/fonts folder.
            // CreateFromAsset throws when the file is missing, so one renamed font stops all the
            // remaining fonts from loading.
            this._typeBlack = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-Black.otf");
            this._typeBlackItalic = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-BlackItalic.otf");
            this._typeBold = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-Bold.otf");
            this._typeBoldItalic = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-BoldItalic.otf");
            this._typeBook = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-Book.otf");
            this._typeBookItalic = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-BookItalic.otf");
            this._typeExtraBold = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-Extrabold.otf");
            this._typeExtraBoldItalic = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-ExtraboldItalic.otf");
            this._typeLight = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-Light.otf");
            this._typeLightItalic = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-LightItalic.otf");
            this._typeMedium = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-Medium.otf");
            this._typeMediumItalic = Typeface.CreateFromAsset(_context.Assets, "fonts/HoneywellSans-MediumItalic.otf");

        }

        /// <summary>
        /// Getting the General typeface.
        /// </summary>
        /// <returns>Returns the Black Font Path.</returns>

        public Typeface GetBlackFontPath()
        {
            return this._typeBlack;
        }

        /// <summary>
        /// Getting the Typeface.
        /// </summary>
        /// <returns>Returns the  Black Italic Font Path.</returns>
        public Typeface GetBlackItalicFontPath()
        {
            return this._typeBlackItalic;
        }

        /// <summary>
        /// Getting the Typeface.
        /// </summary>
        /// <returns> Returns the Bold  Font Path.</returns>
        public Typeface GetBoldFontPath()
        {
            return this._typeBold;
        }

        /// <summary>
        /// Getting the Typeface.
        /// </summary>
        /// <returns>Returns the Bold Italic  Font Path.</returns>
        public Typeface GetBoldItalicFontPath()
        {
            return this._typeBoldItalic;
        }

        /// <summary>
        /// Getting the Typeface.
        /// </summary>
        /// <returns> Returns the Book  Font Path.</returns>
        public Typeface GetBookFontPath()
        {
            return this._typeBook;
        }


        /// <summary>
        /// Getting the Typeface.
        /// </summary>
        /// <returns>Returns the Book Italic Font Path.</returns>
        public Typeface GetBookItalicFontPath()
        {
            return this._typeBookItalic;
        }

        /// <summary>
        /// Getting the Typeface.
        /// </summary>
        /// <returns> Returns the Extra Bold  Font Path.</returns>
        public Typeface GetExtraBoldFontPath()
        {
            return this._typeExtraBold;
        }

        /// <summary>
        /// Getting the Typeface.
        /// </summary>
        /// <returns>Returns the Extra Bold Italic  Font Path.</returns>
        public Typeface GetExtraBoldItalicFontPath()
        {
            return this._typeExtraBoldItalic;
        }

        /// <summary>
        /// Getting the Typeface.
        /// </summary>
        /// <returns> Returns the Light Font Path.</returns>
        public Typeface GetLightFontPath()
        {
            return this._typeLight;
        }

        /// <summary>
        /// Getting the Typeface.
        /// </summary>
        /// <returns>Returns the Light Italic Font Path.</returns>
        public Typeface GetLightItalicFontPath()
        {
            return this._typeLightItalic;
        }

        /// <summary>
        /// Getting the Typeface.
        /// </summary>
        /// <returns>Returns the Medium Font Path.</returns>
        public Typeface GetMediumFontPath()
        {
            return this._typeMedium;
        }

        /// <summary>
        /// Getting the Typeface.
        /// </summary>
        /// <returns>Returns the Medium Italic Font Path.</returns>
        public Typeface GetMediumItalicFontPath()
        {
            return this._typeMediumItalic;
        }
    }
}
