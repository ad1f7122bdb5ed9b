using System;

namespace Honeywell.CPOpen.Tool.ICS.Core.Authentication.Interfaces
{
    /// <summary>
    /// Signs the user in and keeps the session's access token.
    /// </summary>
    public interface ILoginManager
    {
        event EventHandler<bool> OnSignInCompleted;
        event EventHandler<bool> OnFirstTimeGoogleSignIn;
        bool IsSessionValid { get; }
        string AccessToken { get; }
        void LoadSigninPage();
        void LoadSigninPage(int CallBackIndex);
        void DeleteAccountStoreData();
    }
}
