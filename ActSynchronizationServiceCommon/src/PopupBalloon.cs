/*
 * Shows a skinned toast about update status and, when the user clicks an update message, walks
 * them through confirming a download. Display decides whether the body text can be clicked, and
 * the PopupToast property builds the notifier on first use. A content click hides the toast and
 * requires admin rights. It then shows UpdateDetails with UpdateMessage and UpdateDialogText, and
 * on OK it runs StopService, then updater.DownloadUpdate, then Exit, in that order. A URL click
 * opens the link only when it is an absolute http or https address.
 */
using System;
using System.Drawing;
using Act.Shared;
using Act.Shared.Windows.Forms;
using Act.Shared.Diagnostics;
using Act.Shared.Utilities;
using Act.Shared.Win32;
using Act.Framework.Synchronization.Utils;
using Act.UI.Updater;

namespace Act.Synchronization.Service.Common
{
	public class PopupBalloon 
	{
		public StopServiceDelegate StopService;
		public ExitDelegate Exit;

		protected ActUpdater updater;
		protected PopupToastNotifier popupToast;

		protected string updateMessage;
		protected string marketingUrl;

		public PopupBalloon(ActUpdater updater, StopServiceDelegate StopService, ExitDelegate Exit)
		{
			this.updater = updater;
			this.StopService = StopService;
			this.Exit = Exit;
		}

		public string UpdateMessage
		{
			get;
			set;
		}

		public string UpdateDialogText
		{
			get;
			set;
		}

		public void Display(string msgStr, string urlStr, int timeOut)
		{
			// Only messages that begin with the New resource text make the body clickable, so only
			// they lead to popupToast_ContentClick; the URL link stays clickable in both branches.
			if (msgStr.StartsWith(Resources.New))
			{
				PopupToast.ContentClickable = true;
				PopupToast.UrlClickable = true;
			}

			else
			{
				PopupToast.ContentClickable = false;
				PopupToast.UrlClickable = true;
			}

			PopupToast.Show(System.Windows.Forms.Application.ProductName, msgStr, urlStr, 500, 3000, 500, "", "");
		}

		/// <summary>
		/// Built once and then reused, so each handler is subscribed a single time; Display
		/// overrides the clickable defaults set here on every call.
		/// </summary>
		protected PopupToastNotifier PopupToast
		{
			get
			{
				if (popupToast == null)
				{
					popupToast = new PopupToastNotifier();
					popupToast.SetBackgroundBitmap(global::Act.Shared.Images.ImageManager.GetImageByName("newskin.bmp"), Color.FromArgb(255, 0, 255));
					popupToast.SetCloseBitmap(global::Act.Shared.Images.ImageManager.GetImageByName("close.bmp"), Color.FromArgb(255, 0, 255), new Point(286, 4));
					popupToast.TitleRectangle = new Rectangle(61, 1, 220, 15);
					popupToast.ContentRectangle = new Rectangle(61, 20, 220, 40);
					popupToast.UrlRectangle = new Rectangle(61, 60, 220, 15);
					popupToast.CloseClickable = true;
					popupToast.TitleClickable = false;
					popupToast.ContentClickable = true;
					popupToast.UrlClickable = true;
					popupToast.EnableSelectionRectangle = true;
					popupToast.KeepVisibleOnMousOver = true;
					popupToast.ReShowOnMouseOver = true;

					// Title and close clicks go to empty handlers, so only content and URL clicks
					// trigger any action.
					popupToast.TitleClick += new EventHandler(popupToast_TitleClick);
					popupToast.ContentClick += new EventHandler(popupToast_ContentClick);
					popupToast.CloseClick += new EventHandler(popupToast_CloseClick);
					popupToast.UrlClick += new EventHandler(UrlClick);
				}
				return popupToast;
			}
		}

	
		private void popupToast_CloseClick(object obj, EventArgs ea)
		{
		}

		private void popupToast_TitleClick(object obj, EventArgs ea)
		{
		}

		private void popupToast_ContentClick(object obj, EventArgs ea)
		{
			PopupToast.Hide();

			try
			{
				// Non-admin users get an error box and return here, so no dialog, service stop or
				// download happens.
				if (Shell32.IsUserAnAdmin() == false)
				{
					System.Windows.Forms.MessageBox.Show(Resources.NoPermission, System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					return;
				}

				// The dialog text comes from the last update check, because UpdateHandler copies
				// the service message into UpdateMessage.
				UpdateDetails updateDetails = new UpdateDetails(UpdateMessage, UpdateDialogText);
				updateDetails.ShowDialog();
				if (updateDetails.DialogResult == System.Windows.Forms.DialogResult.Cancel)
				{
					updateDetails.Close();
				}
				else if (updateDetails.DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					// The service is stopped before the download starts, and Exit runs only after
					// DownloadUpdate returns; a null delegate is simply skipped.
					if (StopService != null)
						StopService();
					updater.DownloadUpdate();
					if (Exit != null)
						Exit();
				}
				updateDetails.Dispose();
			}
			catch (Exception exc)
			{
				// Any exception, whether from the dialog, the delegates or the download, is traced
				// under the Sync category and goes no further.
				Trace.WriteLine(exc, TraceCategory.Sync, System.Diagnostics.TraceLevel.Error);
			}
		}

		private void UrlClick(object obj, EventArgs ea)
		{
			Uri url;
			if (Uri.TryCreate(PopupToast.UrlText, UriKind.Absolute, out url) && (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps))
				System.Diagnostics.Process.Start(PopupToast.UrlText);
			PopupToast.Hide();
		}
	}
}
