/*
 * Records a history item to the database, either directly or through contact-selection and
 * new-contact dialogs, each returning a string.
 */
using System;
using System.Windows.Forms;

namespace Act.Outlook.Service.Interfaces
{
	public interface IRecordToDatabaseService : IDisposable
	{

		string Record(IEmailHistoryInfo historyInfo);
		string SelectContactsRecord(IWin32Window parent, IEmailHistoryInfo historyInfo);
		string CreateNewContactRecord(IWin32Window parent, IEmailHistoryInfo historyInfo);

	}
}
