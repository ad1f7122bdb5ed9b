/*
 * Declares the subnet service, which adds a paged query of subnets for one project to the generic
 * IService operations.
 */
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public interface ISubnetService : IService<SubnetCoreModel>
    {
        IEnumerable<SubnetCoreModel> GetSubnetsByProjectIdPaged(int projectId, int pageNum, int pageSize);
    }
}
