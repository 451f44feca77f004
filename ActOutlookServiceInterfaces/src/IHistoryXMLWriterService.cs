/*
 * Writes history XML: database and history sections onto an open XmlWriter, database information
 * into an existing file, or a whole file in one call.
 */
using System.Xml;

namespace Act.Outlook.Service.Interfaces
{
	public interface IHistoryXMLWriterService
	{

		void AddDatabaseInfoIntoXML(string fileName, IDatabaseInfoService databaseInfo);
		void WriteDatabaseData(XmlWriter xmlWriter, IDatabaseInfo historyDB);
		void WriteEmailHistoryInfo(XmlWriter xmlWriter, IEmailHistoryInfo emailHistoryInfo);
		/// <summary>
		/// Spreads the IEmailHistoryInfo options into separate arguments, takes contacts as
		/// IContact rather than Guid, and returns a bool.
		/// </summary>
		bool CreateHistoryXMLFile(string fileName, string messageName, OutlookHistoryType historyType, HistoryFormatOptions historyFormatOptions, bool historyPrivate, bool recordToSender, bool recordToEmailContacts, bool excludeMyRecordQA, bool excludeMyRecordAA, QuickAttachContactType quickAttachContactType, bool createMissingContacts, IContact[] attachContacts, IDatabaseInfo historyDB, IEmailMessageInfo messageEmailAddresses);

	}
}
