// Stand-in for the history web service (DRADEVANOutlookSrvc/DRADEVANHistoryService.asmx): databases,
// their users and contacts come from a data file and are kept in memory; every call checks the
// credentials in its encrypted database information.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Act.Security.Cryptography;

namespace StandInServers
{
    /// <summary>Data file: &lt;HistoryService&gt;&lt;Database Host="" Name=""&gt;&lt;User Name="" Password="" /&gt;
    /// &lt;Contact Name="" FirstName="" LastName="" Company="" Email="" Emails="a;b" /&gt;&lt;/Database&gt;&lt;/HistoryService&gt;.</summary>
    public static class HistoryServer
    {
        public const string InvalidLogon = "Act.Framework.InvalidLogonException";

        public static SoapServer Create(int port, string dataFile)
        {
            XElement data = XDocument.Load(dataFile).Root;
            foreach (XElement contact in data.Descendants("Contact"))
                contact.SetAttributeValue("ID", Guid.NewGuid());
            SoapServer server = new SoapServer(port, "urn:DRADEVANOutlookSrvc");

            server.Add("TestLogOn", request =>
            {
                bool success = Authenticate(data, SoapServer.Value(request, "dbInfo"), out string error) != null;
                return new[] { new XElement("TestLogOnResult", success), new XElement("error", error) };
            });
            server.Add("GetAddressBookContacts", request =>
            {
                XElement database = Authorized(data, SoapServer.Value(request, "dbInfo"));
                return new[] { new XElement("GetAddressBookContactsResult", database.Elements("Contact").Where(c => (string)c.Attribute("Email") != "").Select(ToContact)) };
            });
            server.Add("QueryContaining", request =>
            {
                XElement database = Authorized(data, SoapServer.Value(request, "dbInfo"));
                string target = SoapServer.Value(request, "target") ?? "";
                return new[] { new XElement("QueryContainingResult", database.Elements("Contact")
                    .Where(c => new[] { "Name", "Company", "Email" }.Any(a => ((string)c.Attribute(a) ?? "").IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0))
                    .Select(ToContact)) };
            });
            server.Add("CreateContact", request =>
            {
                XElement database = Authorized(data, SoapServer.Value(request, "dbInfo"));
                XElement contactRequest = request.Elements().First(e => e.Name.LocalName == "request");
                string name = SoapServer.Value(contactRequest, "FullName") ?? "", email = SoapServer.Value(contactRequest, "bEmail") ?? "";
                XElement[] dupes = database.Elements("Contact").Where(c => string.Equals((string)c.Attribute("Email"), email, StringComparison.OrdinalIgnoreCase)
                    || string.Equals((string)c.Attribute("Name"), name, StringComparison.OrdinalIgnoreCase)).ToArray();
                Guid id = Guid.Empty;
                if (dupes.Length == 0)
                {
                    id = Guid.NewGuid();
                    string[] names = name.Split(new[] { ' ' }, 2);
                    database.Add(new XElement("Contact", new XAttribute("ID", id), new XAttribute("Name", name), new XAttribute("FirstName", names[0]),
                        new XAttribute("LastName", names.Length > 1 ? names[1] : ""), new XAttribute("Company", ""), new XAttribute("Email", email)));
                    Console.WriteLine("created contact {0} <{1}> in {2}", name, email, (string)database.Attribute("Name"));
                }
                return new[]
                {
                    new XElement("CreateContactResult", id),
                    new XElement("request", new XElement("FullName", name), new XElement("bEmail", email),
                        dupes.Length == 0 ? null : new XElement("DupeContacts", dupes.Select(ToContact))),
                };
            });
            return server;
        }

        private static XElement Authorized(XElement data, string dbInfo)
        {
            return Authenticate(data, dbInfo, out string error) ?? throw new UnauthorizedAccessException(InvalidLogon);
        }

        /// <summary>The database that the encrypted "host|database|user|password|default" names, when
        /// its user's (encrypted) password is right; else null with the error.</summary>
        private static XElement Authenticate(XElement data, string dbInfo, out string error)
        {
            error = "";
            Security security = new Security();
            string[] fields = security.Decrypt(dbInfo).Split('|');
            XElement database = data.Elements("Database").FirstOrDefault(d => string.Equals((string)d.Attribute("Host"), fields[0], StringComparison.OrdinalIgnoreCase)
                && string.Equals((string)d.Attribute("Name"), fields[1], StringComparison.OrdinalIgnoreCase));
            if (database == null)
            {
                error = "Database " + fields[1] + " on " + fields[0] + " was not found.";
                return null;
            }
            string password;
            try { password = security.Decrypt(fields[3]); }
            catch (Exception) { return null; }
            bool valid = database.Elements("User").Any(u => string.Equals((string)u.Attribute("Name"), fields[2], StringComparison.OrdinalIgnoreCase) && (string)u.Attribute("Password") == password);
            return valid ? database : null;
        }

        private static XElement ToContact(XElement c)
        {
            string email = (string)c.Attribute("Email") ?? "";
            IEnumerable<string> emails = ((string)c.Attribute("Emails") ?? email).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            return new XElement("OutlookContact", new XElement("ID", (string)c.Attribute("ID")), new XElement("Name", (string)c.Attribute("Name")),
                new XElement("FirstName", (string)c.Attribute("FirstName")), new XElement("LastName", (string)c.Attribute("LastName")),
                new XElement("Company", (string)c.Attribute("Company")), new XElement("EmailAddress", email),
                new XElement("EmailAddressList", emails.Select(e => new XElement("string", e))));
        }
    }
}
