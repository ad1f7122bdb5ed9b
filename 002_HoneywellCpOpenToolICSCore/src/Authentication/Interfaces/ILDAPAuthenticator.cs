using System.Collections.Generic;
using System.Threading.Tasks;

namespace Honeywell.CPOpen.Tool.ICS.Core.Authentication.Interfaces
{
    /// <summary>
    /// Exchanges a refresh token for a new access token.
    /// </summary>
    public interface ILDAPAuthenticator
    {
        Task<IDictionary<string, string>> GetAccessTokenFromRefreshTokenAsync(IDictionary<string, string> queryValues, string accessTokenUrl);
    }
}
