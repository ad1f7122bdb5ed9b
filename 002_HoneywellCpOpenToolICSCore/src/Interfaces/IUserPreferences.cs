/*
 * Declares a key-value preference store with typed and Type-based reads, an existence check and a
 * wipe of all saved values.
 */
using System;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    public interface IUserPreferences
    {
        void SetValue(string key, object anyValue);
        T GetValue<T>(string key);
        object GetValue(Type type, string key);
        void ClearSaves();
        bool DoesValueExist(string key);
    }
}
