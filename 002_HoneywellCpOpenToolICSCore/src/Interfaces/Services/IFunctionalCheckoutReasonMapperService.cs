/*
 * Declares the reason mapper service for functional checkout, with a lookup by checkout id that
 * returns one model and a filtered query.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public interface IFunctionalCheckoutReasonMapperService : IService<FunctionalCheckoutReasonMapperCoreModel>
    {
        FunctionalCheckoutReasonMapperCoreModel GetByCheckoutId(int checkoutId);
        IEnumerable<FunctionalCheckoutReasonMapperCoreModel> GetFiltered(FunctionalCheckoutReasonMapperSearchParameters filter);
    }
}
