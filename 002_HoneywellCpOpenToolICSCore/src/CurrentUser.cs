/*
 * Static holder for the signed-in user: on first use it reads the stored user id from preferences
 * and asks the user service to log that user in, while the profile itself is supplied later
 * through the User setter.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;

namespace Honeywell.CPOpen.Tool.ICS.Core
{
    public static class CurrentUser
    {
        private const string USER_ID = "USER_ID";
        static IUserPreferences _userReferences;
        static IUserService _userService;
        static UserCoreModel _user;
        static CurrentUser()
        {
            _userReferences = InversionOfControlWrapper.GetInstance().Create<IUserPreferences>();
            _userService = InversionOfControlWrapper.GetInstance().Create<IUserService>();
            var userId = _userReferences.GetValue<int>(USER_ID);
            _userService.Login(userId);
        }
        public static UserCoreModel User { internal get { return _user; } set { _user = value; } }

        /// <summary>
        /// These dereference _user, so reading them before User has been assigned throws
        /// NullReferenceException.
        /// </summary>
        public static string FirstName { get { return _user.FirstName; } }
        public static string LastName { get { return _user.LastName; } }
        public static string FullName { get { return _user.FullName; } }
        public static string Email { get { return _user.Email; } }
    }
}
