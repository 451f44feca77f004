/*
 * These tests inherit WebServiceFixture, so each one starts with an empty books key, an empty web
 * configuration key and the history server on port 18790. Book writes address-book entries into
 * the registry. The tests then read those entries back through services fetched by interface from
 * the process's service provider. The checks cover configuration, database info, address-book
 * listing, logon, contact creation, the contact picker and branded images. One test stops the
 * server partway through to check the error path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Act.Outlook.Service.Interfaces;
using Act.Outlook.Service.Shared;
using Act.Outlook.Service.Web;
using Act.Outlook.Service.Web.OutlookHistoryService;
using Microsoft.Win32;
using Xunit;

namespace ActTests
{
    /// <summary>The web history service library (ActOutlookServiceWeb) through the process's service provider.</summary>
    public class WebLibraryTests : WebServiceFixture
    {
        /// <summary>
        /// Looks the service up by interface type; the cast throws if the registered object does
        /// not implement T.
        /// </summary>
        private static T Service<T>() => (T)Services.GetServiceProvider().GetService(typeof(T));

        /// <summary>
        /// Fetches the service again on every access, so each use of Config goes to the provider's
        /// current instance.
        /// </summary>
        private static IWebConfigurationService Config => (IWebConfigurationService)Service<IConfigurationService>();

        [Fact]
        public void ConfigurationReadsFallsBackStoresAndThrows()
        {
            // The fixture left an empty ConfigKey, and this deletes even that. With no books and
            // no key, reading Database throws.
            Registry.CurrentUser.DeleteSubKeyTree(ConfigKey); // nothing configured yet
            Assert.Throws<ConfigurationServiceNoAddressBooksException>(() => Config.Database);

            Book(1, "Sales", "chris", "secret");
            // Book 2 is selected, so the default value becomes 2. Reading Database then returns
            // Support and also writes dbName under ConfigKey.
            Book(2, "Support", "chris", "secret", selected: true);
            Assert.Equal("Support", Config.Database.Database);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ConfigKey))
                Assert.Equal("Support", key.GetValue("dbName"));

            // Counts DefaultDatabaseChanged raises. The handler is removed before the asserts, so
            // the count of 1 comes from the setter alone.
            int changes = 0;
            EventHandler changed = (s, e) => changes++;
            Config.DefaultDatabaseChanged += changed;
            // Reuses the current password, so only the database name changes from Support to
            // Sales.
            Config.Database = new WebDatabaseInfo("SRV1", "Sales", "chris", Config.Database.Password, false, Url, "APFW");
            Config.DefaultDatabaseChanged -= changed;
            Assert.Equal("Sales", Config.Database.Database);
            Assert.Equal(1, changes);

            Assert.Equal(RecordHistoryOption.RecordHistory, Config.DefaultSendRecordHistoryOption);
            Config.DefaultSendRecordHistoryOption = RecordHistoryOption.DoNotRecordHistory;
            Config.QueueRetryInterval = 1500;
            Assert.Equal(RecordHistoryOption.DoNotRecordHistory, Config.DefaultSendRecordHistoryOption);
            Assert.Equal(1500, Config.QueueRetryInterval);
            // On this freshly created key, IsDebug reads false and InstallPath reads null.
            Assert.False(Config.IsDebug);
            Assert.Null(Config.InstallPath);
        }

        [Fact]
        public void DatabaseInfoTakesMissingAddressFromTheConfiguration()
        {
            Book(1, "Sales", "chris", "secret");
            IDatabaseInfoService info = Service<IDatabaseInfoService>();
            Assert.Equal(new[] { "host", "database", "username", "password", "Url", "virtualName", "defaultdatabase" }, info.DatabaseInfoNames);

            WebDatabaseInfo created = (WebDatabaseInfo)info.CreateIDatabaseInfo(new Dictionary<string, string>
                { { "host", "SRV9" }, { "database", "Other" }, { "username", "kim" }, { "password", "pw" }, { "defaultdatabase", "yes" } });
            Assert.Equal(Url, created.Url);
            Assert.Equal("APFW", created.VirtualFolderName);
            Assert.False(created.DefaultDatabase);
            Assert.Equal("Sales", info.CurrentDatabaseInformation["database"]);
            // HashSet.Contains goes through Equals and GetHashCode. The test expects a match
            // despite case differences in host, database, user, url and virtual name, and despite
            // the differing default flag.
            Assert.Contains(new WebDatabaseInfo("srv9", "OTHER", "Kim", "pw", false, "Host:1", "v"),
                new HashSet<WebDatabaseInfo> { new WebDatabaseInfo("SRV9", "Other", "kim", "pw", true, "host:1", "V") });
        }

        [Fact]
        public void AddressBooksListTheValidEntriesWithTheSelectedOneFirst()
        {
            // Books are stored as numbers 1, 3 and 2, with 3 selected. Book 2 has an empty user
            // name and is expected to be left out of the list.
            Book(1, "Sales", "chris", "secret");
            Book(3, "Support", "chris", "secret", selected: true);
            Book(2, "Nobody", "", "secret");
            IOutlookAddressBookService books = Service<IOutlookAddressBookService>();

            Assert.Equal(new[] { "SRV1 - Sales", "SRV1 - Support (default)" }, books.AddressBooks.Select(b => b.ToString()));
            Assert.Equal("Support", books.FirstAddressBook.Database);
            // None of the string arguments match Support's stored values. The assertion expects
            // equality to rest on other arguments, such as 3, Support's registry number.
            Assert.Equal(books.AddressBooks[1], new WebABDatabaseItem("other.pad", "x", "y", false, 3, "h", "d", "u", "v"));
        }

        [Fact]
        public void LogonAndContactCreationThroughTheWebService()
        {
            // Book 1 has the right password, book 2 the wrong one, and book 3 points at port
            // 18791, where nothing listens.
            Book(1, "Sales", "chris", "secret");
            Book(2, "Sales", "chris", "wrong");
            Book(3, "Sales", "chris", "secret", url: "127.0.0.1:18791");
            WebServiceHelper helper = new WebServiceHelper();
            List<IDatabaseInfo> books = Service<IOutlookAddressBookService>().AddressBooks;
            Assert.True(helper.TestLogon((WebDatabaseInfo)books[0]));
            // A WebException from book 3 shows that the helper connects to each book's own Url
            // rather than to a shared address.
            Assert.Throws<System.Net.WebException>(() => helper.TestLogon((WebDatabaseInfo)books[2])); // each book's own address
            // A wrong password yields false rather than an exception.
            Assert.False(new WebServiceHelper().TestLogon((WebDatabaseInfo)books[1]));

            CreateContactRequest request = new CreateContactRequest { FullName = "Eve Park", bEmail = "eve@park.example" };
            Assert.NotEqual(Guid.Empty, helper.CreateContact(ref request, books[0], true));
            Assert.Null(request.DupeContacts);
            request = new CreateContactRequest { FullName = "Ann Lee", bEmail = "ann@lee.example" };
            // The server reports a duplicate, so the result is Guid.Empty. Through the ref
            // parameter, the request now carries the matching contact in DupeContacts.
            Assert.Equal(Guid.Empty, helper.CreateContact(ref request, books[0], true));
            Assert.Equal("Ann Lee", request.DupeContacts.Single().Name);

            // Unreachable: logged and shown.
            server.Stop();
            // Deleting the log first ensures that the "Error" found below was written by this
            // failed call.
            File.Delete(LoggingService.LogFile);
            bool shown = false;
            request = new CreateContactRequest { FullName = "Fay", bEmail = "fay@x.example" };
            UiHelper.Answering(f => f.GetType().Name == "MessageBoxForm", f => { shown = true; f.Close(); },
                () => Assert.Equal(Guid.Empty, new WebServiceHelper().CreateContact(ref request, books[0], true)));
            Assert.True(shown);
            Assert.Contains("Error", File.ReadAllText(LoggingService.LogFile));
        }

        [Fact]
        public void GetContactsReturnsTheTickedContactsOnOkAndNullOnCancel()
        {
            Book(1, "Sales", "chris", "secret", selected: true);
            WebDatabaseInfo sales = (WebDatabaseInfo)Service<IOutlookAddressBookService>().AddressBooks[0];
            WebABDatabaseItem item = null;
            bool makePrivate = false;

            OutlookContact[] chosen = null;
            // OK with nothing ticked is refused and the dialog stays.
            UiHelper.AnsweringAfterRefusal(f => f is SelectContactsDialog, f => UiHelper.Find<Button>(f, "OK").PerformClick(), f =>
            {
                UiHelper.Find<TextBox>(f).Text = "lee";
                UiHelper.Find<Button>(f, "&Search").PerformClick();
                CheckedListBox list = UiHelper.Find<CheckedListBox>(f);
                list.SetItemChecked(list.Items.Count - 1, true);
                UiHelper.Find<CheckBox>(f).Checked = true;
                UiHelper.Find<Button>(f, "OK").PerformClick();
            }, () => chosen = new WebServiceHelper().GetContacts(null, sales, null, false, ref item, ref makePrivate));
            // Only the ticked last search result comes back. The check box setting is returned
            // through makePrivate.
            Assert.Equal(new[] { "Carla Diaz" }, chosen.Select(c => c.Name));
            Assert.Equal("Sales", item.Database);
            Assert.True(makePrivate);

            // Cancel yields null even though the earlier selection is passed in.
            UiHelper.Answering(f => f is SelectContactsDialog, f => UiHelper.Find<Button>(f, "Cancel").PerformClick(),
                () => chosen = new WebServiceHelper().GetContacts(null, sales, chosen, false, ref item, ref makePrivate));
            Assert.Null(chosen);
        }

        [Fact]
        public void BrandedImagesByName()
        {
            WebBrandedImagesService images = new WebBrandedImagesService();
            // Both "ACT.ico" and "act.ico" resolve, so the name lookup ignores case.
            Assert.NotNull(images.GetBrandedIcon("ACT.ico"));
            Assert.Equal(16, images.GetBrandedImage("act.ico").Width);
            Assert.Null(images.GetBrandedIcon("unknown.ico"));
            Assert.Null(images.GetBrandedImage("act.png"));
            // Assert.Throws requires exactly System.Exception, not a subclass, when a png is
            // requested as an icon.
            Assert.Throws<Exception>(() => images.GetBrandedIcon("act.png"));
            Assert.Equal("Web Outlook History Service", images.GetBrandedIconText());
        }
    }
}
