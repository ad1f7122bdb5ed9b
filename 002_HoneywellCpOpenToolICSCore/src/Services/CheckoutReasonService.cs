/*
 * Serves checkout reasons from the repository as CheckoutReasonCoreModel objects, looking them up
 * by id or filtering by project and checkout-type flags.
 */
using Honeywell.CpOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using System.Collections.Generic;
using System.Linq;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public class CheckoutReasonService : BaseService<CheckoutReasonCoreModel, CheckoutReasons>, ICheckoutReasonService
    {
        public CheckoutReasonService(IRepository<CheckoutReasons> checkoutReasonRepository)
            : base(checkoutReasonRepository)
        {

        }

        public override CheckoutReasonCoreModel GetById(int id)
        {
            var crcm = base.GetById(id);
            // A missing id yields a placeholder with zero ids and empty strings instead of null.
            if (crcm == null)
                crcm = new CheckoutReasonCoreModel() { ProjectId =  0, ReasonDescription = string.Empty, Id = 0 , Guid = string.Empty};
                return crcm;
        }

        public IEnumerable<CheckoutReasonCoreModel> GetFiltered(CheckoutReasonSearchParameters filter)
        {
            Repository.NewQuery();
            if (filter.ProjectId.HasValue)
                Repository.Where(r => r.ProjectId == filter.ProjectId);
            var checkoutFlags = (int)filter.CheckoutType;
            // Keeps reasons whose CheckoutType has every requested bit: with flags 3, a type of 7
            // passes (7 & 3 = 3) and a type of 1 fails (1 & 3 = 1); flags of 0 let every reason
            // pass.
            Repository.Where(r => (r.CheckoutType & checkoutFlags) == checkoutFlags);

            return Repository.Select(cr => { return ObjectMapper.GetInstance().Map<CheckoutReasonCoreModel, CheckoutReasons>(cr); });
        }
    }
}
