/*
 * Reads address-book entries stored as numbered subkeys under one current-user registry key and
 * turns them into database info objects. LoadControl fills a selection control with each valid
 * entry found in subkeys 1 to 3, then preselects the entry that ConfiguredDatabase resolves.
 * ConfiguredDatabase first tries the subkey named by the parent key's default value. If that
 * yields no pad file, it scans subkeys 1 to 3 and returns the first valid entry, or throws when
 * none is valid. ConfiguredUserCredentials joins that entry's user name and password, and
 * CheckConfiguredDatabaseInfoAgainstAddressbook matches an entry against the address books held by
 * a service.
 */
using Act.Outlook.Service.Interfaces;
using Act.Outlook.Service.Shared;
using Act.Outlook.Service.Web;
using Microsoft.Win32;
using System.Collections;
using System.Collections.Generic;

namespace RallaRix
{
    public class DatabaseControlHelper
    {
        #region constructors

        public DatabaseControlHelper() { }

        #endregion

        #region public methods

        public static void LoadControl(SelectActDatabaseControl controlToLoad)
        {
            // ConfiguredDatabase is evaluated as the argument before LoadDatabases runs, so any
            // exception it throws propagates before the control is changed.
            LoadDatabases(ConfiguredDatabase, controlToLoad);
        }

        #endregion
        #region protected fields
        protected RegistryKey rootKey = Registry.CurrentUser;
        #endregion

        #region private methods

        /// <summary>
        /// Each entry is constructed twice: once to test IsValid and again to be added to the list.
        /// </summary>
        private static void LoadDatabases(IDatabaseInfo configuredDB, SelectActDatabaseControl controlToLoad)
        {
            List<IDatabaseInfo> items = new List<IDatabaseInfo>();

            using (RegistryKey parentKey = Registry.CurrentUser.OpenSubKey(@"Software\Act\DRADEVANOutlookAddressBooks"))
            {
                int selectedAddressBook = 0;
                // The parent key's unnamed default value holds the number of the selected entry,
                // and 0 is returned when it is absent; the int cast needs a DWORD value, because a
                // string value throws InvalidCastException.
                object selectedValue = parentKey.GetValue(string.Empty, 0);
                if (selectedValue != null && selectedValue.ToString() != string.Empty)
                    selectedAddressBook = (int)selectedValue;

                // Only subkeys named "1", "2" and "3" are read, so a subkey "4" is never listed.
                for (int i = 1; i < 4; i++)
                {
                    RegistryKey subKey = parentKey.OpenSubKey(i.ToString());
                    if (subKey == null) continue;
                    string padfile = (string)subKey.GetValue("padfile");
                    string user = (string)subKey.GetValue("user");
                    string password = (string)subKey.GetValue("password");
                    string host = (string)subKey.GetValue("host");
                    string database = (string)subKey.GetValue("database");
                    string url = (string)subKey.GetValue("Url");
                    string virtualName = (string)subKey.GetValue("virtualName");
                    subKey.Close();

                    // Entries with a missing or empty pad file or user name are skipped before validation.
                    if (string.IsNullOrEmpty(padfile) || string.IsNullOrEmpty(user)) continue;
                    // The entry is marked selected when its subkey number equals the default
                    // value; for example, a default of 2 marks the entry from subkey "2".
                    if (new WebABDatabaseItem(padfile, user, password, i == selectedAddressBook, i, host,
                    database, url, virtualName).IsValid)
                        items.Add(new WebABDatabaseItem(padfile, user, password, i == selectedAddressBook, i, host,
                        database, url, virtualName));
                }
            }

            // Items is assigned before SelectedItem, so the selection is applied to the new list;
            // the selected object may be null when ConfiguredDatabase returns null.
            controlToLoad.Items = items;

            controlToLoad.SelectedItem = configuredDB;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Combines the configured user id and password
        /// </summary>
        public static string ConfiguredUserCredentials
        {
            get
            {
                // Stays empty when no database is configured; otherwise the result is
                // "user:password", for example "ann:secret".
                string credentials = string.Empty;
                IDatabaseInfo config = ConfiguredDatabase;
                if (config != null) credentials = config.UserName + ":" + config.Password;

                return credentials;
            }
        }

        /// <summary>
        /// Fetches database info from the registry
        /// </summary>
        public static IDatabaseInfo ConfiguredDatabase
        {
            get
            {
                RegistryKey key = Registry.CurrentUser;
                string padfile = null;
                string user = null;
                string password = null;
                int rowNum = 0;
                string host = null;
                string virtualName = null;
                string database = null;
                string url = null;
                bool isSelected = false;
                using (RegistryKey parentKey = key.OpenSubKey(@"Software\Act\DRADEVANOutlookAddressBooks"))
                {
                    // Only this first lookup throws a dedicated exception when the parent key does
                    // not exist.
                    if (parentKey == null) throw new ConfigurationServiceNoAddressBooksException();
                    object selectedAddressBook = parentKey.GetValue(string.Empty, 0);
                    // A default value of 0 means no explicit selection, so the code goes straight
                    // to the numbered scan below.
                    if (selectedAddressBook != null && selectedAddressBook.ToString() != string.Empty &&
                        (int)selectedAddressBook != 0)
                    {
                        RegistryKey subKey = parentKey.OpenSubKey(selectedAddressBook.ToString());

                        if (subKey != null)
                        {
                            padfile = (string)subKey.GetValue("padfile");
                            user = (string)subKey.GetValue("user");
                            password = (string)subKey.GetValue("password");
                            host = (string)subKey.GetValue("host");
                            database = (string)subKey.GetValue("database");
                            url = (string)subKey.GetValue("Url");
                            virtualName = (string)subKey.GetValue("virtualName");
                            isSelected = true;
                            // The subkey number is kept so that the item records which entry it
                            // came from.
                            rowNum = (int)selectedAddressBook;
                            subKey.Close();
                        }
                    }
                }

                // The fallback scan runs when there is no selected entry, when the selected subkey
                // is missing, or when its pad file is empty.
                if (padfile == null || padfile == string.Empty)
                {
                    int selectedAddressBook = 0;
                    using (RegistryKey parentKey = key.OpenSubKey(@"Software\Act\DRADEVANOutlookAddressBooks"))
                    {
                        object selectedValue = parentKey.GetValue(string.Empty, 0);
                        if (selectedValue != null && selectedValue.ToString() != string.Empty) selectedAddressBook = (int)selectedValue;

                        for (int i = 1; i < 4; i++)
                        {
                            RegistryKey subKey = parentKey.OpenSubKey(i.ToString());
                            if (subKey == null) continue;
                            padfile = (string)subKey.GetValue("padfile");
                            user = (string)subKey.GetValue("user");
                            password = (string)subKey.GetValue("password");
                            host = (string)subKey.GetValue("host");
                            database = (string)subKey.GetValue("database");
                            url = (string)subKey.GetValue("Url");
                            virtualName = (string)subKey.GetValue("virtualName");
                            // Only the subkey whose number equals the default value is flagged as
                            // selected; with a default of 0, no scanned entry is flagged.
                            isSelected = i == selectedAddressBook;
                            subKey.Close();
                            WebABDatabaseItem item = new WebABDatabaseItem(padfile, user, password, isSelected, i, host,
                                database, url, virtualName);
                            // The first valid entry wins; if subkey 1 is invalid and subkey 2 is
                            // valid, the entry from 2 is returned and subkey 3 is never read.
                            if (item.IsValid) return item;
                        }
                    }

                    // Reached only when none of the three subkeys produced a valid item.
                    throw new ConfigurationServiceNoAddressBooksException();
                }

                WebABDatabaseItem configItem = new WebABDatabaseItem(padfile, user, password, isSelected, rowNum, host,
                    database, url, virtualName);

                // A selected entry that has a pad file but fails IsValid yields null, and the
                // fallback scan is not tried.
                return configItem.IsValid
                    ? configItem
                    : null;
            }
        }

        private static IDatabaseInfo CheckConfiguredDatabaseInfoAgainstAddressbook(
            IDatabaseInfo configuredDatabase)
        {
            // The address book service is resolved from the shared service provider, and its
            // AddressBooks list is what the configured entry is compared against.
            IOutlookAddressBookService addressBookService = (IOutlookAddressBookService)Services.GetServiceProvider()
                .GetService(typeof(IOutlookAddressBookService));
            List<IDatabaseInfo> bookList = addressBookService.AddressBooks;
            int bookCount = bookList.Count;
            // With no address books available, null is returned instead of FirstAddressBook.
            if (bookCount == 0)
                return null;

            IEnumerator enumerator = bookList.GetEnumerator();
            // The first pass looks for an exact match using the configured object's Equals and
            // returns the configured object itself.
            while (enumerator.MoveNext())
                if (configuredDatabase.Equals(enumerator.Current))
                    return configuredDatabase;

            enumerator.Reset();
            // The second pass compares database and host without regard to case and user name with
            // case, and returns the service's own object.
            while (enumerator.MoveNext())
            {
                IDatabaseInfo addressbook = (IDatabaseInfo)enumerator.Current;
                if (addressbook.Database.ToLower().Equals(configuredDatabase.Database.ToLower()) &&
                    addressbook.Host.ToLower().Equals(configuredDatabase.Host.ToLower()) &&
                    addressbook.UserName.Equals(configuredDatabase.UserName))
                    return addressbook;
            }

            // When nothing matches, the service's first address book is used.
            return addressBookService.FirstAddressBook;
        }

        #endregion
    }
}
