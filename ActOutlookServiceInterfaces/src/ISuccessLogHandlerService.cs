/*
 * Adds successful history items to the log and offers an EntryAdded event.
 */
namespace Act.Outlook.Service.Interfaces
{
	public interface ISuccessLogHandlerService : ILogHandlerService
	{
		event LogServiceEventHandler EntryAdded;
		void AddEntry(IEmailHistoryInfo historyInfo);
	}
}
