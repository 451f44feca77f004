/*
 * Wraps a drop-down-only combo box that lists database infos and exposes them as a typed list and
 * a typed selection.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Act.Outlook.Service.Interfaces;

namespace Act.Outlook.Service.Web
{
    /// <summary>Lets the user choose one of the configured databases.</summary>
    public class SelectActDatabaseControl : UserControl
    {
        private readonly ComboBox databaseComboBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };

        public SelectActDatabaseControl()
        {
            Height = databaseComboBox.Height;
            Controls.Add(databaseComboBox);
        }

        public List<IDatabaseInfo> Items
        {
            // Each read returns a new copy, so changing the returned list does not change the
            // combo box.
            get { return new List<IDatabaseInfo>(System.Linq.Enumerable.Cast<IDatabaseInfo>(databaseComboBox.Items)); }
            set
            {
                databaseComboBox.Items.Clear();
                // Setting the list replaces every entry, and clearing the entries also drops the
                // current selection.
                databaseComboBox.Items.AddRange(value.ToArray());
            }
        }

        /// <summary>The chosen database; setting one that is not listed clears the choice.</summary>
        public IDatabaseInfo SelectedItem
        {
            get { return databaseComboBox.SelectedItem as IDatabaseInfo; }
            // IndexOf matches by Equals; a value that is not found gives -1, the same index that
            // null sets.
            set { databaseComboBox.SelectedIndex = value == null ? -1 : databaseComboBox.Items.IndexOf(value); }
        }
    }
}
