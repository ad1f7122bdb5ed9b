using Honeywell.CpOpen.Tool.ICS.Core;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CpOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    /// <summary>
    /// Service class for CRUD operation on Subent Hub. This class extends from base service.
    /// </summary>
    public class SubnetService : BaseService<SubnetCoreModel, Subnet>, ISubnetService
    {
        /// <summary>
        /// Results are ordered by subnet name by default.
        /// </summary>
        public SubnetService(IRepository<Subnet> subnetRepository) : base(subnetRepository)
        {
            OrderByExpression = e => e.SubnetName;
        }

        /// <summary>
        /// This method will return subnet details on project basis with pagination
        /// </summary>
        /// <param name="projectId">The project id.</param>
        /// <param name="pageNum">pageNum.</param>
        /// <param name="pageSize">pageSize.</param>
        /// <returns>Return the subnet details with pagination done.</returns>
        public IEnumerable<SubnetCoreModel> GetSubnetsByProjectIdPaged(int projectId, int pageNum, int pageSize)
        {
            // pageNum counts from zero; page 2 of size 20 skips 40 rows.
            if (pageNum < 0)
            {
                throw new ArgumentException("This parameters must be more or equal to zero", nameof(pageNum));
            }
            if (pageSize <= 0)
            {
                throw new ArgumentException("This parameter must be more than zero", nameof(pageSize));
            }
            
            Repository.NewQuery();

            // The subnet named VIRTUALSUBNET, in any letter case, is left out; ordering is applied
            // before Skip and Take, so pages follow one consistent order.
            return ObjectMapper.GetInstance().Map<SubnetCoreModel, Subnet>(Repository.Where(x => x.ProjectId == projectId && x.SubnetName.ToUpper() != "VIRTUALSUBNET".ToUpper()).OrderBy(OrderByExpression).Skip(pageSize * pageNum).Take(pageSize));
        }
    }
}
