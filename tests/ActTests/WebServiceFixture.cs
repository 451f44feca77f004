using System;
using System.IO;
using Act.Security.Cryptography;
using Microsoft.Win32;
using StandInServers;

namespace ActTests
{
    /// <summary>
    /// The stand-in history web service on port 18790, fresh from examples/addressbook/history.xml,
    /// and the web address books in the registry as the setup dialog keeps them.
    /// </summary>
    public abstract class WebServiceFixture : IDisposable
    {
        public const string BooksKey = @"Software\Act\DRADEVANOutlookAddressBooks";
        public const string ConfigKey = @"Software\Act\OutlookHistoryService\Web";
        public const string Url = "127.0.0.1:18790";
        protected readonly SoapServer server = HistoryServer.Create(18790, Path.Combine(Repo.Root, "examples", "addressbook", "history.xml"));

        protected WebServiceFixture()
        {
            Registry.CurrentUser.DeleteSubKeyTree(BooksKey, false);
            Registry.CurrentUser.DeleteSubKeyTree(ConfigKey, false);
            Registry.CurrentUser.CreateSubKey(ConfigKey).Close(); // as the installer leaves it
            server.Start();
        }

        public virtual void Dispose()
        {
            server.Stop();
        }

        /// <summary>Stores address book number <paramref name="index"/>; selected makes it the default.</summary>
        protected static void Book(int index, string database, string user, string password, bool selected = false, string url = Url)
        {
            using (RegistryKey books = Registry.CurrentUser.CreateSubKey(BooksKey))
            {
                if (selected || books.GetValue(string.Empty) == null)
                    books.SetValue(string.Empty, selected ? index : 0, RegistryValueKind.DWord);
                using (RegistryKey book = books.CreateSubKey(index.ToString()))
                {
                    book.SetValue("padfile", "/books/" + database + ".pad");
                    book.SetValue("user", user);
                    book.SetValue("password", new Security().EncryptToString(password));
                    book.SetValue("host", "SRV1");
                    book.SetValue("database", database);
                    book.SetValue("Url", url);
                    book.SetValue("virtualName", "APFW");
                }
            }
        }
    }
}
