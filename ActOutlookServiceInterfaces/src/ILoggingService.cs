/*
 * Accepts ILogInfo messages; how they are stored is left to implementations.
 */
namespace Act.Outlook.Service.Interfaces
{
	public interface ILoggingService
	{
		void LogMessage(ILogInfo logInfo);
	}
}
