using System;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    /// <summary>
    /// Static helpers that turn measured values held as strings into display text; each method
    /// returns empty strings instead of throwing on missing input.
    /// </summary>
    public static class Formatter
    {
        private const string OFFSET_FORMAT = "####0.00";
        private const char SEPARATOR_CHAR = '.';

        /// <summary>
        /// Returns String value of the difference between passed values
        /// </summary>
        /// <param name="presentValue">Value to subtract from RecordTest value</param>
        /// <param name="recordTestValue">Value to subtract Present Value from</param>
        /// <param name="offset">Offset value</param>
        /// <returns>String Value</returns>
        public static string OffsetDifferenceValue(string presentValue, string recordTestValue, float offset)
        {
            if (!string.IsNullOrEmpty(presentValue) && !string.IsNullOrEmpty(recordTestValue))
            {
                float presValue;
                float recValue;
                var result = string.Empty;
                // If either value does not parse, the method returns an empty string rather than a
                // partial result. Example: record "21.5", present "20", offset 0.25 gives "1.75".
                if (float.TryParse(recordTestValue, out recValue) && float.TryParse(presentValue, out presValue))
                {
                    // The format keeps two decimals and drops leading zeros past the first integer
                    // digit, so 0.5 prints as "0.50".
                    result = (recValue - presValue + offset).ToString(OFFSET_FORMAT);
                }

                return result;
            }

            return string.Empty;
        }

        /// <summary>
        ///  Method to split Float Value to the integer part and the part after the decimal point
        /// </summary>
        /// <param name="presentValue"></param>
        /// <returns></returns>
        public static Tuple<string, string> SplitFloatValue(string presentValue)
        {
            if (string.IsNullOrEmpty(presentValue))
            {
                return new Tuple<string, string>(string.Empty, string.Empty);
            }

            // Only '.' is treated as the separator, so text formatted with a comma stays whole in
            // the first item.
            var values = presentValue.Split(SEPARATOR_CHAR);
            // "12.34" splits into ("12", "34"). Input with more than one '.' falls through and
            // keeps only the part before the first '.'.
            if (values.Length > 1 && values.Length <= 2)
            {
                return new Tuple<string, string>(values[0], values[1]);
            }

            if (values.Length >= 1)
            {
                return new Tuple<string, string>(values[0], string.Empty);
            }

            return new Tuple<string, string>(string.Empty, string.Empty);
        }
    }
}
