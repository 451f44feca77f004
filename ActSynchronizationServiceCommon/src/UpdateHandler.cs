/*
 * Wraps an ActUpdater set up for manual checks and passes the results to a PopupBalloon. The
 * constructor turns off automatic polling and download-on-detection, limits retries, hooks the
 * updater's check and detection events, and creates the balloon with the stop and exit delegates.
 * PerformCheckForUpdate reads the product ID and the last applied version from the registry under
 * registryKey, asks the update web service, and stores the message, marketing URL, hotfix flag and
 * balloon text in fields. CheckForUpdate and the detection handler read those fields, so they
 * reflect the most recent check. A hotfix message counts as an available update.
 */
using System;
using System.ComponentModel;

using System.Windows.Forms;

using Microsoft.Win32;

using Act.Shared;
using Act.Shared.Utilities;
using Act.Shared.Win32;
using Act.Framework.Synchronization.Utils;
using Act.UI.Updater;

namespace Act.Synchronization.Service.Common
{
	/// <summary>
	/// Coordinates the update functionality to ensure
	/// that updates and restarts are handled consistently
	/// across all Synchronization services.
	/// </summary>
	public class UpdateHandler
	{
		protected IContainer container;
		protected string registryKey;

		protected ActUpdater updater;
		protected PopupBalloon popupBalloon;

		private string updateMessage;
		private string marketingUrl;
		bool throttled = false;
		/// <summary>
		/// Set by the service call; when true, the balloon shows serverBalloonMessage instead of
		/// the generic update text.
		/// </summary>
		bool bHotfixMessage = false;
		private string serverBalloonMessage = "";

		public UpdateHandler(IContainer container, string registryKey, StopServiceDelegate StopService, ExitDelegate Exit)
		{
			this.container = container;
			this.registryKey = registryKey;

			updater = new ActUpdater(this.container);
			((System.ComponentModel.ISupportInitialize)(this.updater)).BeginInit();

			// Polling stays off, so checks happen only when CheckForUpdate is called or the
			// updater raises OnCheckForUpdate itself.
			updater.Poller.AutoStart = false;
			updater.StopPollerDownloader();

			updater.Downloader.DownloadRetryAttempts = 1;
			updater.Downloader.SecondsBetweenDownloadRetry = 1200;
			
			//1200 equals to 20 minutes.
			updater.Downloader.UpdateRetryAttempts = 1;
			updater.Poller.DownloadOnDetection = false;
			
			updater.OnCheckForUpdate += new ActUpdater.CheckForUpdateEventHandler(this.actUpdater_OnCheckForUpdate);
			updater.OnUpdateDetected += new ActUpdater.UpdateDetectedEventHandler(this.actUpdater_OnUpdateDetected);
			
			((System.ComponentModel.ISupportInitialize)(this.updater)).EndInit();

			// The balloon gets this same updater, so its download uses the UpdateUrl set by the
			// last successful check.
			popupBalloon = new PopupBalloon(updater, StopService, Exit);
		}

		#region Properties
		public string UpdateDialogText
		{
			get { return popupBalloon.UpdateDialogText; }
			set { popupBalloon.UpdateDialogText = value; }
		}
		#endregion

		#region Check For Update
		public void CheckForUpdate()
		{
			// A failed check returns false, so it is reported as the latest version. A hotfix
			// shows the server's message, as on detection.
			if (PerformCheckForUpdate())
			{
				popupBalloon.Display(bHotfixMessage ? serverBalloonMessage : Resources.UpdateAvailable, marketingUrl, 10);
			}
			else
				popupBalloon.Display(Resources.HasLatestVersion, marketingUrl, 10);
		}

		protected bool PerformCheckForUpdate()
		{
			bool hasUpdate = false;

			ActUpdateHost.UpdateService service = new ActUpdateHost.UpdateService();
			service.Url = ActUpdater.GetUpdateUrl().ToString();

			// An exception from the service call leaves hasUpdate false, so the user sees the
			// latest-version message.
			try
			{
				string updateUrl;
				string updateVersion;

				string productID = ProductID;

				// Without a ProductId the service is never called and false is returned.
				if (string.IsNullOrEmpty(productID))
					return false;

				bool bRedirect = true;

				hasUpdate = service.CheckForNewUpdate(productID, LastAppliedUpdateVersion, AysncThreadCultureInfo.ThreadUICultureInfo.ToString(), bRedirect, out updateUrl,  
					out updateMessage, out updateVersion, out marketingUrl, 
					out throttled, out bHotfixMessage, out serverBalloonMessage);

				// The message is stored even when there is no update, so the details dialog always
				// shows the latest server text.
				popupBalloon.UpdateMessage = updateMessage;

				// A static field, shared by every UpdateHandler in the process and overwritten on
				// each check.
				UpdateHandler.staticTempUpdateVersion.strTempUpdateVersion = updateVersion;

				if (hasUpdate == true)
				{
					// UpdateUrl is set only for a real update; a hotfix-only result leaves the
					// previous value in place.
					updater.UpdateUrl = updateUrl;
				}
				else
				{
					if (bHotfixMessage == true)
					{
						hasUpdate = true;
					}
				}
			}
			catch (System.Exception)
			{
			}
			return hasUpdate;
		}

		internal static class staticTempUpdateVersion 
		{
			internal static string strTempUpdateVersion ;
		}
		#endregion

		protected string LastAppliedUpdateVersion
		{
			get
			{
				string returnValue;

				if (Shell32.IsUserAnAdmin())
				{
					try
					{
						using (RegistryKey key = Registry.LocalMachine.OpenSubKey(registryKey, true))
							returnValue = key.GetValue("LastAppliedUpdateVersion").ToString();
					}
					catch (Exception)
					{
						using (RegistryKey key = Registry.LocalMachine.CreateSubKey(registryKey))
							key.SetValue("LastAppliedUpdateVersion", "1.0.0.0");
						returnValue = "1.0.0.0";
					}
				}
				else
				{
					try
					{
						using (RegistryKey key = Registry.LocalMachine.OpenSubKey(registryKey))
							returnValue = key.GetValue("LastAppliedUpdateVersion").ToString();
					}
					catch
					{
						returnValue = "1.0.0.0";
					}

				}

				return returnValue;
			}
		}

		protected string ProductID
		{
			get
			{
				try
				{
					using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(registryKey))
					{
						// A missing key makes rk null, and the resulting exception is caught and
						// returns an empty string, the same as a missing value.
						if (rk.GetValue("ProductId") != null)
							return rk.GetValue("ProductId").ToString();
					}
				}
				catch (Exception)
				{
					return string.Empty;
				}
				return string.Empty;
			}
		}

		#region Update delegates

		/// <summary>
		/// Checks started by the updater run through the same method, so they refresh the same
		/// fields.
		/// </summary>
		private bool actUpdater_OnCheckForUpdate(object sender, System.EventArgs e)
		{
			return PerformCheckForUpdate();
		}

		private void actUpdater_OnUpdateDetected(object sender, System.EventArgs e)
		{
			//if bHotfixMessage==false (Show 'Update Available') balloon message

			if (bHotfixMessage == false)
			{
				popupBalloon.Display(Resources.UpdateAvailable, marketingUrl, 10);
			}

			//if bHotfixMessage==true (Show Hotfix Message returned from Auth Server) balloon message
			else if (bHotfixMessage == true)
			{
				popupBalloon.Display(serverBalloonMessage, marketingUrl, 10);
			}
		}
		#endregion

	}
}
