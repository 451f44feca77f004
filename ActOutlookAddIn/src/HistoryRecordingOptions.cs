/*
 * Creates OptionsWrapper instances over either the active or the primary database, looking the
 * service up on each call. Every call returns a new wrapper, and each wrapper keeps its own cached
 * setup date.
 */
using Act.WebAPI;

namespace ActOutlookAddIn
{
    /// <summary>
    /// Constants for Preferences that control sent and received email recording
    /// </summary>
    public static class HistoryRecordingOptions
    {
        public const string LogSource = "HistoryRecordingOptions";

        public static OptionsWrapper GetActivePreferences()
        {
            var database = Services.ServiceContainer.Current.Get<Services.IActDatabaseService>().ActiveDatabase;
            return new OptionsWrapper(database);
        }

        public static OptionsWrapper GetPrimaryPreferences()
        {
            var database = Services.ServiceContainer.Current.Get<Services.IActDatabaseService>().PrimaryDatabase;
            return new OptionsWrapper(database);
        }
    }
}
