/*
 * Adapts the shared service dialog to this service by passing "7053" to the base and setting the
 * update prompt text at construction. Each read of the sync server config path looks it up again
 * in the app settings. It falls back to a fixed file under common application data when the
 * setting is empty or unreadable, or when it names no existing file.
 */
using Act.Synchronization.Service.Common;
using System;
using System.Configuration;
using System.IO;

namespace Act.Internet.Synchronization.Service.UI
{
    public class ServiceDialog : Act.Synchronization.Service.Common.ServiceDialog
    {
        public ServiceDialog()
            : base("7053")
        {
            UpdateHandler.UpdateDialogText = Resources.UpdateDialogText;
        }

        /// <summary>
        /// Keeps the last value read from settings, so a missing key leaves the earlier value in
        /// place.
        /// </summary>
        private string syncServerConfigFile = string.Empty;

        public override string SyncServerConfigFile
        {
            get
            {
                try
                {
                    syncServerConfigFile = (ConfigurationManager.AppSettings["SyncServerConfigFile"] != null) ? ConfigurationManager.AppSettings["SyncServerConfigFile"] : syncServerConfigFile;
                }
                catch (Exception)
                {
                    syncServerConfigFile = string.Empty;
                }

                if (syncServerConfigFile == string.Empty)
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Act\ACT Data\syncConfigFile.xml";
                }
                else
                {
                    if (CheckConfigFilePath())
                    {
                        return syncServerConfigFile;
                    }
                    else
                    {
                        return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Act\ACT Data\syncConfigFile.xml";
                    }
                }
            }
        }

        private bool CheckConfigFilePath()
        {
            try
            {
                // A relative setting resolves against the process's current directory, and an
                // invalid path throws and counts as missing.
                FileInfo fileInfo = new FileInfo(Path.GetFullPath(syncServerConfigFile));
                if (fileInfo.Exists)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override string ActInstalledMessage
        {
            get
            {
                return Resources.ServiceDialog_UpdateFromACTMessage;
            }
        }

        /// <summary>
        /// Registry subkey path supplied to the base class.
        /// </summary>
        protected override string UPDATER_REGISTERY_KEY => "Software\\ACT\\INTSyncService";
    }
}
