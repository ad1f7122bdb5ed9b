/*
 * Declares the user service, with login by user id, logout and sign-in state, plus a delegate type
 * that reports a project deletion and whether it succeeded.
 */
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public interface IUserService : IService<UserCoreModel>
    {
        void Login(int userId);
        void Logout();
        bool IsSignedIn { get; }
        bool IsLoggedIn { get; }
        int LoggedUserId { get; }
    }
     public delegate void RaiseEventOnDeleteProjectCompleted(ProjectCoreModel projectCoreModel, bool isDeleted);
}
