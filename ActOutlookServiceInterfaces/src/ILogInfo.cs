/*
 * One event-log message with its EventLogEntryType severity and source.
 */
using System.Diagnostics;

namespace Act.Outlook.Service.Interfaces
{
	public interface ILogInfo
	{
		string Message { get; }
		EventLogEntryType EntryType { get; }
		string Source { get; }
	}
}
