/*
 * Checks administrator rights and shows the sync setup wizard, each returning a bool.
 */
namespace Act.Outlook.Service.Interfaces
{
	public interface IOutlookSyncWizard
	{
		bool IsAdministrator();
		bool ShowOutlookSyncSetupWizard();
	}
}
