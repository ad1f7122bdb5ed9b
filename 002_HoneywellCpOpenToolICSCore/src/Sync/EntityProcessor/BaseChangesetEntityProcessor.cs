/*
 * Applies server changeset items to local entities of one type, and converts outgoing items back
 * for the server; each entity type specializes this base. ProcessEntity turns server GUIDs into
 * local ids through GuidToIdConverterMap, renames properties to local names, then adds, updates or
 * deletes through EntityOperationHandler, using MainCache to find the existing entity.
 * ProcessChangesetForRetrieval goes the other way through IdToGuidConverterMap. Subclass
 * constructors fill both converter maps, which start empty, and also set EntityTypeSupported and
 * ChangesetEntityExecutionOrder. Locally tracked changes are consulted, so an update skips
 * properties that have tracked local edits and a delete clears their tracking rows.
 */
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    /// <summary>
    /// MainCache comes from the subclass and may be null, in which case GetExistingEntity finds no
    /// existing entity.
    /// </summary>
    public abstract class BaseChangesetEntityProcessor<TEntity> : DataCacheHolder,
        IChangesetEntityProcessor where TEntity : BaseCoreModel, new()
    {
        /// <summary>
        /// Tasks are keyed by the string form of Task.Id, the same key TryRemove uses.
        /// </summary>
        protected ConcurrentDictionary<string, Task> Tasks = new ConcurrentDictionary<string, Task>();
        protected readonly int MaxParallelTaskCount = 20;
        protected IService<TEntity> DataService;
        protected readonly IEntityOperationHandler<TEntity> EntityOperationHandler;
        protected readonly IObjectMapperForSync ObjectMapperForSync;
        protected ChangesetEntityExecutionOrder ChangesetEntityExecutionOrder;
        public EntityType EntityTypeSupported;

        protected readonly IChangeTrackingService ChangeTrackingService;
        /// <summary>
        /// Keyed by the server-side property name of a foreign key, as GetMemberPropertyName
        /// produces it; each switcher holds a lowercase GUID as first key and a local id as second
        /// key.
        /// </summary>
        protected IDictionary<string, IObjectSwitcher<string, string>> GuidToIdConverterMap;
        /// <summary>
        /// Keyed by the local property name; it uses the same switchers, read from the id side.
        /// </summary>
        protected IDictionary<string, IObjectSwitcher<string, string>> IdToGuidConverterMap;

        protected BaseChangesetEntityProcessor(IEntityOperationHandler<TEntity> entityOperationHandler,
            IObjectMapperForSync objectMapperForSync, IChangeTrackingService projectChangeTrackingService,
            IService<TEntity> dataService)
        {
            DataService = dataService;
            EntityOperationHandler = entityOperationHandler;
            ObjectMapperForSync = objectMapperForSync;
            ChangeTrackingService = projectChangeTrackingService;
            GuidToIdConverterMap = new Dictionary<string, IObjectSwitcher<string, string>>();
            IdToGuidConverterMap = new Dictionary<string, IObjectSwitcher<string, string>>();
        }

        protected virtual void ProcessEntity(ChangesetItem changesetItem, int projectId, IDictionary<string, string> propertyMap, IList<ChangeTrackingCoreModel> list)
        {
            // Items without an entity GUID are ignored, which also ensures the GUID comparisons
            // further down never match on Guid.Empty.
            if (changesetItem.EntityId == Guid.Empty)
            {
                return;
            }

            if (changesetItem.Operation != Operation.Delete)
            {
                // The keys are snapshotted because values are rewritten inside the loop; a GUID
                // value is lowercased before SwitchToSecond, so upper-case and lower-case forms
                // resolve to the same local id.
                foreach (var key in changesetItem.Values.Keys.ToList())
                {
                    if (GuidToIdConverterMap.ContainsKey(key))
                    {
                        changesetItem.Values[key] =
                            GuidToIdConverterMap[key].SwitchToSecond(changesetItem.Values[key]?.ToLower());
                    }
                }
                // This subclass hook runs after GUID conversion and before renaming, so it sees
                // server property names that already hold local ids.
                CustomServerToLocalMapper(changesetItem.Values);
            }

            // The renaming happens in place: the returned dictionary is changesetItem.Values
            // itself, so later steps and the caller see the local names.
            var propertyDictionary = ReplacePropertyNameToLocal(changesetItem.Values, propertyMap);
            if (!propertyDictionary.ContainsKey("ProjectId"))
            {
                // ProjectId is filled from the argument only when the changeset carries none; a
                // value that a converter map already set is kept.
                propertyDictionary.Add("ProjectId", projectId.ToString());
            }

            var existingEntity = GetExistingEntity(changesetItem);
            // An update for an entity missing locally is turned into an add; an add for an entity
            // already present does nothing at all.
            if (existingEntity == null && changesetItem.Operation == Operation.Update)
            {
                changesetItem.Operation = Operation.Add;
            }
            if (changesetItem.Operation == Operation.Add && (existingEntity == null))
            {
                // SetDefaultValue is passed as a callback so a subclass can fill fields on the new
                // entity; the base version leaves the entity unchanged.
                EntityOperationHandler.AddEntity(propertyDictionary, SetDefaultValue);
            }

            if (changesetItem.Operation == Operation.Update)
            {
                // This must run before UpdateEntity: it drops from propertyDictionary every
                // property that still has a tracked local change for this entity, so the update
                // leaves those properties as they are locally.
                RemovePropertyFromChangeTrackingItem(projectId, changesetItem.EntityId, propertyDictionary, list);
                EntityOperationHandler.UpdateEntity(DataService, propertyDictionary, existingEntity);
            }
            else if (changesetItem.Operation == Operation.Delete)
            {
                // DeleteEntity is called even when no existing entity was found; the cache changes
                // only when the delete succeeds for a real entity, and tracking rows for the GUID
                // are cleared either way.
                var deleted = EntityOperationHandler.DeleteEntity(DataService, existingEntity);
                if (deleted && existingEntity != null)
                {
                    RemoveFromCache(existingEntity);
                }
                DeleteChangeTrackingItem(projectId, changesetItem.EntityId, list);
            }
        }

        protected virtual void RemoveFromCache(TEntity entity)
        {
            if (entity != null)
            {
                // Removes by the first key, the lowercase GUID, which matches how AddToCache
                // stores entries.
                MainCache.RemoveByFirst(entity.Guid.ToLower());
            }
        }

        protected virtual void AddToCache(TEntity entity)
        {
            // Entries are keyed by the lowercase GUID and by the id as a decimal string; for
            // example, Id 42 is stored under its lowercased Guid and "42".
            MainCache[entity.Guid.ToLower(), entity.Id.ToString()] = entity;
        }

        protected virtual void AddAllToCache(IEnumerable<TEntity> entities)
        {
            foreach (var entity in entities)
            {
                MainCache[entity.Guid.ToLower(), entity.Id.ToString()] = entity;
            }
        }

        public virtual Guid GetGuidForEntityId(int id)
        {
            var guid = Guid.Empty;
            // SwitchToFirst maps the id string back to a GUID string; if the result does not
            // parse, TryParse sets guid to Guid.Empty.
            Guid.TryParse(MainCache.SwitchToFirst(id.ToString()), out guid);
            return guid;
        }

        private void DeleteChangeTrackingItem(int projectId, Guid entityGuid, IList<ChangeTrackingCoreModel> list)
        {
            if (list.Count == 0)
            {
                return;
            }
            foreach (var item in list)
            {
                // Tracking rows store int ids, so each id is translated to a GUID before
                // comparing. A row whose id is not in the cache yields Guid.Empty and never
                // matches, because entityGuid is non-empty here.
                if (GetGuidForEntityId(item.EntityId) == entityGuid)
                {
                    ChangeTrackingService.Delete(item);
                }
            }
        }

        private void RemovePropertyFromChangeTrackingItem(int projectId, Guid entityGuid, IDictionary<string, string> values, IList<ChangeTrackingCoreModel> list)
        {
            if (list.Count == 0)
            {
                return;
            }
            foreach (var item in list)
            {
                // Every matching tracked change removes its property from the values.
                if (GetGuidForEntityId(item.EntityId) == entityGuid && values.Keys.Contains(item.PropertyName))
                {
                    // Only the values dictionary shrinks; the tracking list being iterated stays
                    // untouched.
                    values.Remove(item.PropertyName);
                }
            }
        }

        protected virtual void SetDefaultValue(TEntity entity)
        {
        }

        protected virtual TEntity GetExistingEntity(ChangesetItem changeset)
        {
            if (MainCache == null)
            {
                return null;
            }
            // Looks up by the lowercase form of the item GUID, the first key AddToCache uses;
            // Guid.ToString() already gives lowercase text.
            return MainCache[changeset.EntityId.ToString().ToLower()];
        }

        /// <summary>
        /// A two-key cache for this entity type, with the lowercase GUID as first key and the id
        /// string as second key.
        /// </summary>
        protected abstract TwoKeyDictionary<string, string, TEntity> MainCache { get; }

        public abstract void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid);

        private IDictionary<string, string> ReplacePropertyNameToLocal(IDictionary<string, string> values, IDictionary<string, string> propertyMap)
        {
            foreach (var key in propertyMap.Keys)
            {
                // Only mapped keys whose local name differs are moved; for example, the map
                // {dataPointId: DataPointId} turns {dataPointId: "7"} into {DataPointId: "7"}. The
                // loop walks propertyMap rather than values, so values can change inside the loop,
                // and Add throws if the local name is already present.
                if (values.ContainsKey(key) && key != propertyMap[key])
                {
                    values.Add(propertyMap[key], values[key]);
                    values.Remove(key);
                }
            }
            return values;
        }

        public ChangesetEntityExecutionOrder GetExecutionOrder()
        {
            return ChangesetEntityExecutionOrder;
        }

        public bool IsEntityTypeSupported(EntityType entityType)
        {
            return EntityTypeSupported == entityType;
        }

        protected static void AddToEntityValues<T1, TP>(Expression<Func<T1, TP>> mapExpression, TP value, IDictionary<string, string> values)
        {
            var memberPropertyName = GetMemberPropertyName(mapExpression);

            AddToEntityValuesUsingPropertyName(value, values, memberPropertyName);
        }

        protected static void AddToEntityValuesUsingPropertyName<TP>(TP value, IDictionary<string, string> values,
            string memberPropertyName)
        {
            // Inserts or overwrites the entry; because of value.ToString(), a null value throws
            // NullReferenceException.
            if (!values.ContainsKey(memberPropertyName))
            {
                values.Add(memberPropertyName, value.ToString());
            }
            else
            {
                values[memberPropertyName] = value.ToString();
            }
        }

        protected static string GetFromEntityValues<T1, TP>(Expression<Func<T1, TP>> mapExpression, IDictionary<string, string> entityValues)
        {
            var memberPropertyName = GetMemberPropertyName(mapExpression);

            // Returns null when the property is absent, since TryGetValue leaves the out string at
            // its default.
            entityValues.TryGetValue(memberPropertyName, out var value);

            return value;
        }

        protected static string GetMemberPropertyName<T1, TP>(Expression<Func<T1, TP>> mapExpression)
        {
            // The lambda body must be a plain member access; for example, x => x.DataPointId
            // yields "DataPointId". Any other body, including a boxing conversion, makes the cast
            // throw InvalidCastException.
            return ((MemberExpression)mapExpression.Body).Member.Name;
        }

        protected bool TryRemove(Task x, out Task task12)
        {
            // Looks the task up by the string form of its Id.
            return Tasks.TryRemove(x.Id.ToString(), out task12);
        }

        protected virtual void CustomServerToLocalMapper(IDictionary<string, string> entityValues)
        {
        }

        protected virtual void CustomLocalToServerMapper(IDictionary<string, string> entityValues)
        {
        }

        public virtual void ProcessChangesetForRetrieval(IList<ChangesetItem> changesetItems, int projectId1)
        {
            // Walks by index because items are removed in place; after RemoveAt the index steps
            // back so the item that shifted into this slot is not skipped. For example, with [A,
            // B] and A failing, B moves to slot 0 and is checked next; items of other entity types
            // stay as they are.
            for (var index = 0; index < changesetItems.Count; index++)
            {
                if (IsEntityTypeSupported(changesetItems[index].EntityType))
                {
                    if (!ReplaceIdWithGuids(changesetItems[index]))
                    {
                        changesetItems.RemoveAt(index);
                        index--;
                    }
                }
            }
        }
        private bool ReplaceIdWithGuids(ChangesetItem item)
        {
            try
            {
                // Every mapped property that has a value must resolve: a local id found as second
                // key becomes its GUID, while an unknown id rejects the whole item, even though
                // earlier keys may already have been rewritten.
                foreach (var key in IdToGuidConverterMap.Keys)
                {
                    if (item.Values.ContainsKey(key) && item.Values[key] != null)
                    {
                        if (IdToGuidConverterMap[key].ContainsSecondKey(item.Values[key]))
                        {
                            item.Values[key] = IdToGuidConverterMap[key].SwitchToFirst(item.Values[key]);
                        }
                        else
                        {
                            return false;
                        }
                    }

                }
                CustomLocalToServerMapper(item.Values);
            }
            catch
            {
                // Any exception, whether from conversion or from the subclass hook, also rejects
                // the item instead of propagating.
                return false;
            }

            return true;
        }
    }
}
