// Stand-in for the accounts of Xamarin.Auth, which no registry serves: an account (user name and
// token properties) and the app's account store, kept in a file in the app's files folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Xamarin.Utilities;

namespace Xamarin.Auth
{
    public class Account
    {
        private const string UsernameKey = "__username__";

        public Account(string username, IDictionary<string, string> properties)
        {
            Username = username;
            Properties = new Dictionary<string, string>(properties);
        }

        public string Username { get; set; }

        public Dictionary<string, string> Properties { get; }

        internal string Serialize()
        {
            var values = new Dictionary<string, string> { { UsernameKey, Username ?? "" } };
            foreach (var property in Properties)
            {
                values[property.Key] = property.Value;
            }
            return WebUtilities.FormEncode(values);
        }

        internal static Account Deserialize(string serialized)
        {
            var values = WebEx.FormDecode(serialized);
            var username = values[UsernameKey];
            values.Remove(UsernameKey);
            return new Account(username, values);
        }
    }

    /// <summary>
    /// The accounts saved per service, one line "service TAB account" each in files/accounts. An
    /// account is known by its service and user name, so saving it again replaces it.
    /// </summary>
    public class AccountStore
    {
        private static readonly object FileLock = new object();
        private readonly string _path;

        private AccountStore(Context context)
        {
            _path = Path.Combine(context.FilesDir.AbsolutePath, "accounts");
        }

        public static AccountStore Create(Context context)
        {
            return new AccountStore(context);
        }

        public void Save(Account account, string serviceId)
        {
            lock (FileLock)
            {
                var entries = ReadEntries().Where(e => !SameEntry(e, account, serviceId)).ToList();
                entries.Add(new KeyValuePair<string, Account>(serviceId ?? "", account));
                WriteEntries(entries);
            }
        }

        public void Delete(Account account, string serviceId)
        {
            lock (FileLock)
            {
                WriteEntries(ReadEntries().Where(e => !SameEntry(e, account, serviceId)));
            }
        }

        public IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            lock (FileLock)
            {
                return ReadEntries().Where(e => e.Key == (serviceId ?? "")).Select(e => e.Value).ToList();
            }
        }

        private List<KeyValuePair<string, Account>> ReadEntries()
        {
            if (!File.Exists(_path))
            {
                return new List<KeyValuePair<string, Account>>();
            }
            return File.ReadAllLines(_path).Where(line => line.Length > 0).Select(line =>
            {
                var tab = line.IndexOf('\t');
                return new KeyValuePair<string, Account>(Uri.UnescapeDataString(line.Substring(0, tab)), Account.Deserialize(line.Substring(tab + 1)));
            }).ToList();
        }

        private void WriteEntries(IEnumerable<KeyValuePair<string, Account>> entries)
        {
            File.WriteAllLines(_path, entries.Select(e => Uri.EscapeDataString(e.Key) + "\t" + e.Value.Serialize()));
        }

        private static bool SameEntry(KeyValuePair<string, Account> entry, Account account, string serviceId)
        {
            return entry.Key == (serviceId ?? "") && (entry.Value.Username ?? "") == (account.Username ?? "");
        }
    }
}
