/*
 * Builds the outgoing changeset for a project from its stored change-tracking rows. Rows are
 * merged into one item per entity, each row handed to the first injected entity processor that
 * claims its entity type. Every processor then gets a pass over the whole item list while the
 * shared DataCacheHolder caches are built, and local property names are mapped to server names.
 * GetLatestChangeset is the entry point that does this build, post-process, rename and clear
 * sequence; IsAppSynced only checks whether any tracking rows remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using ICSEntityType = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.EntityType;
using ICSChangesetEntityType =
    Honeywell.CPOpen.Tool.ICS.DAL.Models.ValueObject.EntityType;
using EntityType = Honeywell.CPOpen.Tool.Server.Interfaces.Common.EntityType;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync
{
    public class ChangesetDataRetriever : IChangesetDataRetriever
    {
        private IList<ChangeTracking> _changeTrackingCache;
        private readonly IProjectService _projectService;
        private readonly IChangeTrackingService _changeTrackingService;
        private readonly EntityType EntityTypeSupported;
        private readonly IObjectMapperForSync _objectMapperForSync;
        /// <summary>
        /// Resolved once from the IoC container in the constructor; their enumeration order decides
        /// which processor wins when more than one supports an entity type, and the order in which
        /// ProcessChangesetForRetrieval runs.
        /// </summary>
        private readonly IEnumerable<IChangesetEntityProcessor> _changesetEntityProcessors;
        private const string NotificationClass = "NotificationClass";

        public ChangesetDataRetriever(
            IObjectMapperForSync objectMapperForSync,
            IChangeTrackingService changeTrackingService,
            IProjectService projectService)
        {
            _changeTrackingService = changeTrackingService;
            _projectService = projectService;
            _objectMapperForSync = objectMapperForSync;
            _changesetEntityProcessors = InversionOfControlWrapper.GetInstance().CreateAll<IChangesetEntityProcessor>();
        } 
      
        private void ReplaceProjectIdWithGuid(string propertyName,IDictionary<string,string>entityValues)
        {
            string projectId = entityValues[propertyName];
            var projectItem = _changeTrackingCache.FirstOrDefault(x => x.ProjectId.ToString() == projectId);
            if (projectItem != null) entityValues[propertyName] = projectItem.ProjectId.ToString();
        }
        
        /// <summary>
        /// Rows whose entity type no processor supports are dropped. Rows are keyed by (entity
        /// Guid, entity type), so all rows for one entity become one ChangesetItem whose Operation
        /// comes from its first row. A repeated property overwrites the earlier value, so the last
        /// row in the service's order wins: rows (A, Name=x), (A, Name=y), (A, Desc=z) yield one
        /// item with Name=y and Desc=z.
        /// </summary>
        public IList<ChangesetItem> RetrieveChangesetFromChangeTrackingEntity(string projectGuid)
        {
            var projectId = _projectService.GetByGuid(Guid.Parse(projectGuid)).Id;
            var trackings= _changeTrackingService.GetFiltered(new ChangeTrackingSearchParameters
            {
                ProjectId = projectId,
            });
            // NotificationClass rows are never sent in the changeset.
            List<ChangeTrackingCoreModel> changesets = 
                trackings.Where(x=>x.PropertyName!=NotificationClass).ToList(); 
            Dictionary<Tuple<Guid, EntityType>, ChangesetItem> dicChangesetItems = new Dictionary<Tuple<Guid, EntityType>, ChangesetItem>(); 
            foreach (var changeTrackingItem in changesets)
            {
                IChangesetEntityProcessor changesetEntityProcessor = _changesetEntityProcessors.FirstOrDefault(x => x.IsEntityTypeSupported(changeTrackingItem.EntityType));
                if (changesetEntityProcessor != null)
                {
                    
                    // The local integer EntityId is turned into the Guid used as the server-side
                    // identity and as part of the merge key.
                    var entityGuid = changesetEntityProcessor.GetGuidForEntityId(changeTrackingItem.EntityId);
                    Dictionary<string, string> values = new Dictionary<string, string>();
                    if (!dicChangesetItems.ContainsKey(new Tuple<Guid, EntityType>(entityGuid, changeTrackingItem.EntityType)))
                    {
                        values.Add(changeTrackingItem.PropertyName, changeTrackingItem.PropertyNewValue);
                        var changesetItem = new ChangesetItem
                        {
                            EntityId = entityGuid,
                            Operation = changeTrackingItem.Operation,
                            EntityType = changeTrackingItem.EntityType,
                            Values = values
                        };
                        dicChangesetItems.Add(new Tuple<Guid, EntityType>(entityGuid, changeTrackingItem.EntityType),
                            changesetItem);
                    }
                    else if (
                        !dicChangesetItems[
                            new Tuple<Guid, EntityType>(entityGuid, changeTrackingItem.EntityType)].Values.ContainsKey(changeTrackingItem.PropertyName))
                        dicChangesetItems[new Tuple<Guid, EntityType>(entityGuid, changeTrackingItem.EntityType)].Values.Add(changeTrackingItem.PropertyName,
                            changeTrackingItem.PropertyNewValue);                     
                    else                    
                        dicChangesetItems[new Tuple<Guid, EntityType>(entityGuid, changeTrackingItem.EntityType)].Values[changeTrackingItem.PropertyName] =
                            changeTrackingItem.PropertyNewValue;
                }
            }
            return dicChangesetItems.Values.ToList();
        }

        /// <summary>
        /// Counts every tracking row for the project, including NotificationClass rows that the
        /// changeset build skips, so those alone keep this false.
        /// </summary>
        public bool IsAppSynced(int projectId)
        {
         return  _changeTrackingService.GetFiltered(new ChangeTrackingSearchParameters{ProjectId = projectId}).Count()==0;   
        }
  
        public Changeset GetLatestChangeset(int projectId)
        {
            var project = _projectService.GetById(projectId);
            var projectGuid = project.Guid;
            // The caches must exist before retrieval and processing, which look up entity Guids
            // through the processors; they are cleared once the names have been mapped.
            DataCacheHolder.BuildCaches(projectId, projectGuid);

            IList<ChangesetItem> changesetItems = RetrieveChangesetFromChangeTrackingEntity(projectGuid);
            // Each processor sees the complete merged list, not just its own items, and may change
            // it in place.
            foreach (var changesetEntityProcessor in _changesetEntityProcessors)
            {
                changesetEntityProcessor.ProcessChangesetForRetrieval(changesetItems, projectId);
            }
            foreach(var item in changesetItems)
            {
                item.Values = ReplacePropertyNamesToServer(item.EntityType.ToString(), item.Values);
            }
            DataCacheHolder.ClearCaches();
            // Local version id is left empty and server version 0; the caller supplies the real
            // version separately when exporting.
            return CreateChangeset(Guid.Parse(projectGuid), changesetItems, String.Empty, 0);   
        }

        private static Changeset CreateChangeset(Guid projectGuid, IList<ChangesetItem> changesetItems, string projectLocalVersionId, int projectServerVersionId)
        {
            return new Changeset
            {
                ChangesetItems = changesetItems,
                ProjectId = projectGuid,
                ProjectLocalVersionId = projectLocalVersionId,
                ProjectServerVersionId = projectServerVersionId,
            };
        }

        /// <summary>
        /// Keys found in the map for the entity type are renamed and the rest kept as they are,
        /// with values unchanged. With map {Desc→description}, {Desc:"a", Name:"b"} becomes
        /// {description:"a", Name:"b"}. If two keys end up with the same name, Add throws
        /// ArgumentException.
        /// </summary>
        private Dictionary<string, string> ReplacePropertyNamesToServer(string resourceTypeName, IDictionary<string, string> values)
        {
            var replaceBacnetPropertyNamesSerialized = new Dictionary<string, string>();
            var localToServerPropertyMap = _objectMapperForSync.GetLocalToServerPropertyMap(resourceTypeName);
            foreach (var pair in values)
            {
                if (localToServerPropertyMap.ContainsKey(pair.Key))
                {
                    replaceBacnetPropertyNamesSerialized.Add(localToServerPropertyMap[pair.Key], pair.Value);
                }
                else replaceBacnetPropertyNamesSerialized.Add(pair.Key, pair.Value);
            }
            return replaceBacnetPropertyNamesSerialized;
        }
    }
}
