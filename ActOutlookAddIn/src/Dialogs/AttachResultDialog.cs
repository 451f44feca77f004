using System.Windows;
using System.Windows.Controls;
using ActOutlookAddIn.Services;

namespace ActOutlookAddIn.Dialogs
{
    /// <summary>The contacts a mail was attached to and the addresses that matched none; these can go to a new or another contact.</summary>
    public class AttachResultDialog : ActDialogWindow
    {
        public AttachResultDialog(ActDatabase database)
        {
            ViewModel = new AttachResultsDialogViewModel(database);
            ViewModel.GetParentWindow += (s, e) => e.Parent = this;
            Title = Properties.Resources.CreateHistory;
            DataContext = ViewModel;
            Panel.Children.Add(new Label { Content = "Attached to:" });
            Panel.Children.Add(new ListBox { Height = 100, ItemsSource = ViewModel.ExistingContacts, DisplayMemberPath = "FullName" });
            Panel.Children.Add(new Label { Content = "Not matched:" });
            var unmatched = new ListBox { Height = 100, ItemsSource = ViewModel.UnmatchedContacts, DisplayMemberPath = "EmailAddress" };
            unmatched.SelectionChanged += (s, e) => ViewModel.SelectedUnmatched = unmatched.SelectedItem as Act.WebAPI.Contracts.Contact;
            Panel.Children.Add(unmatched);
            Panel.Children.Add(new Button { Content = "Attach to a new contact...", Command = ViewModel.AttachToNewContactCommand });
            Panel.Children.Add(new Button { Content = "Attach to another contact...", Command = ViewModel.AttachToDifferentContactCommand });
            Panel.Children.Add(new Button { Content = "OK", IsDefault = true, Command = ViewModel.OkCommand, HorizontalAlignment = HorizontalAlignment.Right, MinWidth = 75 });
            Closed += (s, e) => ViewModel.Dispose();
        }

        public AttachResultsDialogViewModel ViewModel { get; }
    }
}
