// Stand-in for the maker's Act.UI.Updater library: the updater component as UpdateHandler uses it.
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;

namespace Act.UI.Updater
{
    public class ActUpdater : Component, ISupportInitialize
    {
        public delegate bool CheckForUpdateEventHandler(object sender, EventArgs e);
        public delegate void UpdateDetectedEventHandler(object sender, EventArgs e);

        public event CheckForUpdateEventHandler OnCheckForUpdate;
        public event UpdateDetectedEventHandler OnUpdateDetected;

        private Timer pollTimer;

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
            if (Poller.AutoStart)
                pollTimer = new Timer(_ => Poll(), null, TimeSpan.Zero, TimeSpan.FromSeconds(Poller.PollIntervalSeconds));
        }

        public void StopPollerDownloader()
        {
            pollTimer?.Dispose();
            pollTimer = null;
        }

        /// <summary>One polling round: asks the handler for an update and, when there is one, raises
        /// OnUpdateDetected (and downloads when the poller is set to).</summary>
        private void Poll()
        {
            if (OnCheckForUpdate == null || !OnCheckForUpdate(this, EventArgs.Empty))
                return;
            OnUpdateDetected?.Invoke(this, EventArgs.Empty);
            if (Poller.DownloadOnDetection)
                DownloadUpdate();
        }

        /// <summary>Downloads the file at UpdateUrl into the downloader's folder, retrying as set.</summary>
        public string DownloadUpdate()
        {
            Uri source = new Uri(UpdateUrl);
            Directory.CreateDirectory(Downloader.DownloadFolder);
            string target = Path.Combine(Downloader.DownloadFolder, Path.GetFileName(source.LocalPath));
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    using (WebClient client = new WebClient())
                        client.DownloadFile(source, target);
                    return target;
                }
                catch (WebException) when (attempt < Downloader.DownloadRetryAttempts)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(Downloader.SecondsBetweenDownloadRetry));
                }
            }
        }
    }

    public class UpdatePoller
    {
        public bool AutoStart { get; set; } = true;
        public bool DownloadOnDetection { get; set; } = true;
        public int PollIntervalSeconds { get; set; } = 3600;
    }

    public class UpdateDownloader
    {
        public int DownloadRetryAttempts { get; set; } = 3;
        public int SecondsBetweenDownloadRetry { get; set; } = 60;
        public int UpdateRetryAttempts { get; set; } = 3;
        public string DownloadFolder { get; set; } = Path.Combine(Path.GetTempPath(), "ActUpdates");
    }
}
