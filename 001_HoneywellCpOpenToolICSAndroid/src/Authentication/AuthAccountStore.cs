/*
 * Keeps one account per service in the Xamarin.Auth account store, behind one shared instance. The
 * first call to GetAccountStoreInstance creates that instance with the context it is given; later
 * calls return the same instance and ignore their context. Every read, save and delete uses the
 * static service id as it stands at the time of the call. So setting ServiceId after the instance
 * exists changes which service later calls address.
 */
using Android.Content;
using System.Linq;
using Xamarin.Auth;

namespace Honeywell.CpOpen.Tool.ICS.Android.Authentication
{
    public class AuthAccountStore
    {
        #region Static Private values
        protected static string _serviceId;
        #endregion

        #region Static instances
        protected static AuthAccountStore _authStore;
        #endregion

        #region private instances
        private Context _context;

        #endregion

        #region Returns Instance
        public static AuthAccountStore GetAccountStoreInstance(Context context)
        {
            if (_authStore == null)
            {
                _authStore = new AuthAccountStore(context, ServiceId);
                return _authStore;
            }
            else
                return _authStore;
        }

        #endregion

        public static string ServiceId
        {
            get
            {
                return _serviceId;
            }

            set
            {
                _serviceId = value;
            }
        }

        #region Constructor
        /// <summary>
        /// Writes the argument back into the same static field that ServiceId reads and writes.
        /// </summary>
        AuthAccountStore(Context context, string ServiceId)
        {
            _context = context;
            _serviceId = ServiceId;
        }

        #endregion

        /// <summary>
        /// A null account is ignored. Because every account for the service is deleted before the
        /// save, the store holds only the account just saved for this service.
        /// </summary>
        public void CreateAndUpdateAccountData(Account accountReceived)
        {
            if (accountReceived != null)
            {
                //delete the earlier account data
                DeleteAccountStoreData();
                //save the current account data
                AccountStore.Create(_context).Save(accountReceived, _serviceId);
            }
        }

        public void DeleteAccountStoreData()
        {
            var accountStore = AccountStore.Create(_context);
            var accounts = accountStore.FindAccountsForService(_serviceId);
            foreach (var account in accounts)
                accountStore.Delete(account, _serviceId);
        }


        public Account GetAccountData()
        {
            return AccountStore.Create(_context).FindAccountsForService(_serviceId).FirstOrDefault();
        }
    }
}
