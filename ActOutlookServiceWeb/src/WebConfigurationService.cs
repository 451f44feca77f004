/*
 * Reads and writes the web connection settings for the history service under a registry subkey of
 * the base class's root key. The settings are host, database, user, password, service URL and
 * virtual folder name, each stored as a string value. Reading Database builds a WebDatabaseInfo
 * from the stored values and reconciles it with the address books from IOutlookAddressBookService;
 * when no host is stored, the first address book is used. Except when the stored settings already
 * equal an address book, the result is written back through the setter, which raises
 * OnDefaultDatabaseChanged. InstallPath and IsDebug each read a single value from the same key.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.Win32;

using Act.Outlook.Service.Shared;
using Act.Outlook.Service.Interfaces;

namespace Act.Outlook.Service.Web
{
    /// <summary>
    /// Configuration service class for Without web service usage.
    /// </summary>
    public class WebConfigurationService : ConfigurationService, IWebConfigurationService
    {
        private const string REGISTRY_KEY = @"Software\Act\OutlookHistoryService\Web";
        /// <summary>
        /// Contains the value of the database url key in registry (read-only)
        /// </summary>
        protected const string DATABASE_URL_VALUE_KEY = "Url";
        /// <summary>
        /// Contains the value of the database virtual name key in registry (read-only)
        /// </summary>
        protected const string DATABASE_VIRTUAL_VALUE_KEY = "virtualName";

        private const string IS_DEBUG_VALUE_KEY = "Debug";
        private const bool IS_DEBUG_DEFAULT_VALUE = false;

        private const string INSTALL_PATH_VALUE_KEY = "InstallPath";
        /// <summary>
        /// <see cref="ConfigurationService.ConfigurationService"/>
        /// </summary>
        public WebConfigurationService(IServiceProvider services)
            : base(services)
        {
        }

        /// <summary>
        /// Gives the base class the subkey that every getter and the setter open beneath rootKey.
        /// </summary>
        protected override string RegistryKey
        {
            get { return REGISTRY_KEY; }
        }

        /// <summary>
        /// Gets or sets the target Agent database connection configuration.
        /// </summary>
        public override IDatabaseInfo Database
        {
            get
            {
                // Fetched by its concrete type, and used only when stored settings exist.
                WebDatabaseInfoService dataSource = (WebDatabaseInfoService)serviceProvider.GetService(typeof(WebDatabaseInfoService));
                string host, databaseName, user, password, url, virtualName;
                using (RegistryKey key = ConfigurationService.OpenCreateKey(rootKey, RegistryKey))
                {
                    host = (string)key.GetValue("dbHost");
                    databaseName = (string)key.GetValue("dbName");
                    user = (string)key.GetValue("user");
                    password = (string)key.GetValue("password");
                    url = (string)key.GetValue(DATABASE_URL_VALUE_KEY);
                    virtualName = (string)key.GetValue(DATABASE_VIRTUAL_VALUE_KEY);
                }
                // A null host means the value was never written. Clearing through the setter
                // stores empty strings, so after a clear the host is not null and the else branch
                // does address book matching instead.
                if (host == null)
                {
                    IDatabaseInfo db = ((IOutlookAddressBookService)serviceProvider.GetService(typeof(IOutlookAddressBookService))).FirstAddressBook;

                    if (db != null)
                    {
                        // Saves the first address book so that later reads find stored values;
                        // this also raises OnDefaultDatabaseChanged through the setter.
                        this.Database = db;
                        return db;
                    }
                    else
                    {
                        throw new ConfigurationServiceNoAddressBooksException("No address books are configured");
                    }

                }
                else
                {
                    // The rebuilt record always has defaultDatabase false; the matching step may
                    // return an address book entry that carries its own flag.
                    IDatabaseInfo database = dataSource.CreateIDatabaseInfo(host, databaseName, user, password, false, url, virtualName);
                    // Returns the configured record, a matching address book or the first address
                    // book; the result is null when no address books are configured.
                    database = this.CheckConfiguredDatabaseInfoAgainstAddressbook(database);
                    if (database == null)
                        throw new ConfigurationServiceNoAddressBooksException("No address books are configured");
                    return database;
                }
            }
            set
            {
                // The key is opened with the extra true argument; a null key is reported as
                // ConfigurationServiceException naming rootKey and the subkey.
                using (RegistryKey key = ConfigurationService.OpenCreateKey(rootKey, RegistryKey, true))
                {
                    if (key != null)
                    {
                        // A null value blanks every setting instead of deleting it.
                        if (value == null)
                        {
                            string empty = string.Empty;
                            key.SetValue("dbHost", empty);
                            key.SetValue("dbName", empty);
                            key.SetValue("user", empty);
                            key.SetValue("password", empty);
                            key.SetValue(DATABASE_URL_VALUE_KEY, empty);
                            key.SetValue(DATABASE_VIRTUAL_VALUE_KEY, empty);
                        }
                        else
                        {
                            string strValue = (value.Host != null) ? value.Host : string.Empty;
                            key.SetValue("dbHost", strValue);
                            strValue = (value.Database != null) ? value.Database : string.Empty;
                            key.SetValue("dbName", strValue);
                            strValue = (value.UserName != null) ? value.UserName : string.Empty;
                            key.SetValue("user", strValue);
                            strValue = (value.Password != null) ? value.Password : string.Empty;
                            key.SetValue("password", strValue);
                            // The value has to be a WebDatabaseInfo or a subclass such as
                            // WebABDatabaseItem. Any other IDatabaseInfo throws
                            // InvalidCastException, but only after host, database, user and
                            // password are already written.
                            strValue = ((WebDatabaseInfo)value).Url;
                            if (strValue == null)
                                strValue = string.Empty;
                            key.SetValue(DATABASE_URL_VALUE_KEY, strValue);
                            strValue = ((WebDatabaseInfo)value).VirtualFolderName;
                            if (strValue == null)
                                strValue = string.Empty;
                            key.SetValue(DATABASE_VIRTUAL_VALUE_KEY, strValue);
                        }
                    }
                    else
                        throw new ConfigurationServiceException(string.Format(Localization.GetText("NullRegistryKeyExceptionMessage"), rootKey, RegistryKey));
                }
                // Raised on both the clear path and the store path, after the key has been closed.
                OnDefaultDatabaseChanged();
            }
        }

        /// <devdoc>
        /// this istoo convoluted, need comparisonfor all items, but that presents problems
        /// if a user was allowed to edit user/pass for a configured dbinfo.  Anyways, whoever
        /// uses this new later, this can be a little tighter.
        /// </devdoc>
        private IDatabaseInfo CheckConfiguredDatabaseInfoAgainstAddressbook(IDatabaseInfo configuredDatabaseIn)
        {
            // Reconciles the stored settings with the address book list in two passes and falls
            // back to the first address book when neither pass finds a match.
            IOutlookAddressBookService abService = (IOutlookAddressBookService)serviceProvider.GetService(typeof(IOutlookAddressBookService));
            List<IDatabaseInfo> addressbooks = abService.AddressBooks;
            WebDatabaseInfo configuredDatabase = (WebDatabaseInfo)configuredDatabaseIn;
            int count = addressbooks.Count;
            // An empty list returns null, which the Database getter turns into
            // ConfigurationServiceNoAddressBooksException.
            if (count == 0)
                return null;

            WebDatabaseInfo di;

            System.Collections.IEnumerator enumerator = addressbooks.GetEnumerator();

            // The first pass uses WebDatabaseInfo.Equals, which compares every field: password
            // exactly and the other fields ignoring case. An exact hit returns the configured
            // object and does not rewrite the registry.
            while (enumerator.MoveNext())
            {
                if (configuredDatabase.Equals(enumerator.Current))
                    return configuredDatabase;
            }

            // Resets the same enumerator so the looser second pass runs over the list again from
            // the start.
            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                di = (WebDatabaseInfo)enumerator.Current;
                string DIhost = di.Host == null ? string.Empty : di.Host.ToLower();
                string DIdb = di.Database == null ? string.Empty : di.Database.ToLower();
                // Here user and password compare with case, while host, database and URL compare
                // without case; virtual folder is not compared at all.
                string DIuser = di.UserName == null ? string.Empty : di.UserName;
                string DIpass = di.Password == null ? string.Empty : di.Password;
                string DIurl = di.Url == null ? string.Empty : di.Url.ToLower();

                string cdbHost = configuredDatabase.Host == null ? string.Empty : configuredDatabase.Host.ToLower();
                string cdbName = configuredDatabase.Database == null ? string.Empty : configuredDatabase.Database.ToLower();
                string cdbUser = configuredDatabase.UserName == null ? string.Empty : configuredDatabase.UserName;
                string cdbPass = configuredDatabase.Password == null ? string.Empty : configuredDatabase.Password;
                string cdbUrl = configuredDatabase.Url == null ? string.Empty : configuredDatabase.Url.ToLower();

                // precedence #1- host, db, user, url
                if (DIhost.Equals(cdbHost) && DIdb.Equals(cdbName) && DIuser.Equals(cdbUser) && DIurl.Equals(cdbUrl))
                {
                    // Rule #1 ignores the password, so a stored password that differs from the
                    // address book's is replaced by the address book's one when this entry is
                    // written back.
                    this.Database = di;
                    return di;
                }

                // precedence #2- get new URL from an create datasource list
                if (DIhost.Equals(cdbHost) && DIdb.Equals(cdbName) && DIuser.Equals(cdbUser) && DIpass.Equals(cdbPass) && cdbUrl.Equals(string.Empty) && !DIurl.Equals(string.Empty))                    
                {
                    // For example, stored host "srv", database "crm" and the same user and
                    // password but an empty URL match an address book whose URL is "srv/web", and
                    // that entry is then saved.
                    this.Database = di;
                    return di;
                }
            }

            // It doesn't matter, it was probably that the user really didn't configure a datasource yet, or the person
            // messed with the Registry and doesn't deserve application.
            this.Database = abService.FirstAddressBook;
            // No rule matched, so the first address book is stored and returned.
            return abService.FirstAddressBook;
        }

        /// <summary>
        /// Gets install path from the registry key.
        /// </summary>
        public string InstallPath
        {
            get
            {
                string path = null;
                using (RegistryKey key = ConfigurationService.OpenCreateKey(rootKey, RegistryKey))
                {
                    if (key != null)
                    {
                        try
                        {
                            // "as string" gives null when the value is absent or is not a string.
                            path = key.GetValue(INSTALL_PATH_VALUE_KEY) as string;
                        }
                        catch (Exception ex)
                        {
                            string logError = ex.Message;
                            // IsDebug opens the key again; in debug mode the whole exception text
                            // is logged instead of just the message.
                            if (IsDebug)
                            {
                                logError = ex.ToString();
                            }
                            ConfigurationService.LogMessage(new LogInfo(logError, typeof(WebConfigurationService).ToString(), EventLogEntryType.Error));
                        }
                    }
                }
                return path;
            }
        }

        /// <summary>
        /// Gets if IsDebug is set to true or false.
        /// </summary>
        public bool IsDebug
        {
            get
            {
                bool isDebug = false;
                using (RegistryKey key = ConfigurationService.OpenCreateKey(rootKey, RegistryKey))
                {
                    if (key != null)
                    {
                        try
                        {
                            // A missing value gives false. A DWORD 1 gives true, but a string such
                            // as "1" makes Convert.ToBoolean throw, and the catch leaves the
                            // result false.
                            isDebug = Convert.ToBoolean(key.GetValue(IS_DEBUG_VALUE_KEY, IS_DEBUG_DEFAULT_VALUE));
                        }
                        catch (Exception) { }
                    }
                }
                return isDebug;
            }
        }
    }
}
