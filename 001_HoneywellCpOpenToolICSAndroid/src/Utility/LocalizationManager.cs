using System;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using System.Linq;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    /// <summary>
    /// Class to get Local strings from string resource file
    /// </summary>
    public static class LocalizationManager
    {
        /// <summary>
        /// This constant is not referenced in this class.
        /// </summary>
        private const string UNLOCALIZED_STRING = "String is unlocalized";
        /// <summary>
        /// Method returns Local value from resource file by key
        /// </summary>
        /// <param name="key">For finding resourse value</param>
        /// <param name="defaultValue">Default value to return</param>
        /// <returns>Local value from resource file by key</returns>
        public static string GetLocalizedString(string key, string defaultValue = "")
        {
            try
            {
                // When the key is unknown, GetIdentifier returns 0 and GetString throws, so the
                // key itself is returned.
                defaultValue = global::Android.App.Application.Context.Resources.GetString(global::Android.App.Application.Context.Resources.GetIdentifier(key, "string", global::Android.App.Application.Context.PackageName));
            }
            catch (Exception ex)
            {
                // On failure the key is returned, not the caller's defaultValue.
                defaultValue = key;
                Logger.Fatal("Exception", () => ex.Message);
            }

            return defaultValue;
        }
    }
}
