/*
 * Gets a wrapped .NET object out of a Java object by using reflection to read a public property
 * named Instance.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using System;
using System.Reflection;
using Util = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    public static class ObjectTypeHelper
    {
        public static T Cast<T>(this Java.Lang.Object obj) where T : class
        {
            try
            {
                var propertyInfo = obj.GetType().GetProperty("Instance");
                // Returns null when there is no such property or its value is not a T. A null obj
                // throws inside the try, which is logged and also gives null.
                return propertyInfo == null ? null : propertyInfo.GetValue(obj, null) as T;
            }
            catch (Exception e)
            {
                Logger.Fatal("Exception", () => string.Format("Message: {0}\n Stacktrace: {1} at time {2}", e.Message, e.StackTrace, Util.TimeProvider.GetCurrentTime()));
                return null;
            }
        }
    }
}
