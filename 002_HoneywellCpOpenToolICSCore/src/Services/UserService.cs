using Honeywell.CpOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using System;
using System.Linq;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    /// <summary>
    /// Service class for CRUD operation on User. This class extends from base service.
    /// </summary>
    public class UserService : BaseService<UserCoreModel, User>, IUserService
    {
        private readonly IUserPreferences _userPreferences;

        /// <summary>
        /// Preference key that holds the logged-in user's id; 0 means nobody is logged in.
        /// </summary>
        private const string USER_ID = "USER_ID";

        /// <summary>
        /// Looking users up by Guid always throws.
        /// </summary>
        public override UserCoreModel GetByGuid(Guid guid)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        /// <param name="repository">The repository containing the user entities.</param>
        /// <param name="userPreferences">The user preferences.</param>
        public UserService(IRepository<User> repository, IUserPreferences userPreferences) : base(repository)
        {
            _userPreferences = userPreferences;
        }

        /// <summary>
        /// Logs user with corresponding identifier to the application.
        /// </summary>
        /// <param name="userId">The corresponding user identifier. If the corresponding user identifier is 0, the method takes no action.</param>
        public void Login(int userId)
        {
            if (userId == 0)
            {
                return;
            }
            // Sets the in-memory current user and then stores the id, so IsLoggedIn and
            // LoggedUserId still report the user across preference reads.
            CurrentUser.User = ObjectMapper.GetInstance().Map<UserCoreModel, User>(Repository.Get(userId));
            _userPreferences.SetValue(USER_ID, userId);
        }

        /// <summary>
        /// Logs out the currently logged in user.
        /// </summary>
        public void Logout()
        {
            CurrentUser.User = null;
            // Writing 0 makes IsLoggedIn false.
            _userPreferences.SetValue(USER_ID, 0);
        }

        /// <summary>
        /// Gets a value indicating whether the application is signed in.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the application is signed in; otherwise, <c>false</c>.
        /// </value>
        public bool IsSignedIn => Repository.Count() > 0;

        /// <summary>
        /// Gets a value indicating whether any user is currently logged in.
        /// </summary>
        /// <value>
        ///   <c>true</c> if any user is currently logged in; otherwise, <c>false</c>.
        /// </value>
        public bool IsLoggedIn => _userPreferences.GetValue<int>(USER_ID) > 0;

        /// <summary>
        /// Gets the logged user identifier.
        /// </summary>
        /// <value>
        /// The logged user identifier.
        /// </value>
        public int LoggedUserId => _userPreferences.GetValue<int>(USER_ID);
    }
}
