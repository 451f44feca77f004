/*
 * Exposes the settings the history service reads and writes: queue timing, log purge and deletion
 * intervals, the target database, and recording defaults for sent, received and attached mail.
 * Most history options come as send, receive and attach triples, so a change to one direction
 * usually needs matching members for the other two. DefaultDatabaseChanged lets listeners react
 * when the default database changes, and since the service is IDisposable its holder should
 * dispose it when done.
 */
using System;

namespace Act.Outlook.Service.Interfaces
{
	public interface IConfigurationService : IDisposable
	{
		event EventHandler DefaultDatabaseChanged;

		/// <summary>
		/// These two intervals are doubles, unlike the integer intervals below; the contract does
		/// not fix their units.
		/// </summary>
		double QueueRetryInterval { get; set; }
		double QueueStartDelayInterval { get; set; }

		int SuccessLogFileDeleteInterval { get; set; }
		int ErrorLogFileDeleteInterval { get; set; }

		bool NotifyNewMessages { get; set; }

		int SuccessLogPurgeFrequency { get; set; }
		int ErrorLogPurgeFrequency { get; set; }

		#region Database

		IDatabaseInfo Database { get; set; }

		#endregion

		#region User Options

		RecordHistoryOption DefaultSendRecordHistoryOption { get; set; }
		RecordHistoryOption DefaultReceiveRecordHistoryOption { get; set; }
		RecordHistoryOption DefaultAttachRecordHistoryOption { get; set; }

		HistoryFormatOptions FormatSendOption { get; set; }
		HistoryFormatOptions FormatReceiveOption { get; set; }
		HistoryFormatOptions FormatAttachOption { get; set; }
		bool HistorySendPrivateOption { get; set; }
		bool HistoryReceivePrivateOption { get; set; }
		bool HistoryAttachPrivateOption { get; set; }
		bool HistoryNotifyOfUnmatchedContacts { get; set; }
		bool AutoConfigDBOnUserNameChange { get; set; }
		/// <summary>
		/// Works alongside WriteToEventLogOnRecordError: one is a count-based setting, the other an
		/// on-or-off switch for each error.
		/// </summary>
		int WriteToEventLogEveryXErrors { get; set; }
		bool WriteToEventLogOnRecordError { get; set; }
		bool ExcludeMyRecordOption_QuickAttach { get; set; }
		bool ExcludeMyRecordOption_AutoAttach { get; set; }
		bool HistoryCreateContactsOption { get; set; }
		QuickAttachContactType QuickAttachContactType { get; set; }
		int BumpItemsFromQueueMaxDays { get; set; }

		int NewMessagesTimeInterval { get; set; }
		int ErrorMessagesTimeInterval { get; set; }
		OutlookInvitationAlarmsOptions OutlookInvitationAlarmsOption { get; set; }
		OutlookInvitationCreateActivityOptions OutlookInvitationCreateActivityOption { get; set; }
		bool IsOutlookInvitationCreateContacts { get; set; }
		#endregion
	}
}
