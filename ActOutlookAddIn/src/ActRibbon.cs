/*
 * Builds an Outlook ribbon whose buttons turn the selected mail messages into contacts, history
 * records and activities in a database reached through the service container, with a drop-down
 * that picks which database is active. On load, every label is taken from resources and the
 * drop-down is filled from the database service. The ribbon also subscribes to active-database
 * changes, so the buttons' enabled state follows the active database's connection and the
 * preferences button follows its primary flag. Click handlers read the first Explorer window's
 * selection, wrap mail items in MailItemData and call the contact or activity services, mostly
 * blocking on their tasks with Result. Results are reported through
 * ServiceContainer.Notifications. Most handlers write to the _log field that the Load handler
 * assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Act.WebAPI;
using Microsoft.Office.Tools.Ribbon;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ActOutlookAddIn
{
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Threading;

    using Act.WebAPI.Contracts;

    using ActOutlookAddIn.Dialogs;
    using ActOutlookAddIn.Services;

    public partial class ActRibbon : RibbonBase
    {
        /// <summary>
        /// Creates the ribbon through the add-in's ribbon factory and builds its controls; labels
        /// and the database list are filled later, in ActRibbon_Load.
        /// </summary>
        public ActRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The component container is released only on explicit disposal, when disposing is true;
        /// base.Dispose runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Resolves the logger first, because the remaining steps and most click handlers write to
        /// _log.
        /// </summary>
        private void ActRibbon_Load(object sender, RibbonUIEventArgs e)
        {
            this._log = ServiceContainer.Current.Get<ILogSupport>(); 
            _log.BeginMethod(this.TypeName, "ActRibbon_Load");

            this.CreateActivity.Label = Properties.Resources.ActRibbon_CreateActivity;
            this.ActTab.Label = Properties.Resources.ActRibbon_act;
            this.Contacts.Label = Properties.Resources.ActRibbon_Create;
            this.CreateContact.Label = Properties.Resources.ActRibbon_CreateContact;
            this.CreateContact.ScreenTip = Properties.Resources.ActRibbon_CreateContact_Tip;
            this.Activities.Label = Properties.Resources.ActRibbon_Activities;
            this.AttachToContacts.Label = Properties.Resources.ActRibbon_AttachContacts;
            this.AttachToContacts.ScreenTip = Properties.Resources.ActRibbon_AttachContactsTip;
            this.QuickAttachToContacts.Label = Properties.Resources.ActRibbon_QuickAttach;
            this.QuickAttachToContacts.ScreenTip = Properties.Resources.ActRibbon_QuickAttachTip;
            this.Preferences.Label = Properties.Resources.ActRibbon_Preferences;
            this.SynchronizeNow.Label = Properties.Resources.ActRibbon_SyncNow;
            this.ChangePreferences.Label = Properties.Resources.ActRibbon_ChangePreferences;
            this.grpInfo.Label = Properties.Resources.ActRibbon_grpInfo;
            this.btnLearnMore.Label = Properties.Resources.ActRibbon_btnLearnMore;
            this.btnAddressBook.Label = Properties.Resources.ActAddressBook_Title;
            this.cboDatabases.SuperTip = Properties.Resources.Ribbon_SelectDatabase_Tooltip;
            this.lblSelectDatabase.Label = Properties.Resources.Ribbon_SelectDatabase_Caption;
            this.grpDatabaseSettings.Label = Properties.Resources.Ribbon_ActiveDatabaseSettings_Caption;
            this.btnInformation.Label = Properties.Resources.Ribbon_Information_Caption;

            // Filling the database list also subscribes to active-database changes and applies the
            // primary-only rule to the preferences button.
            this.InitializeDatabaseCombo();

            _log.EndMethod(this.TypeName, "ActRibbon_Load");
        }

        /// <summary>
        /// Subscribes to ActiveDatabaseChanged, then adds one drop-down item per database and
        /// preselects the item of the database flagged primary. If several databases are flagged,
        /// the last one wins; if none is, this code selects no item.
        /// </summary>
        private void InitializeDatabaseCombo()
        {
            var svc = ServiceContainer.Current.Get<IActDatabaseService>();
            svc.ActiveDatabaseChanged += this.Db_ActiveDatabaseChanged;

            var databases = svc.Databases;
            RibbonDropDownItem toBeActive = null;
            foreach (var db in databases)
            {
                var item = CreateRibbonItem(db.Name);
                if (db.IsPrimary)
                {
                    toBeActive = item;
                }

                // The database object rides in Tag so that cboDatabases_SelectionChanged can cast
                // it back and take its Name.
                item.Tag = db;
                this.cboDatabases.Items.Add(item);
            }

            if (toBeActive != null)
            {
                this.cboDatabases.SelectedItem = toBeActive;
            }

            // ChangePreferences starts enabled only when the active database is the primary one.
            this.SetPreferencesEnabled();
        }

        /// <summary>
        /// The active database is read from the service, not from the sender. Enabled is set first
        /// and also assigns ChangePreferences, so SetPreferencesEnabled has to run after it;
        /// otherwise a connected non-primary database would leave the preferences button enabled.
        /// </summary>
        private void Db_ActiveDatabaseChanged(object sender, EventArgs e)
        {
            var activeDatabase = ServiceContainer.Current.Get<IActDatabaseService>().ActiveDatabase;
            Enabled = activeDatabase.Connected;
            this.SetPreferencesEnabled();
        }

        /// <summary>
        /// Ribbon drop-down items are created through the ribbon's Factory rather than with new;
        /// the label is the database name.
        /// </summary>
        RibbonDropDownItem CreateRibbonItem(string label)
        {
            var item = this.Factory.CreateRibbonDropDownItem();
            item.Label = label;
            return item;
        }

        /// <summary>
        /// Gets or sets the Enabled state of all of the <see cref="ActRibbon"/>'s <see cref="RibbonControl"/>s.
        /// </summary>
        public bool Enabled
        {
            // True only when each of the seven action buttons is enabled; SynchronizeNow and the
            // database drop-down play no part in the result.
            get
            {
                return this.CreateContact.Enabled
                       && this.QuickAttachToContacts.Enabled
                       && this.AttachToContacts.Enabled
                       && this.CreateActivity.Enabled
                       && this.ScheduleActivity.Enabled
                       && this.btnAddressBook.Enabled
                       && this.ChangePreferences.Enabled;
            }
            // Assigns the same seven buttons in one chained statement. Every assignment, true or
            // false, then runs the first-run preferences check, which returns early while the
            // primary database is disconnected.
            set
            {
                this.CreateContact.Enabled = this.QuickAttachToContacts.Enabled = this.AttachToContacts.Enabled =
                this.CreateActivity.Enabled = this.ScheduleActivity.Enabled = this.btnAddressBook.Enabled = this.ChangePreferences.Enabled = value;

                this.CheckIfPreferencesAreInitialized();
            }
        }

        /// <summary>
        /// Starts a sync of the Outlook request type through AddinISPAHelper. The end of the method
        /// is logged only when StartSync returns normally; a failure goes to LogError instead.
        /// </summary>
        private void SynchronizeNow_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                this._log.BeginMethod(this.TypeName, "SynchronizeNow_Click");

                // The button is disabled only while StartSync runs; a failure enables it again.
                this.SynchronizeNow.Enabled = false;
                var helper = new AddinISPAHelper(AddinISPAHelper.ServiceProviderType.Windows);
                helper.StartSync(AddinISPAHelper.SyncRequestType.Outlook);
                this.SynchronizeNow.Enabled = true;

                this._log.EndMethod(this.TypeName, "SynchronizeNow_Click");
            }
            catch (Exception ex)
            {
                this._log.LogError(ex, "SynchronizeNow_Click");
                this.SynchronizeNow.Enabled = true;
            }
        }

        /// <summary>
        /// Acts only when exactly one item is selected and it is a mail message. The sender's
        /// address and display name prefill a NewContact dialog. The dialog runs on its dispatcher
        /// from a worker task, and a confirmed contact is added to the database that was active at
        /// click time.
        /// </summary>
        private void CreateContact_Click(object sender, RibbonControlEventArgs e)
        {
            this._log.BeginMethod(this.TypeName, "CreateContact_Click");

            // Outlook collections are 1-based, so Selection[1] is the first selected item; an
            // empty selection returns quietly.
            var mailItem = OutlookApplication.ExplorerWindows[0].Selection.Count == 0 ? null : OutlookApplication.ExplorerWindows[0].Selection[1] as Outlook.MailItem;
            if (mailItem == null)
            {
                return;
            }

            // Two or more selected items also end the click without a dialog, even when the first
            // of them is a mail message.
            if (OutlookApplication.ExplorerWindows[0].Selection.Count > 1)
            {
                return;
            }

            var data = new OutlookApplication.MailItemData(mailItem);

            // The contact service is captured before the dialog opens, so switching databases
            // while the dialog is open does not change where the contact is added.
            var contactService = ServiceContainer.Current.Get<IActDatabaseService>().ActiveDatabase.Contacts;

            try
            {
                var newContact = new NewContact
                {
                    NewContact_EmailAddress = data.Originator.EmailAddress,
                    NewContact_ContactName = data.Originator.DisplayName,
                    Height = 580
                };

                     // The task is not awaited, so the handler returns and logs its exit before
                     // the dialog closes. An exception inside the task is not caught by the
                     // surrounding try block; the continuation logs it.
                     Task.Run(
                    async () =>
                        {
                            // Starts as false so that a dialog that never sets a value counts as
                            // cancelled.
                            bool? dialogResult = false;
                            var dispatcher = newContact.Dispatcher;
                            // Awaiting the dispatcher operation completes only after the modal
                            // ShowDialog has returned on the dispatcher thread, so dialogResult
                            // holds the real result on the next line.
                            await dispatcher.BeginInvoke(new Action(() => { dialogResult = newContact.ShowDialog(true); }));
                            if (dialogResult != null && dialogResult.Value)
                            {
                                var contact = newContact.TheContact;
                                // The Id returned by AddContact is stored on the contact; an empty
                                // Id is what selects the failure message below.
                                contact.Id = await contactService.AddContact(contact);
                                _log.LogDebug(string.Format("CreateContact_Click * AddContact(<{0}/{1}>)", contact.FullName, contact.EmailAddress));
                                // The message defaults to the failure text and is replaced by the
                                // success text plus the full name only when an Id came back.
                                var message = Properties.Resources.ActRibbon_FailContact;
                                if (!string.IsNullOrEmpty(contact.Id))
                                {
                                    _log.LogDebug(string.Format("CreateContact_Click * contact id: {0}", contact.Id));
                                    message = Properties.Resources.ActRibbon_ContactCreated + contact.FullName;
                                }

                                // The notification is marshalled back to the dialog's dispatcher
                                // thread, because this code runs on a worker task.
                                await dispatcher.BeginInvoke(new Action(
                                    () =>
                                        {
                                            ServiceContainer.Notifications.ShowNotification(
                                                "Create Contact",
                                                message);
                                        }));
                            }
                        }).ContinueWith(t => this._log.LogError(t.Exception, "CreateContact_Click"), TaskContinuationOptions.OnlyOnFaulted);

                this._log.LogDebug("<<CreateContact_Click");
            }
            catch (Exception ex)
            {
                this._log.LogError(ex, "CreateContact_Click");
            }
        }

        /// <summary>
        /// Takes exactly one selected mail message and opens the address book picker with the
        /// sender's and every recipient's addresses preloaded. When the user picks at least one
        /// contact and does not cancel, a single history for the picked contacts is added using the
        /// quick-attach history type and privacy from the active preferences.
        /// </summary>
        private void AttachToContacts_Click(object sender, RibbonControlEventArgs e)
        {
            _log.LogDebug(string.Format(">>AttachToContacts_Click: Id {0} / Tag {1}", e.Control.Id, e.Control.Tag));

            var selection = OutlookApplication.ExplorerWindows[0].Selection;
            if (selection.Count == 0)
            {
                return;
            }

            // Unlike CreateContact_Click, a multiple selection gets an explanatory message box
            // before returning.
            if (selection.Count > 1)
            {
                System.Windows.MessageBox.Show("Only one Email message can be attached at time. Please change the selection", "Select Email", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                return;
            }

            var options = HistoryRecordingOptions.GetActivePreferences();
            var historyRecordingOption = options.QAHistoryType;
            // With the history type set to None, nothing can be recorded, so the user is told and
            // no picker opens.
            if (historyRecordingOption == ActOutlookAddIn.HistoryEmailRecordingOption.None)
            {
                _log.LogDebug(">>AttachToContacts_Click * HistoryEmailRecordingOption.None");
                ServiceContainer.Notifications.ShowNotification(Properties.Resources.CreateHistory, Properties.Resources.ActRibbon_NoHistCreated);
                return;
            }

            try
            {
                _log.LogDebug(string.Format(
                        "AttachToContacts_Click * ExplorerWindows[0].CurrentFolder.Name {0} ExplorerWindows[0].Selection.Count {1}",
                        OutlookApplication.ExplorerWindows[0].CurrentFolder.Name,
                        selection.Count));
                // Selection is 1-based, so index 1 is the only selected item. Any item that is not
                // a mail message ends the click after a debug log.
                var item = selection[1];
                var mailItem = item as Outlook.MailItem;
                if (mailItem == null)
                {
                    _log.LogDebug("AttachToContacts_Click * Selection is not a MailItem");
                    return;
                }

                List<string> contactEmails = new List<string>();
                var email = mailItem.Sender.Address;
                contactEmails.Add(email);

                if (mailItem.Recipients.Count > 0) 
                {
                    // Recipients is 1-based as well, so i runs from 1 through Count inclusive;
                    // three recipients give indexes 1, 2 and 3.
                    for (int i = 1; i < mailItem.Recipients.Count + 1; i++)
                    {
                        Outlook.Recipient recip = mailItem.Recipients[i];
                        contactEmails.Add(recip.Address);
                    }
                }

                var contactPickerViewModel = new ActAddressBookViewModel();
                var actAddressBook = new ActAddressBook(contactPickerViewModel);


                contactPickerViewModel.AddExistingContacts(contactEmails.ToArray());

                actAddressBook.ShowDialog();    
                // Selected is checked for null before its Count is read; the Cancelled flag is
                // honoured even when contacts were picked.
                if (                    contactPickerViewModel.Selected == null 
                                        || contactPickerViewModel.Selected.Count == 0
                                        || actAddressBook.Cancelled)
                {
                    return;
                }

                // Each picked contact becomes an EmbeddedContact that carries only its full name
                // and Id.
                var searchResults = contactPickerViewModel.Selected.Select(cho => new EmbeddedContact { DisplayName = cho.FullName, Id = cho.Id }).ToList();
                // ManualAttach marks this history as coming from the picker rather than from quick
                // attach.
                var itemData = new OutlookApplication.MailItemData(mailItem) { ManualAttach = true };
                // Result blocks the UI thread until the service replies. A failure surfaces as an
                // AggregateException and lands in the catch below.
                var response = ServiceContainer.Current.Get<IActDatabaseService>().ActiveDatabase.Activities.AddContactHistory(
                    searchResults,
                    itemData,
                    historyRecordingOption,
                    options,
                    options.QAHistoryIsPrivate,
                    false).Result;

                // A non-empty response counts as success; the count is fixed at 1 because a single
                // message was attached.
                if (!string.IsNullOrEmpty(response))
                {
                    var label = "1 " + Properties.Resources.ActRibbon_HistoryCreated;
                    ServiceContainer.Notifications.ShowNotification(Properties.Resources.CreateHistory, label);
                } 
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "AttachToContacts_Click");
            }
        }

        /// <summary>
        /// Strings of up to 15 characters are returned unchanged. Longer ones keep their first 15
        /// characters, with trailing whitespace trimmed, plus "...". For example, "Project status
        /// update" is cut to "Project status " and returned as "Project status...".
        /// </summary>
        private string TruncateString(string s)
        {
            if (s.Length <= 15)
            {
                return s;
            }

            // Trailing whitespace is trimmed, so the ellipsis does not follow a space.
            return string.Format("{0}...", s.Substring(0, 15).TrimEnd());
        }

        /// <summary>
        /// Returns a new list holding at most the first 10 entries, plus one "&lt;N more&gt;"
        /// marker when the input had more; 13 entries give 10 plus "&lt;3 more&gt;". The caller's
        /// list is not modified, and exactly 10 entries get no marker.
        /// </summary>
        private List<string> TruncateList(List<string> l)
        {
            var tooMany = l.Count > 10;
            var count = l.Count;
            l = l.Take(10).ToList();
            if (tooMany)
            {
                l.Add(string.Format("<{0} more>", count - 10));
            }

            return l;
        }

        /// <summary>
        /// For each selected mail message: chooses addresses by the QAContactsToBeAttached
        /// preference, optionally drops the user's own address, and finds or creates matching
        /// contacts. It then writes one history for the matched contacts, opens a dialog for
        /// unmatched ones and collects CreateAction outcomes. One notification finally summarises
        /// every message.
        /// </summary>
        private void QuickAttachToContacts_Click(object sender,  RibbonControlEventArgs e)
        {
            var actDb = ServiceContainer.Current.Get<IActDatabaseService>().ActiveDatabase;

            var options = HistoryRecordingOptions.GetActivePreferences();
            try
            {
                _log.LogDebug(string.Format(">>QuickAttachToContacts_Click * Id {0} / Tag {1}", e.Control.Id, e.Control.Tag));
               
                // With the history type set to None, the click ends before the selection is even
                // read.
                if (options.QAHistoryType == ActOutlookAddIn.HistoryEmailRecordingOption.None)
                {
                    _log.LogDebug("QuickAttachToContacts_Click * HistoryEmailRecordingOption.None");
                    ServiceContainer.Notifications.ShowNotification(Properties.Resources.CreateHistory, Properties.Resources.ActRibbon_NoHistCreated);
                    return;
                }

                _log.LogDebug(string.Format(
                    "QuickAttachToContacts_Click * ExplorerWindows[0].CurrentFolder.Name {0} ExplorerWindows[0].Selection.Count {1}",
                    OutlookApplication.ExplorerWindows[0].CurrentFolder.Name,
                    OutlookApplication.ExplorerWindows[0].Selection.Count));
                
                var selection = OutlookApplication.ExplorerWindows[0].Selection;
                var selectionCount = selection.Count;
                var allActions = new List<CreateAction>();

                // get the email fields
                var emailFields = actDb.Contacts.EmailFields().Result;

                // take care of each mail item
                for (var i = 1; i <= selectionCount; i++)
                {
                    var mailActions = new List<CreateAction>();
                    var item = selection[i];
                    var mailItem = item as Outlook.MailItem;
                    if (mailItem == null)
                    {
                        _log.LogDebug("QuickAttachToContacts_Click * Selection is not a MailItem");
                        continue;
                    }

                    var mailItemData = new OutlookApplication.MailItemData(mailItem);
                    // The subject label has the form "Sender (Subject)", with each part cut by
                    // TruncateString. A subject of "Project status update" appears as "(Project
                    // status...)".
                    var subject = string.Format("{0} ({1})", TruncateString(mailItemData.Originator.DisplayName), TruncateString(mailItemData.Subject));

                    var mailContacts = new List<OutlookApplication.RecipientInfo>();

                    // Any option value other than these four leaves mailContacts empty, so the
                    // message is skipped by the count check below.
                    switch (options.QAContactsToBeAttached)
                    {
                        case HistoryContactsOption.From:
                            // In sender-only mode with self-exclusion on, a message in the Sent
                            // folder is skipped with a notice instead of being attached to its
                            // sender.
                            if (options.QAExcludeMyRecordForContacts && mailItemData.MailItemRootFolder == OutlookApplication.MailItemRootFolder.Sent)
                            {
                                _log.LogDebug("QuickAttachToContacts_Click * No history created because Sender is excluded");
                                ServiceContainer.Notifications.ShowNotification("Attach to Contact", Properties.Resources.ActRibbon_SenderExcluded);
                                // Only this message is skipped; the others still get their
                                // histories and the summary.
                                continue;
                            }

                            mailContacts.Add(mailItemData.Originator);
                            break;
                        case HistoryContactsOption.To:
                            // The To, CC and All cases use the MailItemData's own lists, so the
                            // Add in the All case and the RemoveAll below change those lists on
                            // mailItemData itself.
                            mailContacts = mailItemData.To;
                            break;
                        case HistoryContactsOption.CC:
                            mailContacts = mailItemData.CC;
                            break;
                        case HistoryContactsOption.All:
                            mailContacts = mailItemData.All;
                            mailContacts.Add(mailItemData.Originator);
                            break;
                    }

                    // RemoveAll matching addresses for current Outlook User
                    if (options.QAExcludeMyRecordForContacts)
                    {
                        _log.LogDebug(string.Format("OutlookApplication_ItemSend: Removing {0}", OutlookApplication.GetCurrentOutlookUserEmail().EmailAddress));
                        // Removal depends on RecipientInfo.Equals, comparing each entry with a
                        // fresh lookup of the current user's recipient info.
                        mailContacts.RemoveAll(ri => ri.Equals(OutlookApplication.GetCurrentOutlookUserEmail()));
                    }

                    // make sure there are at least 1
                    if (mailContacts.Count == 0)
                    {
                        // A message with no contacts left is skipped, like an excluded sender.
                        continue;
                    }

                    // attempt to find the contacts O => M   or   O => C
                    var contacts = new List<Contact>();
                    var unmatchedContacts = new List<Contact>();
                    // Each address is searched separately. Its matches, or a newly created
                    // contact, are added to contacts; otherwise a placeholder contact goes to
                    // unmatchedContacts.
                    foreach (var mailContact in mailContacts)
                    {
                        this.SearchForMatches(
                            actDb.Contacts,
                            mailContact,
                            emailFields,
                            contacts,
                            unmatchedContacts,
                            options);
                    }

                    // M => H   or   C => H
                    if (contacts.Count > 0)
                    {
                        // All matched contacts of this message share a single history record.
                        this.CreateHistoryItems(contacts, mailItemData, mailActions, subject, options);
                    }

                    // M => U   or   C => U
                    if (unmatchedContacts.Count > 0)
                    {
                        // The dialog receives both the matched and the unmatched contacts and
                        // shares mailActions, so it can add outcomes of its own before this loop
                        // continues.
                        this.ProcessUnmatched(contacts, unmatchedContacts, mailItemData, mailActions, subject, actDb);
                    }

                    // When neither the history step nor the dialog added an outcome, a NoMatches
                    // entry makes sure the message still appears in the summary.
                    if (mailActions.Count == 0)
                    {
                        mailActions.Add(new CreateAction { Status = CreateStatus.NoMatches, SubjectLine = subject });
                    }

                    allActions.AddRange(mailActions);

                    // Clear mailActions for the next mailItem
                    mailActions.Clear();
                }

                // Shown even when every message was skipped; with no actions, the message text is
                // an empty string.
                ServiceContainer.Notifications.ShowNotification("Attach to Contacts", this.GetNotificationMessage(allActions));

                _log.LogDebug("<<QuickAttachToContacts_Click");
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "QuickAttachToContacts_Click");
            }
        }

        /// <summary>
        /// Opens a modal AttachResultDialog for one message and closes it when the view model
        /// raises CloseRequested. The view model gets the matched and unmatched contacts, the mail
        /// data, the subject label and the shared mailActions list; ShowDialog blocks the click
        /// handler until the dialog closes.
        /// </summary>
        private void ProcessUnmatched(List<Contact> contacts, List<Contact> unmatchedContacts, OutlookApplication.MailItemData mailItemData, List<CreateAction> mailActions, string subject,
                                        Services.ActDatabase database)
        {
            this._log.LogDebug("QuickAttachToContacts_Click * Process Unmatched");
            var dialog = new AttachResultDialog(database);
            var viewModel = dialog.ViewModel;
            viewModel.CloseRequested += (o, args) =>
            {
                dialog.Close();
            };

            // add all contacts matched/created
            foreach (var matched in contacts)
            {
                viewModel.ExistingContacts.Add(matched);
            }

            // add all unmatched contacts
            foreach (var unmatched in unmatchedContacts)
            {
                viewModel.UnmatchedContacts.Add(unmatched);
            }

            viewModel.MailData = mailItemData;
            // The history type and privacy come from an OptionsWrapper built for the given
            // database, not from the options object the caller read.
            var wrapper = new OptionsWrapper(database);
            viewModel.HistoryRecordingOption = wrapper.QAHistoryType;
            viewModel.IsPrivate = wrapper.QAHistoryIsPrivate;
            viewModel.Subject = subject;
            viewModel.Actions = mailActions;
            dialog.ShowDialog();
        }

        /// <summary>
        /// Adds one history for all the given contacts and blocks for the result. Any non-null Id,
        /// even an empty one, records a Create outcome; null records NotCreated. Both outcomes
        /// carry the contacts and the subject label for the summary.
        /// </summary>
        private void CreateHistoryItems(List<Contact> contacts, OutlookApplication.MailItemData mailItem, List<CreateAction> mailActions, string subject,
                                        OptionsWrapper wrapper)
        {
            this._log.LogDebug("QuickAttachToContacts_Click * Create History Items");
            var historyId = ServiceContainer.Current.Get<IActDatabaseService>().ActiveDatabase.Activities.
                AddHistory(contacts, mailItem, wrapper.QAHistoryType, wrapper, wrapper.QAHistoryIsPrivate, false).Result;
            if (historyId != null)
            {
                this._log.LogDebug(string.Format("QuickAttachToContacts_Click * historyId: {0}", historyId));
                mailActions.Add(new CreateAction { Status = CreateStatus.Create, Contacts = contacts, SubjectLine = subject });
            }
            else
            {
                mailActions.Add(new CreateAction { Status = CreateStatus.NotCreated, Contacts = contacts, SubjectLine = subject });
            }
        }

        /// <summary>
        /// Looks up contacts whose email fields hold the recipient's address. With no match, a
        /// contact is built from the address and display name; it is either added to the database
        /// and treated as a match, when QACreateMissingContacts is set, or queued as unmatched.
        /// </summary>
        private void SearchForMatches(IContactService contactService, OutlookApplication.RecipientInfo mailContact,
                                        List<string> fields, List<Contact> contacts, List<Contact> unmatchedContacts, OptionsWrapper wrapper)
        {
            this._log.LogDebug("QuickAttachToContacts_Click * Search for Existing Contacts");
            var matches = contactService.GetContactFromEmail(mailContact.EmailAddress, fields).Result;
            if (matches == null || matches.Count == 0)
            {
                var unmatchedContact = new Contact
                                           {
                                               EmailAddress = mailContact.EmailAddress,
                                               FullName = mailContact.DisplayName
                                           };

                if (wrapper.QACreateMissingContacts)
                {
                    matches = new List<Contact>();
                    // The Id returned by AddContact is stored before the contact joins the match
                    // list, so the later history step refers to the new record.
                    unmatchedContact.Id = contactService.AddContact(unmatchedContact).Result;
                    matches.Add(unmatchedContact);
                }
                else
                {
                    unmatchedContacts.Add(unmatchedContact);
                }
            }

            // Every match is appended, so one address found on two contacts adds both of them to
            // the history.
            if (matches != null && matches.Count > 0)
            {
                contacts.AddRange(matches);
            }
        }

        /// <summary>
        /// Builds up to three sections in a fixed order: created, not created, no matches. Each
        /// section is a resource heading followed by a blank line, then one tab-indented subject
        /// label per action. Empty sections are left out and every section is also logged. For
        /// example, two created and one unmatched message give the created heading with two lines,
        /// then the no-match heading with one line.
        /// </summary>
        private string GetNotificationMessage(List<CreateAction> allActions)
        {
            var sb = new StringBuilder();
            
            var createItems = allActions.Where(a => a.Status == CreateStatus.Create).ToList();
            if (createItems.Count > 0)
            {
                this._log.LogDebug(string.Format("History Created : {0} ", string.Join(Environment.NewLine, createItems.Select(c => c.SubjectLine).ToList())));
                sb.AppendLine(Properties.Resources.ActRibbon_HistoryCreated + Environment.NewLine);
                foreach (var c in createItems)
                {
                    sb.AppendLine("\t" + c.SubjectLine);
                }
            }

            var notCreatedItems = allActions.Where(a => a.Status == CreateStatus.NotCreated).ToList();
            if (notCreatedItems.Count > 0)
            {
                this._log.LogDebug(string.Format("No History Created : {0} ", string.Join(Environment.NewLine, notCreatedItems.Select(c => c.SubjectLine).ToList())));
                sb.AppendLine(Properties.Resources.ActRibbon_NoHistoryShort + Environment.NewLine);
                foreach (var c in notCreatedItems)
                {
                    sb.AppendLine("\t" + c.SubjectLine);
                }
            }

            var notMatchedItems = allActions.Where(a => a.Status == CreateStatus.NoMatches).ToList();
            if (notMatchedItems.Count > 0)
            {
                this._log.LogDebug(string.Format("No Matches: {0} ", string.Join(Environment.NewLine, notMatchedItems.Select(c => c.SubjectLine).ToList())));
                sb.AppendLine(Properties.Resources.ActRibbon_NoContactsMatched + Environment.NewLine);
                foreach (var c in notMatchedItems)
                {
                    sb.AppendLine("\t" + c.SubjectLine);
                }
            }

            // Return the notification formatted for display.
            return sb.ToString();
        }

        /// <summary>
        /// Check to see if the ISPA SetupDate preference indicates that it has been set.
        /// If it hasn't set it now - indicating that this task has been completed.
        /// </summary>
        private void CheckIfPreferencesAreInitialized()
        {
            // Does nothing while the primary database is disconnected. A setup date of
            // DateTime.MaxValue is read as not yet set: the user sees a message box and the
            // current time is written back as the setup date.
            try
            {
                var primaryServer = ServiceContainer.Current.Get<IActDatabaseService>().PrimaryDatabase;
                if (!primaryServer.Api.Connected)
                {
                    return;
                }

                var wrapper = HistoryRecordingOptions.GetPrimaryPreferences();
                if (wrapper.InitialPrefSetupdate == DateTime.MaxValue)
                {
                    // The message box is modal and blocks the caller, which can be any assignment
                    // to Enabled, until the user dismisses it.
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.MsgSetupPrefs, Properties.Resources.MsgTitle, MessageBoxButtons.OK);
                    
                    // indicate the prefs have been set up
                    Task.Run(async () =>
                                   {
                            var changes = new List<KeyValuePair<string, string>>
                                              {
                                                  new KeyValuePair<string, string>(wrapper.AAINITIALSETUPDATE, DateTime.Now.ToString().ToUpper())
                                              };
                            await primaryServer.Preferences.SetPreferences(changes);
                        });
                }
            }
            catch (Exception ex)
            {
                _log.LogError(ex, "CheckIfPreferencesAreInitialized");
            }
        }

        /// <summary>
        /// When exactly one mail message is selected, it prefills the CreateActivity dialog's
        /// subject, details and invitees; otherwise the dialog opens blank. A confirmed dialog is
        /// turned into an ActivityOccurrence in the active database and, on request, into an
        /// Outlook appointment.
        /// </summary>
        private void CreateActivity_Click(object sender, RibbonControlEventArgs e)
        {
            this._log.BeginMethod(this.TypeName, "CreateActivity_Click");

            var database = ServiceContainer.Current.Get<IActDatabaseService>().ActiveDatabase;
            var activities = database.Activities;
            Outlook.MailItem mailItem = null;
            OutlookApplication.MailItemData item = null;

            try
            {
                _log.LogDebug(string.Format("CreateActivity_Click * outlookExplorerSelection.Count {0}", OutlookApplication.ExplorerWindows[0].Selection.Count));
                var outlookExplorerCurrentFolderName = OutlookApplication.ExplorerWindows[0].CurrentFolder.Name;
                _log.LogDebug(string.Format("CreateActivity_Click * outlookExplorerCurrentFolderName {0}", outlookExplorerCurrentFolderName));

                var hasItemSelectedForActivity = OutlookApplication.ExplorerWindows[0].Selection.Count == 1;
                _log.LogDebug("CreateActivity_Click * The selection count is " + OutlookApplication.ExplorerWindows[0].Selection.Count);
                mailItem = hasItemSelectedForActivity ? OutlookApplication.ExplorerWindows[0].Selection[1] as Outlook.MailItem : null;

                // setup inbox
                var emails = new List<string>();
                if (mailItem != null)
                {
                    item = new OutlookApplication.MailItemData(mailItem);
                    // Inbox messages invite their sender and Sent messages invite every recipient;
                    // messages in other folders add no addresses.
                    switch (item.MailItemRootFolder)
                    {
                        case OutlookApplication.MailItemRootFolder.Inbox:
                            emails.Add(item.Originator.EmailAddress);
                            break;
                        case OutlookApplication.MailItemRootFolder.Sent:
                            foreach (var ri in item.All)
                            {
                                emails.Add(ri.EmailAddress);
                            }

                            break;
                    }
                }

                // exclude me
                var mine = OutlookApplication.GetCurrentOutlookUserEmail();
                // List.Remove drops only the first occurrence, so an address listed twice would
                // leave one copy.
                if (emails.Contains(mine.EmailAddress))
                {
                    emails.Remove(mine.EmailAddress);
                }

                var contactService = database.Contacts;
                var fields = contactService.EmailFields().Result;
                // The matched contacts become the dialog's initial invitees.
                var contacts = contactService.GetContactsFromEmail(emails, fields).Result;

                this._log.LogDebug("CreateActivity_Click * Creating an Activity");

                var contents = string.Empty;
                var subject = string.Empty;
                if (item != null)
                {
                    contents = item.PlainTextBody;
                    subject = item.Subject;
                }

                var createActivity = new CreateActivity();
                var viewModel = createActivity.ViewModel;
                viewModel.Regarding = subject;
                viewModel.Details = contents;

                contacts.ForEach(viewModel.Invitees.Add);
                var dialogResult = createActivity.ShowDialog(true);
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    this._log.LogDebug("CreateActivity_Click * Activity is to be created");

                    // The selected type may be null, leaving both type fields null. The alarm is
                    // on only for a non-zero AlarmMinutes, and priority is always "Medium".
                    var activity = new ActivityOccurrence
                                       {
                                           ActivityTypeId = viewModel.SelectedType?.Id,
                                           ActivityTypeName = viewModel.SelectedType?.Name,
                                           Contacts = viewModel.ActivityFamily,
                                           Details = viewModel.Details,
                                           EndTime = viewModel.EndDateTime,
                                           StartTime = viewModel.StartDateTime,
                                           IsPrivate = viewModel.IsPrivate,
                                           IsTimeless = viewModel.AllDay,
                                           IsAlarmed = viewModel.AlarmMinutes != 0,
                                           LeadMinutes = viewModel.AlarmMinutes,
                                           Subject = viewModel.Regarding,
                                           Location = viewModel.Location,
                                           ActivityPriorityName = "Medium",
                                           IsAlarmCleared = false,
                                           IsCleared = false,
                                       };

                    // Success is reported only when the service returns a non-null result.
                    if (activities.AddActivityOccurrence(activity).Result != null)
                    {
                        ServiceContainer.Notifications.ShowNotification("Create Activity", Properties.Resources.ActivityCreated);
                    }

                    if (viewModel.CreateOutlookAppointmentItem)
                    {
                        this.CreateOutlookAppointmentItem(viewModel);
                    }
                }
            }
            catch (Exception ex)
            {
                this._log.LogError(ex, "CreateActivity_Click");
            }
            finally
            {
                // The selected mail item's COM reference is released in every outcome, including
                // failures.
                if (mailItem != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(mailItem);
                }
            }
        }

        /// <summary>
        /// Opens a new appointment for the user with the activity's subject, all-day flag and
        /// start; a missing start becomes default(DateTime). Only when ActivityFamily is non-empty
        /// are the required attendees filled, from Invitees, without the user's own address. For
        /// example, three invitees including the user's address in any letter case give two
        /// addresses joined by ";".
        /// </summary>
        private void CreateOutlookAppointmentItem(CreateActivityViewModel vm)
        {
            var apptItem = OutlookApplication.m_Application.CreateItem(Outlook.OlItemType.olAppointmentItem) as Outlook.AppointmentItem;
            if (apptItem == null) return;

            apptItem.Subject = vm.Regarding;
            apptItem.AllDayEvent = vm.AllDay;
            apptItem.Start = vm.StartDateTime.GetValueOrDefault();
            if (vm.ActivityFamily.Count > 0)
            {
                var userEmail = OutlookApplication.GetCurrentOutlookUserEmail().EmailAddress;
                var value = string.Join(
                    ";",
                    vm.Invitees.Where(a => string.Compare(a.EmailAddress, userEmail, StringComparison.OrdinalIgnoreCase) != 0)
                        .Select(a => a.EmailAddress));
                apptItem.RequiredAttendees = value;
            }

            // The item is displayed, not saved or sent, so the user finishes and sends it from
            // Outlook.
            apptItem.Display(Type.Missing);
        }

        /// <summary>
        /// Logs only the control's Id and Tag; this handler takes no other action.
        /// </summary>
        private void ScheduleActivity_Click(object sender, RibbonControlEventArgs e)
        {
            _log.LogDebug(string.Format("Id {0}, Tag {1}", e.Control.Id, e.Control.Tag));
        }

        /// <summary>
        /// Shows the Preferences dialog on its dispatcher and waits for it to close. When it is
        /// confirmed with changes, the changes are written to the primary database, the recording
        /// options are reloaded and a saved notification is shown.
        /// </summary>
        private async void ChangePreferences_Click(object sender, RibbonControlEventArgs e)
        {
            var primaryServer = ServiceContainer.Current.Get<IActDatabaseService>().PrimaryDatabase;
            _log.LogDebug(string.Format(">>ChangePreferences_Click * Id {0} / Tag {1}", e.Control.Id, e.Control.Tag));

            var chgPreferences = new Preferences();
            _log.LogDebug("ChangePreferences_Click * Dialog created");

            try
            {
                // Stays false if ShowDialog throws, so a failed dialog is treated as cancelled.
                bool? dialogResult = false;

                _log.LogDebug("ChangePreferences_Click * -> BeginInvoke");
                await chgPreferences.Dispatcher.BeginInvoke(
                    new Action(
                        () =>
                        {
                            try
                            {
                                _log.LogDebug("ChangePreferences_Click * BeginInvoke * ShowDialog");
                                dialogResult = chgPreferences.ShowDialog(true);
                            }
                            catch (Exception ex)
                            {
                                _log.LogDebug(string.Format("ChangePreferences_Click * BeginInvoke * !!! Exception {0}", ex.Message));
                            }
                            
                        }));

                _log.LogDebug("ChangePreferences_Click * <- BeginInvoke");
                if (dialogResult != null && dialogResult.Value)
                {
                    _log.LogDebug(string.Format("ChangePreferences_Click * changes {0}", string.Join(", ", chgPreferences.ChangedPreferences.Select(p => p.Key))));
                    List<string> changeSummaryMessages = new List<string>();

                    if (chgPreferences.ChangedPreferences.Any())
                    {
                        var result = await primaryServer.Preferences.SetPreferences(chgPreferences.ChangedPreferences);
                        // Each present result key yields a summary line of changed key names
                        // joined by a newline and tab, or "NONE"; for example, two edited keys A
                        // and B give "Edited:\tA\n\tB".
                        if (result.TryGetValue("EDITED", out List<KeyValuePair<string, string>> editedList))
                        {
                            var editedString = editedList.Any() ? string.Join("\n\t", editedList.Select(kv => kv.Key)) : "NONE";
                            changeSummaryMessages.Add(string.Format("Edited:\t{0}", editedString));
                        }

                        if (result.TryGetValue("ADDED", out List<KeyValuePair<string, string>> addedList))
                        {
                            var addedString = addedList.Any() ? string.Join("\n\t", addedList.Select(kv => kv.Key)) : "NONE";
                            changeSummaryMessages.Add(string.Format("Added:\t{0}", addedString));
                        }

                        if (result.TryGetValue("FAILED", out List<KeyValuePair<string, string>> failedList))
                        {
                            var failedString = failedList.Any() ? string.Join("\n\t", failedList.Select(kv => kv.Key)) : "NONE";
                            changeSummaryMessages.Add(string.Format("Failed:\t{0}", failedString));
                        }

                        // Recording options are reloaded and the notification shown only when at
                        // least one of EDITED, ADDED or FAILED came back.
                        if (changeSummaryMessages.Any())
                        {
                            primaryServer.Preferences.SetRecordingOptions();
                            await chgPreferences.Dispatcher.BeginInvoke(
                                new Action(
                                    () =>
                                    {
                                        ServiceContainer.Notifications.ShowNotification(
                                            "Save Preferences",
                                            Properties.Resources.ActRibbon_PrefsSaved);
                                    }));
                        }
                    }
                    else
                    {
                        _log.LogDebug("ChangePreferences_Click * Preferences NOT changed");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions here are written at debug level only, not through LogError.
                _log.LogDebug(string.Format("ChangePreferences_Click * !!! Exception {0}", ex.Message));
            }
            

            _log.LogDebug("<<ChangePreferences_Click");
        }

        private void btnLearnMore_Click(object sender, RibbonControlEventArgs e)
        {
            // The address comes from resources and is opened by the shell's default handler.
            Process.Start(Properties.Resources.ActRibbon_LearnMoreURL);
        }

        /// <summary>
        /// Opens the address book for the inline reply in the active Explorer. Without an inline
        /// reply, the view model hides its selectors and the book opens for lookup only.
        /// </summary>
        private void btnAddressBook_Click(object sender, RibbonControlEventArgs e)
        {
            // obtain current inline mailitem
            var inlineMailItem = OutlookApplication.ActiveExplorer.ActiveInlineResponse as Outlook.MailItem;

            // create viewmodel
            var viewModel = new ActAddressBookViewModel(inlineMailItem);

            // hide the selectors when there is no inline MailItem
            if (inlineMailItem == null)
            {
                viewModel.HideSelectors();
            }


            var address = new ActAddressBook(viewModel);
            // Modal; the handler returns only after the address book closes.
            address.ShowDialog();
        }

        private void cboDatabases_SelectionChanged(object sender, RibbonControlEventArgs e)
        {
            // Casts the Tag back to the ActDatabase stored by InitializeDatabaseCombo and
            // activates that database by name.
            ServiceContainer.Current.Get<IActDatabaseService>().SetActive(((ActDatabase)this.cboDatabases.SelectedItem.Tag).Name);
        }

        /// <summary>
        /// ChangePreferences_Click always writes to the primary database, so the button is enabled
        /// only while the active database is the primary one.
        /// </summary>
        private void SetPreferencesEnabled()
        {
            var dbSvc = ServiceContainer.Current.Get<IActDatabaseService>();
            this.ChangePreferences.Enabled = dbSvc.ActiveDatabase.IsPrimary;
        }

        private void btnInformation_Click(object sender, RibbonControlEventArgs e)
        {
            // Shows the drop-down's explanatory tip, set in ActRibbon_Load, as a message box.
            System.Windows.MessageBox.Show(this.cboDatabases.SuperTip, Properties.Resources.Caption_Title_ActForOutlook, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
        }
    }
}
