/*
 * Offers three conflict-resolution choices, each naming which side prevails.
 */
namespace Act.Outlook.Service.Interfaces
{
	public enum ConflictResolution
	{
		ActWin,
		OutlookWin,
		LatestWin
	}
}
