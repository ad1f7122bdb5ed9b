/*
 * Applies server changeset items for SOO entries in one project. Items are first rewritten into a
 * list, then each rewritten item goes through the base ProcessEntity, and all queued operations
 * are inserted through the SOO service. Updates fan out to every cached SOO with the same Guid. A
 * create with no usable segment is kept as it is; otherwise it fans out to each cached segment
 * whose typical segment Guid matches, or, if none does, to the segment with that Guid. Any other
 * operation is dropped. The plants and segments caches supply Guids, and inserted SOOs are stored
 * in the SOOs cache keyed by Guid, plant id and segment id.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;
using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.EntityProcessor
{
    public class SOOEntityChangesetProcessor : BaseChangesetEntityProcessor<SOOCoreModel>
    {

        /// <summary>
        /// No main cache is given; the cache overrides below work on the SOOs cache directly.
        /// </summary>
        protected override TwoKeyDictionary<string, string, SOOCoreModel> MainCache
        {
            get { return null; }
        }

        public SOOEntityChangesetProcessor(ISOOService sooService,
            IEntityOperationHandler<SOOCoreModel> entityOperationHandler,
            IObjectMapperForSync objectMapperForSync,
            IChangeTrackingService projectChangeTrackingService) : base(entityOperationHandler,
            objectMapperForSync,
            projectChangeTrackingService,
            sooService)
        {

            ChangesetEntityExecutionOrder = ChangesetEntityExecutionOrder.SOO;
            EntityTypeSupported = EntityType.SOO;

            // Project, segment and plant Guid properties are registered so each is resolved
            // against its own cache.
            string projectGuidKey = GetMemberPropertyName<SOO, Guid>(x => x.ProjectID);
            GuidToIdConverterMap.Add(projectGuidKey, DataCacheHolder.ProjectCache);

            string segmentGuidKey = GetMemberPropertyName<SOO, Guid>(x => x.SegmentID);
            GuidToIdConverterMap.Add(segmentGuidKey, DataCacheHolder.SegmentsCache);

            string plantGuidKey = GetMemberPropertyName<SOO, Guid>(x => x.PlantID);
            GuidToIdConverterMap.Add(plantGuidKey, DataCacheHolder.PlantsCache);
        }

        public override void ProcessAsync(IEnumerable<ChangesetItem> changesetItems, Guid projectGuid)
        {
            Logger.Info("ChangesetDataUpdater", () => "ChangesetDataUpdater : SOOEntityProcessor : Start @ : " + TimeProvider.GetCurrentTime());
            EntityOperationHandler.Clear();

            // The Guid is lowercased for the lookup, and int.Parse throws when the project is
            // missing from the cache or its id is not numeric.
            int projectId = int.Parse(DataCacheHolder.ProjectCache.SwitchToSecond(projectGuid.ToString().ToLower()));
             
            IDictionary<string, string> mapper = ObjectMapperForSync.GetServerToLocalPropertyMap(EntityTypeSupported.ToString());
            var projectTracks = ChangeTrackingService.GetFiltered(new ChangeTrackingSearchParameters()
            {
                ProjectId = projectId,
                EntityType = EntityTypeSupported
            }).ToList();


            // Only this list reaches ProcessEntity; an incoming item passes through unchanged only
            // as a create without a segment.
            var changesetItemsList = new List<ChangesetItem>();
            foreach (var changesetItem in changesetItems)
            {
                // Both sides are compared as lowercase text, so Guid casing never prevents a
                // match. Several entries can match, because the cache key also holds plant and
                // segment ids.
                var existingSoos = DataCacheHolder.SOOsCache.Values.Where(s => s.Guid.ToString().ToLower() == changesetItem.EntityId.ToString().ToLower()).ToList();
                switch (changesetItem.Operation)
                {
                    case Operation.Update: // update the segment guid of soo if segment guid is modified.
                        // Each cached entry yields its own update carrying the incoming values and
                        // its current plant and segment Guids, so every copy is handled; with no
                        // cached copies the update produces nothing.
                        foreach (var ex in existingSoos)
                        {
                            var values = new Dictionary<string, string>(changesetItem.Values);
                            // SOOID, PlantID and SegmentID are overwritten with the cached copy's
                            // own values. PlantID becomes null when its plant is not cached, and
                            // SegmentID becomes null when the copy has no segment or the segment
                            // is not cached.
                            values["SOOID"] = ex.Guid;
                            values["PlantID"] = DataCacheHolder.PlantsCache.Values.FirstOrDefault(p => p.Id == ex.PlantId)?.Guid?.ToLower();
                            values["SegmentID"] = ex.SegmentId.HasValue ? DataCacheHolder.SegmentsCache.Values.FirstOrDefault(s => s.Id == ex.SegmentId)?.Guid?.ToLower() : null;
                            changesetItemsList.Add(new ChangesetItem()
                            {
                                EntityId = changesetItem.EntityId,
                                EntityType = changesetItem.EntityType,
                                Operation = Operation.Update,
                                Values = values
                            });
                        }

                        break;
                    case Operation.Create:
                        // Only a value that parses as an integer greater than zero, such as "1",
                        // redirects to the update path; text like "true" fails int.TryParse and
                        // continues as a create.
                        if (int.TryParse(GetFromEntityValues<SOO, bool>(x => x.IsDeleted, changesetItem.Values), out int isDeleted) &&
                            isDeleted > 0)
                        {
                            // A create that carries IsDeleted greater than zero is handled as an
                            // update of the entries already cached under this Guid.
                            goto case Operation.Update;
                        }
                        // The create is kept unchanged when SegmentID is absent, empty, or equal
                        // to Guid.Empty in any casing.
                        if (!(changesetItem.Values.ContainsKey("SegmentID")
                            && !string.IsNullOrEmpty(changesetItem.Values["SegmentID"])
                            && changesetItem.Values["SegmentID"].ToLower() != Guid.Empty.ToString().ToLower()))
                        {
                            changesetItemsList.Add(changesetItem);
                        }
                        else if(changesetItem.Values.ContainsKey("SegmentID"))
                        {

                            // typical granulation is onfigured as standard, add an typical soo        
                            var segmentsAffected = DataCacheHolder.SegmentsCache.Values.Where(s => s.TypicalSegmentGuid.ToLower() == changesetItem.Values["SegmentID"].ToLower());
                            // The query is lazy, so it is re-evaluated against the cache by Any
                            // and by the foreach below.
                            if (!segmentsAffected.Any())
                            {
                                segmentsAffected = DataCacheHolder.SegmentsCache.Values.Where(s => s.Guid.ToLower() == changesetItem.Values["SegmentID"].ToLower());
                            }
                            if (segmentsAffected.Any())
                            {
                                foreach (var segment in segmentsAffected)
                                {
                                    // This is the cached copy on this segment with the incoming
                                    // Guid, or null; it supplies the fallback values below.
                                    var ex = existingSoos.FirstOrDefault(x => x.SegmentId == segment.Id && x.Guid.ToLower() == changesetItem.EntityId.ToString().ToLower());

                                    // When neither the segment's plant nor the PlantID value
                                    // yields a parseable Guid, plantGuid stays Guid.Empty, because
                                    // a failed TryParse also writes Guid.Empty.
                                    Guid plantGuid = Guid.Empty;
                                    var segmentPlant = DataCacheHolder.PlantsCache.Values.FirstOrDefault(p => p.Id == segment.PlantId);
                                    if ((segmentPlant == null || !Guid.TryParse(segmentPlant.Guid, out plantGuid)) &&
                                        changesetItem.Values.ContainsKey("PlantID"))
                                    {
                                        // The plant Guid is taken from the plant owning this
                                        // segment; only when that plant is not cached is the
                                        // PlantID of the change used.
                                        Guid.TryParse(changesetItem.Values["PlantID"], out plantGuid);
                                    }

                                    var entityId = changesetItem.EntityId;
                                    // A new value set is built for each segment. SOOID must be
                                    // present, or the indexer throws. ProjectID comes from the
                                    // projectGuid argument. DisplaySequence and TextLang1 fall
                                    // back to the cached copy, and are null when there is none.
                                    changesetItemsList.Add(new ChangesetItem()
                                    {
                                        EntityId = entityId,
                                        EntityType = changesetItem.EntityType,
                                        Operation = changesetItem.Operation,
                                        Values = new Dictionary<string, string>()
                                        {
                                            { "SOOID", changesetItem.Values["SOOID"] },
                                            { "ProjectID", projectGuid.ToString() },
                                            { "DisplaySequence", changesetItem.Values.ContainsKey("DisplaySequence")? changesetItem.Values["DisplaySequence"] : ex?.DisplayPosition.ToString() },
                                            { "PlantID", plantGuid.ToString().ToLower() },
                                            { "TextLang1", changesetItem.Values.ContainsKey("TextLang1")? changesetItem.Values["TextLang1"]:ex?.Text },
                                            { "SegmentID", segment.Guid.ToLower() }
                                        }
                                    }
                                    );
                                    // This is the item just added, so the LibOptionId value is
                                    // attached to that segment's copy.
                                    var item = changesetItemsList.Last();
                                    // LibOptionId is accepted in either casing and always stored
                                    // as "LibOptionId". Without it, the cached copy's value or
                                    // null is used.
                                    if (changesetItem.Values.ContainsKey("LibOptionId"))
                                    {
                                        item.Values.Add("LibOptionId", changesetItem.Values["LibOptionId"]);
                                    }
                                    else if (changesetItem.Values.ContainsKey("LibOptionID"))
                                    {
                                        item.Values.Add("LibOptionId", changesetItem.Values["LibOptionID"]);
                                    }
                                    else
                                    {
                                        item.Values.Add("LibOptionId", ex?.LibOptionId);
                                    }
                                }
                            }
                        }

                        break;

                    default:
                        // Any operation other than Create or Update is skipped and produces no
                        // item.
                        continue;
                }
            }

            foreach (var item in changesetItemsList)
            {
                ProcessEntity(item, projectId, mapper, projectTracks);
            }

            //only update to database when insert/update/delete in local.
            var result = EntityOperationHandler.InsertAllEntities(DataService);
            if (result.IsSucceeded)
            {
                try
                {
                    AddAllToCache(result.Entity);
                }
                catch (NotImplementedException)
                {
                }
            }
            else
            {
                throw new Exception("Failed to insert SOOs");
            }

            Logger.Info("ChangesetDataUpdater", () => "ChangesetDataUpdater : SOOEntityProcessor : End @ : " + TimeProvider.GetCurrentTime());
        }


        /// <summary>
        /// Looks up the stored SOO by Guid plus plant and segment ids, the same triple used as the
        /// cache key. PlantId must parse as an integer, or int.Parse throws. An absent or empty
        /// SegmentId is treated as no segment.
        /// </summary>
        protected override SOOCoreModel GetExistingEntity(ChangesetItem item)
        {
            Guid guid = item.EntityId;
            int plantId = int.Parse(item.Values["PlantId"]);
            int? segmentId = item.Values.ContainsKey("SegmentId") && !string.IsNullOrEmpty(item.Values["SegmentId"]) ? (int?)int.Parse(item.Values["SegmentId"]) : null;
            return ((ISOOService)DataService).GetUnique(guid, plantId, segmentId);
        }

        protected override void AddToCache(SOOCoreModel entity)
        {
            // The first key is the lowercase Guid with the plant and segment ids, and the second
            // is the id as text. The indexer overwrites an entry already stored under these keys.
            DataCacheHolder.SOOsCache[new Tuple<string, int, int?>(entity.Guid.ToLower(), entity.PlantId, entity.SegmentId), entity.Id.ToString()] = entity;
        }
        /// <summary>
        /// Uses the same key scheme as AddToCache, so a batch and a single add produce identical
        /// entries.
        /// </summary>
        protected override void AddAllToCache(IEnumerable<SOOCoreModel> entities)
        {
            foreach (var entity in entities)
            {
                DataCacheHolder.SOOsCache[new Tuple<string, int, int?>(entity.Guid.ToLower(), entity.PlantId, entity.SegmentId), entity.Id.ToString()] = entity;
            }
        }
        protected override void RemoveFromCache(SOOCoreModel entity)
        {
            // A null entity is ignored, so the caller can pass a lookup result without checking
            // it.
            if (entity == null) return;
            DataCacheHolder.SOOsCache.RemoveByFirst(new Tuple<string, int, int?>(entity.Guid.ToLower(), entity.PlantId, entity.SegmentId));
        }

        /// <summary>
        /// Returns Guid.Empty when the id is not cached or the cached Guid text does not parse. For
        /// example, an id of 42 cached under a valid Guid returns that Guid parsed.
        /// </summary>
        public override Guid GetGuidForEntityId(int id)
        {
            Guid guid = Guid.Empty, location;
            location = Guid.Empty;
            string guidString = location.ToString();
            if (DataCacheHolder.SOOsCache.ContainsSecondKey(id.ToString()))
                guidString = DataCacheHolder.SOOsCache.SwitchToFirst(id.ToString()).Item1;
            Guid.TryParse(guidString, out guid);
            return guid;
        }
    }
}
