/*
 * Tracks Outlook's explorer and inspector windows and records sent and received mail as history in
 * the primary Act database. Mail events first pass a duplicate check (MailItemIsCached, a
 * MemoryCache keyed by EntryID), then a preference check. Each message is then snapshotted into a
 * MailItemData, which saves a temporary .msg copy and flattens recipients through the Deconstruct
 * helpers. Sent mail is recorded synchronously on the event thread, received mail on a thread-pool
 * task, and the snapshot is disposed afterwards to delete its temp file. Static state
 * (m_Application, m_Session, the window lists, the inbox folder-tree IDs) must be populated before
 * these handlers run, and OutlookApplication_Quit releases it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using ActOutlookAddIn.Dialogs;
using ActOutlookAddIn.Services;
using Act.WebAPI;
using Act.WebAPI.Driver;
using Act.WebAPI.Contracts;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ActOutlookAddIn
{
    public partial class OutlookApplication
    {
        /// <summary>
        /// Class name passed to BeginMethod and EndMethod so log entries can be grouped by type.
        /// </summary>
        private const string TypeName = nameof(OutlookApplication);
        /// <summary>
        /// Resolved once, when the type is first initialized, so the ServiceContainer must already
        /// hold an ILogSupport before any member of this class is touched.
        /// </summary>
        private static readonly ILogSupport _log = ServiceContainer.Current.Get<ILogSupport>();

        #region Properties
        public Outlook.Application Application => m_Application;
        public Outlook.NameSpace Session => m_Session;
        /// <summary>
        /// Reads the static m_Application, so it throws a NullReferenceException if used before
        /// that field is assigned.
        /// </summary>
        public static Outlook.Explorer ActiveExplorer => m_Application.ActiveExplorer();

        /// <summary>
        /// Sliding expiration removes a cached entry ID one minute after it was last accessed. A
        /// message reported by both the new-mail and item-add events within that window is
        /// therefore recorded only once.
        /// </summary>
        private static readonly CacheItemPolicy EmailEntryIdCacheEvictionPolicy =
			new CacheItemPolicy
			{
				SlidingExpiration = TimeSpan.FromMinutes(1.0)
			};
        /// <summary>
        /// Keys are mail EntryIDs and values are weak Outlook object references. Only whether a key
        /// exists matters, because MailItemIsCached only tests the AddOrGetExisting result against
        /// null.
        /// </summary>
        private static readonly MemoryCache EmailEntryIdCache = new MemoryCache("HandledMailItemEntryIds");

        internal static Outlook.Application m_Application;
        internal static Outlook.NameSpace m_Session;
        internal static Outlook.Explorers m_Explorers;
        /// <summary>
        /// Wrappers for open explorer windows. OutlookApplication_NewExplorer adds them,
        /// OutlookApplication_ExplorerClose removes them, and FindOutlookExplorer looks them up by
        /// reference.
        /// </summary>
        internal static List<OutlookExplorer> m_ExplorerWindows;
        public static List<OutlookExplorer> ExplorerWindows => m_ExplorerWindows;

        internal static Outlook.Inspectors m_Inspectors;
        /// <summary>
        /// Wrappers for open inspector windows, kept in step with Outlook's inspectors by the
        /// NewInspector and InspectorClose handlers.
        /// </summary>
        internal static List<OutlookInspector> m_InspectorWindows;
		public static List<OutlookInspector> InspectorWindows => m_InspectorWindows;
        /// <summary>
        /// Folder item collections held statically; OutlookApplication_Quit releases them through
        /// _ReleaseComObject.
        /// </summary>
        internal static Outlook.Items m_InboxFolderItems;
        internal static Outlook.Items m_SentFolderItems;
        private Outlook.Items m_CalendarItems;
        internal static string m_OutboxFolderId;
        /// <summary>
        /// Entry IDs of the inbox and its mail subfolders. The MailItemData constructor checks a
        /// message's parent folder against this list to choose Inbox or Sent, so the list must be
        /// filled before any MailItemData is built.
        /// </summary>
        internal static List<string> m_InboxFolderTreeIds;
        internal static List<string> m_SentFolderTreeIds;
        /// <summary>
        /// Cached email field names filled by EmailFields. An empty list counts as not cached.
        /// </summary>
        private List<string> _fields;
        /// <summary>
        /// Compared with an appointment organizer's address in AddInsertedAppointmentToActivity.
        /// </summary>
        private readonly string _activeEmail;
        #endregion Properties

        /// <summary>
        /// Retrieve the email fields used in the attach dialog.
        /// </summary>
        /// <returns>A list of the email fields.</returns>
        public async Task<List<string>> EmailFields()
        {
            // Returns the cached names when the list is non-empty. Otherwise it refreshes the
            // server cache, fetches the contact email fields and keeps their names. If the fetch
            // returns no fields, the empty list is stored but the next call queries again.
            _log.BeginMethod(TypeName, nameof(EmailFields));

            if (_fields != null && _fields.Count > 0)
            {
                return _fields;
            }

            var primaryService = ServiceContainer.Current.Get<IActDatabaseService>().PrimaryDatabase;

            try
            {
                // A failed refresh is only logged, and the field lookup below still runs.
                await primaryService.RefreshServerCache().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _log.LogError(e, nameof(EmailFields));
            }
            // ConfigureAwait(false) lets the rest of the method resume on a thread-pool thread
            // instead of the caller's context.
            var fields = await primaryService.Contacts.GetContactEmailFields(primaryService.CancellationToken).ConfigureAwait(false);
			_fields = fields.Select(f => f.name).ToList();

			_log.EndMethod(TypeName, nameof(EmailFields));
			return _fields;
		}

		/// <summary>
		/// Runs when Outlook quits. It scans for deleted appointments while the Application object
		/// is still alive, then clears both wrapper lists. The finally block releases the held COM
		/// references even if the scan throws.
		/// </summary>
		private void OutlookApplication_Quit()
		{
			try
			{
				_log.LogDebug(">>OutlookApplication_Quit");
				var appointmentWatcher = ServiceContainer.Current.Get<IAppointmentWatcher>();
				// We need to scan for deletes on quit.
				appointmentWatcher?.ScanForDeletes(Application);
				m_InspectorWindows.Clear();
				m_ExplorerWindows.Clear();
				_log.LogDebug("<<OutlookApplication_Quit");
			}
			catch (Exception ex)
			{
				_log.LogError(ex, "OutlookApplication_Quit");
			}
			finally
			{

				// Releases the folder item collections, the inspector and explorer collections and
				// the application object. The forced collection and wait for pending finalizers
				// then finalize any runtime callable wrappers that are still unreleased before
				// Outlook shuts down.
				_ReleaseComObject(m_SentFolderItems);
				_ReleaseComObject(m_InboxFolderItems);
				_ReleaseComObject(m_Inspectors);
				_ReleaseComObject(m_Explorers);
				_ReleaseComObject(m_Application);
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
		}

        /// <summary>
        /// Invalidates the ribbon so its controls query their state again. It wraps the new
        /// explorer only if it is not already tracked, so a repeated event for the same explorer
        /// adds no second wrapper. Subscribing to the wrapper's Close lets the window be removed
        /// from m_ExplorerWindows later.
        /// </summary>
        private void OutlookApplication_NewExplorer(Outlook.Explorer explorer)
        {
            OutlookExplorer myExplorer = null;
            try
            {
                _log.LogDebug(">>OutlookApplication_NewExplorer");
                Globals.Ribbons.ActRibbon?.RibbonUI?.Invalidate();
                if ((myExplorer = FindOutlookExplorer(explorer)) == null)
                {
                    myExplorer = new OutlookExplorer(explorer);
                    _log.LogDebug($"OutlookApplication_NewExplorer: {myExplorer.Explorer.GetHashCode()}");
                    m_ExplorerWindows.Add(myExplorer);
                    myExplorer.Close += OutlookApplication_ExplorerClose;
                }
                _log.LogDebug("<<OutlookApplication_NewExplorer");
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "OutlookApplication_NewExplorer");
            }
            finally
            {
                myExplorer = null;
            }
        }

        /// <summary>
        /// The sender is the OutlookExplorer that raised Close. Any other sender type makes the
        /// cast throw, and the exception is caught and logged.
        /// </summary>
        private void OutlookApplication_ExplorerClose(object sender, EventArgs e)
        {
            OutlookExplorer myExplorer = null;
            try
            {
                _log.LogDebug(">>OutlookApplication_ExplorerClose");
                myExplorer = (OutlookExplorer)sender;
                _log.LogDebug($"OutlookApplication_ExplorerClose({myExplorer.Explorer.GetHashCode()})");
                // Unsubscribes before removing the wrapper, so the discarded wrapper keeps no
                // delegate pointing back at this instance.
                myExplorer.Close -= OutlookApplication_ExplorerClose;
                m_ExplorerWindows.Remove(myExplorer);
                _log.LogDebug($"<<OutlookApplication_ExplorerClose({myExplorer.Explorer.GetHashCode()})");
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "OutlookApplication_ExplorerClose");
            }
            finally
            {
                myExplorer = null;
            }
        }

        /// <summary>
        /// Mirrors OutlookApplication_NewExplorer for inspector windows. When the inspector is
        /// already tracked, the exit log reports the existing wrapper.
        /// </summary>
        private void OutlookApplication_NewInspector(Outlook.Inspector inspector)
        {
            OutlookInspector myInspector = null;
            try
            {
                _log.LogDebug(">>OutlookApplication_NewInspector");
                Globals.Ribbons.ActRibbon?.RibbonUI?.Invalidate();
                if ((myInspector = FindOutlookInspector(inspector)) == null)
                {
                    myInspector = new OutlookInspector(inspector);
                    _log.LogDebug($"OutlookApplication_NewInspector({myInspector.Inspector.GetHashCode()})");
                    m_InspectorWindows.Add(myInspector);
                    myInspector.Close += OutlookApplication_InspectorClose;
                }
                _log.LogDebug($"<<OutlookApplication_NewInspector({myInspector.Inspector.GetHashCode()})");
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "OutlookApplication_NewInspector");
            }
            finally
            {
                myInspector = null;
            }
        }

        /// <summary>
        /// The sender must be the OutlookInspector whose Close event fired. It is unsubscribed and
        /// dropped from m_InspectorWindows, and a wrong sender type is caught and logged.
        /// </summary>
        private void OutlookApplication_InspectorClose(object sender, EventArgs e)
        {
            OutlookInspector myInspector = null;
            try
            {
                _log.LogDebug(">>OutlookApplication_InspectorClose");
                myInspector = (OutlookInspector)sender;
                _log.LogDebug($"OutlookApplication_InspectorClose({myInspector.Inspector.GetHashCode()})");
                myInspector.Close -= OutlookApplication_InspectorClose;
                m_InspectorWindows.Remove(myInspector);
                _log.LogDebug($"<<OutlookApplication_InspectorClose({myInspector.Inspector.GetHashCode()})");
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "OutlookApplication_InspectorClose");
            }
            finally
            {
                myInspector = null;
            }
        }

        /// <summary>
        /// Event hooking is deferred until MAPI logon completes. A failure in HookEvents is logged
        /// instead of escaping into Outlook.
        /// </summary>
        private void OutlookApplication_MAPILogonComplete()
        {
            try
            {
                _log.LogDebug($">>OutlookApplication_MAPILogonComplete({m_Application.GetHashCode()})");
                HookEvents();
                _log.LogDebug($"<<OutlookApplication_MAPILogonComplete({m_Application.GetHashCode()})");
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "OutlookApplication_MAPILogonComplete");
            }
        }

        /// <summary>
        /// Only logs which Outlook item type was loaded and does nothing else with it. The first
        /// matching type test wins, and items that match none of the tests are logged as unknown.
        /// </summary>
        private void OutlookApplication_ItemLoad(Object item)
        {
            try
            {
                _log.LogDebug($">>OutlookApplication_ItemLoad({m_Application.GetHashCode()})");
                if (item is Outlook.AppointmentItem)
                {
                    _log.LogDebug($"OutlookApplication_ItemLoad: Outlook.AppointmentItem");
                }

                else if (item is Outlook.ContactItem)
                {
                    _log.LogDebug($"OutlookApplication_ItemLoad: Outlook.ContactItem");
                }

                else if (item is Outlook.DistListItem)
                {
                    _log.LogDebug($"OutlookApplication_ItemLoad: Outlook.DistListItem");
                }

                else if (item is Outlook.DocumentItem)
                {
                    _log.LogDebug($"OutlookApplication_ItemLoad: Outlook.DocumentItem");
                }

                else if (item is Outlook.JournalItem)
                {
                    _log.LogDebug($"OutlookApplication_ItemLoad: Outlook.JournalItem");
                }

                else if (item is Outlook.MailItem)
                {
                    _log.LogDebug($"OutlookApplication_ItemLoad: Outlook.MailItem");
                }

                else if (item is Outlook.MeetingItem)
                {
                    _log.LogDebug($"OutlookApplication_ItemLoad: Outlook.MeetingItem");
                }

                else if (item is Outlook.MobileItem)
                {
                    _log.LogDebug($"OutlookApplication_ItemLoad: Outlook.MobileItem");
                }

                else if (item is Outlook.NoteItem)
                {
                    _log.LogDebug($"OutlookApplication_ItemLoad: Outlook.NoteItem");
                }

                else if (item is Outlook.PostItem)
                {
                    _log.LogDebug($"OutlookApplication_ItemLoad: Outlook.PostItem");
                }

                else if (item is Outlook.RemoteItem)
                {
                    _log.LogDebug($"OutlookApplication_ItemLoad: Outlook.RemoteItem");
                }

                else if (item is Outlook.ReportItem)
                {
                    _log.LogDebug($"OutlookApplication_ItemLoad: Outlook.ReportItem");
                }

                else if (item is Outlook.SharingItem)
                {
                    _log.LogDebug($"OutlookApplication_ItemLoad: Outlook.SharingItem");
                }

                else if (item is Outlook.StorageItem)
                {
                    _log.LogDebug($"OutlookApplication_ItemLoad: Outlook.StorageItem");
                }

                else if (item is Outlook.TaskItem)
                {
                    _log.LogDebug($"OutlookApplication_ItemLoad: Outlook.TaskItem");
                }

                else
                {
                    _log.LogDebug($"OutlookApplication_ItemLoad: unknown");
                }
                _log.LogDebug($"<<OutlookApplication_ItemLoad({m_Application.GetHashCode()})");
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "OutlookApplication_ItemLoad");
            }
        }

        /// <summary>
        /// Handles an item added to the sent folder; anything other than a MailItem is ignored.
        /// Unlike the received-mail handlers, it does not consult MailItemIsCached.
        /// </summary>
        private void SentItems_Add(Object item)
        {
            try
            {
                _log.LogDebug($">>OutlookApplication_ItemSend({m_Application.GetHashCode()}, {item.GetHashCode()}");

                if (!(item is Outlook.MailItem mailItem))
                {
                    _log.LogDebug($"OutlookApplication_ItemSend: not Outlook.MailItem");
                    return;
                }

                var databaseService = ServiceContainer.Current.Get<IActDatabaseService>();
                var prefs = databaseService.PrimaryDatabase.Preferences;

                // When recording is off, SetRecordingOptions is still called and the method
                // returns before any snapshot or temp file is created.
                if (prefs.HistoryRecordOption == (int)HistoryEmailRecordingOption.None)
                {
                    prefs.SetRecordingOptions();
                    _log.LogDebug($"OutlookApplication_ItemSend: AASentHistoryType = None");
                    return;
                }

                // Building the snapshot saves a temporary .msg file. Disposing it afterwards
                // deletes that file once AddSentEmailToHistory, including any modal dialog it
                // opens, has returned.
                var mailData = new MailItemData(mailItem);
                _log.LogDebug($"OutlookApplication_ItemSend: {mailData.SentOn} {mailData.Subject}, {mailData.Originator.EmailAddress}");

                AddSentEmailToHistory(mailData);
                ((IDisposable)mailData).Dispose();

                _log.LogDebug($"<<OutlookApplication_ItemSend({m_Application.GetHashCode()}, {item.GetHashCode()}");
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "SentItems_Add");
            }
        }

        /// <summary>
        /// Resolves the new message from its entry ID. Items that are not MailItems make the as
        /// cast yield null and are skipped.
        /// </summary>
        private void OutlookApplication_NewMailEx(string entryId)
        {
            try
            {
                _log.LogDebug($">>OutlookApplication_NewMailEx({m_Application.GetHashCode()}): entryID = {entryId}");
                var newMailItem = m_Session.GetItemFromID(entryId) as Outlook.MailItem;
                if (newMailItem == null)
                    return;

                _log.LogDebug($"OutlookApplication_NewMailEx(item {newMailItem.GetHashCode()})");
                // The duplicate check runs before the preference check, so the entry ID is cached
                // even when recording is off. An item-add event for the same message within the
                // expiration window then returns early too.
                if (MailItemIsCached(newMailItem))
                    return;

                var prefs = HistoryRecordingOptions.GetPrimaryPreferences();
                if (prefs.AARcvdHistoryType == HistoryEmailRecordingOption.None)
                {
                    _log.LogDebug($"OutlookApplication_NewMailEx: AARcvdHistoryType = None");
                    return;
                }

                var mailData = new MailItemData(newMailItem);
                _log.LogDebug($"OutlookApplication_NewMailEx: {mailData.ReceivedTime} {mailData.Subject}, {mailData.Originator.EmailAddress}");
                // History is written off the event thread. The background helper disposes
                // mailData, so it must not be used after this call.
                AddReceivedEmailToHistoryInBackground(mailData, "OutlookApplication_NewMailEx");

                _log.LogDebug($"<<OutlookApplication_NewMailEx({m_Application.GetHashCode()})");
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "OutlookApplication_NewMailEx");
            }
        }

        /// <summary>
        /// Only logs; no option pages are added to the collection.
        /// </summary>
        private void OutlookApplication_OptionPagesAdd(Outlook.PropertyPages propertyPages)
        {
            try
            {
                _log.BeginMethod(TypeName, nameof(OutlookApplication_OptionPagesAdd));
                _log.LogDebug($">>OutlookApplication_OptionPagesAdd");
                _log.LogDebug($"<<OutlookApplication_OptionPagesAdd");
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "OutlookApplication_OptionPagesAdd");
            }
        }

        /// <summary>
        /// Mail items go through the same duplicate check as OutlookApplication_NewMailEx and are
        /// recorded in the background. Appointment items are passed to
        /// AddInsertedAppointmentToActivity, whose result is ignored. All other items only produce
        /// log entries.
        /// </summary>
        private void OutlookItems_ItemAdd(Object item)
        {
            try
            {
                _log.LogDebug($">>OutlookItems_ItemAdd({m_Application.GetHashCode()}, {item.GetHashCode()})");
                if (item is Outlook.MailItem mailItem)
                {
                    if (MailItemIsCached(mailItem))
                        return;

                    // In this handler the snapshot, and its temp .msg file, is built before the
                    // recording preference is checked.
                    var mailData = new MailItemData(mailItem);
                    _log.LogDebug($"OutlookItems_ItemAdd: {mailData.ReceivedTime} {mailData.Subject}, {mailData.Originator.EmailAddress}");

                    var prefs = HistoryRecordingOptions.GetPrimaryPreferences();
                    if (prefs.AARcvdHistoryType == HistoryEmailRecordingOption.None)
                    {
                        _log.LogDebug($"OutlookItems_ItemAdd: AARcvdHistoryType = None");
                        return;
                    }

                    AddReceivedEmailToHistoryInBackground(mailData, "OutlookItems_ItemAdd");
                    // The mail branch returns here, so the exit log below is written only for
                    // non-mail items.
                    return;
                }
                else if (item is Outlook.AppointmentItem insertedAppointment)
                {
                    AddInsertedAppointmentToActivity(insertedAppointment);
                }

                _log.LogDebug($"<<OutlookItems_ItemAdd({m_Application.GetHashCode()}, {item.GetHashCode()})");
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "OutlookItems_ItemAdd");
            }
        }

        /// <summary>
        /// Returns true without creating anything when the organizer's address equals _activeEmail.
        /// Otherwise an activity is created only for an appointment that requests a response and
        /// has been accepted. For example, a tentative or declined invitation from someone else
        /// returns false.
        /// </summary>
        private bool AddInsertedAppointmentToActivity(Outlook.AppointmentItem item)
        {
            _log.BeginMethod(TypeName, nameof(AddInsertedAppointmentToActivity));

            if (item.GetOrganizer().Address == _activeEmail)
            {
                return true;
            }

            var rValue = false;
            if (item.ResponseRequested && item.ResponseStatus == Outlook.OlResponseStatus.olResponseAccepted)
            {
                var database = ServiceContainer.Current.Get<IActDatabaseService>();
                rValue = database.PrimaryDatabase.Activities.CreateActivity(item, HistoryRecordingOptions.GetPrimaryPreferences());
            }

            _log.EndMethod(TypeName, nameof(AddInsertedAppointmentToActivity));
            return rValue;
        }

        /// <summary>
        /// Records a sent message against the Act contacts of its recipients. Recipients that match
        /// no contact are collected and, if the preference asks for it, shown in a dialog. Every
        /// path that does not throw returns true.
        /// </summary>
        private bool AddSentEmailToHistory(MailItemData mailItemData)
        {
            var databaseService = ServiceContainer.Current.Get<IActDatabaseService>();
            var primaryContainer = databaseService.PrimaryDatabase;
            var activityService = primaryContainer.Activities;
            var prefs = new OptionsWrapper(primaryContainer);

            _log.LogDebug($">>AddSentEmailToHistory");

            var preferenceService = primaryContainer.Preferences;
            var option = (HistoryEmailRecordingOption)preferenceService.HistoryRecordOption;
            // Checked again here because the stored option is cast and compared independently of
            // the caller.
            if (option == HistoryEmailRecordingOption.None)
            {
                return true;
            }

            // This is the snapshot's own All list, so the RemoveAll below also shrinks
            // mailItemData.All.
            var recips = mailItemData.All;
            var currentUser = new RecipientInfo();
            try
            {
                // If the lookup fails, currentUser keeps a null EmailAddress and the
                // self-exclusion below is skipped.
                currentUser = GetCurrentOutlookUserEmail();
            }
            catch(Exception ex)
            {
                _log.LogDebug("Error GetCurrentOutlookUserEmail(): " + ex.Message + ex.StackTrace);
            }
            //Don/t create sent history record if only recipient is the sender (current user)
            bool aaSentExcludeMyRecord = prefs.AASentExcludeMyRecord;
            if (currentUser.EmailAddress != null && aaSentExcludeMyRecord)
            {
                _log.LogDebug($"AddSentEmailToHistory: Removing {currentUser.EmailAddress}");
                recips.RemoveAll(ri => string.Compare(ri.EmailAddress, currentUser.EmailAddress, StringComparison.OrdinalIgnoreCase) == 0);
            }
            var emails = recips.Select(c => c.EmailAddress).ToList();
            // .Result blocks the calling thread until the field list and contact lookup finish;
            // this method runs on the sent-items event thread, which EmailFields does not resume on.
            var fields = EmailFields().Result;
            // Blocks until the contact lookup completes; contacts holds the records that match any
            // of the addresses.
            var contacts = primaryContainer.Contacts.GetContactsFromEmail(emails, fields).Result;
            var unmatchedContacts = new List<Contact>();
            // An address with no contact whose EmailAddress matches it case-insensitively becomes
            // a new bare Contact carrying only that address.
            foreach (var email in emails)
            {
                var contact = contacts.FirstOrDefault(c => string.Compare(c.EmailAddress, email, StringComparison.InvariantCultureIgnoreCase) == 0);
                if (contact == null)
                {
                    unmatchedContacts.Add(new Contact(){EmailAddress = email});
                }
            }
            if (contacts.Count > 0)
            {
                _log.LogDebug($"AddSentEmailToHistory * contacts {emails.Count}");
                // The private flag is read before SetRecordingOptions is called.
                var isPrivate = preferenceService.IsHistoryPrivate;
                preferenceService.SetRecordingOptions();

                if (!prefs.AdminAllowAttachUsers)
                {
                    // Contacts flagged as users are dropped when the admin disallows attaching
                    // users, and a null IsUser counts as not a user. The removal happens after
                    // matching, so a dropped user's address does not reach the unmatched list.
                    contacts.RemoveAll(c => c.IsUser.GetValueOrDefault());
                }

                // The final argument is false here and true in AddReceivedEmailToHistory. The
                // returned ID is only logged.
                var historyId = activityService.AddHistory(contacts, mailItemData, option, prefs, isPrivate, false).Result;
                if (historyId != null)
                {
                    _log.LogDebug($"AddSentEmailToHistory * historyId: {historyId}");
                }
            }
            else
            {
                _log.LogDebug($"AddSentEmailToHistory * No contacts matched");
            }
            
            //Process UnMatched record if we still have any unmatched contacts
            if (prefs.NotifyNonExistingContacts && unmatchedContacts.Count > 0)
            {
                var actions = new List<CreateAction>();
                // Receives the matched contacts after user filtering and a fresh, empty action
                // list.
                this.ProcessUnmatched(contacts, unmatchedContacts, mailItemData, actions);
            }

            _log.LogDebug($"<<AddSentEmailToHistory");
            return true;
        }

        /// <summary>
        /// Fills an AttachResultDialog view model with the matched and unmatched contacts, the mail
        /// data and the quick-attach history options. It then shows the dialog modally, blocking
        /// the calling thread until the dialog closes.
        /// </summary>
        private void ProcessUnmatched(List<Contact> contacts, List<Contact> unmatchedContacts, MailItemData mailItemData, List<CreateAction> mailActions)
        {
            var primaryDb = ServiceContainer.Current.Get<IActDatabaseService>().PrimaryDatabase;
            var prefs = new OptionsWrapper(primaryDb);

            _log.LogDebug($"QuickAttachToContacts_Click * Process Unmatched");
            var dialog = new AttachResultDialog(primaryDb);
            var viewModel = dialog.ViewModel;
            // The view model asks to close through this event, and the handler closes the dialog
            // it was created for.
            viewModel.CloseRequested += (o, args) =>
                {
                    dialog.Close();
                };

            foreach (var c in contacts)
            {
                viewModel.ExistingContacts.Add(c);
            }
            foreach (var c in unmatchedContacts)
            {
                viewModel.UnmatchedContacts.Add(c);
            }

            viewModel.MailData = mailItemData;
            // Uses the quick-attach (QA) history type and privacy, not the automatic-attach (AA)
            // ones used elsewhere in this class.
            viewModel.HistoryRecordingOption = prefs.QAHistoryType;
            viewModel.IsPrivate = prefs.QAHistoryIsPrivate;
            viewModel.Subject = mailItemData.Subject;
            viewModel.Actions = mailActions;

            // The dialog result is discarded.
            dialog.ShowDialog().GetValueOrDefault();
        }

        /// <summary>
        /// History is written on a thread-pool task so the mail event returns at once; its
        /// continuation disposes the mail data and logs a failure under the handler's name.
        /// </summary>
        private void AddReceivedEmailToHistoryInBackground(MailItemData mailData, string handlerName)
        {
            // Task.Run unwraps the async lambda, so the continuation waits for history writing to
            // finish. It runs whether the task succeeds or faults, so the temp file is deleted in
            // both cases.
            Task.Run(() => AddReceivedEmailToHistory(mailData)).ContinueWith(t =>
            {
                ((IDisposable)mailData).Dispose();
                if (t.IsFaulted)
                    _log.LogError(t.Exception, handlerName);
            });
        }

        /// <summary>
        /// Looks up the sender's contacts and adds received-mail history for them. The option is
        /// checked again because preferences may have changed since the event handler ran.
        /// </summary>
        private async Task<bool> AddReceivedEmailToHistory(MailItemData mailItemData)
        {
            _log.LogDebug(">>AddReceivedEmailToHistory");
            var databaseService = ServiceContainer.Current.Get<IActDatabaseService>();
            var primaryContainer = databaseService.PrimaryDatabase;
            var prefs = new OptionsWrapper(primaryContainer);
            var activityService = primaryContainer.Activities;
            if (prefs.AARcvdHistoryType == HistoryEmailRecordingOption.None)
            {
                _log.LogDebug($"OutlookApplication_NewMailEx: AARcvdHistoryType = None");
                return true;
            }
            var senderEmailAddress = mailItemData.Originator.EmailAddress;
            // Not awaited with ConfigureAwait(false), but this method runs on a thread-pool task
            // started by AddReceivedEmailToHistoryInBackground.
            var fields = await EmailFields();
            var contacts = await primaryContainer.Contacts.GetContactFromEmail(senderEmailAddress, fields);
            // A null result means no contact matched the sender.
            if (contacts != null)
            {
                // Don't add history if the sent time is before our first set Pref time
                if (prefs.InitialPrefSetupdate > mailItemData.SentOn)
                    {
                    _log.LogDebug($"AddReceivedEmailToHistory * Received time{mailItemData.SentOn:u}< initialPrefSetupDate" + prefs.InitialPrefSetupdate);
                    return true;
                    }

                if (!prefs.AdminAllowAttachUsers)
                {
                    // Same user filtering rule as for sent mail.
                    contacts.RemoveAll(c => c.IsUser.GetValueOrDefault());
                }

                // The returned history ID is not used.
                var historyId = await activityService.AddHistory(contacts, mailItemData, prefs.AARcvdHistoryType, prefs, prefs.AARcvdHistoryIsPrivate, true);
            }
            else
            {
                _log.LogDebug($"AddReceivedEmailToHistory * No contacts matched");
            }

            _log.LogDebug($"<<AddReceivedEmailToHistory");
            return true;
        }

        /// <summary>
        /// Matches wrappers by reference equality on the underlying explorer object. Any exception
        /// yields null, which OutlookApplication_NewExplorer treats as "not tracked".
        /// </summary>
        internal static OutlookExplorer FindOutlookExplorer(object explorer)
        {
            try
            {
                return m_ExplorerWindows.Find(e => (object)e.Explorer == explorer);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same reference-equality lookup for inspector wrappers, also returning null on any
        /// exception.
        /// </summary>
        internal static OutlookInspector FindOutlookInspector(object inspector)
        {
            try
            {
                return m_InspectorWindows.Find(i => (object)i.Inspector == inspector);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns an empty list when the root folder's default item type differs from olItemType.
        /// Otherwise it returns the root's ID followed by the IDs of its mail subfolders, found
        /// depth-first.
        /// </summary>
        private List<string> GetEntryIdsForFolderTree(Outlook.Folder folder, Outlook.OlItemType olItemType)
        {
            var folderIds = new List<string>();
            if (folder.DefaultItemType == olItemType)
            {
                folderIds.Add(folder.EntryID);
                EnumerateFolders(folder.Folders, folderIds);
            }
            return folderIds;
        }

        /// <summary>
        /// Tests subfolders for olMailItem regardless of the type passed to
        /// GetEntryIdsForFolderTree. Children of a non-mail folder are not visited. Example: an
        /// Inbox with a mail subfolder Projects, which itself holds a mail subfolder Q1, yields the
        /// IDs of Inbox, Projects and Q1.
        /// </summary>
        private void EnumerateFolders(Outlook.Folders folders, List<string> folderIds)
        {
            foreach (Outlook.MAPIFolder folder in folders)
            {
                if (folder.DefaultItemType == Outlook.OlItemType.olMailItem)
                {
                    folderIds.Add(folder.EntryID);
                    if (folder.Folders.Count > 0)
                    {
                        EnumerateFolders(folder.Folders, folderIds);
                    }
                }
            }
        }

        /// <summary>
        /// Evaluate whether or not a <see href="Outlook.MailItem" /> is currently cached. If it's not then it's cached.
        /// </summary>
        /// <param name="mailItem">A <see href="Outlook.MailItem" /> to evalulate.</param>
        /// <returns><see langword="true" /> if <paramref name="mailItem" /> is already cached, otherwise <see langword="false" />.</returns>
        private bool MailItemIsCached(Outlook.MailItem mailItem)
        {
            var isCached = false;

            // The lock makes the check and the insert one step for event handlers that may run on
            // different threads.
            lock (EmailEntryIdCache)
            {
                var entryId = mailItem.EntryID;

                // AddOrGetExisting returns null when the key was newly added and the existing
                // value when it was already present. The first sighting of an entry ID therefore
                // caches it and returns false, and a second sighting within the expiration window
                // returns true.
                if (EmailEntryIdCache.AddOrGetExisting(entryId, Application.GetObjectReference(mailItem, Outlook.OlReferenceType.olWeak), EmailEntryIdCacheEvictionPolicy) != null)
                {
                    _log.LogDebug($"MailItemCached * {entryId} {mailItem.Subject} {mailItem.HTMLBody.Take(30)} ({mailItem.Size}) already cached");
                    isCached = true;
                }
            }
            return isCached;
        }

        #region Static Methods

        /// <summary>
        /// Decrements the runtime callable wrapper's reference count. Setting o to null changes
        /// only this parameter, so callers still hold the released wrapper and must not use it
        /// afterwards.
        /// </summary>
        public static void _ReleaseComObject(Object o)
        {
            // Plain objects that are not COM objects are skipped; ReleaseComObject refuses them.
            if (o != null && Marshal.IsComObject(o))
            {
                Marshal.ReleaseComObject(o);
                o = null;
            }
        }

        /// <summary>
        /// Set by the MailItemData constructor. Unknown is only its starting value before the
        /// folder test picks Inbox or Sent.
        /// </summary>
        public enum MailItemRootFolder
        {
            Unknown = -1,
            Inbox = 0,
            Sent = 1,
        }

        /// <summary>
        /// Get the current user's email address
        /// </summary>
        /// <returns>The current user's <see cref="RecipientInfo" />.</returns>
        public static RecipientInfo GetCurrentOutlookUserEmail()
        {
            // First() throws InvalidOperationException when the entry yields no RecipientInfo, for
            // example an unhandled entry type; AddSentEmailToHistory catches this. If the entry is
            // a distribution list, the first expanded member is returned.
            var entry = m_Session.CurrentUser.AddressEntry;
            return DeconstructAddressEntry(entry).First();
        }

        /// <summary>
        /// Get the sender of an email
        /// </summary>
        /// <param name="m">The mail item.</param>
        /// <returns>The sender's <see cref="RecipientInfo" />.</returns>
        public static RecipientInfo GetSenderEmail(Outlook.MailItem m)
        {
            // Uses the SMTP sender address directly. Otherwise it resolves the Sender address
            // entry, creating a recipient from the raw sender address when Sender is null. Any
            // exception, including an empty deconstruction or a null SMTP address, yields a
            // RecipientInfo whose EmailAddress is null.
            RecipientInfo r;
            try
            {
                _log.LogDebug("m.SenderEmailAddress: " + m.SenderEmailAddress); 
                var senderEmailAddress = m.SenderEmailAddress;
                _log.LogDebug("m.SenderName: " + m.SenderName); 
                var senderName = m.SenderName;
                _log.LogDebug("m.SenderEmailType: " + m.SenderEmailType); 
                if (m.SenderEmailType == "SMTP")
                {
                    r = new RecipientInfo(senderEmailAddress, senderName);
                    return r;
                }

                _log.LogDebug("m.Sender: " + m.Sender); 
                var addressEntry = m.Sender;
                if (addressEntry == null)
                { 
                    _log.LogDebug("addressEntry == null "); 
                    addressEntry = m_Session.CreateRecipient(senderEmailAddress).AddressEntry;
                }
                r = DeconstructAddressEntry(addressEntry).First();
            }
            catch (System.Exception ex)
            {
                _log.LogDebug("GetSenderEmail Fail:" + ex.Message + ex.StackTrace ); 
                r = new RecipientInfo();
            }
            return r;
        }

        /// <summary>
        /// The two-argument constructor lowercases the address and throws on a null one. The
        /// parameterless constructor leaves both properties null, which callers treat as "no
        /// address".
        /// </summary>
        public class RecipientInfo
        {
            public RecipientInfo() { }
			public RecipientInfo(string emailAddress, string name)
			{
				EmailAddress = emailAddress.ToLower();
				DisplayName = name;
			}

			public string EmailAddress { get; set; }
			public string DisplayName { get; set; }

			/// <summary>
			/// Equality and GetHashCode use only the lowercased email address.
			/// </summary>
			public override bool Equals(object obj)
			{
                return Equals(obj as RecipientInfo);
			}

			public bool Equals(RecipientInfo rhs)
			{
				return rhs != null && EmailAddress?.ToLower() == rhs.EmailAddress?.ToLower();
			}

			public override int GetHashCode()
			{
				return (EmailAddress?.ToLower() ?? string.Empty).GetHashCode();
			}
        }

        /// <summary>
        /// Copies the fields the history code needs out of a MailItem and writes a temporary .msg
        /// copy of it. Disposing the instance deletes that file; the finalizer does the same if
        /// Dispose is never called.
        /// </summary>
        public class MailItemData : IDisposable
        {
            private const string LOG_SOURCE = "MailItemData";
            /// <summary>
            /// MAPI property tags addressed by their schema names through the item's
            /// PropertyAccessor.
            /// </summary>
            private const string PR_MESSAGE_FLAGS = "http://schemas.microsoft.com/mapi/proptag/0x0E070003";
            private const string PR_MSGFLAG_UNSENT = "http://schemas.microsoft.com/mapi/proptag/0x10800003";
            private static readonly ILogSupport _log = ServiceContainer.Current.Get<ILogSupport>();

            /// <summary>
            /// Single-type filters passed to DeconstructRecipients to split recipients into To, CC
            /// and BCC.
            /// </summary>
            public static HashSet<Outlook.OlMailRecipientType> ORIGINATORTYPE = new HashSet<Outlook.OlMailRecipientType>() { Outlook.OlMailRecipientType.olOriginator };
            public static HashSet<Outlook.OlMailRecipientType> TOTYPE = new HashSet<Outlook.OlMailRecipientType>() { Outlook.OlMailRecipientType.olTo };
            public static HashSet<Outlook.OlMailRecipientType> CCTYPE = new HashSet<Outlook.OlMailRecipientType>() { Outlook.OlMailRecipientType.olCC };
            public static HashSet<Outlook.OlMailRecipientType> BCCTYPE = new HashSet<Outlook.OlMailRecipientType>() { Outlook.OlMailRecipientType.olBCC };

            public MailItemData(Outlook.MailItem m)
            {
                All = new List<RecipientInfo>();
                // A GUID-named file in the temp folder with a .msg extension, unique to each
                // instance.
                MSGFileName = Path.ChangeExtension(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), "msg");
                // Sent items are saved as they are. For unsent items, the saved copy carries the
                // message-flags value lowered by 8, and the item's original value is written back
                // after the save. If this fails it is only logged and the .msg file may not exist,
                // which Dispose tolerates.
                if (m.Sent)
                {
                    m.SaveAs(MSGFileName);
                }
                else
                {
                    var accessor = m.PropertyAccessor;
                    try
                    {
                        _log.LogDebug("MailItemData set PR_MESSAGE_FLAGS");
                        var flags = (int)accessor.GetProperty(PR_MESSAGE_FLAGS);
                        _log.LogDebug($"MailItemData flags = {flags}");
                        accessor.SetProperty(PR_MESSAGE_FLAGS, flags - 8);
                        var after = (int)accessor.GetProperty(PR_MESSAGE_FLAGS);
                        _log.LogDebug($"MailItemData flags after = {after}");
                        m.SaveAs(MSGFileName);
                        accessor.SetProperty(PR_MESSAGE_FLAGS, flags);
                    }
                    catch (System.Exception e)
                    {
                        _log.LogDebug($"MailItemData * failed setting PR_UNSENT {e.Message}");
                    }
                    finally
                    {
                        OutlookApplication._ReleaseComObject(accessor);
                    }
                }
                EntryID = m.EntryID;
                // The parent is cast to Folder, so an item whose parent is not a folder throws,
                // and the caller's catch handles it.
                var parentEntryId =((Outlook.Folder)m.Parent).EntryID; 
                _log.LogDebug("_parentEntryID ID"+parentEntryId); 
                _log.LogDebug("m.parent Name"+((Outlook.Folder)m.Parent).Name); 
                MailItemRootFolder = MailItemRootFolder.Unknown;
                _log.LogDebug("m.senton"+m.SentOn.ToShortTimeString()); 
                //We will alway save/send with timestamp the Local time zone value. We only want to handle data from a year of which we will notice! So 4501 compare used.
                if (m_InboxFolderTreeIds.Contains(parentEntryId))
                {
                    MailItemRootFolder = MailItemRootFolder.Inbox;
                    if ((m.SentOn != DateTime.MinValue) && (m.SentOn.Year !=4501))
                    {    
                        SentOn = m.SentOn;
                    }
                    else
                    {
                        SentOn = DateTime.Now;
                    }    
                }
                else 
				{
                    MailItemRootFolder = MailItemRootFolder.Sent;
                    SentOn = DateTime.Now;
                }

                _log.LogDebug("m.ReceivedTime"+m.ReceivedTime.ToShortTimeString()); 
                // Same substitution rule for ReceivedTime, whatever the folder: MinValue or year
                // 4501 becomes the current time.
                if ((m.ReceivedTime != DateTime.MinValue) && (m.ReceivedTime.Year != 4501))
                { 
                    ReceivedTime = m.ReceivedTime;
                }
                else 
				{ 
                    ReceivedTime = DateTime.Now;
                } 
                _log.LogDebug("m.Subject"+m.Subject); 
                Subject = m.Subject;
                _log.LogDebug("m.HTMLBody");
                // Image tags are stripped from the stored HTML body.
                HTMLBody = RemoveAllImageNodes(m.HTMLBody);
                _log.LogDebug("m.PlainTextBody"+m.Body); 
                PlainTextBody = m.Body;
                _log.LogDebug("Originator:"+GetSenderEmail(m)); 
                Originator = GetSenderEmail(m);
                _log.LogDebug("Before desconstruct");
                // Each recipient type is deconstructed separately. Distribution lists expand to
                // their members, and entry types DeconstructAddressEntry does not handle are
                // dropped. All is To, then CC, then BCC with duplicates kept; the originator is
                // not included.
                To = DeconstructRecipients(m.Recipients, TOTYPE).ToList();
                CC = DeconstructRecipients(m.Recipients, CCTYPE).ToList();
                BCC = DeconstructRecipients(m.Recipients, BCCTYPE).ToList();
                All.AddRange(To);
                All.AddRange(CC);
                All.AddRange(BCC);
                ManualAttach = false;
                _log.LogDebug("<<MailItemData");
            }

            public MailItemRootFolder MailItemRootFolder { get; }
            public string EntryID { get; }
            public DateTime SentOn { get; }
            public DateTime ReceivedTime { get; }
            public string Subject { get; }
            public string HTMLBody { get; }
            public string PlainTextBody { get; }
            public RecipientInfo Originator { get; }
            public List<RecipientInfo> To { get; }
            public List<RecipientInfo> CC { get; }
            public List<RecipientInfo> BCC { get; }
            public List<RecipientInfo> All { get; }
            public string MSGFileName { get; }

            public bool ManualAttach { get; set; }

            /// <summary>
            /// Removes every &lt;img ...&gt; tag, along with any closing &lt;/img&gt; that follows
            /// it after optional whitespace, ignoring case. Example: "&lt;p&gt;Hi&lt;IMG
            /// src=a.png&gt;&lt;/p&gt;" becomes "&lt;p&gt;Hi&lt;/p&gt;". On any exception, such as
            /// a null input, the input is returned unchanged.
            /// </summary>
            public static string RemoveAllImageNodes(string html)
            {
                try
                {
                    html = System.Text.RegularExpressions.Regex.Replace(html, "<img\\s[^>]*>(?:\\s*?</img>)?", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
               }
                catch (System.Exception e)
                {
                    _log.LogDebug("MailItemData.RemoveAllImageNotes error: " + e.Message);
                }
                return html;
            }
            #region IDisposable Support
            /// <summary>
            /// Ensures the delete is attempted only once, whether it is reached through Dispose or
            /// the finalizer.
            /// </summary>
            private bool disposedValue = false;

            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    try
                    {
                        // A failed delete is swallowed; File.Delete does not throw for a file that
                        // does not exist.
                        File.Delete(MSGFileName);
                    }
                    catch (Exception) { }
                    disposedValue = true;
                }
            }

            /// <summary>
            /// Runs only if Dispose was never called, so the temp file is still removed eventually.
            /// </summary>
            ~MailItemData()
            {
                // This code added to correctly implement the disposable pattern.
                Dispose(false);
            }

            // This code added to correctly implement the disposable pattern.
            void IDisposable.Dispose()
            {
                Dispose(true);
                // The file is already handled, so the finalizer is skipped.
                GC.SuppressFinalize(this);
            }
            #endregion IDisposable Support
        }

        /// <summary>
        /// A lazy iterator, so the Outlook collection is read only when the result is enumerated,
        /// for example by ToList. A null filter yields every recipient.
        /// </summary>
        public static IEnumerable<RecipientInfo> DeconstructRecipients(Outlook.Recipients recipients, HashSet<Outlook.OlMailRecipientType> recipientTypes = null)
        {
            foreach (Outlook.Recipient r in recipients)
            {
                if (recipientTypes == null || recipientTypes.Contains((Outlook.OlMailRecipientType)r.Type))
                    foreach (RecipientInfo ri in DeconstructAddressEntry(r.AddressEntry))
                        yield return ri;
            }
        }

        /// <summary>
        /// Flattens each entry through DeconstructAddressEntry, so lists nested inside lists are
        /// expanded as well.
        /// </summary>
        public static IEnumerable<RecipientInfo> DeconstructAddressEntries(Outlook.AddressEntries addressEntries)
        {
            foreach (Outlook.AddressEntry entry in addressEntries)
            {
                foreach (var inner in DeconstructAddressEntry(entry))
                    yield return inner;
            }
        }

        /// <summary>
        /// Deconstruct a <see cref="Outlook.AddressEntry" />
        /// </summary>
        /// <param name="addressEntry"><see cref="Outlook.AddressEntry" />to deconstruct.</param>
        /// <returns><see cref="Outlook.AddressEntry" />s that comprise <paramref name="addressEntry"/>.</returns>
        public static IEnumerable<RecipientInfo> DeconstructAddressEntry(Outlook.AddressEntry addressEntry)
        {
            // A null entry yields nothing. If reading the entry type throws, the entry is treated
            // as an Exchange user.
            if (addressEntry != null)
            {
                _log.LogDebug($"DeconstructAddressEntry: ");
                var addressEntryUserType = Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry;
                try
                {
                    addressEntryUserType = addressEntry.AddressEntryUserType;
                    _log.LogDebug($"AddressEntryUserType: {addressEntryUserType}");
                }
                catch (System.Exception e)
                {
                    _log.LogDebug("DeconstructAddressEntry: error" + e.Message + e.StackTrace);
                }
                // Distribution lists yield their members recursively. Example: an Exchange list
                // holding two users and a nested Outlook list with one SMTP contact yields three
                // RecipientInfo objects.
                if (addressEntryUserType == Outlook.OlAddressEntryUserType.olExchangeDistributionListAddressEntry ||
                    addressEntryUserType == Outlook.OlAddressEntryUserType.olOutlookDistributionListAddressEntry)
                {
                    Outlook.AddressEntries members = null;
                    if (addressEntryUserType == Outlook.OlAddressEntryUserType.olExchangeDistributionListAddressEntry)
                    {
                        Outlook.ExchangeDistributionList exchangeDistributionList = addressEntry.GetExchangeDistributionList();
                        members = exchangeDistributionList.Members;
                        // The members collection is taken before the list object is released and
                        // stays in use after that.
                        _ReleaseComObject(exchangeDistributionList);
                    }
                    else
                    {
                        members = addressEntry.Members;
                    }

                    foreach (var m in DeconstructAddressEntries(members))
                        yield return m;
                }
                else if (addressEntryUserType == Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry ||
                    addressEntryUserType == Outlook.OlAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                {
                    // Exchange users are reported by their primary SMTP address rather than the
                    // Exchange-internal address.
                    var exchangeUser = addressEntry.GetExchangeUser();
                    yield return new RecipientInfo(exchangeUser.PrimarySmtpAddress, exchangeUser.Name);
                    exchangeUser = null;
                }
                else if (addressEntryUserType == Outlook.OlAddressEntryUserType.olOutlookContactAddressEntry ||
                    addressEntryUserType == Outlook.OlAddressEntryUserType.olSmtpAddressEntry)
                {
                    // Contact and plain SMTP entries use the entry's own address. Entry types not
                    // listed in these branches yield nothing.
                    yield return new RecipientInfo(addressEntry.Address, addressEntry.Name);
                }
            }
        }

#endregion Static Methods
    }
}
