using Act.WebAPI.Contracts;

namespace ActOutlookAddIn.Dialogs
{
    /// <summary>Creates a contact: its name and e-mail address, filled in from the mail.</summary>
    public class NewContact : ActDialogWindow
    {
        private readonly System.Windows.Controls.TextBox nameBox, emailBox;
        private Contact theContact;

        public NewContact()
        {
            Title = Properties.Resources.ActRibbon_CreateContact;
            nameBox = AddField("Name:");
            emailBox = AddField("E-mail:");
            // The contact is taken from the boxes while OK is handled, on the dialog's thread.
            AddButtons(() =>
            {
                theContact = new Contact { FullName = NewContact_ContactName.Trim(), EmailAddress = NewContact_EmailAddress.Trim() };
                return theContact.FullName.Length > 0;
            });
        }

        public NewContact(Contact contact) : this()
        {
            NewContact_ContactName = contact?.FullName;
            NewContact_EmailAddress = contact?.EmailAddress;
        }

        public string NewContact_ContactName
        {
            get { return nameBox.Text; }
            set { nameBox.Text = value ?? string.Empty; }
        }

        public string NewContact_EmailAddress
        {
            get { return emailBox.Text; }
            set { emailBox.Text = value ?? string.Empty; }
        }

        /// <summary>The contact as entered.</summary>
        public Contact TheContact => theContact;
    }
}
