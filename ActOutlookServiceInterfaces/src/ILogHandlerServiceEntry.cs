/*
 * Describes one log entry by its XML file, time, database and history info. Success entries add
 * processing info, and error entries add the error message.
 */
using System;

namespace Act.Outlook.Service.Interfaces
{
	public interface ILogHandlerServiceEntry
	{
		string XMLFileName { get; }
		DateTime EntryDateTime { get; }
		IDatabaseInfo DatabaseInfo { get; }
		IEmailHistoryInfo EmailHistoryInfo { get; }

	}
	public interface ILogHandlerServiceEntrySuccess : ILogHandlerServiceEntry
	{
		IHistoryProcessInfo HistoryInfo { get; }
	}

	public interface ILogHandlerServiceEntryError : ILogHandlerServiceEntry
	{
		string ErrorMessage { get; }
	}

}
