using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using ActOutlookAddIn.Services;

namespace ActOutlookAddIn.Dialogs
{
    /// <summary>The e-mail history preferences of the primary database; OK lists what changed.</summary>
    public class Preferences : ActDialogWindow
    {
        private readonly List<Func<KeyValuePair<string, string>>> _editors = new List<Func<KeyValuePair<string, string>>>();
        private readonly Dictionary<string, string> _initial = new Dictionary<string, string>();
        private List<KeyValuePair<string, string>> _changedPreferences;

        public Preferences()
        {
            Title = Properties.Resources.ActRibbon_ChangePreferences;
            var options = HistoryRecordingOptions.GetPrimaryPreferences();
            Choice("Sent e-mail history:", options.AASENTHISTORYTYPE, options.AASentHistoryType);
            Check("Sent e-mail history is private", options.AASENTHISTORYISPRIVATE, options.AASentHistoryIsPrivate);
            Check("Exclude my record from sent e-mail", options.AASENTEXCLUDEMYRECORD, options.AASentExcludeMyRecord);
            Choice("Received e-mail history:", options.AARCVDHISTORYTYPE, options.AARcvdHistoryType);
            Check("Received e-mail history is private", options.AARCVDHISTORYISPRIVATE, options.AARcvdHistoryIsPrivate);
            Choice("Attached e-mail history:", options.QAHISTORYTYPE, options.QAHistoryType);
            Check("Attached e-mail history is private", options.QAHISTORYISPRIVATE, options.QAHistoryIsPrivate);
            Choice("Attach to:", options.QACONTACTSTOBEATTACHED, options.QAContactsToBeAttached);
            Check("Create missing contacts", options.QACREATEMISSINGCONTACTS, options.QACreateMissingContacts);
            Check("Exclude my record when attaching", options.QAEXCLUDEMYRECORDFORCONTACTS, options.QAExcludeMyRecordForContacts);
            Check("Notify me of unmatched contacts", options.NOTIFYUNMATCHEDCONTACTS, options.NotifyNonExistingContacts);
            Choice("Accepted invitations:", options.InvitationCreateActivity, options.AppointmentEditCreateOptions);
            // The changes are taken from the controls while OK is handled, on the dialog's thread.
            AddButtons(() =>
            {
                _changedPreferences = _editors.Select(e => e()).Where(p => _initial[p.Key] != p.Value).ToList();
                return true;
            });
        }

        /// <summary>The preferences whose value the user changed, by key.</summary>
        public List<KeyValuePair<string, string>> ChangedPreferences => _changedPreferences;

        private void Choice<T>(string label, string key, T value) where T : struct
        {
            _initial[key] = value.ToString();
            var combo = AddChoice(label, Enum.GetValues(typeof(T)).Cast<T>().Where(v => v.ToString() != "Invalid").ToList(), value);
            _editors.Add(() => new KeyValuePair<string, string>(key, combo.SelectedItem?.ToString() ?? _initial[key]));
        }

        private void Check(string label, string key, bool value)
        {
            _initial[key] = value.ToString().ToUpper();
            var check = AddCheck(label, value);
            _editors.Add(() => new KeyValuePair<string, string>(key, (check.IsChecked == true).ToString().ToUpper()));
        }
    }
}
