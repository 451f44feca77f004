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
        private readonly Outlook.MailItem _composedMail;

        public ActAddressBookViewModel()
        {
        }

        public ActAddressBookViewModel(Outlook.MailItem composedMail)
        {
            _composedMail = composedMail;
            IsEmailCompose = _composedMail != null;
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
            var contacts = Database.Contacts;
            foreach (var contact in contacts.GetContactsFromEmail(emails.ToList(), contacts.EmailFields().Result).Result)
                if (!Selected.Any(s => s.Id == contact.Id))
                    Selected.Add(contact);
        }

        /// <summary>Without a mail being written there is nowhere to put recipients.</summary>
        public void HideSelectors() => SelectorsVisible = false;

        public void Search(string text)
        {
            SearchResults.Clear();
            foreach (var contact in Database.Api.SearchContacts(text))
                SearchResults.Add(contact);
        }

        /// <summary>Adds the selected contacts' addresses to the mail being written.</summary>
        public void AddSelectedToMail()
        {
            if (_composedMail == null) return;
            foreach (var contact in Selected.Where(c => !string.IsNullOrEmpty(c.EmailAddress)))
                _composedMail.Recipients.Add(contact.EmailAddress);
        }
    }

    public class ActAddressBook : ActDialogWindow
    {
        private readonly ActAddressBookViewModel _viewModel;
        private readonly ListBox _results = new ListBox { Height = 150, DisplayMemberPath = "FullName" };
        private readonly ListBox _selected = new ListBox { Height = 100, DisplayMemberPath = "FullName" };
        private bool _singleSelect;

        public bool Cancelled = true;

        public ActAddressBook(ActAddressBookViewModel viewModel)
        {
            _viewModel = viewModel;
            Title = Properties.Resources.ActAddressBook_Title;
            var search = AddField("Search:");
            var find = new Button { Content = "Find", HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 75 };
            find.Click += (s, e) => _viewModel.Search(search.Text);
            Panel.Children.Add(find);
            _results.ItemsSource = _viewModel.SearchResults;
            Panel.Children.Add(_results);
            var add = new Button { Content = "Add", HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 75 };
            add.Click += (s, e) =>
            {
                if (_results.SelectedItem is Contact contact && !_viewModel.Selected.Contains(contact))
                {
                    if (_singleSelect) _viewModel.Selected.Clear();
                    _viewModel.Selected.Add(contact);
                }
            };
            Panel.Children.Add(add);
            _selected.ItemsSource = _viewModel.Selected;
            Panel.Children.Add(_selected);
            AddButtons(() =>
            {
                Cancelled = false;
                if (_viewModel.IsEmailCompose && _viewModel.SelectorsVisible) _viewModel.AddSelectedToMail();
                return true;
            });
        }

        public void SetSingleSelect() => _singleSelect = true;

        public List<Contact> GetSelectedContacts() => _viewModel.Selected.Count > 0 ? _viewModel.Selected.ToList() : null;
    }
}
