using System.Collections.Generic;
using System.Runtime.InteropServices;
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
        private readonly Dictionary<string, KeyValuePair<ActDatabase, string>> watched = new Dictionary<string, KeyValuePair<ActDatabase, string>>();

        public void Watch(string entryId, ActDatabase database, string activityId)
        {
            lock (watched)
                watched[entryId] = new KeyValuePair<ActDatabase, string>(database, activityId);
        }

        /// <summary>Removes the activities whose appointments the session no longer holds.</summary>
        public void ScanForDeletes(Outlook.Application application)
        {
            lock (watched)
            {
                foreach (string entryId in new List<string>(watched.Keys))
                {
                    try
                    {
                        application.Session.GetItemFromID(entryId);
                    }
                    catch (COMException)
                    {
                        KeyValuePair<ActDatabase, string> activity = watched[entryId];
                        activity.Key.Api.RemoveActivity(activity.Value);
                        watched.Remove(entryId);
                        ServiceContainer.Logger.LogDebug($"ScanForDeletes: appointment {entryId} deleted, activity {activity.Value} removed");
                    }
                }
            }
        }
    }
}
