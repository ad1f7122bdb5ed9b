// Stands in for the single sign-on server (OAuth 2 authorization-code flow): the authorization
// page, the token endpoint (code and refresh grants) and userinfo.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Servers
{
    /// <summary>
    /// The signed-in user as typed on the authorization page.
    /// </summary>
    public class SignInUser
    {
        public string Email;
        public string GivenName;
        public string FamilyName;
    }

    /// <summary>
    /// Codes and tokens the sign-in stand-in issued. The cloud service accepts exactly the
    /// access tokens found here and not yet expired.
    /// </summary>
    public class TokenStore
    {
        private class Grant
        {
            public SignInUser User;
            public string ClientId;
            public DateTime Expires;
        }

        private readonly ConcurrentDictionary<string, Grant> _codes = new ConcurrentDictionary<string, Grant>();
        private readonly ConcurrentDictionary<string, Grant> _accessTokens = new ConcurrentDictionary<string, Grant>();
        private readonly ConcurrentDictionary<string, Grant> _refreshTokens = new ConcurrentDictionary<string, Grant>();
        private readonly int _expiresIn;

        public TokenStore(int expiresIn)
        {
            _expiresIn = expiresIn;
        }

        public string IssueCode(SignInUser user, string clientId)
        {
            var code = NewToken();
            _codes[code] = new Grant { User = user, ClientId = clientId, Expires = DateTime.UtcNow.AddMinutes(10) };
            return code;
        }

        /// <summary>
        /// Trades a code (once) for tokens; null when the code is unknown, used or expired, or was
        /// issued to another client.
        /// </summary>
        public object RedeemCode(string code, string clientId)
        {
            if (code == null || !_codes.TryRemove(code, out var grant) || grant.Expires < DateTime.UtcNow || grant.ClientId != clientId)
            {
                return null;
            }
            return IssueTokens(grant.User, clientId);
        }

        /// <summary>
        /// Trades a refresh token (once) for new tokens; null when it is unknown or was issued to
        /// another client.
        /// </summary>
        public object Refresh(string refreshToken, string clientId)
        {
            if (refreshToken == null || !_refreshTokens.TryRemove(refreshToken, out var grant) || grant.ClientId != clientId)
            {
                return null;
            }
            return IssueTokens(grant.User, clientId);
        }

        /// <summary>
        /// The user an access token was issued to, or null when it is unknown or expired.
        /// </summary>
        public SignInUser UserOf(string accessToken)
        {
            return accessToken != null && _accessTokens.TryGetValue(accessToken, out var grant) && grant.Expires > DateTime.UtcNow
                ? grant.User
                : null;
        }

        private object IssueTokens(SignInUser user, string clientId)
        {
            var accessToken = NewToken();
            var refreshToken = NewToken();
            _accessTokens[accessToken] = new Grant { User = user, ClientId = clientId, Expires = DateTime.UtcNow.AddSeconds(_expiresIn) };
            _refreshTokens[refreshToken] = new Grant { User = user, ClientId = clientId };
            return new
            {
                access_token = accessToken,
                refresh_token = refreshToken,
                token_type = "Bearer",
                expires_in = _expiresIn
            };
        }

        private static string NewToken()
        {
            return Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }

    public static class SignInService
    {
        public static void Map(IEndpointRouteBuilder routes, TokenStore tokens)
        {
            // Without an e-mail the page asks for one; submitting the form comes back here with
            // it, and the browser is sent to redirect_uri with a code and the unchanged state.
            routes.MapGet("/as/authorization.oauth2", (HttpRequest request) =>
            {
                var query = request.Query;
                string email = query["email"];
                if (string.IsNullOrWhiteSpace(email))
                {
                    return Results.Content(LoginPage(query), "text/html");
                }

                var user = new SignInUser
                {
                    Email = email.Trim(),
                    GivenName = string.IsNullOrWhiteSpace(query["given_name"]) ? email.Trim().Split('@')[0] : query["given_name"].ToString().Trim(),
                    FamilyName = query["family_name"].ToString().Trim()
                };
                var code = tokens.IssueCode(user, query["client_id"]);
                var redirectUri = query["redirect_uri"].ToString();
                var separator = redirectUri.Contains('?') ? "&" : "?";
                return Results.Redirect(redirectUri + separator + "code=" + Uri.EscapeDataString(code)
                                        + "&state=" + Uri.EscapeDataString(query["state"].ToString()));
            });

            routes.MapPost("/as/token.oauth2", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                string clientId = form["client_id"];
                object answer;
                switch (form["grant_type"].ToString())
                {
                    case "authorization_code":
                        answer = tokens.RedeemCode(form["code"], clientId);
                        break;
                    case "refresh_token":
                        answer = tokens.Refresh(form["refresh_token"], clientId);
                        break;
                    default:
                        return CloudService.Json(new { error = "unsupported_grant_type" }, StatusCodes.Status400BadRequest);
                }
                return answer == null
                    ? CloudService.Json(new { error = "invalid_grant" }, StatusCodes.Status400BadRequest)
                    : CloudService.Json(answer, StatusCodes.Status200OK);
            });

            // The token comes as the access_token query value.
            routes.MapGet("/idp/userinfo.openid", (HttpRequest request) =>
            {
                var user = tokens.UserOf(request.Query["access_token"]);
                if (user == null)
                {
                    return CloudService.Json(new { error = "invalid_token" }, StatusCodes.Status401Unauthorized);
                }
                return CloudService.Json(new
                {
                    sub = user.Email,
                    email = user.Email,
                    given_name = user.GivenName,
                    family_name = user.FamilyName
                }, StatusCodes.Status200OK);
            });
        }

        /// <summary>
        /// A form that sends the e-mail and names back to the authorization address together with
        /// the original query values.
        /// </summary>
        private static string LoginPage(IQueryCollection query)
        {
            var hidden = "";
            foreach (var pair in query)
            {
                hidden += "<input type=\"hidden\" name=\"" + WebUtility.HtmlEncode(pair.Key) + "\" value=\"" + WebUtility.HtmlEncode(pair.Value.ToString()) + "\"/>";
            }
            return "<html><body><form method=\"get\" action=\"/as/authorization.oauth2\">" + hidden
                   + "<p>E-mail <input type=\"email\" name=\"email\"/></p>"
                   + "<p>First name <input type=\"text\" name=\"given_name\"/></p>"
                   + "<p>Last name <input type=\"text\" name=\"family_name\"/></p>"
                   + "<p><input type=\"submit\" value=\"Sign in\"/></p></form></body></html>";
        }
    }
}
