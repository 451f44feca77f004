using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Act.WebAPI.Contracts;
using ActOutlookAddIn.Services;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ActOutlookAddIn.Dialogs
{
    /// <summary>
    /// The database's address book: search the active database's contacts and collect them in
    /// Selected; with a mail being written, the chosen contacts become its recipients.
    /// </summary>
    public class ActAddressBookViewModel
    {
        private readonly Outlook.MailItem composedMail;

        public ActAddressBookViewModel()
        {
        }

        public ActAddressBookViewModel(Outlook.MailItem composedMail)
        {
            this.composedMail = composedMail;
            IsEmailCompose = composedMail != null;
        }

        public bool IsContactPicker { get; set; } = true;
        public bool IsEmailCompose { get; set; }
        public bool IsSearchView { get; set; } = true;
        public bool SelectorsVisible { get; private set; } = true;
        public BindingList<Contact> SearchResults { get; } = new BindingList<Contact>();
        public BindingList<Contact> Selected { get; } = new BindingList<Contact>();

        private static ActDatabase Database => ServiceContainer.Current.Get<IActDatabaseService>().ActiveDatabase;

        /// <summary>Selects the contacts that hold these addresses.</summary>
        public void AddExistingContacts(string[] emails)
        {
            IContactService contacts = Database.Contacts;
            foreach (Contact contact in contacts.GetContactsFromEmail(emails.ToList(), contacts.EmailFields().Result).Result)
                if (!Selected.Any(s => s.Id == contact.Id))
                    Selected.Add(contact);
        }

        /// <summary>Without a mail being written there is nowhere to put recipients.</summary>
        public void HideSelectors() => SelectorsVisible = false;

        public void Search(string text)
        {
            SearchResults.Clear();
            foreach (Contact contact in Database.Api.SearchContacts(text))
                SearchResults.Add(contact);
        }

        /// <summary>Adds the selected contacts' addresses to the mail being written.</summary>
        public void AddSelectedToMail()
        {
            if (composedMail == null) return;
            foreach (Contact contact in Selected.Where(c => !string.IsNullOrEmpty(c.EmailAddress)))
                composedMail.Recipients.Add(contact.EmailAddress);
        }
    }

    public class ActAddressBook : ActDialogWindow
    {
        private readonly ActAddressBookViewModel viewModel;
        private readonly ListBox results = new ListBox { Height = 150, DisplayMemberPath = "FullName" };
        private readonly ListBox selected = new ListBox { Height = 100, DisplayMemberPath = "FullName" };
        private bool singleSelect;

        public bool _Cancelled = true;

        public ActAddressBook(ActAddressBookViewModel viewModel)
        {
            this.viewModel = viewModel;
            Title = Properties.Resources.ActAddressBook_Title;
            TextBox search = AddField("Search:");
            Button find = new Button { Content = "Find", HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 75 };
            find.Click += (s, e) => viewModel.Search(search.Text);
            Panel.Children.Add(find);
            results.ItemsSource = viewModel.SearchResults;
            Panel.Children.Add(results);
            Button add = new Button { Content = "Add", HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 75 };
            add.Click += (s, e) =>
            {
                if (results.SelectedItem is Contact contact && !viewModel.Selected.Contains(contact))
                {
                    if (singleSelect) viewModel.Selected.Clear();
                    viewModel.Selected.Add(contact);
                }
            };
            Panel.Children.Add(add);
            selected.ItemsSource = viewModel.Selected;
            Panel.Children.Add(selected);
            AddButtons(() =>
            {
                _Cancelled = false;
                if (viewModel.IsEmailCompose && viewModel.SelectorsVisible) viewModel.AddSelectedToMail();
                return true;
            });
        }

        public void SetSingleSelect() => singleSelect = true;

        public List<Contact> GetSelectedContacts() => viewModel.Selected.Count > 0 ? viewModel.Selected.ToList() : null;
    }
}
