/*
 * Turns history XML, from a reader or a file path, into IEmailHistoryInfo objects.
 */
using System.Xml;

namespace Act.Outlook.Service.Interfaces
{
	public interface IHistoryXMLReaderService
	{
		IEmailHistoryInfo ReadIEmailHistory(XmlReader xmlReader, string xmlFileName);
		IEmailHistoryInfo CreateIEmailHistory(string xmlFile);
		string EmailHistoryStartNode { get; }
	}
}
