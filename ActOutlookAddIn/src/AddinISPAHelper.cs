#region Namespaces
using Act.WebAPI;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
#endregion

namespace ActOutlookAddIn
{
    /// <summary>
    /// Finds the external sync utility through the registry and drives it by posting window
    /// messages to its main dialog.
    /// </summary>
    public class AddinISPAHelper
    {
        #region Constants & Variables
        private const string LOG_SOURCE = "AddinISPAHelper";
        private ILogSupport _log;

        private const string SYNC_PROCESS_PATH = @"Integration Services Patch for Act!\ISPA.EXE";
        /// <summary>
        /// Milliseconds passed to WaitForInputIdle; 5000 is five seconds.
        /// </summary>
        private const int WAIT_FOR_SYNC_PROCESS_IDLE = 5000;
        private const int WM_USER = 1024;
        /// <summary>
        /// Message number posted to the sync window; wParam carries one of the action constants
        /// below and lParam carries ACT_VERSION.
        /// </summary>
        private const int WM_ISPA_MSG = 2618;
        private const uint ACT_VERSION = 2592;

        /// <summary>
        /// Mostly used when the Add-in is starting
        /// Has ISPA reload it's INI file in case of changes during the Act! session
        /// </summary>
        public const uint RELOAD_SETTINGS = 0;

        /// <summary>
        /// Sync Outlook Contacts with the webmail Act! application
        /// </summary>
        public const uint OUTLOOK_SYNC = 1;

        /// <summary>
        /// Sync Google Contacts with the webmail Act! application
        /// </summary>
        public const uint GOOGLE_SYNC = 2;

        /// <summary>
        /// Not exposed in UI; kicks off a specific routine to cancel a current background sync if one is actually running (being overly cautious)
        /// </summary>
        public const uint HALT_SYNC = 3;

        /// <summary>
        /// Informational message back to the user only; ISPA.exe does a fine job at verifying the URL of the the web Act! application
        /// </summary>
        public const uint VERIFY_URL = 4;

        /// <summary>
        /// Indicates ISPA.exe Sync Utility can be found
        /// </summary>
        private readonly bool _syncIsAvailable;//Bool to see if ISPA is available

        /// <summary>
        /// The full path to the ISPA.exe executable to launch/start
        /// </summary>
        private readonly string _syncProcessFullPath;

        /// <summary>
        /// Main window handle for ISPA.exe
        /// Hunt it down using the Class Name & remember it for constant comparing
        /// </summary>
        private int _windowHandle;//Main Window Handle for ISPA
        #endregion

        #region Enums
        public enum ServiceProviderType
        {
            Windows = 0,
            Web = 1,
        }

        public enum SyncRequestType
        {
            Outlook = 0,
            Google = 1,
        }
        #endregion

        #region External Access
        /// <summary>
        /// A useful API for getting a process window handle to another process using just the system name
        /// </summary>
        /// <param name="lpClassName">This is the window class name (the invisible wraping the window) e.g. Notepad</param>
        /// <param name="lpWindowName">this is the name of the actual window text, e.g. Untitled-Notepad - can be left NULL</param>
        /// <returns>Will return ProcessHandle, which can then be stored for further manipulation</returns>
        [DllImport("user32.dll", EntryPoint = "FindWindowA", SetLastError = true)]
        private static extern int FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Sends a message to a window (messages are defined in CONSTANTS and ENUMS)
        /// </summary>
        /// <param name="hWnd">The handle of the window that is to recieve the message</param>
        /// <param name="wMsg">The message that the window should recieve, e.g. move</param>
        /// <param name="wParam">First paramater containing details on the message - may be NULL; has an OrCompare so multiple params can be sent at once</param>
        /// <param name="lParam">Second paramater - may be NULL; see wParam for details</param>
        /// <returns>wParam value if the message is handled in the destination window; otherwise, it is one.</returns>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern int PostMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Sends messages to a window BUT waits there until the message has been read: Synchronous rather than Asynchronous (as is PostMessage)
        /// </summary>
        /// <param name="hWnd">The handle of the window that is to recieve the message</param>
        /// <param name="Msg">User-define message to register for this window; see PostMessage</param>
        /// <param name="wParam">First paramater containing details on the message - may be NULL; has an OrCompare so multiple params can be sent at once; see PostMessage</param>
        /// <param name="lParam">Second paramater - may be NULL; see wParam for details; see PostMessage</param>
        /// <param name="fuFlags">See MSDN for details http://msdn.microsoft.com/en-us/library/windows/desktop/ms644952(v=vs.85).aspx</param>
        /// <param name="timeout">Time until message is considered null</param>
        /// <param name="lpdwResult">Result handle, if used</param>
        /// <returns>wParam value if the message is handled in the destination window; otherwise, it is one.</returns>
        [DllImport("User32.dll", SetLastError = true)]
        public static extern int SendMessageTimeout(
              IntPtr hWnd,        //Window to recieve message
              uint Msg,           //User-Defined Message
              IntPtr wParam,      //First Parameter
              IntPtr lParam,      //Second Parameter
              uint fuFlags,       //Behaviour of the SendMessage Call
              uint timeout,       //Timeout in milliseconds
              IntPtr lpdwResult   //Return Value
            );
        #endregion

        #region Constructor
        /// <summary>
        /// Availability and the executable path are fixed here once; a later install is not noticed
        /// until a new helper is created.
        /// </summary>
        public AddinISPAHelper(ServiceProviderType serviceProviderType)
        {
            _log = Services.ServiceContainer.Current.Get<ILogSupport>();
            // The path is written through ref only when the file is found, so it stays null when
            // sync is unavailable.
            _syncIsAvailable = SyncIsAvailable(serviceProviderType, ref _syncProcessFullPath);
            if (_syncIsAvailable)
            {
                _log.LogDebug($"AddinISPAHelper * SyncIsAvailable[{_syncProcessFullPath}]");
            }
            else
            {
                _log.LogDebug($"!!! AddinISPAHelper * Sync NOT FOUND (not installed?)");
            }
        }
        #endregion

        #region Routines
        public void StartSync(SyncRequestType syncRequestType)
        {
            try
            {
                _log.LogDebug(">>StartSync");
                string syncTarget = "Unknown";
                // Any request type outside the switch falls through to RELOAD_SETTINGS, so the
                // utility is asked to reload its settings.
                uint action = RELOAD_SETTINGS;
                string command = "RELOAD_SETTINGS";
                string message = String.Empty;
                switch (syncRequestType)
                {
                    case SyncRequestType.Outlook:
                        syncTarget = "Outlook";
                        action = OUTLOOK_SYNC;
                        command = "OUTLOOK_SYNC";
                        break;
                    case SyncRequestType.Google:
                        syncTarget = "Google";
                        action = GOOGLE_SYNC;
                        command = "GOOGLE_SYNC";
                        break;
                }
                _log.LogDebug($"StartSync * syncTarget {syncTarget} command {command} ({action})");

                // The window is looked up on every call, not reused, because the utility may have
                // been closed or restarted since the last one.
                _windowHandle = FindWindow("ActISPADlg", null);
                _log.LogDebug($"StartSync * windowHandle={_windowHandle}");
                if (_syncIsAvailable)
                {
                    // Launch is tried only when no window exists; LaunchSync refreshes
                    // _windowHandle itself, which is why the next check reads the field again.
                    if (_windowHandle == 0 && !LaunchSync(syncRequestType))
                    {
                        _log.LogDebug($"StartSync * tried to launch sync");
                        message = $"Failed launching external contacts/calendar sync ({syncTarget})";
                    }

                    // A launch can report success while FindWindow still returns 0; in that case
                    // no command is posted and the message stays empty.
                    if (_windowHandle != 0)
                    {
                        _log.LogDebug($"StartSync * sending command {command}");
                        // PostMessage does not wait for the utility to handle the command, so a
                        // nonzero result only means the message was queued.
                        var postMessageResponse = PostMessage((IntPtr)_windowHandle, WM_ISPA_MSG, (IntPtr)action, (IntPtr)ACT_VERSION);
                        _log.LogDebug($"StartSync * command result {postMessageResponse}");
                        message = $"Sent sync command {command} to {syncTarget}";
                    }
                }
                else
                {
                    message = $"Sync application not found";
                }
                _log.LogDebug($"StartSync * {message}");

                _log.LogDebug("<<StartSync");
            }
            catch (Exception ex)
            {
                _log.LogDebug($"!!! StartSync * failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Call the ISPA exe path
        /// </summary>
        /// <returns>true if launch was successful; false, otherwise</returns>
        private bool LaunchSync(SyncRequestType syncRequestType)
        {
            bool launched = false;
            try
            {
                _log.LogDebug(">>LaunchSync");
                // Resulting arguments are "-icon -user=o" for Outlook and "-icon -user=g" for
                // Google.
                var arguments = $"-icon";
                switch (syncRequestType)
                {
                    case SyncRequestType.Outlook:
                        arguments = String.Join(" ", arguments, $"-user=o");
                        break;
                    case SyncRequestType.Google:
                        arguments = String.Join(" ", arguments, $"-user=g");
                        break;
                    default:
                        break;
                }

                bool idleProcess = false;
                _log.LogDebug($"LaunchSync * starting process {_syncProcessFullPath} {arguments}");
                // Disposing the Process object only releases the local handle; the launched
                // utility keeps running.
                using (Process p = new Process())
                {
                    p.StartInfo.FileName = _syncProcessFullPath;
                    p.StartInfo.Arguments = arguments;
                    p.StartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(_syncProcessFullPath);
                    p.StartInfo.CreateNoWindow = false;
                    p.Start();
                    _log.LogDebug($"LaunchSync * waiting for process idle");
                    // Returns false if the utility does not reach an idle message loop within
                    // WAIT_FOR_SYNC_PROCESS_IDLE, and the launch then counts as failed.
                    idleProcess = p.WaitForInputIdle(WAIT_FOR_SYNC_PROCESS_IDLE);
                }
                if (idleProcess)
                {
                    _log.LogDebug($"LaunchSync * got idle, finding window");
                    _windowHandle = FindWindow("ActISPADlg", null);
                    launched = true;
                    _log.LogDebug($"LaunchSync * windowHandle={_windowHandle}, launched={launched}");
                }
                else
                {
                    // The value logged here is in milliseconds, even though the text says seconds.
                    _log.LogDebug($"LaunchSync * not idle by {WAIT_FOR_SYNC_PROCESS_IDLE} seconds");
                }
                _log.LogDebug("<<LaunchSync");
            }
            catch (Exception ex)
            {
                _log.LogDebug($"!!! LaunchSync * failed: {ex.Message}");
            }
            return launched;
        }

        /// <summary>
        /// Determines if the ISPA.EXE file is present and is probably where it is expected to be
        /// </summary>
        /// <returns>true if the file ISPA.EXE is where it is expected to be; false, otherwise</returns>
        private bool SyncIsAvailable(ServiceProviderType serviceProviderType, ref string syncProcessFullPath)
        {
            bool isAvailable = false;
            try
            {
                _log.LogDebug(">>SyncIsAvailable");
                // A missing registry value becomes an empty string, so Combine yields only the
                // relative SYNC_PROCESS_PATH, which File.Exists checks against the current
                // directory.
                string syncFullPath = System.IO.Path.Combine((GetActInstallPath(serviceProviderType) ?? String.Empty), SYNC_PROCESS_PATH);
                if (isAvailable = File.Exists(syncFullPath))
                {
                    syncProcessFullPath = syncFullPath;
                }
                else
                {
                    // try foe 64-bit installation of ISPA
                    syncFullPath = System.IO.Path.Combine((GetActInstallPath(serviceProviderType, true) ?? String.Empty), SYNC_PROCESS_PATH);

                    // PATCH program path for 64-bit Windows
                    syncFullPath = syncFullPath.Replace("Program Files", "Program Files (x86)");

                    _log.LogDebug("SyncIsAvailable 64bit path:" + syncFullPath);
                    // Assignment inside the condition makes isAvailable reflect this second probe.
                    if (isAvailable = File.Exists(syncFullPath))
                    {
                        syncProcessFullPath = syncFullPath;
                    }
                }
                _log.LogDebug($"<<SyncIsAvailable * found? {isAvailable}");
            }
            catch (Exception ex)
            {
                _log.LogDebug($"SyncIsAvailable * {ex.Message}");
                //swallow
            }
            return isAvailable;
        }
        #endregion

        #region Registry Access
        /// <summary>
        /// Method allowing routine to determine if ISPA registered key is avialable
        /// This key contains the install path
        /// </summary>
        /// <returns>null if method gets an exception on running; value when successfully executed</returns>
        public static String GetActInstallPath(ServiceProviderType serviceProviderType)
        {
            return GetActInstallPath(serviceProviderType, false);
        }

        /// <summary>
        /// Method allowing routine to determine if ISPA registered key is avialable
        /// This key contains the install path
        /// </summary>
        /// <param name="is64bit">if true, check if 64-bit OS and check for special key; if false, look for disaster recovery key</param>
        /// <returns>null if method gets an exception on running; value when successfully executed</returns>
        public static String GetActInstallPath(ServiceProviderType serviceProviderType, bool is64bit)
        {
            string keyPath = (serviceProviderType == ServiceProviderType.Windows ? @"Act\Install" : @"ACT Premium for Web Outlook Integration");
            string keyValue = "InstallPath";
            var installPath = is64bit ? Act.WebAPI.Utilities.HKLMSOFTWARE_KeyValue64(keyPath, keyValue) : Act.WebAPI.Utilities.HKLMSOFTWARE_KeyValue(keyPath, keyValue);
            return installPath;
        }
        #endregion
    }
}
