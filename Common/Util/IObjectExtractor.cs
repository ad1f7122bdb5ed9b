using System;
using System.Collections.Generic;
using System.Reflection;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util
{
    /// <summary>
    /// Builds and updates objects from name/value string maps, and lists their properties.
    /// </summary>
    public interface IObjectExtractor
    {
        T ExtractObject<T>(IDictionary<string, string> propertyValues) where T : new();

        bool UpdateObject<T>(IDictionary<string, string> propertyValues, T obj);

        IEnumerable<PropertyInfo> GetEntityProperties<T>(T entity);
    }

    /// <summary>
    /// Marks a property whose string value is JSON to be deserialised into the property's type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class JsonConvertAttribute : Attribute
    {
    }
}
