/*
 * Declares the install checklist service as the generic IService operations plus one filtered
 * query.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public interface IInstallCheckListService : IService<InstallChecklistCoreModel>
    {
         IEnumerable<InstallChecklistCoreModel> GetFiltered(InstallChecklistSearchParameters filter);
    }
}
