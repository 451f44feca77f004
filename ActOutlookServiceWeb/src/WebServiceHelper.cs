using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Act.Outlook.Service.Interfaces;
using Act.Outlook.Service.Shared;
using Act.Outlook.Service.Web.OutlookHistoryService;
using Act.Security.Cryptography;

namespace Act.Outlook.Service.Web
{
    /// <summary>
    /// Help class for calling web service.
    /// </summary>
    public class WebServiceHelper
    {
        IServiceProvider services;
        DRADEVANHistoryService webService;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebServiceHelper"/> class with the process's services.
        /// </summary>
        public WebServiceHelper()
            : this(Services.GetServiceProvider())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebServiceHelper"/> class.
        /// </summary>
        /// <param name="services">Services object.</param>
        internal WebServiceHelper(IServiceProvider services)
        {
            if (services == null)
            {
                throw new ArgumentNullException("services");
            }
            this.services = services;
        }

        /// <summary>
        /// Gets an encrypted string of the web database information.
        /// </summary>
        /// <param name="databaseInfo">Web database information.</param>
        /// <returns>Encrypted string.</returns>
        public string GetDBInfoStringEncrypted(IDatabaseInfo databaseInfo)
        {
            string dbInfo = "{0}|{1}|{2}|{3}|{4}";
            dbInfo = string.Format(dbInfo,
                databaseInfo.Host,
                databaseInfo.Database,
                databaseInfo.UserName,
                databaseInfo.Password,
                databaseInfo.DefaultDatabase.ToString());
            Act.Security.Cryptography.Security security;
            DebugHelper.InitDebugSession(out security);
            return security.EncryptToString(dbInfo);
        }

        /// <summary>
        /// Tests if the logon to the web database is successful.
        /// </summary>
        /// <param name="databaseInfo">Web database information.</param>
        /// <returns>True or false.</returns>
        public bool TestLogon(WebDatabaseInfo databaseInfo)
        {
            DRADEVANHistoryService service = GetWebService(databaseInfo);

            string error = null;
            bool success = service.TestLogOn(ref error, GetDBInfoStringEncrypted(databaseInfo));

            if (error != null && error.Length > 0 && error != strings.BrowseUserLogon)
                throw new ApplicationException(error);
            
            return success;
        }

        private DRADEVANHistoryService GetWebService(WebDatabaseInfo databaseInfo)
        {
            return GetWebService(databaseInfo.Url);
        }
        private DRADEVANHistoryService GetWebService(string url)
        {
            if (webService == null)
                webService = new DRADEVANHistoryService();
            SetUrl(webService, url);
            return webService;
        }

        private void SetUrl(DRADEVANHistoryService service, string url)
        {
            if (url.EndsWith("/"))
                url = url.Substring(0, url.Length - 1);
            if (!url.StartsWith("http"))
                url = "http://" + url;
            service.Url = url + "/DRADEVANOutlookSrvc/DRADEVANHistoryService.asmx";
        }

        /// <summary>
        /// Calls the web service
        /// </summary>
        /// <param name="request">CreateContactRequest object.</param>
        /// <param name="info">Web database information.</param>
        /// <param name="useDupeCheckPref">use dupe check pref</param>
        /// <returns></returns>
        public Guid CreateContact(ref CreateContactRequest request, IDatabaseInfo info, bool useDupeCheckPref)
        {
            Guid agentId = Guid.Empty;

            try
            {
                WebDatabaseInfo databaseInfo = GetWebDBInfo(info);

                agentId = CreateContact(ref request, databaseInfo, useDupeCheckPref);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }

            return agentId;
        }

        /// <summary>
        /// Calls the web service.
        /// </summary>
        /// <param name="request">CreateContactRequest object.</param>
        /// <param name="databaseInfo">Web database information.</param>
        /// <param name="useDupeCheckPref"></param>
        /// <returns>Agent ID.</returns>
        public Guid CreateContact(ref CreateContactRequest request, WebDatabaseInfo databaseInfo, bool useDupeCheckPref)
        {
            Guid agentId = Guid.Empty;

            try
            {
                string encDBString = GetDBInfoStringEncrypted(databaseInfo);

                DRADEVANHistoryService service = GetWebService(databaseInfo);
                service.Timeout = -1;
                agentId = service.CreateContact(ref request, encDBString);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return agentId;
        }

        public static void LogException(Exception exception)
        {
            new WebServiceHelper().LogException(exception, true);
        }

        /// <summary>
        /// Logs exception.
        /// </summary>
        /// <param name="exception">Exception.</param>
        private void LogException(Exception exception, bool showMessageBox)
        {
            ILoggingService logService = services.GetService(typeof(ILoggingService)) as ILoggingService;
            if (logService != null)
            {
                IConfigDebug config = null;
                try
                { config = services.GetService(typeof(IConfigurationService)) as IConfigDebug; }
                catch { }

                string message = exception.Message;
                if (config != null && config.IsDebug)
                {
                    message = exception.ToString();
                }
                else
                {
                    if (message.ToLower().Contains("<html>") && message.ToLower().Contains("</html>"))
                        message = strings.WebServiceCanNotBeReachedError;
                }
                if (showMessageBox)
                    MessageBox.Show(message, strings.ACTShortName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                try
                {
                    logService.LogMessage(new LogInfo(message, exception.Source, System.Diagnostics.EventLogEntryType.Error));
                }
                catch { }
            }
        }

        /// <summary>
        /// Gets the contacts of the address book from the web service.
        /// </summary>
        public OutlookContact[] GetAddressBookContacts(WebDatabaseInfo databaseInfo)
        {
            return GetWebService(databaseInfo).GetAddressBookContacts(GetDBInfoStringEncrypted(databaseInfo));
        }

        /// <summary>
        /// Gets the contacts of the address book that contain the target text.
        /// </summary>
        public OutlookContact[] QueryContaining(WebDatabaseInfo databaseInfo, string target)
        {
            return GetWebService(databaseInfo).QueryContaining(GetDBInfoStringEncrypted(databaseInfo), target);
        }

        /// <summary>
        /// Gets web database information from database info parameter.
        /// </summary>
        /// <param name="databaseInfo">Database information.</param>
        /// <returns>Web database information.</returns>
        public WebDatabaseInfo GetWebDBInfo(IDatabaseInfo databaseInfo)
        {
            List<IDatabaseInfo> addressBooks = ((IOutlookAddressBookService)services.GetService(typeof(IOutlookAddressBookService))).AddressBooks;
            WebDatabaseInfo info = null;
            if (addressBooks.Count > 0)
            {
                for (int i = 0; i < addressBooks.Count; ++i)
                {
                    WebDatabaseInfo item = (WebDatabaseInfo)addressBooks[i];
                    if (item.Database.Equals(databaseInfo.Database))
                    {
                        info = item;
                        break;
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// Gets contacts of the parent window.
        /// </summary>
        /// <param name="parent">Parent window.</param>
        /// <param name="databaseInfo">Web database information.</param>
        /// <param name="selectedContacts">Selected contacts.</param>
        /// <param name="createNewContact">Create a new contact or not.</param>
        /// <param name="item">Web A/B database item.</param>
        /// <param name="makePrivate"></param>
        public OutlookContact[] GetContacts(IWin32Window parent, WebDatabaseInfo databaseInfo, OutlookContact[] selectedContacts, bool createNewContact, ref WebABDatabaseItem item, ref bool makePrivate)
        {
            try
            {
                DRADEVANHistoryService service = GetWebService(databaseInfo);
                SelectContactsDialog dlg = new SelectContactsDialog(services, service, databaseInfo, selectedContacts, createNewContact);
                if (dlg.ShowDialog(parent) == DialogResult.OK)
                {
                    item = dlg.SelectedDatabaseItem;
                    makePrivate = dlg.PrivateHistory;
                    return dlg.AttachContacts;
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            return null;
        }
    }
}
