/*
 * Ties one configuration entry to an API client and four services, each given this database so it
 * reaches the current Api through it. The client starts as a placeholder over no data store.
 * Connect replaces it with one over the entry's data file, logs on, reloads the preferences and
 * then derives the sent-mail recording options. PreferenceService keeps the last preferences read,
 * writes changes back one key at a time and reloads afterwards.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Act.WebAPI;
using Act.WebAPI.Contracts;
using Act.WebAPI.Driver;
using Act.WebAPI.Repository;

namespace ActOutlookAddIn.Services
{
    /// <summary>One configured database: its client and the services over it.</summary>
    public class ActDatabase
    {
        private const string TypeName = nameof(ActDatabase);
        private static readonly ILogSupport _log = ServiceContainer.Current.Get<ILogSupport>();
        private readonly ActDatabaseConfiguration.DatabaseEntry _entry;
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

        public ActDatabase(ActDatabaseConfiguration.DatabaseEntry entry, ActDatabaseConfiguration configuration)
        {
            _entry = entry;
            Configuration = configuration;
            Contacts = new ContactService(this);
            Activities = new ActivityService(this);
            Preferences = new PreferenceService(this);
            Users = new UserService(this);
        }

        public string Name => _entry.Name;
        public bool IsPrimary => _entry.IsPrimary;
        public ActDatabaseConfiguration Configuration { get; }
        /// <summary>
        /// The placeholder keeps Api non-null before the first Connect, so Connected and the
        /// services can read it without a null check.
        /// </summary>
        public ActWebApiClient Api { get; private set; } = new ActWebApiClient(null);
        public bool Connected => Api.Connected;
        public CancellationToken CancellationToken => _cancellation.Token;
        public IContactService Contacts { get; }
        public IActivityService Activities { get; }
        public PreferenceService Preferences { get; }
        public UserService Users { get; }

        /// <summary>Opens the data file and logs on with the configured credentials; wrong ones leave it unconnected.</summary>
        public bool Connect()
        {
            // Calling Connect on a database that is already connected does nothing, so it keeps
            // its current client and preferences.
            if (Connected)
                return true;
            try
            {
                // Each attempt builds a new client; when logon throws, that client stays in Api
                // and Connected reports its state.
                Api = new ActWebApiClient(new ActDataStore(_entry.DataFile));
                Api.Connect(_entry.User, _entry.Password);
                // Refresh runs first, so SetRecordingOptions builds its OptionsWrapper after
                // Preferences has been replaced.
                Preferences.Refresh();
                Preferences.SetRecordingOptions();
            }
            catch (Exception ex)
            {
                // Failures are only logged; the caller learns of them through the false return.
                _log.LogError(ex, TypeName + "_Connect " + Name);
            }
            return Connected;
        }

        /// <summary>Reads the preferences from the server again.</summary>
        public Task RefreshServerCache()
        {
            Preferences.Refresh();
            return Task.CompletedTask;
        }
    }

    public class UserService
    {
        private readonly ActDatabase _database;

        public UserService(ActDatabase database)
        {
            _database = database;
        }

        /// <summary>The logged-on user (an empty one while not connected).</summary>
        public User CurrentUserInfo => _database.Api.CurrentUser ?? new User();
    }

    /// <summary>The preferences of the database by key, and the sent-mail recording options read from them.</summary>
    public class PreferenceService
    {
        private const string TypeName = nameof(PreferenceService);
        private static readonly ILogSupport _log = ServiceContainer.Current.Get<ILogSupport>();
        private readonly ActDatabase _database;

        public PreferenceService(ActDatabase database)
        {
            _database = database;
        }

        public Dictionary<string, Preference> Preferences { get; private set; } = new Dictionary<string, Preference>();

        /// <summary>The sent-mail history option (a HistoryEmailRecordingOption) as last read.</summary>
        public int HistoryRecordOption { get; private set; }

        public bool IsHistoryPrivate { get; private set; }

        /// <summary>
        /// While unconnected, the previous dictionary is kept rather than cleared.
        /// </summary>
        internal void Refresh()
        {
            if (_database.Connected)
                Preferences = _database.Api.GetPreferences();
        }

        /// <summary>Reads the sent-mail recording options from the preferences.</summary>
        public void SetRecordingOptions()
        {
            var options = new OptionsWrapper(_database);
            HistoryRecordOption = (int)options.AASentHistoryType;
            IsHistoryPrivate = options.AASentHistoryIsPrivate;
        }

        /// <summary>Stores the changes; the answer lists them under EDITED, ADDED and FAILED.</summary>
        public Task<Dictionary<string, List<KeyValuePair<string, string>>>> SetPreferences(List<KeyValuePair<string, string>> changes)
        {
            var result = new Dictionary<string, List<KeyValuePair<string, string>>>
            {
                { "EDITED", new List<KeyValuePair<string, string>>() },
                { "ADDED", new List<KeyValuePair<string, string>>() },
                { "FAILED", new List<KeyValuePair<string, string>>() },
            };
            foreach (var change in changes)
            {
                try
                {
                    // When SetPreference returns true the change goes under EDITED, and when it
                    // returns false under ADDED; a throw puts it under FAILED and the loop goes
                    // on. With changes A, B and C where the API answers true, false and throws,
                    // the result is EDITED [A], ADDED [B], FAILED [C].
                    result[_database.Api.SetPreference(change.Key, change.Value) ? "EDITED" : "ADDED"].Add(change);
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, TypeName + "_SetPreferences");
                    result["FAILED"].Add(change);
                }
            }
            // The dictionary is read again after all the writes, including when some of them
            // failed.
            Refresh();
            return Task.FromResult(result);
        }
    }
}
