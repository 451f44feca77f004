/*
 * Backs a dialog that shows contacts already linked to an email next to contacts that are not
 * linked yet. The user can link an unmatched contact either to a contact picked from the address
 * book or to a newly created contact. Each link records the mail as history in the database. On
 * success the contact moves from the unmatched list to the existing list, and every attempt
 * appends a CreateAction with its outcome. The view supplies owner windows through GetParentWindow
 * and closes itself when CloseRequested fires.
 */
using Act.WebAPI;
using Act.WebAPI.Contracts;
using ActOutlookAddIn.Services;
using ActOutlookAddIn.WPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace ActOutlookAddIn.Dialogs
{
    public class AttachResultsDialogViewModel : INotifyPropertyChanged, IDisposable
    {
        private readonly ILogSupport _log;
        /// <summary>
        /// Backing field of SelectedUnmatched. Both attach commands are enabled only while it is
        /// non-null, and DoAttachToNew prefills the new-contact form from it.
        /// </summary>
        private Contact _selectedUnmatched;
        private ActDatabase _database;
        public OutlookApplication.MailItemData MailData { get; set; }
        public HistoryEmailRecordingOption HistoryRecordingOption { get; set; }
        public ICommand OkCommand { get; set; }
        public ICommand AttachToNewContactCommand { get; set; }
        public ICommand AttachToDifferentContactCommand { get; set; }
        public BindingList<Contact> ExistingContacts { get; set; }
        /// <summary>
        /// Contacts still without history for this mail. A successful attach removes
        /// SelectedUnmatched here, not the contact that was picked or created, so the row the user
        /// chose is the one that disappears.
        /// </summary>
        public BindingList<Contact> UnmatchedContacts { get; set; }
        public Contact SelectedUnmatched
        {
            get { return _selectedUnmatched; }
            set
            {
                if (_selectedUnmatched == value) { return; }
                _selectedUnmatched = value;
                OnPropertyChanged(nameof(SelectedUnmatched));
            }
        }
        public bool IsPrivate { get; set; }
        /// <summary>
        /// Outcome log filled by both attach commands, one entry per attempt: Create when
        /// AddHistory returned an id, NotCreated when it returned null or empty. The constructor
        /// does not create it, so the caller must assign it before either attach command runs.
        /// </summary>
        public List<CreateAction> Actions { get; set; }

        public string Subject { get; set; }

        public AttachResultsDialogViewModel(ActDatabase database)
        {
            _database = database;
            OkCommand = new CommandBase(CanOk, DoOk);
            AttachToNewContactCommand = new CommandBase(CanAttachToNew, DoAttachToNew);
            AttachToDifferentContactCommand = new CommandBase(CanAttachToDiff, DoAttachToDiff);
            ExistingContacts = new BindingList<Contact>();
            UnmatchedContacts = new BindingList<Contact>();
            _log = ServiceContainer.Current.Get<ILogSupport>();
        }

        public event EventHandler<EventArgs> CloseRequested;
        /// <summary>
        /// Raised so the view can fill in GetParentWindowArgs.Parent, which becomes the Owner of
        /// each child dialog opened here.
        /// </summary>
        public event EventHandler<GetParentWindowArgs> GetParentWindow;

        /// <summary>
        /// Opens the address book as a single-select search view, takes the first picked contact
        /// and records the mail against it. A cancelled dialog or a null selection does nothing. As
        /// an async void command handler it returns no task, so callers cannot await it or observe
        /// its failures.
        /// </summary>
        private async void DoAttachToDiff(object obj)
        {
            var dlg = new ActAddressBook(new ActAddressBookViewModel() { IsContactPicker = false, IsEmailCompose = false, IsSearchView = true});
            dlg.SetSingleSelect();
            var args = new GetParentWindowArgs();
            GetParentWindow?.Invoke(this, args);
            dlg.Owner = args.Parent;
            var result = dlg.ShowDialog().GetValueOrDefault();
            if (result)
            {
                List<Contact> selected = dlg.GetSelectedContacts();
                if (selected != null)
                {
                    Contact contact = selected[0];
                    var historyId = await _database.Activities.AddHistory(new List<Contact> { contact }, MailData, HistoryRecordingOption, new OptionsWrapper(_database), IsPrivate, false);
                    // An empty id counts as failure: both contact lists stay as they are and the
                    // attempt is logged as NotCreated.
                    if (!string.IsNullOrEmpty(historyId))
                    {
                        ExistingContacts.Add(contact);
                        UnmatchedContacts.Remove(SelectedUnmatched);
                        // While nothing is selected, CanAttachToNew and CanAttachToDiff return false,
                        // so both attach commands stay disabled until another unmatched contact is
                        // chosen.
                        SelectedUnmatched = null;
                        Actions.Add(new CreateAction()
                        {
                            Status = CreateStatus.Create,
                            Contacts = new List<Contact> { contact },
                            SubjectLine = Subject
                        });
                    }
                    else
                    {
                        Actions.Add(new CreateAction()
                        {
                            Status = CreateStatus.NotCreated,
                            Contacts = new List<Contact> { contact },
                            SubjectLine = Subject
                        });

                    }
                }
            }
        }

        private bool CanAttachToDiff(object arg)
        {
            return SelectedUnmatched != null;
        }

        /// <summary>
        /// Shows the new-contact form prefilled from the selected unmatched contact. On OK the
        /// contact is saved first, so the id returned by AddContact is on it before history is
        /// recorded against it.
        /// </summary>
        private async void DoAttachToNew(object obj)
        {
            var newDlg = new NewContact(_selectedUnmatched) { Topmost = true };
            var args = new GetParentWindowArgs();
            GetParentWindow?.Invoke(this, args);
            newDlg.Owner = args.Parent;
            var result = newDlg.ShowDialog().GetValueOrDefault();
            if (result)
            {
                Contact created = newDlg.TheContact;
                created.Id = await _database.Contacts.AddContact(created);
                var historyId = await _database.Activities.AddHistory(new List<Contact> { created }, MailData, HistoryRecordingOption, new OptionsWrapper(_database), IsPrivate, false);
                // If history fails here, AddContact has already stored the contact. Only the lists
                // are left unchanged, and the action is marked NotCreated.
                if (!string.IsNullOrEmpty(historyId))
                {
                    ExistingContacts.Add(created);
                    UnmatchedContacts.Remove(SelectedUnmatched);
                    SelectedUnmatched = null;
                    Actions.Add(new CreateAction()
                    {
                        Status = CreateStatus.Create,
                        Contacts = new List<Contact> { created },
                        SubjectLine = Subject
                    });
                }
                else
                {
                    Actions.Add(new CreateAction()
                    {
                        Status = CreateStatus.NotCreated,
                        Contacts = new List<Contact> { created },
                        SubjectLine = Subject
                    });

                }
            }
        }

        private bool CanAttachToNew(object arg)
        {
            return SelectedUnmatched != null;
        }

        /// <summary>
        /// OK only asks the view to close. The attach commands have already written their results,
        /// so nothing is saved here.
        /// </summary>
        private void DoOk(object content)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private bool CanOk(object content) => true;

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Releases the mail data through IDisposable; the null-conditional call skips a null
        /// MailData.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)MailData)?.Dispose();
        }
    }
}
