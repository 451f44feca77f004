/*
 * Builds a fixed-size dialog in code. The constructor lists the configured address books,
 * preselects the one matching the given database and pre-ticks the given contacts. Search queries
 * the web service for the chosen book and rebuilds the list while keeping the ticks. OK closes the
 * dialog only when something is ticked. The caller reads SelectedDatabaseItem, PrivateHistory and
 * AttachContacts after the dialog closes.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Act.Outlook.Service.Interfaces;
using Act.Outlook.Service.Web.OutlookHistoryService;

namespace Act.Outlook.Service.Web
{
    /// <summary>
    /// Chooses the contacts to attach: the database, a search of its contacts through the web
    /// service, the ticked contacts and whether the history is private.
    /// </summary>
    public class SelectContactsDialog : Form
    {
        /// <summary>
        /// Search uses this proxy; the helper builds the database string that each query sends.
        /// </summary>
        private readonly DRADEVANHistoryService service;
        private readonly WebServiceHelper helper;
        private readonly SelectActDatabaseControl databaseControl = new SelectActDatabaseControl { Left = 12, Top = 12, Width = 360 };
        private readonly TextBox searchTextBox = new TextBox { Left = 12, Top = 44, Width = 270 };
        private readonly Button searchButton = new Button { Left = 292, Top = 42, Width = 80, Text = "&Search" };
        /// <summary>
        /// CheckOnClick ticks an item on a single click, and the ticked items are the dialog's
        /// result.
        /// </summary>
        private readonly CheckedListBox contactsListBox = new CheckedListBox { Left = 12, Top = 74, Width = 360, Height = 200, CheckOnClick = true };
        private readonly CheckBox privateCheckBox = new CheckBox { Left = 12, Top = 284, Width = 200, Text = "&Private history" };
        private readonly Button okButton = new Button { Left = 212, Top = 312, Text = "OK" };
        /// <summary>
        /// Only Cancel carries a DialogResult, so clicking OK does not close the form by itself;
        /// the click handler decides.
        /// </summary>
        private readonly Button cancelButton = new Button { Left = 297, Top = 312, Text = "Cancel", DialogResult = DialogResult.Cancel };

        public SelectContactsDialog(IServiceProvider services, DRADEVANHistoryService service, WebDatabaseInfo databaseInfo, OutlookContact[] selectedContacts, bool createNewContact)
        {
            this.service = service;
            helper = new WebServiceHelper(services);
            Text = strings.ACTShortName;
            ClientSize = new System.Drawing.Size(384, 347);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.AddRange(new Control[] { databaseControl, searchTextBox, searchButton, contactsListBox, privateCheckBox, okButton, cancelButton });

            databaseControl.Items = ((IOutlookAddressBookService)services.GetService(typeof(IOutlookAddressBookService))).AddressBooks;
            // Books are matched by Database. When none matches, the first book is chosen, and with
            // no books the selection is cleared.
            databaseControl.SelectedItem = databaseControl.Items.FirstOrDefault(d => d.Database == databaseInfo.Database) ?? databaseControl.Items.FirstOrDefault();
            // A null contact array is treated as empty, and the given contacts start ticked.
            foreach (OutlookContact contact in selectedContacts ?? new OutlookContact[0])
                contactsListBox.Items.Add(contact, true);
            searchButton.Click += (s, e) => Search();
            okButton.Click += (s, e) =>
            {
                // With nothing ticked, the message is shown and DialogResult stays unset, so the
                // dialog stays open.
                if (AttachContacts.Length == 0)
                    MessageBox.Show(this, strings.NoContactsSelectedMessage, strings.ACTShortName);
                else
                    DialogResult = DialogResult.OK;
            };
        }

        /// <summary>Lists the contacts of the chosen database that contain the search text, keeping the ticked ones.</summary>
        private void Search()
        {
            // The ticks are read before the list is cleared, because clearing would lose them.
            OutlookContact[] ticked = AttachContacts;
            OutlookContact[] found = service.QueryContaining(helper.GetDBInfoStringEncrypted(SelectedDatabaseItem), searchTextBox.Text);
            contactsListBox.Items.Clear();
            foreach (OutlookContact contact in ticked)
                contactsListBox.Items.Add(contact, true);
            // Found contacts that are already ticked are skipped by ID. Example: with A ticked and
            // a search that returns A and B, the list becomes A ticked, then B unticked.
            foreach (OutlookContact contact in found.Where(f => !ticked.Any(t => t.ID == f.ID)))
                contactsListBox.Items.Add(contact, false);
        }

        public WebABDatabaseItem SelectedDatabaseItem
        {
            // Null when nothing is chosen or when the choice is not a WebABDatabaseItem.
            get { return databaseControl.SelectedItem as WebABDatabaseItem; }
        }

        public bool PrivateHistory
        {
            get { return privateCheckBox.Checked; }
        }

        public OutlookContact[] AttachContacts
        {
            get { return contactsListBox.CheckedItems.Cast<OutlookContact>().ToArray(); }
        }
    }
}
