/*
 * Reads and updates segments, and fills a HasSOOs flag on each returned segment model using a
 * second repository of SOO records. Segment reads call NewQuery on the segment repository, apply
 * conditions and load the matches with ToList. Each row is then mapped lazily, so the mapping and
 * one SOO existence query per segment run only when the caller enumerates the result. Paged and
 * unpaged filtering both go through InternalFilter. RecalcCheckoutPercentage derives a functional
 * checkout percentage from a segment's SOOs and saves it through the base service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CpOpen.Tool.ICS.Core;
using Enum = System.Enum;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public class SegmentService : BaseService<SegmentCoreModel, Segment>, ISegmentService
    {
        private readonly IRepository<SOO> _sooRepository;

        /// <summary>
        /// When no segment repository is injected, one is resolved from the container after the
        /// base constructor has already run with null. The SOO repository has no such fallback.
        /// </summary>
        public SegmentService(IRepository<Segment> repository, IRepository<SOO> sooRepository) : base (repository)
        {
            _sooRepository = sooRepository;
            if (repository == null)
            {
                Repository = InversionOfControlWrapper.GetInstance().Create<IRepository<Segment>>();
            }
        }

        public IEnumerable<SegmentCoreModel> GetSegmentsByPlantId(int plantId)
        {
            Repository.NewQuery();
            // ToList runs the segment query here, but the Select after it is deferred. Each
            // enumeration of the returned sequence maps the segments again and issues a fresh SOO
            // query for every one.
            var segments = Repository.Where(segment => segment.PlantId == plantId)
                            .OrderBy(segment => segment.Name).ToList()
                            .Select(s =>
                            {
                                var model = ObjectMapper.GetInstance().Map<SegmentCoreModel, Segment>(s);
                                _sooRepository.NewQuery();
                                // Take(1).Any() only checks whether at least one SOO references
                                // this segment, without loading them all.
                                model.HasSOOs = _sooRepository
                                                .Where(soo => soo.SegmentId == model.Id)
                                                .Take(1)
                                                .Any();
                                return model;
                            });
            return segments;
        }
        public IEnumerable<SegmentCoreModel> GetFiltered(SegmentSearchParameters filter)
        {
            // Page 0 with int.MaxValue as the size returns every filtered segment, because 0 *
            // int.MaxValue keeps Skip at zero.
            return GetFiltered(filter, 0, int.MaxValue);
        }
        public IEnumerable<SegmentCoreModel> GetFiltered(SegmentSearchParameters filter, int pageNum, int pageSize)
        {
            // pageNum is zero-based: pageNum 2 with pageSize 10 skips 20 segments and yields the
            // 21st to the 30th. Skipped segments still pass through the lazy mapping and SOO
            // query, and Take stops enumerating once the page is full.
            return InternalFilter(filter).Skip(pageNum * pageSize).Take(pageSize);
        }

        public SegmentCoreModel GetByTypicalSegmentGuid(Guid guid)
        {
            Repository.NewQuery();
            // Both sides are lower-cased so the comparison ignores letter case. Guid.ToString()
            // gives the hyphenated form, so stored values need that layout to match.
            var guidStr = guid.ToString().ToLower();
            // FirstOrDefault yields null when no segment has this GUID, and that null is what is
            // handed to the mapper.
            var segment = Repository.Where(s => s.TypicalSegmentGuid.ToLower() == guidStr).FirstOrDefault();
            return ObjectMapper.GetInstance().Map<SegmentCoreModel, Segment>(segment);
        }
        
        public bool RecalcCheckoutPercentage(int segmentId, CheckoutType type)
        {
            // The segment is loaded before the type is checked, so an unsupported type still
            // performs this read before throwing.
            var segment = GetById(segmentId);
            if (type == CheckoutType.FunctionalCheckout)
            {
                _sooRepository.NewQuery();
                // SOOs with a LibOptionId set are excluded from both counts.
                var soos = _sooRepository.Where(s => s.SegmentId == segmentId &&
                                                    (s.LibOptionId == null || s.LibOptionId == string.Empty)).ToList();
                // Rejected SOOs are left out of the denominator, and the integer division
                // truncates. With 7 SOOs, 1 Rejected and 4 Accepted, total is 6 and the result is
                // 400 / 6 = 66. When no SOOs are counted the result is 0, so there is no division
                // by zero.
                var total = soos.Count(s => s.CheckoutStatus != FunctionalCheckoutStatus.Rejected);
                segment.FunctionalCheckoutPercentage = total == 0
                    ? 0
                    : (soos.Count(s => s.CheckoutStatus == FunctionalCheckoutStatus.Accepted) * 100) / total;
            }
            else
            {
                // Only FunctionalCheckout is handled. Any other CheckoutType throws, with the enum
                // member's name in the message.
                throw new ArgumentException(
                    $"{Enum.GetName(typeof (CheckoutType), type)} checkout type is not supported by this entity");
            }
            return Save(segment, true);
        }

        private IEnumerable<SegmentCoreModel> InternalFilter(SegmentSearchParameters filter)
        {
            Repository.NewQuery();
            if (filter.ProjectId.HasValue)
            {
                // The filtered query is assigned back to Repository so the OrderBy below runs with
                // the project condition applied. Without a ProjectId, every segment is returned.
                Repository = Repository.Where(s => s.ProjectId == filter.ProjectId.Value);
            }
            var segments = Repository.OrderBy(s => s.Name).ToList()
                            .Select(s =>
                            {
                                var model = ObjectMapper.GetInstance().Map<SegmentCoreModel, Segment>(s);
                                _sooRepository.NewQuery();
                                model.HasSOOs = _sooRepository
                                                .Where(soo => soo.SegmentId == model.Id)
                                                .Take(1)
                                                .Any();
                                return model;
                            });
            return segments;
        }
    }
}
