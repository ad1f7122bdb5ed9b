/*
 * Binds the generic create, read, update and delete contract to ProjectCoreModel and adds no
 * members.
 */
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public interface IProjectService : IService<ProjectCoreModel>
    {
    }
}
