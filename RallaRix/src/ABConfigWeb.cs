/*
 * Builds a three-row dialog in code. The constructor sizes the caller's arrays and fills each row
 * from them or, failing that, from the registry with the password decrypted. Each row's browse
 * button picks a PAD file. OK runs Save, which opens every PAD file, then writes or deletes each
 * registry entry and copies the row values back into the arrays. Any error is shown, and the
 * dialog stays open.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

using Act.Framework.Synchronization.Utils;

namespace RallaRix
{
    /// <summary>
    /// Sets up to three web address books (PAD file, user name, password). OK keeps them where the
    /// address-book service reads them, HKCU\Software\Act\DRADEVANOutlookAddressBooks\1 to 3, with
    /// the host, database, web address and virtual folder that the PAD file names and the password
    /// encrypted, and hands the settings back in the arrays.
    /// </summary>
    public class ABConfigWeb : Form
    {
        /// <summary>
        /// This is the same key the address-book service reads; row i is stored in subkey i + 1.
        /// </summary>
        private const string ADDRESS_BOOKS_KEY = @"Software\Act\DRADEVANOutlookAddressBooks";
        private const int BOOKS = 3;

        /// <summary>
        /// Parallel text boxes indexed by row. The constructor's passwords parameter hides the
        /// field, so the field is written as this.passwords.
        /// </summary>
        private readonly TextBox[] padFiles = new TextBox[BOOKS], users = new TextBox[BOOKS], passwords = new TextBox[BOOKS];
        private readonly Act.Security.Cryptography.Security security = new Act.Security.Cryptography.Security();

        public ABConfigWeb(ref string[] databasePaths, ref string[] usernames, ref string[] passwords)
        {
            // The arrays are filled in place when OK saves, so each holds a slot for every book.
            Array.Resize(ref databasePaths, Math.Max(BOOKS, databasePaths == null ? 0 : databasePaths.Length));
            // Math.Max keeps longer arrays at their length, and a null array becomes a new array
            // of three nulls.
            Array.Resize(ref usernames, Math.Max(BOOKS, usernames == null ? 0 : usernames.Length));
            Array.Resize(ref passwords, Math.Max(BOOKS, passwords == null ? 0 : passwords.Length));
            Text = "Web Address Books";
            ClientSize = new System.Drawing.Size(560, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new Label { Left = 30, Top = 10, Width = 240, Text = "PAD file" });
            Controls.Add(new Label { Left = 310, Top = 10, Width = 110, Text = "User name" });
            Controls.Add(new Label { Left = 430, Top = 10, Width = 110, Text = "Password" });
            for (int i = 0; i < BOOKS; i++)
            {
                // row is a fresh copy on each pass, so each browse handler keeps its own index.
                // Capturing i instead would give 3 to every button, past the last row.
                int row = i, top = 30 + i * 30;
                padFiles[i] = new TextBox { Left = 30, Top = top, Width = 240 };
                users[i] = new TextBox { Left = 310, Top = top, Width = 110 };
                this.passwords[i] = new TextBox { Left = 430, Top = top, Width = 110, PasswordChar = '*' };
                Button browse = new Button { Left = 274, Top = top - 1, Width = 28, Text = "..." };
                browse.Click += (s, e) => Browse(row);
                Controls.AddRange(new Control[] { new Label { Left = 10, Top = top + 3, Width = 20, Text = (i + 1).ToString() }, padFiles[i], browse, users[i], this.passwords[i] });
                FillRow(i, databasePaths, usernames, passwords);
            }
            Button ok = new Button { Left = 384, Top = 130, Text = "OK" };
            Button cancel = new Button { Left = 465, Top = 130, Text = "Cancel", DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            // Lambdas cannot capture ref parameters, so these locals hold the resized arrays,
            // which are the same objects the caller now has; Save fills them in place.
            string[] paths = databasePaths, names = usernames, secrets = passwords;
            ok.Click += (s, e) =>
            {
                try
                {
                    Save(paths, names, secrets);
                    DialogResult = DialogResult.OK;
                }
                catch (Exception ex)
                {
                    // Any failure, such as a PAD file that will not open, leaves DialogResult
                    // unset, so the dialog stays open.
                    MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };
        }

        /// <summary>Fills a row from the caller's arrays, else from the registry.</summary>
        private void FillRow(int i, string[] databasePaths, string[] usernames, string[] passwords)
        {
            // A non-empty path from the caller takes precedence. Otherwise the registry entry is
            // used, and a missing entry leaves the row blank.
            if (!string.IsNullOrEmpty(databasePaths[i]))
            {
                padFiles[i].Text = databasePaths[i];
                users[i].Text = usernames[i] ?? string.Empty;
                this.passwords[i].Text = passwords[i] ?? string.Empty;
                return;
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ADDRESS_BOOKS_KEY + @"\" + (i + 1)))
            {
                if (key == null) return;
                padFiles[i].Text = (string)key.GetValue("padfile") ?? string.Empty;
                users[i].Text = (string)key.GetValue("user") ?? string.Empty;
                string password = (string)key.GetValue("password");
                // An empty or absent password is not passed to Decrypt.
                this.passwords[i].Text = string.IsNullOrEmpty(password) ? string.Empty : security.Decrypt(password);
            }
        }

        private void Browse(int row)
        {
            // The file dialog starts from the row's current text.
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Pad files (*.pad)|*.pad", FileName = padFiles[row].Text })
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    padFiles[row].Text = dialog.FileName;
        }

        private void Save(string[] databasePaths, string[] usernames, string[] passwords)
        {
            // Every PAD file opens before anything is written, so a bad one leaves all rows as they were.
            PADFile[] opened = new PADFile[BOOKS];
            for (int i = 0; i < BOOKS; i++)
            {
                string pad = padFiles[i].Text.Trim();
                // Blank rows open nothing, so opened[i] stays null and the entry is deleted below.
                if (pad.Length == 0) continue;
                opened[i] = new PADFile();
                opened[i].OpenPAD(pad);
            }
            using (RegistryKey books = Registry.CurrentUser.CreateSubKey(ADDRESS_BOOKS_KEY))
            {
                for (int i = 0; i < BOOKS; i++)
                {
                    string pad = padFiles[i].Text.Trim();
                    PADFile padFile = opened[i];
                    if (padFile == null)
                    {
                        // Passing false means a missing subkey is not an error.
                        books.DeleteSubKeyTree((i + 1).ToString(), false);
                    }
                    else
                    {
                        using (RegistryKey book = books.CreateSubKey((i + 1).ToString()))
                        {
                            book.SetValue("padfile", pad);
                            // The user name is saved even when it is empty; the address-book
                            // service skips entries without one.
                            book.SetValue("user", users[i].Text.Trim());
                            book.SetValue("password", security.EncryptToString(this.passwords[i].Text));
                            book.SetValue("host", padFile.Host);
                            book.SetValue("database", padFile.DatabaseName);
                            // An absent web address or virtual folder is saved as an empty string.
                            book.SetValue("Url", padFile.Url ?? string.Empty);
                            book.SetValue("virtualName", padFile.VirtualName ?? string.Empty);
                        }
                    }
                    // Every row is copied back, blank ones as empty strings. The path and user
                    // name are trimmed; the password is not.
                    databasePaths[i] = pad;
                    usernames[i] = users[i].Text.Trim();
                    passwords[i] = this.passwords[i].Text;
                }
                // The selection is set to 0 only when none exists yet. 0 matches none of 1 to 3,
                // so the address-book service marks no book as default and FirstAddressBook
                // returns the first one.
                if (books.GetValue(string.Empty) == null)
                    books.SetValue(string.Empty, 0, RegistryValueKind.DWord);
            }
        }
    }
}
