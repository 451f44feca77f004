/*
 * Shows a modal dialog that lists recipients as duplicates, with a warning icon. Display stores
 * the list, fills the list box with one line per recipient, and then shows the form centred on the
 * parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Act.Outlook.Service.Interfaces;


namespace RallaRix
{
    public partial class DupesControl : Form
    {
        List<RecipientInfo> dupeList;

        public DupesControl()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
        }
    
        /// <summary>
        /// Blocks until the dialog is closed; button1 closes it with DialogResult.OK, as the
        /// designer sets.
        /// </summary>
        public void Display(IWin32Window parent, List<RecipientInfo> duplicates)
        {
            dupeList = duplicates;
            this.PopulateList(DuplicateContactsLB, dupeList);
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowDialog(parent);
        }
 
        protected override void OnLoad(EventArgs e)
        {
 	        base.OnLoad(e);
            // Sizes the picture box to the system warning icon's bitmap, so the icon is shown at
            // its own size.
            Icon icon = SystemIcons.Warning;
            this.pictureBox1.Image = icon.ToBitmap();
            this.pictureBox1.Size = this.pictureBox1.Image.Size;
        }

        /// <summary>
        /// Does nothing when either argument is null, and clears any earlier entries before adding
        /// new ones.
        /// </summary>
        private void PopulateList(ListBox list, List<RecipientInfo> items)
        {
            if (list != null && items != null)
            {
                list.Items.Clear();
                for (int count = 0; count < items.Count; count++)
                {
                    RecipientInfo resolved = items[count];
                    string name = resolved.DisplayName;
                    string addr = resolved.EmailAddress;

                    if (addr != null && addr.Length > 0 && name.CompareTo(addr) != 0)
                    {
                        name += " (";
                        name += addr;
                        name += ")";
                    }

                    if(items != null)
                        list.Items.Add(name);
                }
            }
        }

    }
}
