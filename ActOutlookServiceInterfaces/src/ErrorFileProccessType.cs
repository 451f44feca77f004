/*
 * Selects which of four actions IQueueManager.ProcessErrorFile applies to failed queue files.
 */
namespace Act.Outlook.Service.Interfaces
{
	public enum ErrorFileProccessType
	{
		CreateNewContact,
		SelectContacts,
		RemoveFile,
		RequeueFile
	}
}
