using System;
using System.Collections.Generic;
using System.Reflection;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util
{
    /// <summary>
    /// Turns a model into its list of BACnet-described properties.
    /// </summary>
    public static class AttributeProcessor
    {
        /// <summary>
        /// One entry per public property of the model's runtime type and its base classes that
        /// carries PropertyDetailsAttribute, with the property's current value. A property hidden
        /// by one of the same name in a derived class is left out.
        /// </summary>
        public static List<EntityPropertyModel> GetListOfEntityPropertyModel<T>(T model)
        {
            var result = new List<EntityPropertyModel>();
            var names = new HashSet<string>();
            for (Type type = model.GetType(); type != null; type = type.BaseType)
            {
                foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (!names.Add(property.Name))
                    {
                        continue;
                    }

                    var details = property.GetCustomAttribute<PropertyDetailsAttribute>(true);
                    if (details == null)
                    {
                        continue;
                    }

                    result.Add(new EntityPropertyModel
                    {
                        Name = property.Name,
                        Value = property.GetValue(model),
                        Source = details.Source,
                        IsEditable = details.IsEditable,
                        BacnetPropertyId = details.BacnetPropertyId,
                        ArrayIndex = details.ArrayIndex
                    });
                }
            }

            return result;
        }
    }
}
