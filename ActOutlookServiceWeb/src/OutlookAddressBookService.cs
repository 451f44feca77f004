/*
 * Reads the web address books from the current user's registry on every access. AddressBooks
 * rebuilds the list from subkeys "1" to "3", and FirstAddressBook builds the list again to pick
 * one. Nothing is cached or held open, so Dispose has nothing to release.
 */
using System.Collections.Generic;
using Microsoft.Win32;

using Act.Outlook.Service.Interfaces;

namespace Act.Outlook.Service.Web
{
    /// <summary>
    /// The web address books configured for the user: entries "1" to "3" under
    /// HKCU\Software\Act\DRADEVANOutlookAddressBooks, whose default value is the selected entry.
    /// </summary>
    public class OutlookAddressBookService : IOutlookAddressBookService
    {
        private const string ADDRESS_BOOKS_KEY = @"Software\Act\DRADEVANOutlookAddressBooks";

        public List<IDatabaseInfo> AddressBooks
        {
            get
            {
                List<IDatabaseInfo> items = new List<IDatabaseInfo>();
                using (RegistryKey parentKey = Registry.CurrentUser.OpenSubKey(ADDRESS_BOOKS_KEY))
                {
                    // When the key does not exist yet, no books are configured and the result is
                    // an empty list, not null.
                    if (parentKey == null)
                        return items;
                    // When the default value is absent, 0 is used; 0 matches none of 1 to 3, so no
                    // book comes back marked as default.
                    object selected = parentKey.GetValue(string.Empty, 0);
                    for (int i = 1; i < 4; i++)
                    {
                        using (RegistryKey subKey = parentKey.OpenSubKey(i.ToString()))
                        {
                            if (subKey == null) continue;
                            string padfile = (string)subKey.GetValue("padfile") ?? string.Empty;
                            string user = (string)subKey.GetValue("user") ?? string.Empty;
                            // Entries that lack a PAD file or a user name are skipped, as are
                            // items that report themselves invalid.
                            if (padfile.Length == 0 || user.Length == 0) continue;
                            // The selection test compares strings, so a DWord 2 and a string "2"
                            // both select entry 2.
                            WebABDatabaseItem item = new WebABDatabaseItem(padfile, user, (string)subKey.GetValue("password"),
                                i.ToString() == selected.ToString(), i, (string)subKey.GetValue("host"), (string)subKey.GetValue("database"),
                                (string)subKey.GetValue("Url"), (string)subKey.GetValue("virtualName"));
                            if (item.IsValid)
                                items.Add(item);
                        }
                    }
                }
                return items;
            }
        }

        /// <summary>The selected address book, else the first one; null when there is none.</summary>
        public IDatabaseInfo FirstAddressBook
        {
            get
            {
                List<IDatabaseInfo> books = AddressBooks;
                // Example: with entries 1 and 3 configured and entry 3 marked default, entry 3 is
                // returned; with neither marked, entry 1 is returned.
                return books.Find(b => b.DefaultDatabase) ?? (books.Count > 0 ? books[0] : null);
            }
        }

        public void Dispose()
        {
        }
    }
}
