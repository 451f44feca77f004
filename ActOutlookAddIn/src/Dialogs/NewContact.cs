using Act.WebAPI.Contracts;

namespace ActOutlookAddIn.Dialogs
{
    /// <summary>Creates a contact: its name and e-mail address, filled in from the mail.</summary>
    public class NewContact : ActDialogWindow
    {
        private readonly System.Windows.Controls.TextBox _nameBox, _emailBox;
        private Contact _theContact;

        public NewContact()
        {
            Title = Properties.Resources.ActRibbon_CreateContact;
            _nameBox = AddField("Name:");
            _emailBox = AddField("E-mail:");
            // The contact is taken from the boxes while OK is handled, on the dialog's thread.
            AddButtons(() =>
            {
                _theContact = new Contact { FullName = NewContact_ContactName.Trim(), EmailAddress = NewContact_EmailAddress.Trim() };
                return _theContact.FullName.Length > 0;
            });
        }

        public NewContact(Contact contact) : this()
        {
            NewContact_ContactName = contact?.FullName;
            NewContact_EmailAddress = contact?.EmailAddress;
        }

        public string NewContact_ContactName
        {
            get { return _nameBox.Text; }
            set { _nameBox.Text = value ?? string.Empty; }
        }

        public string NewContact_EmailAddress
        {
            get { return _emailBox.Text; }
            set { _emailBox.Text = value ?? string.Empty; }
        }

        /// <summary>The contact as entered.</summary>
        public Contact TheContact => _theContact;
    }
}
