/*
 * Serves Act contact records fetched from a web service through the IActContactManager interface,
 * as a forward-only cursor over an array of OutlookContact. GetAllEmails or QueryContaining fills
 * the array from a WebDatabaseInfo built from the connection fields set in the constructor. First,
 * Next and Position then move the index and currentObject, which all the contact getters read. A
 * second cursor, emailFieldIndex, walks the current contact's EmailAddressList. Errors are kept in
 * lastError, and the message boxes in GetAllEmails show them to the user, rather than passing them
 * to the caller.
 */
using System;
using System.Runtime.InteropServices;

using Act.Outlook.Service.Web;
using Act.Framework.Interop;
using OutlookHistoryService = Act.Outlook.Service.Web.OutlookHistoryService;

namespace RallaRix
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("191EC04E-93E9-4b5d-AB53-AECA42DC77A9")]
    public class DRADEVANOutlookContactManager : System.MarshalByRefObject, IActContactManager
    {
        #region Class Members

        /// <summary>
        /// Contacts from the last fetch or query; null until one of them succeeds.
        /// </summary>
        OutlookHistoryService.OutlookContact[] list;
        /// <summary>
        /// Cursor into list; index equal to list.Length means past the end.
        /// </summary>
        int index;
        /// <summary>
        /// Message of the last caught failure; it is not cleared when a later call succeeds.
        /// </summary>
        string lastError;
        /// <summary>
        /// Contact at index, read by every contact getter; null means there is no current record
        /// and the getters return empty strings.
        /// </summary>
        OutlookHistoryService.OutlookContact currentObject;

        /// <summary>
        /// Data Members.
        /// </summary>
        string url, database, host, username, password, virtualName;
        bool defaultDatabase;
        
        #endregion Class Members

        #region Constructors

        /// <summary>
        /// Only the result of WebSecurity.Encrypt is kept, and that form is what goes into every
        /// WebDatabaseInfo sent to the service.
        /// </summary>
        public DRADEVANOutlookContactManager(string siteUrl, string dbName, string dbHost, string user, string pass, bool defaultDatabase, string virtualName)
        {
            ISecurity security = new WebSecurity();

            this.url = siteUrl;
            this.database = dbName;
            this.host = dbHost;
            this.username = user;
            this.password = security.Encrypt(pass);
            this.virtualName = virtualName;
            this.defaultDatabase = defaultDatabase;
        }

        #endregion Constructors

        #region IActContactManager Methods

        /// <summary>
        /// Loads the full address book and puts the cursor on its first entry. If the call throws,
        /// list, index and currentObject keep their previous values.
        /// </summary>
        void IActContactManager.GetAllEmails()
        {
            try
            {
                WebServiceHelper serviceHelper = new WebServiceHelper();

                list = serviceHelper.GetAddressBookContacts(new WebDatabaseInfo(this.host, this.database, this.username, this.password, this.defaultDatabase, this.url, this.virtualName));

                // Resets the cursor before the empty check, so an empty result leaves
                // currentObject null and IsEOF true.
                index = 0;
                currentObject = null;
                if (list.Length == 0)
                    return;

                currentObject = list[index];
            }
            catch (System.Net.WebException)
            {
                // Network failures and InvalidOperationException both report the same
                // unreachable-service message as a warning.
                lastError = Resources.Strings.WebServiceCanNotBeReachedError;

                System.Windows.Forms.MessageBox.Show(Resources.Strings.WebServiceCanNotBeReachedError, Resources.Strings.ACTShortName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            catch (System.InvalidOperationException)
            {
                lastError = Resources.Strings.WebServiceCanNotBeReachedError;

                System.Windows.Forms.MessageBox.Show(Resources.Strings.WebServiceCanNotBeReachedError, Resources.Strings.ACTShortName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            catch (System.Exception exception)
            {
                // An exact logon-failure message is turned into user text by the shared error
                // message table.
                if (exception.Message.Equals("Act.Framework.InvalidLogonException"))
                {
                    lastError = WebErrorMessageHandlerService.ErrorMessages.GetMessage(exception.Message);
                }
                else if (exception.Message.ToLower().Contains("<html>") && exception.Message.ToLower().Contains("</html>"))
                {
                    lastError = Resources.Strings.WebServiceCanNotBeReachedError;
                }
                else
                {
                    lastError = exception.Message;
                }

                System.Windows.Forms.MessageBox.Show(lastError, Resources.Strings.ACTShortName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Replaces list with the contacts that match target, but leaves index and currentObject
        /// alone, so callers must call First before reading records. Exceptions are not caught here
        /// and reach the caller.
        /// </summary>
        void IActContactManager.QueryContaining(string target)
        {
            WebServiceHelper serviceHelper = new WebServiceHelper();
            
            list = serviceHelper.QueryContaining(new WebDatabaseInfo(this.host, this.database, this.username, this.password, this.defaultDatabase, this.url, this.virtualName), target);
        }

        string IActContactManager.Name
        {
            // Each getter in this group returns an empty string when there is no current contact,
            // and records any exception in lastError instead of throwing. The setters throw
            // NotSupportedException.
            get { try { return currentObject == null ? string.Empty : currentObject.Name; } catch (System.Exception exception) { lastError = exception.Message; } return string.Empty; }
            set { throw new NotSupportedException(); }
        }

        string IActContactManager.BusinessEmail
        {
            get{ try { return currentObject == null ? string.Empty : currentObject.EmailAddress; } catch (System.Exception exception) { lastError = exception.Message; } return string.Empty; }
            set { throw new NotSupportedException(); }
        }

        string IActContactManager.CompanyName
        {
            get{ try { return currentObject == null ? string.Empty : currentObject.Company; } catch (System.Exception exception) { lastError = exception.Message; } return string.Empty; }
            set { throw new NotSupportedException(); }
        }

        string IActContactManager.FirstName
        {
            get{ try { return currentObject == null ? string.Empty : currentObject.FirstName; } catch (System.Exception exception) { lastError = exception.Message; } return string.Empty; }
            set { throw new NotSupportedException(); }
        }

        string IActContactManager.LastName
        {
            get{ try { return currentObject == null ? string.Empty : currentObject.LastName; } catch (System.Exception exception) { lastError = exception.Message; } return string.Empty; }
            set { throw new NotSupportedException(); }
        }

        int IActContactManager.Index
        {
            // Reports 0 before any fetch, so it matches Count.
            get { return list == null ? 0 : index; }
        }

        string IActContactManager.ID
        {
            get{ try {  return currentObject == null ? string.Empty : currentObject.ID.ToString(); } catch (System.Exception exception) { lastError = exception.Message; } return string.Empty; }
        }

        int IActContactManager.Count
        {
            get { return list == null ? 0 : list.Length; }
        }

        bool IActContactManager.IsEOF
        {
            // True before any fetch, for an empty result, and once Next has moved past the last
            // contact.
            get { return list == null || index >= list.Length || list.Length == 0; }
        }

        string IActContactManager.LastError
        {
            get { return lastError; }
        }

        /// <summary>
        /// When list is null or empty only index is reset, and currentObject keeps whatever it held
        /// before.
        /// </summary>
        void IActContactManager.First()
        {
            index = 0;
            
            if(list != null && list.Length != 0)
                currentObject = list[index];
        }

        /// <summary>
        /// Moves forward one contact and returns whether one was there. With three contacts at
        /// index 2, the increment makes index 3, so it returns false and IsEOF becomes true.
        /// </summary>
        bool IActContactManager.Next()
        {
            try 
            {
                // The pre-increment happens even when it fails, so index stays at list.Length
                // after the end. If list is null the exception is caught, recorded in lastError,
                // and false is returned.
                if (++index< list.Length)
                    currentObject = list[index];
                else
                    return false;

                return true;
            }
            catch (System.Exception exception)
            {
                lastError = exception.Message;
            }

            return false;
        }

        #endregion IActContactManager Methods

		#region EmailList Code

		/// <summary>
		/// Cursor into currentObject.EmailAddressList. Every member of this region reads
		/// currentObject, so a contact must be current when they are called.
		/// </summary>
		int emailFieldIndex;

		/// <summary>
		/// Resets to the first address; call this before reading CurrentEmail for a new contact.
		/// </summary>
		public void FirstEmail()
		{
			emailFieldIndex = 0;
		}

		/// <summary>
		/// Advances and returns whether the new position still holds an address. With two
		/// addresses, the first call moves to 1 and returns true, and the second moves to 2 and
		/// returns false.
		/// </summary>
		public bool NextEmail()
		{
			emailFieldIndex++;

			if (emailFieldIndex < currentObject.EmailAddressList.Length)
				return true;

			return false;
		}

		public bool IsEmailEOF
		{
			get
			{
				if (emailFieldIndex < 0 || emailFieldIndex >= currentObject.EmailAddressList.Length)
					return true;

				return false;
			}
		}

		public string CurrentEmail
		{
			get
			{
				// Returns an empty string for a position out of range and for a null or empty
				// entry, so callers never get null.
				string value = null;

				if (emailFieldIndex >= 0 && emailFieldIndex < currentObject.EmailAddressList.Length)
					value = currentObject.EmailAddressList[emailFieldIndex];

				return string.IsNullOrEmpty(value) ? string.Empty : value;
			}
		}

		#endregion

		#region Unimplemented/Requiring Clarification

		bool IActContactManager.GoTo(string ID)
        {
            throw new NotSupportedException();
        }

        void IActContactManager.Parse(string contactName)
        {
            throw new NotSupportedException();
        }

        void IActContactManager.GetMyRecord()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Ignores the sort order and direction and loads every contact through GetAllEmails.
        /// </summary>
        void IActContactManager.GetAllContacts(ContactSortOrder sortOrder, bool ascending)
        {
            ((IActContactManager)this).GetAllEmails();
        }

        bool IActContactManager.LookupLastNames(ContactLookupType lookupType, string target)
        {
            throw new NotSupportedException();
        }

        bool IActContactManager.LookupFirstNames(ContactLookupType lookupType, string target)
        {
            throw new NotSupportedException();
        }

        bool IActContactManager.LookupCompanyNames(ContactLookupType lookupType, string target)
        {
            throw new NotSupportedException();
        }

        bool IActContactManager.LookupEmailAddresses(ContactLookupType lookupType, string target)
        {
            throw new NotSupportedException();
        }

        void IActContactManager.GetContactsInGroup(string groupID, ContactSortOrder sortOrder, bool ascending)
        {
            throw new NotSupportedException();
        }

        void IActContactManager.GetContactsInCompany(string companyID, ContactSortOrder sortOrder, bool ascending)
        {
            throw new NotSupportedException();
        }

        void IActContactManager.GetCurrentLookupContacts(ContactSortOrder sortOrder, bool ascending)
        {
            throw new NotSupportedException();
        }

        string IActContactManager.GetContactAttachment(string[] contactIDs, AttachmentFormat format, bool includeNotesHistory, bool includeActivities, bool includeSales)
        {
            throw new NotSupportedException();
        }

        void IActContactManager.CreateNewContact(string fullName, string businessEmail, long hWnd)
        {
            throw new NotSupportedException();
        }

        void IActContactManager.CreateNewContact(string namePrefix, string firstName, string middleName, string lastName, string nameSuffix)
        {
            throw new NotSupportedException();
        }

        void IActContactManager.SetLastEmailDate(string[] contactIDs, DateTime sentTime)
        {
            throw new NotSupportedException();
        }

        string IActContactManager.ParsedFirstName
        {
            // The parsed name getters read the current contact directly, with no null check or
            // catch, so they need a current record.
            get { return currentObject.FirstName; }
        }

        string IActContactManager.ParsedMiddleName
        {
            get { return ""; }
        }

        string IActContactManager.ParsedLastName
        {
            get { return currentObject.LastName; }
        }

        string IActContactManager.ParsedFirstNamePrefix
        {
            get { return ""; }
        }

        string IActContactManager.ParsedLastNamePrefix
        {
            get { return ""; }
        }

        string IActContactManager.ParsedLastNameSuffix
        {
            get { return ""; }
        }

        string IActContactManager.MiddleName
        {
            get{ return ""; }
            set { throw new NotSupportedException(); }
        }

        string IActContactManager.NamePrefix
        {
            get{ return ""; }
            set { throw new NotSupportedException(); }
        }

        string IActContactManager.NameSuffix
        {
            get{ return ""; }
            set { throw new NotSupportedException(); }
        }

        #endregion Unimplemented/Requiring Clarification

        /// <summary>
        /// Public counterpart of Index. The setter ignores values at or above Count, and needs list
        /// to be loaded.
        /// </summary>
        public int Position
        {
            get { return list == null ? 0 : index; }
            set 
            { 
                if(value < list.Length)
                {
                    index = value;
                    currentObject = list[index];
                }
            }
        }
    }
}
