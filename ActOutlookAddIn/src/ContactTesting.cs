/*
 * Loads, deletes and edits test contacts and preferences through an API client, reading each set
 * from a CSV file. RunMethods checks four relative paths in a fixed order and calls the matching
 * method only when that file exists. Each method reads the file lazily, splits each row on commas
 * and maps it to a Contact, a Preference or an id, then blocks on the API call. Success is judged
 * by one expected status code per call. The final ToList is what drives the whole pipeline. An
 * exception stops the remaining rows and is logged through LogError.
 */
using Act.WebAPI;
using Act.WebAPI.Contracts;
using Act.WebAPI.Repository;
using System.IO;
using System.Linq;
using System.Net;

namespace ActOutlookAddIn
{
    public class ContactTesting
    {
        private readonly ILogSupport _logger;
        public ContactTesting(ILogSupport logger)
        {
            _logger = logger;
        }

        private string TypeName
        {
            get { return GetType().Name; }
        }

        public void LoadTestContacts(IApiClient client, string fileName)
        {
            try
            {
                _logger.BeginMethod(TypeName, "LoadTestContacts");
                // File.ReadLines is lazy, so each row is read, parsed and sent before the next
                // line is touched; nothing happens until ToList runs. Extra columns are ignored:
                // "A,B,C,D" gives FirstName A, LastName B, EmailAddress C.
                File.ReadLines(fileName)
                    .Select(l =>
                    {
                        _logger.LogDebug($"LoadTestContacts (l = {l})");
                        // A short row throws IndexOutOfRange, which aborts the remaining rows.
                        var values = l.Split(',');
                        return new Contact() { FirstName = values[0], LastName = values[1], EmailAddress = values[2] };
                    })
                    .Select(c =>
                    {
                        _logger.LogDebug($"ContactsPostAsync (c = {c})");
                        // Blocking on .Result waits for the POST to finish; a failed task throws
                        // here, and the catch below handles it.
                        var response = client.ContactsPostAsync(c).Result;
                        // Only Created counts as success; any other status logs a failure and
                        // yields null, and the next row is still sent.
                        if (response.StatusCode == HttpStatusCode.Created)
                        {
                            _logger.LogDebug($"Loaded contact: {c}");
                            return response.Result;
                        }
                        else
                        {
                            _logger.LogDebug($"Could not load contact: {c}");
                            return null;
                        }
                    })
                    .ToList();
                // EndMethod is inside the try, so it is skipped when a row throws; the delete and
                // edit methods log it after the catch instead.
                _logger.EndMethod(TypeName, "LoadTestContacts");
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, method: "LoadTestContacts");
            }
        }

        public void LoadTestPreferences(IApiClient client, string fileName)
        {
            try
            {
                _logger.BeginMethod(TypeName, "LoadTestPreferences");

                // Only the first 500 lines are processed; later lines are never read.
                File.ReadLines(fileName)
                    .Take(500)
                    .Select(l =>
                    {
                        _logger.LogDebug($"LoadTestPreferences (l = {l})");
                        var values = l.Split(',');
                        // A value that itself contains a comma is cut short: "a,b,c" gives Name a
                        // and Value b.
                        return new Preference() { Name = values[0], Value = values[1] };
                    })
                    .Select(p =>
                    {
                        _logger.LogDebug($"LoadTestPreferences (p = {p})");
                        var response = client.PreferencesPostAsync(p).Result;
                        // Preference posts count as loaded on OK, not Created.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            _logger.LogDebug($"Loaded preference: {p}");
                            return response.Result;
                        }
                        else
                        {
                            _logger.LogDebug($"Could not load preference: {p}");
                            return null;
                        }
                    })
                    .ToList();
                _logger.EndMethod(TypeName, "LoadTestPreferences");
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, method: "LoadTestPreferences");
            }
        }

        public void DeleteTestContacts(IApiClient client, string fileName)
        {
            try
            {
                _logger.BeginMethod(TypeName, "DeleteTestContacts");

                File.ReadLines(fileName)
                    .Select(l =>
                    {
                        _logger.LogDebug($"DeleteTestContacts (l = {l})");
                        // RemoveEmptyEntries skips leading commas, so ",,42" yields id "42". A
                        // blank line gives an empty array, and [0] then throws, which stops the
                        // remaining rows.
                        return l.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)[0]; //contactId
                    })
                    .Select(cId =>
                    {
                        _logger.LogDebug($"ContactsDeleteAsync (id = {cId}");
                        var response = client.ContactsDeleteAsync(cId).Result;
                        // Deletion succeeds only on NoContent.
                        if (response.StatusCode == HttpStatusCode.NoContent)
                        {
                            _logger.LogDebug($"Deleted contact: {cId}");
                            return response.Result;
                        }
                        else
                        {
                            _logger.LogDebug($"Could not delete contact: {cId}");
                            return null;
                        }
                    })
                .ToList();
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, method: "DeleteTestContacts");
            }
            // Placed after the catch, so the end of the method is logged even when a row fails.
            _logger.EndMethod(TypeName, "DeleteTestContacts");
        }

        public void EditTestContacts(IApiClient client, string fileName)
        {
            try
            {
                _logger.BeginMethod(TypeName, "EditTestContacts");

                File.ReadLines(fileName)
                    .Select(l =>
                    {
                        _logger.LogDebug($"EditTestContacts (l = {l})");
                        var values = l.Split(',');
                        // The columns must be in this order: Id, FirstName, LastName, Company,
                        // EmailAddress; a row with fewer than five throws and ends processing.
                        return new Contact() { Id = values[0], FirstName = values[1], LastName = values[2], Company = values[3], EmailAddress = values[4] };
                    })
                .Select(c =>
                {
                    _logger.LogDebug($"ContactsPatchAsync (c = {c})");
                    // The first column's Id picks which contact is patched, and the same Contact
                    // object is sent as the body.
                    var response = client.ContactsPatchAsync(c.Id, c).Result;
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        _logger.LogDebug($"Edited contact: {c}");
                        return response.Result;
                    }
                    else
                    {
                        _logger.LogDebug($"Could not edit contact: {c}");
                        return null;
                    }
                })
                .ToList();
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, method: "EditTestContacts");
            }
            _logger.EndMethod(TypeName, "EditTestContacts");
        }

        /// <summary>
        /// The steps run in a fixed order: load, delete, edit, then preferences. The paths resolve
        /// against the parent of the process's current directory.
        /// </summary>
        public void RunMethods(IApiClient apiClient)
        {
            RunIfExists(@"..\FakeNames.csv", apiClient, LoadTestContacts);

            RunIfExists(@"..\DeleteTestContacts.csv", apiClient, DeleteTestContacts);

            RunIfExists(@"..\EditTestContacts.csv", apiClient, EditTestContacts);

            RunIfExists(@"..\Preferences.csv", apiClient, LoadTestPreferences);
        }

        /// <summary>
        /// A missing file is skipped silently; File.Exists also returns false when the path cannot
        /// be accessed.
        /// </summary>
        private void RunIfExists(string path, IApiClient client, System.Action<IApiClient, string> method)
        {
            if (File.Exists(path))
            {
                method(client, path);
            }
        }
    }
}
