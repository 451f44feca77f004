/*
 * Carries everything needed to record one e-mail as history: the data file and message file paths,
 * and which addresses and contact Guids to record against. It also holds the target database, the
 * format and privacy options, the quick-attach choices and the parsed message. It is IDisposable,
 * so holders should dispose it.
 */
using System;
using System.Collections.Generic;

namespace Act.Outlook.Service.Interfaces
{
	public interface IEmailHistoryInfo : IDisposable
	{
		//General Info
		string DataFileName { get; set; }

		//Specifics
		OutlookHistoryType HistoryType { get; set; }
		string MessageFileLocation { get; set; }

		//Recording Info
		bool RecordToSenderAddress { get; set; }
		bool RecordToEmailAddresses { get; set; }
		List<Guid> Contacts { get; set; }

		IDatabaseInfo DatabaseInformation { get; set; }
		HistoryFormatOptions HistoryFormatOptions { get; set; }
		bool HistoryPrivateOption { get; set; }

		//Options for Quick Attach
		QuickAttachContactType QuickAttachContactType { get; set; }
		bool ExcludeMyRecord_QuickAttach { get; set; }
		bool ExcludeMyRecord_AutoAttach { get; set; }
		bool CreateMissingContacts { get; set; }

		IEmailMessageInfo MessageInfo { get; set; }
		IHistoryProcessInfo HistoryInfo { get; set; }
	}
}
