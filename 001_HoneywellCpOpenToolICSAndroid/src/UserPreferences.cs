using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Preferences;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;

namespace Honeywell.CPOpen.Tool.ICS.Android
{
    /// <summary>
    /// Keeps the values in the app's default shared preferences, which other code also reads
    /// directly (the BACnet port with GetInt, the project details with GetString). Ints and
    /// enums are stored as ints, bools as booleans, anything else as invariant text. A key that
    /// was never stored reads as the default of the asked type.
    /// </summary>
    public class UserPreferences : IUserPreferences
    {
        private static ISharedPreferences Preferences => PreferenceManager.GetDefaultSharedPreferences(Application.Context);

        public void SetValue(string key, object anyValue)
        {
            var editor = Preferences.Edit();
            if (anyValue is int || anyValue is Enum)
            {
                editor.PutInt(key, Convert.ToInt32(anyValue, CultureInfo.InvariantCulture));
            }
            else if (anyValue is bool)
            {
                editor.PutBoolean(key, (bool)anyValue);
            }
            else
            {
                editor.PutString(key, Convert.ToString(anyValue, CultureInfo.InvariantCulture));
            }
            editor.Commit();
        }

        public T GetValue<T>(string key)
        {
            return (T)GetValue(typeof(T), key);
        }

        public object GetValue(Type type, string key)
        {
            var preferences = Preferences;
            if (!preferences.Contains(key))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(int))
            {
                return preferences.GetInt(key, 0);
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, preferences.GetInt(key, 0));
            }
            if (type == typeof(bool))
            {
                return preferences.GetBoolean(key, false);
            }
            var text = preferences.GetString(key, null);
            return type == typeof(string) ? text : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Removes every value of the default shared preferences.
        /// </summary>
        public void ClearSaves()
        {
            Preferences.Edit().Clear().Commit();
        }

        public bool DoesValueExist(string key)
        {
            return Preferences.Contains(key);
        }
    }
}
