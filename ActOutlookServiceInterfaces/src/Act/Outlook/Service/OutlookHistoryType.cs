/*
 * Names the three kinds of e-mail history an item can be recorded as.
 */
namespace Act.Outlook.Service
{
	public enum OutlookHistoryType
	{
		EmailSent,
		EmailAttachment,
		EmailAutoAttached
	}
}
