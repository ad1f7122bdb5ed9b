/*
 * Declares the plant service with filtered queries, paged and unpaged, and a recalculation of
 * checkout percentage for one plant and checkout type that returns bool.
 */
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public interface IPlantService : IService<PlantCoreModel>
    {
        IEnumerable<PlantCoreModel> GetFiltered(PlantSearchParameters filter);
        IEnumerable<PlantCoreModel> GetFiltered(PlantSearchParameters filter, int pageNum, int pageSize);
        bool RecalcCheckoutPercentage(int plantId, CheckoutType type);
    }
}
