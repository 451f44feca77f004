/*
 * Remembers, per appointment entry ID, the database and activity ID created for it. A scan removes
 * each activity whose appointment the session can no longer find. Both members lock the same
 * dictionary, so watching and scanning can run from different threads.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Act.WebAPI;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ActOutlookAddIn.Services
{
    /// <summary>Follows the appointments that became activities; one deleted from the calendar takes its activity with it.</summary>
    public interface IAppointmentWatcher
    {
        void Watch(string entryId, ActDatabase database, string activityId);
        void ScanForDeletes(Outlook.Application application);
    }

    public class AppointmentWatcher : IAppointmentWatcher
    {
        private const string TypeName = nameof(AppointmentWatcher);
        private static readonly ILogSupport _log = ServiceContainer.Current.Get<ILogSupport>();
        private readonly Dictionary<string, KeyValuePair<ActDatabase, string>> _watched = new Dictionary<string, KeyValuePair<ActDatabase, string>>();

        public void Watch(string entryId, ActDatabase database, string activityId)
        {
            // A second Watch for the same entry ID replaces the earlier database and activity.
            lock (_watched)
                _watched[entryId] = new KeyValuePair<ActDatabase, string>(database, activityId);
        }

        /// <summary>Removes the activities whose appointments the session no longer holds.</summary>
        public void ScanForDeletes(Outlook.Application application)
        {
            lock (_watched)
            {
                // The keys are copied first because entries are removed while looping.
                foreach (var entryId in new List<string>(_watched.Keys))
                {
                    try
                    {
                        // Only a COMException from the lookup counts as a deletion. If
                        // RemoveActivity then throws, the entry stays and the scan stops there.
                        application.Session.GetItemFromID(entryId);
                    }
                    catch (COMException)
                    {
                        var activity = _watched[entryId];
                        activity.Key.Api.RemoveActivity(activity.Value);
                        _watched.Remove(entryId);
                        _log.LogDebug($"{TypeName}_ScanForDeletes: appointment {entryId} deleted, activity {activity.Value} removed");
                    }
                }
            }
        }
    }
}
