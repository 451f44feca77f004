using Microsoft.Win32;

namespace ActOutlookAddIn
{
    /// <summary>Removes the web address books of the earlier address-book provider, which this add-in replaces.</summary>
    public class OldAddressBookCleanupModule
    {
        private const string OLD_ADDRESS_BOOKS_KEY = @"Software\Act\DRADEVANOutlookAddressBooks";

        public void DoCleanup()
        {
            if (Registry.CurrentUser.OpenSubKey(OLD_ADDRESS_BOOKS_KEY) == null)
                return;
            Registry.CurrentUser.DeleteSubKeyTree(OLD_ADDRESS_BOOKS_KEY, false);
            Services.ServiceContainer.Logger.LogDebug("DoCleanup: old address books removed");
        }
    }
}
