/*
 * Drives OAuth sign-in and token renewal on Android and keeps the result in AuthAccountStore.
 * LoadSigninPage builds a fresh authenticator and its UI. When that authenticator completes,
 * AccessTokenReceived fetches the user profile, and UserInfomationReceived creates a user record
 * on a first login and saves the account. The outcome is reported through SignInCompleted, or
 * through FirstTimeGoogleSignIn when the user is neither signed in nor new. Renewal results arrive
 * in AccessTokenRefreshed, which rewrites the tokens on the stored account. The token properties
 * are read from the store on each access.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Xamarin.Auth;
using Honeywell.CPOpen.Tool.ICS.Core.Authentication;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Android.App;
using Android.Support.V7.App;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;

namespace Honeywell.CpOpen.Tool.ICS.Android.Authentication
{
    public class LoginManager : BaseLoginManager
    {
        #region private properties

        private Context _context;
        /// <summary>
        /// Holds the account from a completed sign-in until the user profile arrives; it is saved
        /// only after that.
        /// </summary>
        private Account _accountReceived = null;
        private AuthAccountStore _authAccountStore;

        #endregion

        #region public properties
        /// <summary>
        /// The store singleton is fetched before ServiceId is set. The store reads the static id on
        /// every call, so its later reads and writes still use this serviceId.
        /// </summary>
        public LoginManager(Context context,string serviceId)
        {
            _context = context;          
            _serviceId = serviceId;
            _authAccountStore = AuthAccountStore.GetAccountStoreInstance(_context);
            _userService = InversionOfControlWrapper.GetInstance().Create<IUserService>();
            AuthAccountStore.ServiceId = serviceId;
            _authenticator = CreateAuthenticator();
        }

        /// <summary>
        /// Returns the stored expires_in value as saved, as a string. It returns null when there is
        /// no account or no such property.
        /// </summary>
        protected override string AccessTokenRefreshTime {
            get
            {
                var account = _authAccountStore.GetAccountData();
                if (account == null || !account.Properties.ContainsKey("expires_in"))
                    return null;
                return account.Properties["expires_in"];
            }
        }

        protected override string RefreshToken {
            get
            {
                var account = _authAccountStore.GetAccountData();

                if (account == null || !account.Properties.ContainsKey("refresh_token"))
                    return null;

                return account.Properties["refresh_token"];
            }
        }

        protected override string LastLoggedInTime {

            get
            {
                var account = _authAccountStore.GetAccountData();

                if (account == null || !account.Properties.ContainsKey("lastloggedin_time"))
                    return null;

                return account.Properties["lastloggedin_time"];
            }
        }

        #endregion

        /// <summary>
        /// Any failure while reading the store counts as no account.
        /// </summary>
        protected override bool HasValidAccountInStore() {
            try
            {
                return _authAccountStore.GetAccountData() != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A faulted or cancelled renewal reports failure and leaves the stored account unchanged.
        /// On success, the three token values are copied onto the stored account, the sign-in time
        /// is stamped with local time, and the account is deleted and saved again. A missing stored
        /// account, or a result that lacks one of the three keys, throws, and the catch then
        /// reports failure.
        /// </summary>
        protected override void AccessTokenRefreshed(Task<IDictionary<string, string>> t)
        {
            try
            {
                if (t.IsFaulted)
                {
                    SignInCompleted(false);
                }
                else if (t.IsCanceled)
                {
                    SignInCompleted(false);
                }
                else
                {
                    var dict = t.Result;
                    var account = _authAccountStore.GetAccountData();
                    account.Properties[REFRESH_TOKEN] = dict[REFRESH_TOKEN];
                    account.Properties[ACCESS_TOKEN] = dict[ACCESS_TOKEN];
                    account.Properties[EXPIRES_IN] = dict[EXPIRES_IN];
                    account.Properties[LASTLOGGEDIN_TIME] = DateTime.Now.ToString();
                    _authAccountStore.CreateAndUpdateAccountData(account);
                    SignInCompleted(true);
                }
            }
            catch (Exception ex)
            {
                Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
                SignInCompleted(false);
            }
        }

        public override string AccessToken
        {
            get
            {
                var account = _authAccountStore.GetAccountData();
                if (account == null || !account.Properties.ContainsKey("access_token"))
                    return null;
                return account.Properties["access_token"];
            }
        }

        public override void LoadSigninPage()
        {
            _context.StartActivity(SignInPageIntent());
        }
        
        /// <summary>
        /// Starts nothing and reports nothing when the context is not an AppCompatActivity.
        /// Otherwise the result comes back under CallBackIndex.
        /// </summary>
        public override void LoadSigninPage(int CallBackIndex)
        {
            (_context as AppCompatActivity)?.StartActivityForResult(SignInPageIntent(), CallBackIndex);
        }

        public override void DeleteAccountStoreData()
        {
            _authAccountStore.DeleteAccountStoreData();
        }

        /// <summary>
        /// The authenticator that signs in, and that renews the access token from the refresh
        /// token; the constructor makes one too, so a session can be renewed before any sign-in.
        /// </summary>
        private LDAPAuthenticator CreateAuthenticator()
        {
            return new LDAPAuthenticator(
                CLIENTID_VALUE,
                CLIENTSECRET_VALUE,
                SCOPE,
                new Uri(OAUTH_BASE_URI + "/as/authorization.oauth2"),
                new Uri(OAUTH_BASE_URI + "/admin/OauthResponse.jsp"),
                new Uri(OAUTH_BASE_URI + "/as/token.oauth2"),
                null);
        }

        /// <summary>
        /// A new authenticator per call means AccessTokenReceived is attached once to each
        /// authenticator rather than again to a reused one. It also replaces _authenticator, so
        /// later renewals use the authenticator shown last.
        /// </summary>
        private Intent SignInPageIntent()
        {
            _authenticator = CreateAuthenticator();

            (_authenticator as LDAPAuthenticator).AllowCancel = allowCancel;
            (_authenticator as LDAPAuthenticator).Completed += AccessTokenReceived;

            return (_authenticator as LDAPAuthenticator).GetUI(_context);
        }

        /// <summary>
        /// Runs as the continuation of the userinfo request. A non-blank given_name replaces the
        /// account's user name. The account is stored and success reported only when the user
        /// service is already signed in or this email is a first login. Otherwise nothing is stored
        /// and FirstTimeGoogleSignIn(false) is called.
        /// </summary>
        private void UserInfomationReceived(Task<Response> t)
        {
            
            try
            {
                if (t.IsFaulted)
                    SignInCompleted(false);
                else if (t.IsCanceled)
                    SignInCompleted(false);
                else
                {
                    var obj = System.Json.JsonValue.Parse( t.Result.GetResponseText());

                    if(!string.IsNullOrWhiteSpace(obj["given_name"]))
                    _accountReceived.Username = obj["given_name"];

                    // Add throws if "sub" is already present, and the catch reports failure.
                    if (!string.IsNullOrWhiteSpace(obj["sub"]))
                        _accountReceived.Properties.Add("sub", obj["sub"]);
                    // On a first login, a user record is created from the profile, with a null
                    // family name or email stored as an empty string.
                    var firstLogin = IsFirstTimeHoneywellLogin(obj["email"]);
                    if (firstLogin) {
                        _userService.Create(new Honeywell.CPOpen.Tool.ICS.Core.Model.UserCoreModel
                        {
                            FirstName = _accountReceived.Username,
                            LastName = obj["family_name"] ?? string.Empty,
                            Email = obj["email"] ?? string.Empty
                        }, true);
                    }

                    if (_userService.IsSignedIn || firstLogin)
                    {
                        // Add throws if the account already carries this property, and the catch
                        // then reports failure.
                        _accountReceived.Properties.Add("lastloggedin_time", DateTime.Now.ToString());
                        _authAccountStore.CreateAndUpdateAccountData(_accountReceived);
                        SignInCompleted(true);
                    }
                    else
                        FirstTimeGoogleSignIn(false);
                }
            }
            catch (Exception ex)
            {
                Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
                SignInCompleted(false);
            }
        }

        /// <summary>
        /// Handles the authenticator's Completed event. A sign-in that did not authenticate reports
        /// failure at once. Otherwise the account is kept in _accountReceived, and its token signs
        /// a GET to the userinfo endpoint. An error from that request reaches
        /// UserInfomationReceived as a faulted task, not this catch.
        /// </summary>
        private void AccessTokenReceived(object sender, AuthenticatorCompletedEventArgs e)
        {
            try
            {
                if (!e.IsAuthenticated)
                {
                    SignInCompleted(false);
                    return;
                }

                _accountReceived = e.Account;

                var request = new OAuth2Request("GET",
                    new Uri(OAUTH_BASE_URI + "/idp/userinfo.openid"), null,
                    _accountReceived);

                request.GetResponseAsync().ContinueWith(x => UserInfomationReceived(x));
            }
            catch (Exception ex) {
                Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
                SignInCompleted(false);
            }
        }
    }
}
