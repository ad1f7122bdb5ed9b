/*
 * Maps string key/value pairs onto object properties by reflection, converting each string to the
 * property's type. It also exposes property lists, optionally filtered by attribute. ExtractObject
 * builds a new instance and passes it to UpdateObject. UpdateObject finds properties through the
 * shared static cache that GetPropertyCollection fills once per type. The query methods read the
 * same cache and differ only in whether the type comes from the generic argument or from an
 * instance's runtime type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Honeywell.CPOpen.Tool.ICS.DAL.AttributeWrapper;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Newtonsoft.Json;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync
{
    public class ObjectExtractor : IObjectExtractor
    {
        /// <summary>
        /// Shared by all instances and threads, keyed by type, holding the properties not marked
        /// with CustomIgnoreAttribute.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, IEnumerable<PropertyInfo>> TypePropertyMap =
            new ConcurrentDictionary<Type, IEnumerable<PropertyInfo>>();

        public T ExtractObject<T>(IDictionary<string, string> propertyValues) where T : new()
        {
            var obj = new T();
            // The change flag is discarded, since a fresh instance has nothing to compare against
            // that matters here.
            UpdateObject(propertyValues, obj);
            return obj;
        }

        public bool UpdateObject<T>(IDictionary<string, string> propertyValues, T obj)
        {
            var isObjUpdated = false;

            // Properties are resolved from the static type T, not from obj's runtime type.
            var propertyInfos = GetPropertyCollection(typeof(T));
            foreach (var prop in propertyValues)
            {
                // Exact, case-sensitive name match; keys with no matching property are skipped.
                var propertyInfo = propertyInfos.FirstOrDefault(x => x.Name == prop.Key);
                if (propertyInfo != null)
                {
                    object v = null;
                    if(propertyInfo.CustomAttributes.Any(ca => ca.AttributeType == typeof (JsonConvertAttribute)))
                    {
                        // Call JsonConvert.DeserializeObject
                        var method = typeof (JsonConvert)
                            .GetRuntimeMethods()
                            .First(mi => mi.Name == "DeserializeObject" && mi.IsGenericMethod)
                            .MakeGenericMethod(new[] {propertyInfo.PropertyType});
                        // Invokes the generic DeserializeObject closed over the property type, so
                        // the JSON text becomes a typed value.
                        v = method.Invoke(null, new string[] {prop.Value});
                    }
                    else
                    {
                        //Set values of primitive datatypes
                        var type = Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType;
                        try
                        {
                            if (type == typeof (bool))
                            {
                                //sqlite does not have boolean data type. Hence insert the values as 0 or 1.
                                var result = false;
                                // Integer text is accepted too: "1" fails TryParse, then int.Parse
                                // gives 1 > 0, so true; "0" gives false. Non-numeric text throws
                                // FormatException, which is not caught here.
                                if (!bool.TryParse(prop.Value, out result))
                                {
                                    result = int.Parse(prop.Value) > 0;
                                }
                                v = result;
                            }
                            else
                            {
                                // Enum.Parse accepts a member name or its numeric text; other
                                // types go through Convert.ChangeType, so "42" for an int property
                                // yields 42.
                                v = prop.Value == null ? null
                                    : type == typeof (Guid) ? (object) Guid.Parse(prop.Value)
                                    : type.IsEnum ? Enum.Parse(type, prop.Value)
                                    : Convert.ChangeType(prop.Value, type);
                            }
                            
                        }
                        catch (InvalidCastException)
                        {
                            // Only InvalidCastException falls back to a default instance; format
                            // errors propagate to the caller.
                            if (!type.IsByRef)
                                v = Activator.CreateInstance(type);
                            else
                                v = null;
                        }

                        // Static Equals tolerates nulls and compares boxed values by value, so
                        // rewriting the same number is not counted as a change.
                        if (!Equals(propertyInfo.GetValue(obj), v))
                            isObjUpdated = true;
                    }
                    propertyInfo.SetValue(obj, v);
                }
            }

            // True when any converted non-JSON property differs from its previous value.
            return isObjUpdated;
        }

        public IEnumerable<PropertyInfo> GetTypePropertiesForAttribute<T, TAttribute>() where TAttribute : Attribute
        {
            return GetPropertyCollectionForAttribute<TAttribute>(typeof (T));
        }

        private static IEnumerable<PropertyInfo> GetPropertyCollectionForAttribute<TAttribute>(Type type)
            where TAttribute : Attribute
        {
            return GetPropertyCollection(type).Where(
                x => IsPropertyHavingProvidedAttribute<TAttribute>(x));
        }

        public IEnumerable<PropertyInfo> GetEntityPropertiesForAttribute<T, TAttribute>(T entity)
            where TAttribute : Attribute
        {
            // Uses the runtime type, so a derived object yields its own properties; a null entity
            // throws.
            return GetPropertyCollectionForAttribute<TAttribute>(entity.GetType());
        }

        public IEnumerable<PropertyInfo> GetEntityProperties<T>(T entity)
        {
            return GetPropertyCollection(entity.GetType());
        }

        public IEnumerable<PropertyInfo> GetTypeProperties<T>()
        {
            return GetPropertyCollection(typeof (T));
        }

        private static IEnumerable<PropertyInfo> GetPropertyCollection(Type type)
        {
            // Two threads may both build a list here; TryAdd keeps the first, and both then read
            // the stored one.
            if (!TypePropertyMap.ContainsKey(type))
            {
                // Stored as a deferred query, so the filter reruns on each enumeration of the
                // cached value.
                var properties = type.GetRuntimeProperties()
                    .Where(
                        p =>
                            !p.CustomAttributes.Any(
                                cad => cad.AttributeType == typeof (CustomIgnoreAttribute)));
                TypePropertyMap.TryAdd(type, properties);
            }
            return TypePropertyMap[type];
        }

        private static bool IsPropertyHavingProvidedAttribute<TAttribute>(PropertyInfo propertyInfo) where TAttribute : Attribute
        {
            // GetCustomAttributes also matches attributes derived from TAttribute, unlike the
            // exact-type checks above.
            return propertyInfo.GetCustomAttributes<TAttribute>().Any();
        }
    }
}
