/*
 * Builds the add-in's database service and readies it for use. The constructor creates an
 * ActDatabaseService, registers it in the shared service container under IActDatabaseService,
 * initializes it and starts the container. Later, PrepareApi runs the old address book cleanup,
 * hands the UI scheduler and dispatcher to that same registered service, and activates the primary
 * database by name. PrimaryContainer and IsConfigurationSetup reach the primary database through
 * the container, so they depend on the constructor having registered the service first.
 */
#region Namespaces
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mime;
using System.Threading.Tasks;
using Act.WebAPI.Repository;
using Act.WebAPI.Contracts;
using Act.WebAPI;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
#endregion

namespace ActOutlookAddIn
{
    /// <summary>
    /// Helper class to add access to the Web API client.
    /// </summary>
    public class AddinAPIHelper
    {
        #region Fields & Properties
        /// <summary>
        /// Current Admin.config configuration
        /// </summary>
        public static ActDatabaseConfiguration ApiConfiguration = null;

        /// <summary>
        /// Looks the service up in the container on every access instead of caching it, so it
        /// always reflects the instance registered at call time.
        /// </summary>
        public Services.ActDatabase PrimaryContainer
        {
            get { return Services.ServiceContainer.Current.Get<Services.IActDatabaseService>().PrimaryDatabase; }
        }
        private string TypeName
        {
            get { return GetType().Name; }
        }

        /// <summary>
        /// Returns the native Win32 thread id, which is not the same number as the managed thread
        /// id.
        /// </summary>
        [DllImport("Kernel32", EntryPoint = "GetCurrentThreadId", ExactSpelling = true)]
        public static extern int GetCurrentWin32ThreadId();

        /// <summary>
        /// Static, so one value is shared by every instance; each PrepareApi call overwrites it.
        /// </summary>
        static TaskScheduler _uiScheduler;

        DateTimeOffset _mostRecentContactCreated = DateTimeOffset.MinValue;
        #endregion

        #region Constructor

        /// <summary>
        /// Order matters: the service must be registered before Initialize and Startup run, so
        /// anything they resolve from the container finds this instance.
        /// </summary>
        public AddinAPIHelper()
        {
            Services.ActDatabaseService container = new Services.ActDatabaseService();
            Services.ServiceContainer.Current.RegisterInstance<Services.IActDatabaseService>(container);
            container.Initialize();
            Services.ServiceContainer.Startup();
        }

        public bool IsConfigurationSetup()
        {
            return PrimaryContainer.Configuration.IsInitialized();
        }

        #endregion

        #region Routines

        public async Task<bool> PrepareApi(TaskScheduler scheduler, Dispatcher dispatcher)
        {
            Services.ServiceContainer.Logger.BeginMethod(TypeName, "PrepareApi");

            OldAddressBookCleanupModule oldAddressModule = new OldAddressBookCleanupModule();
            oldAddressModule.DoCleanup();

            _uiScheduler = scheduler;
            Services.ServiceContainer.Logger.LogDebug("PrepareApi @ Get BearerToken");
            var container = Services.ServiceContainer.Current.Get<Services.IActDatabaseService>();
            // Both are assigned before SetActive is awaited, so anything that call does with them
            // sees the caller's values.
            container.Scheduler = scheduler;
            container.Dispatcher = dispatcher;
            // The bool result comes straight from SetActive for the primary database's name.
            return await container.SetActive(container.PrimaryDatabase.Name);
        }

        public void Shutdown()
        {
            Services.ServiceContainer.Logger.LogDebug("Shutdown");
        }

        #endregion
    }
}
