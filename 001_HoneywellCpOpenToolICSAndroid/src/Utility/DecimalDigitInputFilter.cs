/*
 * Android input filter that lets an edit through only when the full resulting text is an
 * optionally signed decimal with at most the configured fraction digits and an optional exponent.
 */
using Android.Text;
using Java.Lang;
using Java.Util.Regex;
using Object = Java.Lang.Object;
using String = Java.Lang.String;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    public class DecimalDigitInputFilter : Object, IInputFilter
    {
        private Pattern mPattern;

        public DecimalDigitInputFilter()
        {

        }

        /// <summary>
        /// With 2: "-", "12.34" and "1e-" match; "12.345", "01" and ".5" do not.
        /// </summary>
        public DecimalDigitInputFilter(int digitsAfterZero)
        {
            mPattern = Pattern.Compile("^-?($|[0]|[1-9]|([1-9][0-9]+))(\\.\\d{0," + digitsAfterZero + "})?([eE][-+]?\\d*)?$");
        }

        /// <summary>
        /// Returning an empty string drops the typed input; returning null accepts it unchanged.
        /// </summary>
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var result = dest.SubSequenceFormatted(0, dstart).ToString() +
                source.SubSequenceFormatted(start, end) +
                dest.SubSequenceFormatted(dend, dest.Length()).ToString();

            var matcher = mPattern.Matcher(result);
            if (!matcher.Matches())
            {
                return new String(string.Empty);
            }

            return null;
        }
    }
}
