/*
 * Implements the framework interface for a web-backed address book. LogOn finds the address book
 * whose PAD file matches the one given, copies its connection details into instance fields, and
 * sets the logged-on state. It gets that state either from a test logon through WebServiceHelper
 * or from per-PAD-file caches held in static sorted lists that every instance shares. Contacts
 * builds a contact manager from those fields only while logged on, and LogOff clears them.
 * WebSecurity passes encryption and decryption to a cryptography object and reports fixed
 * permissions.
 */
namespace RallaRix
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Act.Framework.Interop;
    using Act.Outlook.Service.Interfaces;
    using Act.Outlook.Service.Web;
    using Act.Outlook.Service.Shared;

    /// <summary>
    /// This object will be called by the FW to get other FW managers
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("C0993452-3B17-48be-938D-142142A66E31")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class WebFramework : MarshalByRefObject, IActFramework
    {
        /// <summary>
        /// Set only by LogOn and LogOff. It gates creation of the contact manager in Contacts and
        /// is what IsLoggedOn reports.
        /// </summary>
        bool loggedOn = false;

        /// <summary>
        /// Built lazily by Contacts. LogOn and LogOff reset it to null so the next access rebuilds
        /// it from the current connection fields.
        /// </summary>
        DRADEVANOutlookContactManager contactManager;
        /// <summary>
        /// These are filled from the matched address book. If no address book matches, they keep
        /// whatever they held before: null on a new instance, empty after LogOff, or the values
        /// from an earlier LogOn.
        /// </summary>
        string url;
        string database;
        string host;
        string username, password;
        string virtualName;
        bool defaultDatabase;

        /// <summary>
        /// These static caches are keyed by PAD file path and shared by all instances. They hold
        /// the last credentials, connection details and logon result for each key, so a repeated
        /// LogOn with identical values can reuse the result instead of testing the logon again.
        /// </summary>
        static SortedList<string, string> userNames;
        static SortedList<string, string> passwords;
        static SortedList<string, string> hosts;
        static SortedList<string, string> databases;
        static SortedList<string, string> urls;
        static SortedList<string, string> virtuals;
        static SortedList<string, bool> logonSuccess;

        /// <summary>
        /// Each static list is created only while still null, so later instances share the entries
        /// that earlier ones stored.
        /// </summary>
        public WebFramework()
        {
            if (userNames == null)
                userNames = new SortedList<string, string>();
            if (passwords == null)
                passwords = new SortedList<string, string>();
            if (hosts == null)
                hosts = new SortedList<string, string>();
            if (databases == null)
                databases = new SortedList<string, string>();
            if (urls == null)
                urls = new SortedList<string, string>();
            if (logonSuccess == null)
                logonSuccess = new SortedList<string, bool>();
            if (virtuals == null)
                virtuals = new SortedList<string, string>();
        }
        #region IFramework Members
        /// <summary>
        /// Always ends with loggedOn set and a cache entry written or kept for the PAD file,
        /// including when no address book matches or an exception is caught.
        /// </summary>
        void IActFramework.LogOn(string xmlPADFile, string userName, string password)
        {
            username = userName;
            this.password = password;
            contactManager = null;
            try
            {
                // The service lookup is cast with as, and each address book is later cast to
                // WebDatabaseInfo before its PadFile is read.
                List<IDatabaseInfo> addressbooks = (Services.GetServiceProvider().GetService(typeof(IOutlookAddressBookService)) as IOutlookAddressBookService).AddressBooks;
                WebDatabaseInfo databaseInfo = null;
                WebSecurity security = new WebSecurity();
                if (addressbooks.Count > 0)
                {
                    for (int i = 0; i < addressbooks.Count; i++)
                    {
                        WebDatabaseInfo addressBook = addressbooks[i] as WebDatabaseInfo;
                        // The match uses exact string equality, and the break keeps the first
                        // matching address book.
                        if (addressBook.PadFile.Equals(xmlPADFile))
                        {
                            databaseInfo = addressBook;
                            this.url = databaseInfo.Url;
                            database = databaseInfo.Database;
                            host = databaseInfo.Host;
                            virtualName = databaseInfo.VirtualFolderName;
                            this.defaultDatabase = databaseInfo.DefaultDatabase;
                            break;
                        }
                    }
                }

                // Example: a second LogOn with the same PAD file, user name, password and
                // unchanged address-book details skips the test logon and takes the cached result.
                // Changing only the password forces a new test and overwrites the entry.
                if (userNames.ContainsKey(xmlPADFile))
                {
                    // The string != operator compares values, so any changed credential or
                    // connection detail counts as a difference.
                    if (userNames[xmlPADFile] != username ||
                                      passwords[xmlPADFile] != this.password ||
                                      hosts[xmlPADFile] != host ||
                                      databases[xmlPADFile] != database ||
                                      urls[xmlPADFile] != url ||
                                      virtuals[xmlPADFile] != virtualName)
                    {
                        // When no address book matched there is nothing to test, so the logon
                        // counts as failed, and that result is still cached below.
                        if (databaseInfo != null)
                        {
                            WebServiceHelper helper = new WebServiceHelper();

                            if (helper.TestLogon(databaseInfo))
                            {
                                this.loggedOn = true;
                            }
                            else
                            {
                                this.loggedOn = false;
                            }
                        }
                        else
                            this.loggedOn = false;

                        // All caches are overwritten so the next LogOn for this PAD file compares
                        // against these values.
                        databases[xmlPADFile] = database;
                        hosts[xmlPADFile] = this.host;
                        userNames[xmlPADFile] = this.username;
                        passwords[xmlPADFile] = this.password;
                        urls[xmlPADFile] = this.url;
                        virtuals[xmlPADFile] = this.virtualName;
                        logonSuccess[xmlPADFile] = this.loggedOn;
                    }
                    else
                        this.loggedOn = logonSuccess[xmlPADFile];
                }
                else
                {
                    WebServiceHelper helper = new WebServiceHelper();
                    if (databaseInfo != null)
                    {
                        if (helper.TestLogon(databaseInfo))
                        {
                            this.loggedOn = true;
                        }
                        else
                        {
                            this.loggedOn = false;
                        }
                    }
                    else
                        this.loggedOn = false;

                    // Add fits here because the key is absent from userNames, and the lists are
                    // written together, so they share the same keys. The virtuals list uses the
                    // indexer, which adds or replaces.
                    databases.Add(xmlPADFile, database);
                    hosts.Add(xmlPADFile, this.host);
                    userNames.Add(xmlPADFile, this.username);
                    passwords.Add(xmlPADFile, this.password);
                    urls.Add(xmlPADFile, url);
                    virtuals[xmlPADFile] = this.virtualName;
                    logonSuccess.Add(xmlPADFile, this.loggedOn);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged only when the debug configuration asks for it. Either way
                // they end in a failed logon.
                if (IsDebug)
                {
                    WebServiceHelper.LogException(ex);
                }

                // The failure is recorded in the cache. Checking databases picks between updating
                // an existing entry and adding a new one.
                this.loggedOn = false;
                if (databases.ContainsKey(xmlPADFile))
                {
                    databases[xmlPADFile] = database;
                    hosts[xmlPADFile] = this.host;
                    userNames[xmlPADFile] = this.username;
                    passwords[xmlPADFile] = this.password;
                    urls[xmlPADFile] = url;
                    virtuals[xmlPADFile] = virtualName;
                    logonSuccess[xmlPADFile] = false;
                }
                else
                {
                    databases.Add(xmlPADFile, database);
                    hosts.Add(xmlPADFile, this.host);
                    userNames.Add(xmlPADFile, this.username);
                    passwords.Add(xmlPADFile, this.password);
                    urls.Add(xmlPADFile, url);
                    virtuals[xmlPADFile] = this.virtualName;
                    logonSuccess.Add(xmlPADFile, false);
                }
            }
        }

        /// <summary>
        /// Any exception from the service lookup is swallowed. The result is false when the service
        /// is absent or does not implement IConfigDebug.
        /// </summary>
        bool IsDebug
        {
            get
            {
                IConfigDebug iConfigDebug = null;
                try
                {
                    iConfigDebug = Services.GetServiceProvider().GetService(typeof(IConfigurationService)) as IConfigDebug;
                }
                catch { }

                return iConfigDebug != null && iConfigDebug.IsDebug;
            }
        }

        void IActFramework.Cleanup()
        {            
        }

        void IActFramework.DisplayHelp(long hWnd, uint mapID)
        {            
        }

        /// <summary>
        /// Always reports that the product tier is not workgroup.
        /// </summary>
        bool IActFramework.IsProductTierWorkgroup()
        {
            return false;
        }

        /// <summary>
        /// Of the manager properties, only Contacts returns a value. Reading Activities, Groups,
        /// Companies, Histories, Preferences or SpellChecker throws NotImplementedException.
        /// </summary>
        IActActivityManager IActFramework.Activities
        {
            get { throw new System.NotImplementedException(); }
        }

        IActContactManager IActFramework.Contacts
        {
            get
            {
                // The contact manager is created only after a successful logon, and it is null
                // otherwise. Once created, it is reused until LogOn or LogOff clears it.
                if (loggedOn && contactManager == null)
                {
                    // The manager receives the connection fields as they stand at first access
                    // after a successful logon.
                    contactManager = new DRADEVANOutlookContactManager(this.url, this.database, this.host, this.username, this.password, this.defaultDatabase, this.virtualName);
                }
                    
                
                return contactManager;
            }
        }

        IActGroupManager IActFramework.Groups
        {
            get { throw new System.NotImplementedException(); }
        }

        IActCompanyManager IActFramework.Companies
        {
            get { throw new System.NotImplementedException(); }
        }

        IActHistoryManager IActFramework.Histories
        {
            get { throw new System.NotImplementedException(); }
        }

        IActPreferenceManager IActFramework.Preferences
        {
            get { throw new System.NotImplementedException(); }
        }

        ISpellChecker IActFramework.SpellChecker
        {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Always false, and the setter discards the value it is given.
        /// </summary>
        bool IActFramework.WriteOutPrefs
        {
            get
            {
                return false;
            }
            set
            {
                
            }
        }

        /// <summary>
        /// Each of these string properties returns an empty string.
        /// </summary>
        string IActFramework.CurrentDatabase
        {
            get
            {
                return string.Empty;
            }
        }

        string IActFramework.CurrentAppDomain
        {
            get
            {
                return string.Empty;
            }
        }

        string IActFramework.CurrentAppDomainBaseDirectory
        {
            get
            {
                return string.Empty;
            }
        }

        string IActFramework.CurrentAppDomainConfigurationFile
        {
            get
            {
                return string.Empty;
            }
        }

        string IActFramework.LastError
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Reflects the most recent LogOn or LogOff on this instance.
        /// </summary>
        bool IActFramework.IsLoggedOn
        {
            get
            {
                return this.loggedOn;
            }
        }

        /// <summary>
        /// Each read creates a new WebSecurity, and each one runs its own debug-session
        /// initialization.
        /// </summary>
        ISecurity IActFramework.Security
        {
            get
            {
                return new WebSecurity();
            }
        }

        /// <summary>
        /// Only instance state is cleared. The static caches keep their entries, so a later LogOn
        /// with the same values reuses the cached result.
        /// </summary>
        void IActFramework.LogOff()
        {
            this.url = string.Empty;
            this.database = string.Empty;
            this.host = string.Empty;
            this.username = string.Empty;
            this.password = string.Empty;
            this.virtualName = string.Empty;
            this.defaultDatabase = false;
            this.contactManager = null;
            this.loggedOn = false;
        }

        void IActFramework.PrepareForWarmStart()
        {
            throw  new System.NotImplementedException();
        }

        #endregion
    }

    /// <summary>
    /// Implements the security interface by passing cryptography to an Act security object and
    /// returning fixed permission answers.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("E6844020-1BAA-441d-B1D5-DF7AB894CDD9")]
    [System.Runtime.InteropServices.ComVisible(true)]
    class WebSecurity : MarshalByRefObject, ISecurity
    {
        /// <summary>
        /// Assigned through the out parameter of InitDebugSession in the constructor, and used by
        /// every encrypt and decrypt member.
        /// </summary>
        Act.Security.Cryptography.Security security;

        public WebSecurity()
        {
            Act.Security.Cryptography.DebugHelper.InitDebugSession(out this.security);
        }
        #region ISecurity Members

        /// <summary>
        /// The interface call goes through EncryptToString and returns the string form of the
        /// encrypted value.
        /// </summary>
        string ISecurity.Encrypt(string string2Encrypt)
        {
            return this.EncryptToString(string2Encrypt);
        }

        private string EncryptToString(string string2Encrypt)
        {
            return this.security.EncryptToString(string2Encrypt);
        }

        /// <summary>
        /// A byte-array overload that passes useTextConverter through unchanged.
        /// </summary>
        private byte[] Encrypt(string string2Encrypt, bool useTextConverter)
        {
            return this.security.Encrypt(string2Encrypt, useTextConverter);
        }

        /// <summary>
        /// The input string is handed unchanged to the security object's string Decrypt.
        /// </summary>
        string ISecurity.Decrypt(string hexString2Decrypt)
        {
            return this.security.Decrypt(hexString2Decrypt);
        }

        /// <summary>
        /// A byte-array overload that always passes false as the second argument.
        /// </summary>
        private string Decrypt(byte[] byteArray2Decrypt)
        {
            return this.security.Decrypt(byteArray2Decrypt, false);
        }

        /// <summary>
        /// Among these fixed permissions, only creating and editing contacts returns true. Export,
        /// groups, companies, activities and word processing all return false.
        /// </summary>
        bool ISecurity.CanCurrentUserExportData()
        {
            return false;
        }

        bool ISecurity.CanCurrentUserCreateEditContacts()
        {
            return true;
        }

        bool ISecurity.CanCurrentUserCreateEditGroups()
        {
            return false;
        }

        bool ISecurity.CanCurrentUserCreateEditCompanies()
        {
            return false;
        }

        bool ISecurity.CanCurrentUserCreateEditActivities()
        {
            return false;
        }

        bool ISecurity.IsWordProcessingAllowed()
        {
            return false;
        }

        #endregion
    }
}
