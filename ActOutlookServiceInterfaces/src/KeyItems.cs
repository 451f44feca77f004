/*
 * Option enums shared by configuration, history records and the XML writer.
 */
namespace Act.Outlook.Service.Interfaces
{
	public enum QuickAttachContactType
	{
		/// <summary>
		/// None is -1, so From starts at 0 and AllContacts is 3.
		/// </summary>
		None = -1,
		From,
		FromTo,
		FromCC,
		AllContacts,
	}

	public enum RecordHistoryOption
	{
		RecordHistory,
		DoNotRecordHistory
	}
	public enum HistoryFormatOptions
	{
		/// <summary>
		/// None is -32768, so DateTimeSubject is -32767 and the rest count upward from there.
		/// </summary>
		None = -32768,
		DateTimeSubject,
		DateTimeSubjectMessage,
		EmailAsAttachment
	}

	public enum OutlookInvitationCreateActivityOptions
	{
		/// <summary>
		/// Same layout as HistoryFormatOptions: None is -32768 and AutoCreate is -32767.
		/// </summary>
		None = -32768, AutoCreate, EditAndCreate
	}

	public enum OutlookInvitationAlarmsOptions
	{
		ACT, Outlook, ACTandOutlook
	}

	public enum HistoryContactOptions
	{
		From,
		To,
		CC,
		All
	}
}
