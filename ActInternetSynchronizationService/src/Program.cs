/*
 * Starts the desktop UI by building the service dialog and a tray icon bound to it, then runs the
 * message loop on the dialog.
 */
using System;
using System.Windows.Forms;
using Act.Synchronization.Service.Common;

namespace Act.Internet.Synchronization.Service.UI
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                ServiceDialog serviceDialog = new ServiceDialog();
                TrayIcon trayIcon = new TrayIcon(serviceDialog, Resources.AboutMessage);
                Application.Run(serviceDialog);
            }
            catch (Exception e)
            {
                // The message and stack trace appear in separate boxes, and the second opens only
                // after the first closes.
                MessageBox.Show(e.Message);
                MessageBox.Show(e.StackTrace);
            }
        }
    }
}
