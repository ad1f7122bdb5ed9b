using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    /// <summary>
    /// Instance of the FunctionalCheckoutReasonMapper service
    /// </summary>
    public class FunctionalCheckoutReasonMapperService : BaseService<FunctionalCheckoutReasonMapperCoreModel, FunctionalCheckoutReasonMapper>, IFunctionalCheckoutReasonMapperService
    {
        /// <summary>
        /// FunctionalCheckoutReasonMapper service constructor
        /// </summary>
        /// <param name="repository"> If null,use InversionOfControlWrapper</param>
        public FunctionalCheckoutReasonMapperService(IRepository<FunctionalCheckoutReasonMapper> repository) : base(repository)
        {
            // The container lookup only runs when no repository was passed in; otherwise the base
            // constructor's value stays.
            if (repository == null)
            {
                this.Repository = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC.InversionOfControlWrapper.GetInstance().Create<IRepository<FunctionalCheckoutReasonMapper>>();
            }
        }

        /// <summary>
        /// Gets the checkout reason for a particular test record by checkout id
        /// </summary>
        /// <param name="checkoutId">checkout id</param>
        /// <returns>Associated reason object</returns>
        public FunctionalCheckoutReasonMapperCoreModel GetByCheckoutId(int checkoutId)
        {
            // The query is reset so conditions left by an earlier call on this shared repository
            // do not leak into this lookup.
            Repository.NewQuery();
            Repository.Where(r => r.FunctionalCheckoutHistoryId == checkoutId);
            // When several mappings share the checkout id only the first is returned, and none
            // gives null.
            return Honeywell.CpOpen.Tool.ICS.Core.ObjectMapper.GetInstance().Map<FunctionalCheckoutReasonMapperCoreModel, FunctionalCheckoutReasonMapper>(Repository).FirstOrDefault();
        }

        /// <summary>
        /// Get functional checkout to checkout reason mapping based on filter criteria
        /// </summary>
        /// <param name="filter">search filter </param>
        /// <returns>IEnumerable of functional check out
        /// reason mapper</returns>
        public IEnumerable<FunctionalCheckoutReasonMapperCoreModel> GetFiltered(FunctionalCheckoutReasonMapperSearchParameters filter)
        {
            // Reset first so only the project condition below applies; without a ProjectId every
            // mapping is returned.
            Repository.NewQuery();

            if (filter.ProjectId.HasValue)
            {
                Repository.Where(m => m.ProjectId == filter.ProjectId.Value);
            }

            return Honeywell.CpOpen.Tool.ICS.Core.ObjectMapper.GetInstance().Map<FunctionalCheckoutReasonMapperCoreModel, FunctionalCheckoutReasonMapper>(Repository);
        }
    }
}
