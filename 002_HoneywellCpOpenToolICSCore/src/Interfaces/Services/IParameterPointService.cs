/*
 * Declares the parameter point service: the generic IService operations, bulk lookup by a list of
 * ids, and a filtered query.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public interface IParameterPointService : IService<ParameterPointCoreModel>
    {
        IEnumerable<ParameterPointCoreModel> GetByIdList(List<int> ids);
        IEnumerable<ParameterPointCoreModel> GetFiltered(ParameterPointSearchParameters filter);
    }
}
