/*
 * Base class for sign-in managers: subclasses store the tokens and timestamps, and this class
 * decides whether the session is still usable and renews the access token when it is near expiry.
 * IsSessionValid calls HasValidSession, which calls HasExpired. HasExpired compares the seconds
 * since LastLoggedInTime with AccessTokenRefreshTime, and in the last 15 minutes it starts
 * RenewAccessToken in the background. Renewed values come back only through the subclass's
 * AccessTokenRefreshed, and sign-in outcomes are reported through the two events.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Authentication.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Honeywell.CPOpen.Tool.ICS.Core.Authentication
{
    public abstract class BaseLoginManager : ILoginManager
    {
        protected const string LASTLOGGEDIN_TIME = "lastloggedin_time";
        protected readonly string CLIENTSECRET_VALUE = "YOUR_CLIENT_SECRET";
        protected readonly string CLIENTID_VALUE = "YOUR_CLIENT_ID";      
        protected const string SSO_BASE_URL = "SsoBaseUrl";
        /// <summary>
        /// Evaluated for each new instance, so IUserPreferences must be resolvable from the
        /// container by then; a preference changed later does not reach an existing manager.
        /// </summary>
        protected readonly string OAUTH_BASE_URI = PreferenceOrDefault(SSO_BASE_URL, "https://sso.example");
        protected readonly string SCOPE = "openid profile email";
        protected readonly string REFRESH_TOKEN = "refresh_token";
        protected readonly string ACCESS_TOKEN = "access_token";
        protected readonly string EXPIRES_IN = "expires_in";
        protected readonly string CLIENT_SECRET = "client_secret";
        protected readonly string CLIENT_ID = "client_id";
        protected bool allowCancel = true;

        protected bool _isLoggedIn;
        protected string _serviceId;
        protected IUserService _userService;
        protected ILDAPAuthenticator _authenticator;

        public event EventHandler<bool> OnSignInCompleted;
        public event EventHandler<bool> OnFirstTimeGoogleSignIn;
        /// <summary>
        /// AccessTokenRefreshTime holds the token lifetime in seconds as an integer string and
        /// LastLoggedInTime holds a DateTime string; HasValidSession and HasExpired parse both.
        /// </summary>
        protected abstract string AccessTokenRefreshTime { get; }
        protected abstract string RefreshToken { get; }
        protected abstract string LastLoggedInTime { get; }
        protected abstract bool HasValidAccountInStore();
        /// <summary>
        /// Receives the task even when the refresh failed or was canceled, so implementations must
        /// check its status before reading Result.
        /// </summary>
        protected abstract void AccessTokenRefreshed(Task<IDictionary<string, string>> t);

        /// <summary>
        /// Reading this can start a token renewal as a side effect, through HasExpired.
        /// </summary>
        public bool IsSessionValid
        {
            get
            {
                if (HasValidSession())
                    return true;

                return false;
            }
        }

        public abstract void LoadSigninPage();
        public abstract void LoadSigninPage(int CallBackIndex);
        public abstract string AccessToken { get; }
        public abstract void DeleteAccountStoreData();

        /// <summary>
        /// userName must not be null; the match is a lowercase substring test, and it is true only
        /// while the user service reports nobody signed in.
        /// </summary>
        public bool IsFirstTimeHoneywellLogin(string userName)
        {
            return (!_userService.IsSignedIn && userName.ToLower().Contains("honeywell"));
        }


        protected virtual void SignInCompleted(bool isSuccessful)
        {
            OnSignInCompleted?.Invoke(this, isSuccessful);
        }

        protected virtual void FirstTimeGoogleSignIn(bool isSuccessful)
        {
            OnFirstTimeGoogleSignIn?.Invoke(this, isSuccessful);
        }


        /// <summary>
        /// Example with timeInterval 3600: a last login 3000 s ago leaves 600 s, which is inside
        /// the 900 s window, so renewal starts and false is returned; a login 4000 s ago leaves
        /// -400, so the result is true. An empty LastLoggedInTime counts as not expired, and a
        /// string that DateTime.Parse rejects throws to the caller.
        /// </summary>
        protected bool HasExpired(int timeInterval)
        {
            if (string.IsNullOrEmpty(LastLoggedInTime)) return false;

            TimeSpan ts = DateTime.Now - DateTime.Parse(LastLoggedInTime);
            double expiryToken = timeInterval - ts.TotalSeconds;

            if (expiryToken < 0)
            {
                return true;
            }
            else if (expiryToken > 0 && expiryToken <= 900) //900 : 15mins to expire the token
            {
                RenewAccessToken();
            }

            return false;
        }


        protected void RenewAccessToken()
        {
            var tokenUrl = OAUTH_BASE_URI + "/as/token.oauth2";
            var data = new Dictionary<string, string>();
            data.Add(CLIENT_ID, CLIENTID_VALUE);
            data.Add(REFRESH_TOKEN, RefreshToken);
            data.Add("grant_type", "refresh_token");
            data.Add(CLIENT_SECRET, CLIENTSECRET_VALUE);
            // Returns before the request finishes; the continuation runs once the request task
            // completes, whatever its outcome.
            _authenticator.GetAccessTokenFromRefreshTokenAsync(data, tokenUrl).ContinueWith(x => { AccessTokenRefreshed(x); });
        }

        /// <summary>
        /// The sign-in address is read from the user preferences, so it can point at another
        /// server; the code's address is the default.
        /// </summary>
        private static string PreferenceOrDefault(string key, string defaultValue)
        {
            var preferences = InversionOfControlWrapper.GetInstance().Create<IUserPreferences>();
            return preferences.DoesValueExist(key) ? preferences.GetValue<string>(key) : defaultValue;
        }

        /// <summary>
        /// Any parse failure of the stored strings, or any exception from HasExpired, yields false
        /// instead of propagating.
        /// </summary>
        protected bool HasValidSession()
        {
            try
            {
                bool isValidSession = false;

                if (string.IsNullOrEmpty(AccessTokenRefreshTime)) return isValidSession;

                if (HasExpired(int.Parse(AccessTokenRefreshTime)) == false)
                    isValidSession = true;

                return isValidSession;

            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
