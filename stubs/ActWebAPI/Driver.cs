// Replacement for the maker's Act.WebAPI client: an in-process database kept in memory, loaded from
// a data file, that checks the user's credentials on connect.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Act.WebAPI.Contracts;
using Act.WebAPI.Exceptions;

namespace Act.WebAPI.Repository
{
    /// <summary>
    /// A database read from its data file: &lt;ActDatabase&gt; with &lt;User Id Name Password/&gt;,
    /// &lt;ContactField Name/&gt;, &lt;Contact Id FullName IsUser&gt;&lt;Email Field&gt;address&lt;/Email&gt;&lt;/Contact&gt;,
    /// &lt;ActivityType Id Name/&gt; and &lt;Preference Key Value/&gt;.
    /// </summary>
    public class ActDataStore
    {
        public ActDataStore(string dataFile)
        {
            XElement root = XDocument.Load(dataFile).Root;
            Users = root.Elements("User").Select(u => new KeyValuePair<User, string>(new User { Id = (string)u.Attribute("Id"), Name = (string)u.Attribute("Name") }, (string)u.Attribute("Password"))).ToList();
            ContactFields = root.Elements("ContactField").Select(f => (string)f.Attribute("Name")).ToList();
            Contacts = root.Elements("Contact").Select(c =>
            {
                Contact contact = new Contact { Id = (string)c.Attribute("Id"), FullName = (string)c.Attribute("FullName"), IsUser = (bool?)c.Attribute("IsUser") ?? false };
                foreach (XElement email in c.Elements("Email"))
                    contact.EmailFields[(string)email.Attribute("Field")] = email.Value;
                contact.EmailAddress = contact.EmailFields.Values.FirstOrDefault();
                return contact;
            }).ToList();
            ActivityTypes = root.Elements("ActivityType").Select(t => new ActivityType { Id = (int)t.Attribute("Id"), Name = (string)t.Attribute("Name") }).ToList();
            Preferences = root.Elements("Preference").ToDictionary(p => (string)p.Attribute("Key"), p => (string)p.Attribute("Value"));
        }

        public List<KeyValuePair<User, string>> Users { get; }
        public List<string> ContactFields { get; }
        public List<Contact> Contacts { get; }
        public List<ActivityType> ActivityTypes { get; }
        public Dictionary<string, string> Preferences { get; }
        public List<History> Histories { get; } = new List<History>();
        public List<ActivityOccurrence> Activities { get; } = new List<ActivityOccurrence>();
    }
}

namespace Act.WebAPI.Driver
{
    using Act.WebAPI.Repository;

    /// <summary>The client of one database: connect with a user's credentials, then read and write.</summary>
    public class ActWebApiClient
    {
        private readonly ActDataStore store;

        public ActWebApiClient(ActDataStore store)
        {
            this.store = store;
        }

        public bool Connected { get; private set; }
        public User CurrentUser { get; private set; }
        public ActDataStore Store => store;

        /// <summary>Connects when the user name and password are right; else a 401 WebApiException.</summary>
        public void Connect(string userName, string password)
        {
            KeyValuePair<User, string> user = store.Users.FirstOrDefault(u => string.Equals(u.Key.Name, userName, StringComparison.OrdinalIgnoreCase) && u.Value == password);
            Connected = user.Key != null;
            CurrentUser = user.Key;
            if (!Connected)
                throw new WebApiException(401, "The user name or password is not valid.");
        }

        private void EnsureConnected()
        {
            if (!Connected)
                throw new WebApiException(401, "Not connected.");
        }

        public List<ContactField> GetContactEmailFields()
        {
            EnsureConnected();
            return store.ContactFields.Select(f => new ContactField { name = f }).ToList();
        }

        /// <summary>The contacts that hold one of the addresses in one of the fields, each with EmailAddress set to the matched address.</summary>
        public List<Contact> FindContactsByEmail(IEnumerable<string> emails, IEnumerable<string> fields)
        {
            EnsureConnected();
            List<Contact> found = new List<Contact>();
            foreach (string email in emails.Where(e => !string.IsNullOrEmpty(e)))
                foreach (Contact contact in store.Contacts.Where(c => fields.Any(f => c.EmailFields.TryGetValue(f, out string value) && string.Equals(value, email, StringComparison.OrdinalIgnoreCase))))
                    found.Add(new Contact { Id = contact.Id, FullName = contact.FullName, IsUser = contact.IsUser, EmailAddress = email.ToLower(), EmailFields = contact.EmailFields });
            return found;
        }

        /// <summary>The contacts whose name or an e-mail address contains the text.</summary>
        public List<Contact> SearchContacts(string text)
        {
            EnsureConnected();
            return store.Contacts.Where(c => (c.FullName ?? "").IndexOf(text ?? "", StringComparison.OrdinalIgnoreCase) >= 0
                || c.EmailFields.Values.Any(v => v.IndexOf(text ?? "", StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
        }

        public string AddContact(Contact contact)
        {
            EnsureConnected();
            Contact stored = new Contact { Id = Guid.NewGuid().ToString(), FullName = contact.FullName, EmailAddress = contact.EmailAddress, IsUser = false };
            if (!string.IsNullOrEmpty(contact.EmailAddress))
                stored.EmailFields[store.ContactFields.FirstOrDefault() ?? "Email"] = contact.EmailAddress;
            store.Contacts.Add(stored);
            return stored.Id;
        }

        public string AddHistory(History history)
        {
            EnsureConnected();
            history.Id = Guid.NewGuid().ToString();
            store.Histories.Add(history);
            return history.Id;
        }

        public string AddActivity(ActivityOccurrence activity)
        {
            EnsureConnected();
            activity.Id = Guid.NewGuid().ToString();
            store.Activities.Add(activity);
            return activity.Id;
        }

        public bool RemoveActivity(string id)
        {
            EnsureConnected();
            return store.Activities.RemoveAll(a => a.Id == id) > 0;
        }

        public List<ActivityType> GetActivityTypes()
        {
            EnsureConnected();
            return store.ActivityTypes.ToList();
        }

        public Dictionary<string, Preference> GetPreferences()
        {
            EnsureConnected();
            return store.Preferences.ToDictionary(p => p.Key, p => new Preference { Key = p.Key, Value = p.Value });
        }

        /// <summary>Stores a preference; true when it was there before (edited), false when added.</summary>
        public bool SetPreference(string key, string value)
        {
            EnsureConnected();
            bool edited = store.Preferences.ContainsKey(key);
            store.Preferences[key] = value;
            return edited;
        }
    }
}
