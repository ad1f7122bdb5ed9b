using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync
{
    /// <summary>
    /// Collects entities parsed from changeset values so they can be inserted in one batch;
    /// instances are reused across calls, so Clear must run between batches or earlier entities are
    /// inserted again.
    /// </summary>
    public class EntityOperationHandler<T> : IEntityOperationHandler<T> where T : BaseCoreModel, new()
    {
        /// <summary>
        /// The object extractor
        /// </summary>
        private readonly IObjectExtractor _objectExtractor;

        /// <summary>
        /// The new entities
        /// </summary>
        private List<T> _newEntities = new List<T>();

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityOperationHandler{T}" /> class.
        /// </summary>
        /// <param name="objectExtractor">The object extractor.</param>
        public EntityOperationHandler(IObjectExtractor objectExtractor)
        {
            _objectExtractor = objectExtractor;
        }

        /// <summary>
        /// Adds the entity.
        /// </summary>
        /// <param name="entityValues">The entity values.</param>
        /// <param name="defaultValueSetter">The default value setter.</param>
        public void AddEntity(IDictionary<string, string> entityValues, Action<T> defaultValueSetter)
        {
            var controller = _objectExtractor.ExtractObject<T>(entityValues);
            // Defaults are applied after extraction, so they overwrite any value the changeset
            // supplied for the same property.
            defaultValueSetter(controller);
           
            _newEntities.Add(controller);
        }

        /// <summary>
        /// Inserts all entities.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <returns></returns>
        public EntityOperationResult<IEnumerable<T>> InsertAllEntities(IService<T> service)
        {
            // Inserts every entity gathered by AddEntity since the last Clear; an empty list is
            // passed through as is, and the returned Entity is the same list, so a later Clear
            // empties it too.
            var result = service.CreateAll(_newEntities, true);
            return new EntityOperationResult<IEnumerable<T>> { IsSucceeded = result , Entity = _newEntities };
        }

        /// <summary>
        /// Updates the entity.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="entityValues">The entity values.</param>
        /// <param name="existingItem">The existing item.</param>
        /// <returns></returns>
        public bool UpdateEntity(IService<T> service, IDictionary<string, string> entityValues, T existingItem)
        {
            var controller = _objectExtractor.ExtractObject<T>(entityValues);
            bool result;
            if (existingItem != null)
            {
                // Only properties named in the changeset keys are copied, so fields absent from
                // the changeset keep their stored values.
                Patch(existingItem, controller, entityValues.Keys);
                result = service.Save(existingItem, false);
            }
            else
            {
                // No stored row matches, so the edit becomes an insert of the freshly extracted
                // entity.
                result = service.Create(controller, true);
            }

            return result;
        }

        /// <summary>
        /// Patches the specified instance to set value.
        /// </summary>
        /// <param name="instanceToSetValue">The instance to set value.</param>
        /// <param name="instanceToReferVaue">The instance to refer vaue.</param>
        /// <param name="properties">The properties.</param>
        private void Patch(object instanceToSetValue, object instanceToReferVaue, ICollection<string> properties)
        {
            if (instanceToSetValue == null || instanceToReferVaue == null)
            {
                return;
            }

            // Keys that match no property on either instance are skipped rather than raising an
            // error.
            foreach (var propertyName in properties)
            {
                var propertyInfo = GetPropertyInfo(instanceToReferVaue, propertyName);
                var instancePropertyInfo = GetPropertyInfo(instanceToSetValue, propertyName);
                if (propertyInfo == null || instancePropertyInfo == null)
                {
                    continue;
                }

                var value = propertyInfo.GetValue(instanceToReferVaue);
                // Null values are never copied, so a changeset cannot clear a field to null
                // through this path.
                if (value != null)
                {
                    instancePropertyInfo.SetValue(instanceToSetValue, value);
                }
            }
        }

        /// <summary>
        /// Gets the property information.
        /// </summary>
        /// <typeparam name="TP">Type of the instance.</typeparam>
        /// <param name="instance">The instance.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        private PropertyInfo GetPropertyInfo<TP>(TP instance, string name)
        {
            return _objectExtractor.GetEntityProperties(instance).FirstOrDefault(x => x.Name == name);
        }

        /// <summary>
        /// Deletes the entity.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="existingItem">The existing item.</param>
        /// <returns></returns>
        public bool DeleteEntity(IService<T> service, T existingItem)
        {
            // Treats a missing row as already deleted, so repeated or stale remove items still
            // report success.
            if (existingItem == null)
            {
                return true;
            }

            return service.Delete(existingItem);
        }
        
        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            _newEntities.Clear();
        }
    }
}
