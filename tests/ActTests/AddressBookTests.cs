using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Act.Framework.Interop;
using Act.Outlook.Service.Interfaces;
using Act.Outlook.Service.Shared;
using Act.Outlook.Service.Web;
using Microsoft.Win32;
using RallaRix;
using RallaRix.Dialogs;
using Xunit;

namespace ActTests
{
    /// <summary>The address-book COM objects of RallaRix as the native provider calls them.</summary>
    public class AddressBookTests : WebServiceFixture
    {
        /// <summary>
        /// The database name becomes the PAD file name; LogOn resolves it to a configured book, so
        /// "Unknown" matches none.
        /// </summary>
        private static string Pad(string database) => "/books/" + database + ".pad";

        [Fact]
        public void LogOnTestsThePadFilesBookAndCachesTheResult()
        {
            Book(1, "Sales", "chris", "secret");
            Book(2, "Support", "chris", "wrong");
            IActFramework framework = new WebFramework();
            framework.LogOn(Pad("Sales"), "chris", "secret");
            Assert.True(framework.IsLoggedOn);
            Assert.NotNull(framework.Contacts);

            // With the service stopped, the same book and credentials still log on, so the earlier
            // successful result is cached and reused.
            server.Stop();
            framework.LogOn(Pad("Sales"), "chris", "secret");
            Assert.True(framework.IsLoggedOn);

            // This book has not logged on before and the service is down, so the cached Sales
            // result must not carry over.
            framework.LogOn(Pad("Support"), "chris", "secret");
            Assert.False(framework.IsLoggedOn);
            framework.LogOn(Pad("Unknown"), "chris", "secret");
            Assert.False(framework.IsLoggedOn);

            framework.LogOn(Pad("Sales"), "chris", "secret");
            // LogOff also drops the contact manager, so Contacts reads null afterwards.
            framework.LogOff();
            Assert.False(framework.IsLoggedOn);
            Assert.Null(framework.Contacts);
        }

        [Fact]
        public void ContactsAreBrowsedQueriedAndAnUnreachableServiceReported()
        {
            Book(1, "Sales", "chris", "secret");
            IActFramework framework = new WebFramework();
            framework.LogOn(Pad("Sales"), "chris", "secret");
            IActContactManager contacts = framework.Contacts;
            DRADEVANOutlookContactManager manager = (DRADEVANOutlookContactManager)contacts;

            // GetAllEmails loads the whole book: three contacts, with the cursor on the first.
            contacts.GetAllEmails();
            Assert.Equal(3, contacts.Count);
            Assert.Equal(new object[] { "Ann Lee", "Ann", "Lee", "Lee Imports", "ann@lee.example" },
                new object[] { contacts.Name, contacts.FirstName, contacts.LastName, contacts.CompanyName, contacts.BusinessEmail });
            // The email cursor walks the current contact's addresses: FirstEmail gives the
            // business one, one NextEmail gives the second, and a further call sets IsEmailEOF.
            manager.FirstEmail();
            Assert.True(manager.NextEmail());
            Assert.Equal("ann.lee@home.example", manager.CurrentEmail);
            Assert.False(manager.NextEmail());
            Assert.True(manager.IsEmailEOF);

            // With three contacts, two Next calls succeed and the third runs past the end.
            Assert.True(contacts.Next());
            Assert.True(contacts.Next());
            Assert.False(contacts.Next());
            Assert.True(contacts.IsEOF);
            // Position is zero-based, so 1 is the second contact.
            manager.Position = 1;
            Assert.Equal("Bob Stone", contacts.Name);
            contacts.First();
            Assert.Equal(0, contacts.Index);

            // The query narrows Count to the matches, and the lower-case term still finds "Bob
            // Stone".
            contacts.QueryContaining("stone");
            contacts.First();
            Assert.Equal(1, contacts.Count);
            Assert.Equal("Bob Stone", contacts.Name);

            server.Stop();
            // The unreachable service shows a message box, which must be closed or the call never
            // returns; the text stays in LastError.
            UiHelper.Answering(f => f.GetType().Name == "MessageBoxForm", f => f.Close(), contacts.GetAllEmails);
            Assert.Equal("The web service can not be reached. Check the address book settings and the network.", contacts.LastError);
        }

        [Fact]
        public void SetupDialogKeepsTheBooksWhereTheServiceListsThem()
        {
            string pad = System.IO.Path.Combine(Repo.Root, "examples", "addressbook", "Sales.pad");
            string[] paths = { pad }, users = { "chris" }, passwords = { "secret" };
            // The arrays are passed by ref, so the dialog's rows are written back into them.
            Action show = () => ((IWebAddressBook)new WebAddressBook()).ShowConfigDlg(0, ref paths, ref users, ref passwords);
            // A PAD file that can't be read (row 2, the first empty box) is reported and the dialog stays with
            // the user's rows; nothing is kept until every row reads, so Cancel then leaves all as it was.
            Action<Form> refuse = f =>
            {
                UiHelper.Find<TextBox>(f, "chris").Text = "nadia";
                // An empty title finds the first empty box, which is row 2's PAD path.
                UiHelper.Find<TextBox>(f, "").Text = pad + ".missing";
                UiHelper.Find<Button>(f, "OK").PerformClick();
            };
            UiHelper.AnsweringAfterRefusal(f => f is ABConfigWeb, refuse, f => UiHelper.Find<Button>(f, "Cancel").PerformClick(), show);
            IOutlookAddressBookService service = (IOutlookAddressBookService)Services.GetServiceProvider().GetService(typeof(IOutlookAddressBookService));
            // After Cancel the arrays come back with the dialog's three rows: row 1's user name is
            // unchanged, the others are null, and no book is stored.
            Assert.Equal(new[] { "chris", null, null }, users);
            Assert.Empty(service.AddressBooks);

            UiHelper.AnsweringAfterRefusal(f => f is ABConfigWeb, refuse, f =>
            {
                // The refused OK runs first, then the path is corrected and row 2 gets a user
                // name.
                UiHelper.Find<TextBox>(f, pad + ".missing").Text = pad;
                UiHelper.Find<TextBox>(f, "").Text = "nadia"; // row 2's user name
                UiHelper.Find<Button>(f, "OK").PerformClick();
            }, show);
            // The empty third row is still returned but does not become a book, so two books
            // remain.
            Assert.Equal(new[] { pad, pad, "" }, paths);
            List<IDatabaseInfo> books = service.AddressBooks;
            Assert.Equal(2, books.Count);
            IDatabaseInfo book = books[0];
            // Host and database come from the PAD file, not from the row; the URL comes from the
            // configuration.
            Assert.Equal(new[] { pad, "SRV1", "Sales", "nadia", "http://127.0.0.1:8790" }, new[] { book.PadFile, book.Host, book.Database, book.UserName, ((WebDatabaseInfo)book).Url });
            // The password is stored encrypted and decrypts to the text in the row.
            Assert.Equal("secret", new Act.Security.Cryptography.Security().Decrypt(book.Password));
        }

        [Fact]
        public void RecipientsAreCreatedInTheBackgroundAndDupesListed()
        {
            Book(1, "Sales", "chris", "secret", selected: true);
            List<RecipientInfo> recipients = new List<RecipientInfo>
            {
                new RecipientInfo("eve@park.example", "Eve Park"),
                new RecipientInfo("ann@lee.example", "Ann L"),
                new RecipientInfo("gus@x.example", "Gus"),
            };
            ProgressControl task = new ProgressControl(recipients, DatabaseControlHelper.ConfiguredDatabase);
            task.Run();
            // Only Ann's address already exists, so Ann alone is a dupe, under the display name
            // given here.
            Assert.Equal(new[] { "Ann L" }, task.Dupes.Select(d => d.DisplayName));

            string[] listed = null;
            // Each dupe is listed as display name followed by its address in brackets.
            UiHelper.Answering(f => f is DupesControl, f => { listed = UiHelper.Find<ListBox>(f).Items.Cast<string>().ToArray(); f.Close(); },
                () => new DupesControl().Display(null, task.Dupes));
            Assert.Equal(new[] { "Ann L (ann@lee.example)" }, listed);

            // The close box and Cancel, pressed while the first recipient is in hand, halt the task
            // and keep the dialog until the task is done: the rest are not created.
            ProgressControl halted = new ProgressControl(new List<RecipientInfo> { new RecipientInfo("eve@park.example", "Eve Park"), new RecipientInfo("hal@x.example", "Hal") }, DatabaseControlHelper.ConfiguredDatabase);
            ManualResetEvent pressed = new ManualResetEvent(false);
            int handled = 0;
            bool keptOpen = false;
            // The handler holds the worker on the first recipient until the dialog has been
            // pressed; the 10 s timeout stops a failing run from hanging.
            halted.Progress += (s, e) => { handled++; pressed.WaitOne(10000); };
            UiHelper.Answering(f => f is BackgroundTaskProgressDialog, f =>
            {
                f.Close();
                UiHelper.Find<Button>(f, "Cancel").PerformClick();
                // This is read before pressed is set, while the task is still running, so the
                // dialog must still be visible.
                keptOpen = f.Visible && halted.Cancelled;
                pressed.Set();
            }, halted.Run);
            Assert.True(keptOpen);
            Assert.Equal(1, handled);
            // Eve Park was created by the first task above, so here it is a dupe; Hal is never
            // reached.
            Assert.Equal(new[] { "Eve Park" }, halted.Dupes.Select(d => d.DisplayName));
        }

        [Fact]
        public void ConfiguredDatabaseCredentialsAndSelector()
        {
            Book(1, "Sales", "chris", "secret");
            Book(2, "Support", "kim", "pw", selected: true);
            // The selected book wins over the lower-numbered one.
            Assert.Equal("Support", DatabaseControlHelper.ConfiguredDatabase.Database);
            Assert.StartsWith("kim:", DatabaseControlHelper.ConfiguredUserCredentials);

            // This entry has no values and is left out of the selector.
            Registry.CurrentUser.CreateSubKey(BooksKey + @"\3").Close(); // an entry without a pad file or user
            SelectActDatabaseControl control = new SelectActDatabaseControl();
            DatabaseControlHelper.LoadControl(control);
            Assert.Equal(new[] { "Sales", "Support" }, control.Items.Select(i => i.Database));
            Assert.Equal("Support", control.SelectedItem.Database);

            using (RegistryKey books = Registry.CurrentUser.CreateSubKey(BooksKey))
                books.SetValue(string.Empty, 0, RegistryValueKind.DWord);
            Assert.Equal("Sales", DatabaseControlHelper.ConfiguredDatabase.Database);
            Registry.CurrentUser.DeleteSubKeyTree(BooksKey);
            Registry.CurrentUser.CreateSubKey(BooksKey).Close();
            // An empty key and a missing key both raise the no-address-books exception.
            Assert.Throws<ConfigurationServiceNoAddressBooksException>(() => DatabaseControlHelper.ConfiguredDatabase);
            Registry.CurrentUser.DeleteSubKeyTree(BooksKey); // never created for this user
            Assert.Throws<ConfigurationServiceNoAddressBooksException>(() => DatabaseControlHelper.ConfiguredDatabase);
        }

        [Fact]
        public void NewActivityFormOpens()
        {
            using (NewActivity form = new NewActivity(null, "Ann Lee", "ann@lee.example", "info", new[] { Guid.NewGuid() }, "2026-12-13", "Hello", "Body", "http://" + Url, "APFW"))
            {
                form.Show();
                Assert.Equal("New Activity", form.Text);
            }
        }
    }
}
