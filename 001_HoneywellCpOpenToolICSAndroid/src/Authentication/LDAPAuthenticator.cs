/*
 * Extends the Xamarin.Auth OAuth2 authenticator with one call that posts token-endpoint parameters
 * and returns the parsed reply. The caller supplies every form field, and the method only encodes
 * them, sends them and checks the reply for an error or an access token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Honeywell.CPOpen.Tool.ICS.Core.Authentication.Interfaces;
using Xamarin.Auth;
using Xamarin.Utilities;

namespace Honeywell.CpOpen.Tool.ICS.Android.Authentication
{
    class LDAPAuthenticator : OAuth2Authenticator,ILDAPAuthenticator
    {
        public LDAPAuthenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl, Uri accessTokenUrl, GetUsernameAsyncFunc getUsernameAsync = null) :
                    base(clientId,clientSecret,scope, authorizeUrl,  redirectUrl,  accessTokenUrl,  getUsernameAsync) 
            { }

        /// <summary>
        /// The request body is written synchronously on the calling thread, and only the response
        /// is awaited. If the request fails, reading task.Result throws, so the returned task
        /// faults instead of giving a dictionary.
        /// </summary>
        public Task<IDictionary<string, string>> GetAccessTokenFromRefreshTokenAsync (IDictionary<string, string> queryValues, string accessTokenUrl)
        {
            var formData = WebUtilities.FormEncode (queryValues);
            var req = WebRequest.Create (accessTokenUrl);
            req.Method = "POST";
            var bytes = Encoding.UTF8.GetBytes (formData);
            req.ContentLength = bytes.Length;
            req.ContentType = "application/x-www-form-urlencoded";
            using (var reqStream = req.GetRequestStream()) {
                reqStream.Write (bytes, 0, bytes.Length);
            }

            return req.GetResponseAsync ().ContinueWith (task => {
                var text = task.Result.GetResponseText ();
                IDictionary<string, string> r;
                // A reply with no brace is decoded as form-encoded text, and anything else as
                // JSON. For example, access_token=abc&expires_in=3600 is decoded as form data.
                if (!text.Contains("{"))
                    r = WebEx.FormDecode(text);
                else
                    r = WebEx.JsonDecode (text);
                // An error key wins even when an access token is also present.
                if (r.ContainsKey ("error")) {
                    throw new AuthException ("Error authenticating: " + r["error"]);
                }
                if (r.ContainsKey ("access_token")) {
                    return r;
                }
                throw new AuthException ("Expected access_token in access token response, but did not receive one.");
            });
        }
    }
}
