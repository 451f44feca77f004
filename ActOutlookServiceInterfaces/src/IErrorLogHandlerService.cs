/*
 * Extends the log handler for failed items, whose entries carry a reason. Entries can be looked up
 * by log file name and synchronized with a file and its error text. EntryAdded and EntryRemoved
 * report changes through the delegates declared here.
 */
namespace Act.Outlook.Service.Interfaces
{
	public delegate void LogServiceErrorEventHandler(ILogHandlerServiceEntry entryItem, string xmlFileName, string reason);
	public delegate void LogServiceRemovedEntryEventHandler(ILogHandlerServiceEntry entryItem, string xmlFileName);

	public interface IErrorLogHandlerService : ILogHandlerService
	{
		bool NeedsSynchronization { get; set; }
		bool IsFileSynchronized(string logFileName);
		void SynchronizeLogFile(string logFileName, string error);
		ILogHandlerServiceEntryError FindEntry(string logFileName);
		event LogServiceErrorEventHandler EntryAdded;
		void AddEntry(IEmailHistoryInfo historyInfo, string xmlFileName, string reason);
		event LogServiceRemovedEntryEventHandler EntryRemoved;
	}
}
