namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Honeywell.CpOpen.Tool.ICS.Core;
    using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
    using Honeywell.CPOpen.Tool.ICS.Core.Model;
    using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
    using Honeywell.CPOpen.Tool.ICS.DAL.Models;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
    using Honeywell.CpOpen.Tool.ICS.DAL.Models;

    /// <summary>
    /// The Plant service
    /// </summary>
    public class PlantService : BaseService<PlantCoreModel, Plant>, IPlantService
    {
        private const string zShared = "zShared";

        /// <summary>
        /// The soo repository
        /// </summary>
        private readonly IRepository<SOO> _sooRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlantService" /> class.
        /// </summary>
        /// <param name="plantRepository">The plant repository.</param>
        /// <param name="sooRepository">The soo repository.</param>
        public PlantService(IRepository<Plant> plantRepository, IRepository<SOO> sooRepository) : base(plantRepository)
        {
            _sooRepository = sooRepository;
        }

        /// <summary>
        /// Gets the collection of entities for the specified filter
        /// </summary>
        /// <param name="filter">Search filter </param>
        /// <returns>List of ientities</returns>
        public IEnumerable<PlantCoreModel> GetFiltered(PlantSearchParameters filter)
        {
            // Page 0 with int.MaxValue as the size returns every match in one page.
            return GetFiltered(filter, 0, int.MaxValue);
        }

        /// <summary>
        /// Gets the filtered.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="pageNum">The page number.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns>
        /// Filtered Plants
        /// </returns>
        /// <exception cref="System.ArgumentException">
        /// This parameters must be more or equal to zero;pageNum
        /// or
        /// This parameter must be more than zero;pageSize
        /// </exception>
        public IEnumerable<PlantCoreModel> GetFiltered(PlantSearchParameters filter, int pageNum, int pageSize)
        {
            if (pageNum < 0)
            {
                throw new ArgumentException("This parameters must be more or equal to zero", nameof(pageNum));
            }

            if (pageSize <= 0)
            {
                throw new ArgumentException("This parameter must be more than zero", nameof(pageSize));
            }

            // Skip is pageNum * pageSize, so page 2 of size 20 skips 40 rows. A large pageNum
            // times pageSize can overflow int.
            return ObjectMapper.GetInstance().Map<PlantCoreModel, Plant>(InternalFilter(filter).Skip(pageNum * pageSize).Take(pageSize));
        }

        /// <summary>
        /// Recalcs the check out percentage.
        /// </summary>
        /// <param name="plantId">The plant id.</param>
        /// <param name="type">The type.</param>
        /// <returns>Whether the percentage was changed o not</returns>
        /// <exception cref="System.ArgumentException">{ System.Enum.GetName(typeof(CheckoutType), type) } checkout type is not supported by this entity</exception>
        public bool RecalcCheckoutPercentage(int plantId, CheckoutType type)
        {
            if (type == CheckoutType.PlantCheckout)
            {
                var plant = GetById(plantId);
                if (plant == null)
                {
                    return false;
                }

                _sooRepository.NewQuery();
                // Only sequences at plant level count: those with no segment and no library
                // option, where an empty option string is treated the same as null.
                var soos = _sooRepository.Where(s => s.PlantId == plantId && s.SegmentId == null && (s.LibOptionId == null || s.LibOptionId == string.Empty)).ToList();
                // The denominator excludes NotEvaluated sequences, so the percentage reflects only
                // evaluated ones.
                double total = soos.Count(s => s.CheckoutStatus != (int)CheckoutStatus.NotEvaluated);
                // The result is rounded down, and is 0 when nothing is evaluated. For example, 2
                // passed out of 3 evaluated gives floor(66.67) = 66.
                plant.FunctionalCheckoutPercentage = total > 0 ? (int)Math.Floor((double)(soos.Count(s => s.CheckoutStatus == (int)CheckoutStatus.Passed) * 100 / total)) : 0;
                return Save(plant);
            }

            // Only PlantCheckout is accepted; any other type throws instead of returning false.
            throw new ArgumentException($"{Enum.GetName(typeof(CheckoutType), type)} checkout type is not supported by this entity");
        }

        /// <summary>
        /// Internals the filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns>Filtered plant</returns>
        /// <exception cref="System.ArgumentNullException">filter</exception>
        private IRepository<Plant> InternalFilter(PlantSearchParameters filter)
        {
            if (filter == null)
            {
                throw new ArgumentNullException(nameof(filter));
            }

            Repository.NewQuery();
            if (filter.ProjectId.HasValue)
            {
                Repository.Where(p => p.ProjectId == filter.ProjectId.Value);
            }

            if (filter.ControllerId.HasValue)
            {
                // When filtering by controller, the plant named zShared is excluded from the
                // results.
                Repository.Where(p => p.ControllerId == filter.ControllerId.Value && p.PlantName != zShared);
            }

            // Ordering by name keeps the Skip/Take paging stable across calls.
            return Repository.OrderBy(p => p.PlantName);
        }
    }
}
