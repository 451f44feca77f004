/*
 * Looks up and adds contacts through the database's Api, returning completed tasks around the
 * synchronous calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Act.WebAPI.Contracts;

namespace ActOutlookAddIn.Services
{
    public interface IContactService
    {
        Task<string> AddContact(Contact contact);
        Task<List<string>> EmailFields();
        Task<List<ContactField>> GetContactEmailFields(CancellationToken cancellationToken);
        Task<List<Contact>> GetContactFromEmail(string email, List<string> fields);
        Task<List<Contact>> GetContactsFromEmail(List<string> emails, List<string> fields);
    }

    /// <summary>Contacts of a database, matched on every e-mail field.</summary>
    public class ContactService : IContactService
    {
        private readonly ActDatabase _database;

        public ContactService(ActDatabase database)
        {
            _database = database;
        }

        public Task<string> AddContact(Contact contact) => Task.FromResult(_database.Api.AddContact(contact));

        /// <summary>
        /// Reduces the email field descriptions to their names, the form the lookups below take as
        /// fields.
        /// </summary>
        public async Task<List<string>> EmailFields() => (await GetContactEmailFields(_database.CancellationToken)).Select(f => f.name).ToList();

        public Task<List<ContactField>> GetContactEmailFields(CancellationToken cancellationToken) => Task.FromResult(_database.Api.GetContactEmailFields());

        /// <summary>The contacts with this address, or null when there is none.</summary>
        public Task<List<Contact>> GetContactFromEmail(string email, List<string> fields)
        {
            var found = _database.Api.FindContactsByEmail(new[] { email }, fields);
            // An empty match becomes null, so callers must test for null rather than for an empty
            // list; the plural lookup below returns the API's list as it is.
            return Task.FromResult(found.Count > 0 ? found : null);
        }

        /// <summary>
        /// Addresses are deduplicated before the lookup: "a", "a" and "b" query two addresses.
        /// </summary>
        public Task<List<Contact>> GetContactsFromEmail(List<string> emails, List<string> fields) => Task.FromResult(_database.Api.FindContactsByEmail(emails.Distinct(), fields));
    }
}
