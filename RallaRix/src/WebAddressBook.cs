/*
 * Exposes a COM-visible entry point that shows the ABConfigWeb dialog for the database path,
 * username and password arrays passed by reference. ShowConfigDlg first sets the thread's culture
 * from the installed resource culture, and it logs exceptions through WebServiceHelper instead of
 * letting them reach the caller.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Act.Outlook.Service.Shared;
using Act.Outlook.Service.Web;
using System.Web.Services.Protocols; 
using Act.Shared.Localization;
using Act.Security.Cryptography;

namespace RallaRix
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients reach this class only through IWebAddressBook.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("89D770AF-CD2D-4b1f-A795-78DEA4420041")]
    [ComVisible(true)]    
    public class WebAddressBook : MarshalByRefObject , IWebAddressBook
    {
        public WebAddressBook()
        {
            
        }


        #region IWebAddressBook Members

        bool IWebAddressBook.ShowConfigDlg(long hParent, ref string[] databasePaths, ref string[] usernames, ref string[] passwords)
        {
            try
            {
                // A culture failure is logged and swallowed here, so the dialog still opens in the
                // existing culture.
                try
                {
                    ComponentResourceManager resources = new ComponentResourceManager(this.GetType());
                    Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo(resources.GetInstalledCulture());
                    // Matching the UI culture makes the dialog's resource lookups follow the same
                    // culture.
                    Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
                }
                catch (Exception cultureException)
                {
                    WebServiceHelper.LogException(cultureException);
                }
                // The arrays go by reference so the dialog can replace them; the form is disposed
                // once ShowDialog returns.
                using (ABConfigWeb formABConfigWeb = new ABConfigWeb(ref databasePaths, ref usernames, ref passwords))
                    formABConfigWeb.ShowDialog();
            }
            catch (Exception ex)
            {
                WebServiceHelper.LogException(ex);
                // False is returned only when creating or showing the dialog throws.
                return false;
            }
            // Returns true once the dialog was shown, even when the culture lookup failed.
            return true;
        }

        #endregion
    }
}
