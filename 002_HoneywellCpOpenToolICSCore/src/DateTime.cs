/*
 * Converts between DateTime and the program's string forms: ToStringICS writes the main format in
 * invariant culture, the parsers accept any pattern in AllTimeFormats, and DateComparer orders
 * strings by the dates they hold.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Honeywell.CPOpen.Tool.ICS.Core
{
    public static class DateTimeExtensions
    {
        public static string ToStringICS(this DateTime dt)
        {
            return dt.ToString(DateComparer.DateTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Throws FormatException if no pattern matches; with DateTimeStyles.None, a string
        /// carrying an offset is converted to local time.
        /// </summary>
        public static DateTime ParseDateTimeICS(this string datetime)
        {
            return DateTime.ParseExact(datetime, DateComparer.AllTimeFormats, CultureInfo.InvariantCulture.DateTimeFormat, System.Globalization.DateTimeStyles.None);
        }

        /// <summary>
        /// Month names in the display form follow the current culture, unlike the invariant stored
        /// form.
        /// </summary>
        public static string ToDisplayStringICS(this string datetime)
        {
            return datetime.ParseDateTimeICS().ToString(DateComparer.ShortDateTimeFormat, CultureInfo.CurrentCulture);
        }

        public static bool TryParseDateTimeICS(this string datetime, out DateTime dt)
        {
            return DateTime.TryParseExact(datetime, DateComparer.AllTimeFormats, CultureInfo.InvariantCulture.DateTimeFormat, System.Globalization.DateTimeStyles.None, out dt);
        }
    }

    public class DateComparer : IComparer<string>
    {
        public static string[] AllTimeFormats = new string[] { DateTimeFormat, @"MM-dd-yyyy HH:mm:ss:fff zzz", @"MM.dd.yyyy HH:mm:ss:fff zzz", @"MM. dd. yyyy HH:mm:ss:fff zzz", @"MM/dd/yyyy hh:mm:ss tt", @"MM/dd/yyyy HH:mm:ss", @"yyyy-MM-dd HH:mm:ss.fff", @"MM/dd/yyyy HH:mm:ss:fff", ShortDateTimeFormat, @"yyyy-MM-ddTHH:mm:ssZ" };
        public const string DateTimeFormat = "MM/dd/yyyy HH:mm:ss:fff zzz";
        public const string ShortDateTimeFormat = "dd-MMM-yyyy HH:mm:ss";

        /// <summary>
        /// Parseable strings sort before unparseable ones, and two unparseable strings compare
        /// equal: x valid and y not gives 1 * -1 = -1; x invalid and y valid gives 1 * 1 = 1; both
        /// invalid gives 0 * -1 = 0.
        /// </summary>
        public int Compare(string x, string y)
        {
            int returnValue = 0;
            var isXValid = x.TryParseDateTimeICS(out DateTime dtx);
            var isYValid = y.TryParseDateTimeICS(out DateTime dty);

            if (isXValid && isYValid)
                returnValue = dtx.CompareTo(dty);
            else
                returnValue = (isXValid ^ isYValid ? 1 : 0) * (isYValid ? 1 : -1);
            return returnValue;
        }
    }

    public class DateTimeParser
    {
        /// <summary>
        /// Unlike ParseDateTimeICS, offsets are applied to give UTC rather than local time.
        /// </summary>
        public static DateTime ParseAllFormats(string date)
        {
            return DateTime.ParseExact(date, DateComparer.AllTimeFormats, CultureInfo.InvariantCulture.DateTimeFormat, System.Globalization.DateTimeStyles.AdjustToUniversal);
        }
    }
}
