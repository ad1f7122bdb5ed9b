using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Common;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Extensions
{
    /// <summary>
    /// Turns the values that Core models carry (typed values from the database, text from the
    /// controller) into the types of the view model properties.
    /// </summary>
    public static class EntityValueExtensions
    {
        /// <summary>
        /// Bits of a packed BACnet object identifier that hold the instance; the object type sits
        /// above them.
        /// </summary>
        private const int InstanceBits = 22;

        /// <summary>
        /// Sets the public property of that name on the target, converting the value to the
        /// property's type. Returns false when the target has no such settable property.
        /// </summary>
        public static bool SetConverted(this object target, string propertyName, object value)
        {
            PropertyInfo property = target.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (property == null || !property.CanWrite)
            {
                return false;
            }

            property.SetValue(target, value.ConvertTo(property.PropertyType));
            return true;
        }

        /// <summary>
        /// Converts a value to the given type. Numbers and booleans go through TypeCast, enums are
        /// taken by number, and a type with a constructor taking an int (a bit field such as
        /// EventEnable or LimitEnable) is built from the value's number.
        /// </summary>
        public static object ConvertTo(this object value, Type type)
        {
            if (type == typeof(string))
            {
                return value.ToDisplayString();
            }

            if (value != null && type.IsInstanceOfType(value))
            {
                return value;
            }

            if (type == typeof(int))
            {
                return value.ToInt();
            }

            if (type == typeof(float))
            {
                return value.ToFloat();
            }

            if (type == typeof(bool))
            {
                return value.ToBool();
            }

            if (type.IsEnum)
            {
                return Enum.ToObject(type, value.ToInt());
            }

            if (type.GetConstructor(new[] { typeof(int) }) != null)
            {
                return Activator.CreateInstance(type, value.ToInt());
            }

            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        /// <summary>
        /// Text shown for a value: checkout statuses by name ("Passed", "UnableToTest", ...; none
        /// gives null), point types by their short name ("AI"), event states as the screens compare
        /// them, other enums by number, lists joined by ", " and numbers in invariant culture.
        /// </summary>
        public static string ToDisplayString(this object value)
        {
            if (value == null || value is string)
            {
                return (string)value;
            }

            if (value is PointCheckoutStatus)
            {
                return GetCheckoutStatusName((PointCheckoutStatus)value);
            }

            if (value is DbPointType)
            {
                return GetPointTypeName((DbPointType)value);
            }

            if (value is EventState)
            {
                return PointPresenterHelper.GetEventStateString((EventState)value);
            }

            if (value is Mode)
            {
                return (Mode)value == Mode.Auto ? "Auto" : "Manual";
            }

            if (value is Enum)
            {
                return Convert.ToInt32(value).ToString();
            }

            var list = value as IEnumerable;
            if (list != null)
            {
                return string.Join(", ", list.Cast<object>().Select(TypeCast.ToString).Where(x => x.Length > 0));
            }

            return TypeCast.ToString(value);
        }

        /// <summary>
        /// Event state text of a value held as a number or as text of a number.
        /// </summary>
        public static string ToEventStateString(this object value)
        {
            return PointPresenterHelper.GetEventStateString((EventState)value.ToInt());
        }

        /// <summary>
        /// The packed BACnet object identifier (object type above the 22 instance bits).
        /// </summary>
        public static int ToObjectId(this BacnetObjectType objectType, int instance)
        {
            return (int)(((uint)objectType << InstanceBits) | (uint)instance);
        }

        private static string GetCheckoutStatusName(PointCheckoutStatus status)
        {
            switch (status)
            {
                case PointCheckoutStatus.Passed:
                    return "Passed";
                case PointCheckoutStatus.Failed:
                    return "Failed";
                case PointCheckoutStatus.UnableToTest:
                    return "UnableToTest";
                case PointCheckoutStatus.NotTested:
                    return "NotTested";
                case PointCheckoutStatus.NotRequired:
                    return "NotRequired";
                default:
                    return null;
            }
        }

        private static string GetPointTypeName(DbPointType pointType)
        {
            switch (pointType)
            {
                case DbPointType.AnalogInput:
                    return "AI";
                case DbPointType.AnalogOutput:
                    return "AO";
                case DbPointType.AnalogValue:
                    return "AV";
                case DbPointType.BinaryInput:
                    return "BI";
                case DbPointType.BinaryOutput:
                    return "BO";
                case DbPointType.BinaryValue:
                    return "BV";
                case DbPointType.MultiStateInput:
                    return "MI";
                case DbPointType.MultiStateOutput:
                    return "MO";
                case DbPointType.MultiStateValue:
                    return "MV";
                case DbPointType.Accumulator:
                    return "ACC";
                case DbPointType.AnalogVariable:
                    return "AF";
                case DbPointType.BinaryVariable:
                    return "BF";
                default:
                    return ((int)pointType).ToString();
            }
        }
    }
}
