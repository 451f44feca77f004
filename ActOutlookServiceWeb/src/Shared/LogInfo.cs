using System.Diagnostics;

using Act.Outlook.Service.Interfaces;

namespace Act.Outlook.Service.Shared
{
    /// <summary>One log entry: its message, where it came from and its kind.</summary>
    public class LogInfo : ILogInfo
    {
        public LogInfo(string message, string source, EventLogEntryType entryType)
        {
            Message = message;
            Source = source;
            EntryType = entryType;
        }

        public string Message { get; private set; }
        public string Source { get; private set; }
        public EventLogEntryType EntryType { get; private set; }
    }
}
