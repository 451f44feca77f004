// Stand-in for the maker's Act.UI.Updater library: the updater component as UpdateHandler uses it.
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Net;

namespace Act.UI.Updater
{
    public class ActUpdater : Component, ISupportInitialize
    {
        public delegate bool CheckForUpdateEventHandler(object sender, EventArgs e);
        public delegate void UpdateDetectedEventHandler(object sender, EventArgs e);

        // UpdateHandler subscribes to both; polling is off there, so nothing raises them.
#pragma warning disable CS0067
        public event CheckForUpdateEventHandler OnCheckForUpdate;
        public event UpdateDetectedEventHandler OnUpdateDetected;
#pragma warning restore CS0067

        // Read when the updater is first used: under Mono the web services client swaps the
        // configuration system on its first call, and app settings read later come back empty.
        private static readonly string updateServiceUrl;

        static ActUpdater()
        {
            updateServiceUrl = ConfigurationManager.AppSettings["UpdateServiceUrl"] ?? "http://127.0.0.1:8731/UpdateService.asmx";
        }

        public ActUpdater(IContainer container)
        {
            container?.Add(this);
        }

        public UpdatePoller Poller { get; } = new UpdatePoller();
        public UpdateDownloader Downloader { get; } = new UpdateDownloader();

        /// <summary>Address of the file that DownloadUpdate fetches.</summary>
        public string UpdateUrl { get; set; }

        /// <summary>The update service's address: the UpdateServiceUrl app setting, else this machine.</summary>
        public static Uri GetUpdateUrl()
        {
            return new Uri(updateServiceUrl);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void StopPollerDownloader()
        {
        }

        /// <summary>Downloads the file at UpdateUrl into the downloader's folder.</summary>
        public string DownloadUpdate()
        {
            Uri source = new Uri(UpdateUrl);
            Directory.CreateDirectory(Downloader.DownloadFolder);
            string target = Path.Combine(Downloader.DownloadFolder, Path.GetFileName(source.LocalPath));
            using (WebClient client = new WebClient())
                client.DownloadFile(source, target);
            return target;
        }
    }

    public class UpdatePoller
    {
        public bool AutoStart { get; set; }
        public bool DownloadOnDetection { get; set; }
    }

    public class UpdateDownloader
    {
        public int DownloadRetryAttempts { get; set; }
        public int SecondsBetweenDownloadRetry { get; set; }
        public int UpdateRetryAttempts { get; set; }
        public string DownloadFolder { get; set; } = Path.Combine(Path.GetTempPath(), "ActUpdates");
    }
}
