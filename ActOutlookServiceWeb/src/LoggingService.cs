/*
 * Appends one text line per log entry to a file under the local application data folder, creating
 * the Act folder first when it is missing.
 */
using System;
using System.IO;

using Act.Outlook.Service.Interfaces;

namespace Act.Outlook.Service.Web
{
    /// <summary>Writes log entries to OutlookHistoryService.log in the user's application data.</summary>
    public class LoggingService : ILoggingService
    {
        public static readonly string LogFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Act", "OutlookHistoryService.log");

        public void LogMessage(ILogInfo logInfo)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
            // Each line holds the local time, the entry type, the source and the message, and ends
            // in a newline.
            File.AppendAllText(LogFile, string.Format("{0:u} {1} {2}: {3}{4}", DateTime.Now, logInfo.EntryType, logInfo.Source, logInfo.Message, Environment.NewLine));
        }
    }
}
