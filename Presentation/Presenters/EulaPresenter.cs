/*
 * Stores the user's answer as a boolean preference under one key.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters
{
    /// <summary>
    /// Keeps the user's answer to the licence agreement in the user preferences.
    /// </summary>
    public class EulaPresenter : IEulaPresenter
    {
        private const string EulaAcceptedKey = "IsEulaAccepted";

        private readonly IUserPreferences _userPreferences;

        public EulaPresenter(IUserPreferences userPreferences)
        {
            _userPreferences = userPreferences;
        }

        public bool IsEulaAccepted()
        {
            // A key with no stored value counts as not accepted. The existence check runs first,
            // so GetValue is never asked for a missing key.
            return _userPreferences.DoesValueExist(EulaAcceptedKey) && _userPreferences.GetValue<bool>(EulaAcceptedKey);
        }

        public void AcceptEula()
        {
            _userPreferences.SetValue(EulaAcceptedKey, true);
        }

        public void RejectEula()
        {
            // A rejection stores false, which IsEulaAccepted reads the same way as no answer at
            // all.
            _userPreferences.SetValue(EulaAcceptedKey, false);
        }
    }
}
