using System.Runtime.InteropServices;

namespace RallaRix
{
    /// <summary>
    /// The web address book as the native address-book provider calls it: shows the dialog that
    /// sets up the web address books and hands their settings back.
    /// </summary>
    [ComVisible(true)]
    [Guid("5B0E4A1C-7C1E-4F0B-9D3A-2E7F5C8A6B10")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWebAddressBook
    {
        bool ShowConfigDlg(long hParent, ref string[] databasePaths, ref string[] usernames, ref string[] passwords);
    }
}
