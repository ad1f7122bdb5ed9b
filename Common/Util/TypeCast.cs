using System;
using System.Globalization;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util
{
    /// <summary>
    /// Conversions of property values, which arrive as strings from the controller or as numbers
    /// and booleans from the database. Numbers use the invariant culture; null and text that is
    /// not a number convert to zero or false.
    /// </summary>
    public static class TypeCast
    {
        public static int ToInt(this object value)
        {
            if (value is bool)
            {
                return (bool)value ? 1 : 0;
            }

            return (int)ToDouble(value);
        }

        public static uint ToUInt(this object value)
        {
            return unchecked((uint)(long)ToDouble(value));
        }

        public static byte ToByte(this object value)
        {
            return unchecked((byte)ToInt(value));
        }

        public static float ToFloat(this object value)
        {
            return (float)ToDouble(value);
        }

        /// <summary>
        /// True for true, "true" (any case) and any non-zero number.
        /// </summary>
        public static bool ToBool(this object value)
        {
            if (value is bool)
            {
                return (bool)value;
            }

            var text = value as string;
            bool result;
            if (text != null && bool.TryParse(text.Trim(), out result))
            {
                return result;
            }

            return ToDouble(value) != 0;
        }

        public static bool StringToBool(string value)
        {
            return ToBool(value);
        }

        /// <summary>
        /// Invariant text of the value; null gives an empty string.
        /// </summary>
        public static string ToString(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }

        /// <summary>
        /// Packs eight flags into a byte; element 0 is the most significant bit.
        /// </summary>
        public static byte BoolArrayToByte(this bool[] bits)
        {
            int result = 0;
            for (int i = 0; i < 8 && i < bits.Length; i++)
            {
                if (bits[i])
                {
                    result |= 0x80 >> i;
                }
            }

            return (byte)result;
        }

        /// <summary>
        /// Unpacks a byte into eight flags; element 0 is the most significant bit.
        /// </summary>
        public static bool[] ByteToBoolArray(this byte value)
        {
            var bits = new bool[8];
            for (int i = 0; i < 8; i++)
            {
                bits[i] = (value & (0x80 >> i)) != 0;
            }

            return bits;
        }

        private static double ToDouble(object value)
        {
            if (value == null)
            {
                return 0;
            }

            var text = value as string;
            if (text != null)
            {
                double parsed;
                return double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? parsed : 0;
            }

            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}
