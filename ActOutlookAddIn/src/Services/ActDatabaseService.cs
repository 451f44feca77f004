using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace ActOutlookAddIn.Services
{
    public interface IActDatabaseService
    {
        event EventHandler ActiveDatabaseChanged;
        IEnumerable<ActDatabase> Databases { get; }
        ActDatabase PrimaryDatabase { get; }
        ActDatabase ActiveDatabase { get; }
        TaskScheduler Scheduler { get; set; }
        Dispatcher Dispatcher { get; set; }
        void Initialize();
        Task<bool> SetActive(string name);
    }

    /// <summary>The databases of the configuration: the primary one records e-mail, the active one serves the ribbon.</summary>
    public class ActDatabaseService : IActDatabaseService
    {
        private readonly List<ActDatabase> _databases = new List<ActDatabase>();

        public event EventHandler ActiveDatabaseChanged;

        public IEnumerable<ActDatabase> Databases => _databases;
        public ActDatabase PrimaryDatabase => _databases.FirstOrDefault(d => d.IsPrimary) ?? _databases.FirstOrDefault();
        public ActDatabase ActiveDatabase { get; private set; }
        public TaskScheduler Scheduler { get; set; }
        public Dispatcher Dispatcher { get; set; }

        /// <summary>Reads the configured databases; the primary one starts active.</summary>
        public void Initialize()
        {
            var configuration = AddinAPIHelper.ApiConfiguration ?? ActDatabaseConfiguration.Load();
            AddinAPIHelper.ApiConfiguration = configuration;
            _databases.Clear();
            _databases.AddRange(configuration.Databases.Select(d => new ActDatabase(d, configuration)));
            ActiveDatabase = PrimaryDatabase;
        }

        /// <summary>Connects the named database and makes it active, on the add-in's scheduler (the
        /// mail client's UI thread) as the real connection completes there; false when it can't connect.</summary>
        public Task<bool> SetActive(string name)
        {
            return Task.Factory.StartNew(() =>
            {
                var database = _databases.FirstOrDefault(d => d.Name == name);
                if (database == null)
                    return false;
                var connected = database.Connect();
                ActiveDatabase = database;
                ActiveDatabaseChanged?.Invoke(this, EventArgs.Empty);
                return connected;
            }, System.Threading.CancellationToken.None, TaskCreationOptions.None, Scheduler ?? TaskScheduler.Default);
        }
    }
}
