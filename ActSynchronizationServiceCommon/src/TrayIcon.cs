/*
 * Puts an icon in the notification area whose context menu controls a ServiceDialog: show or hide,
 * about, check for update, and exit. The constructor builds the menu, loads the icon from an
 * embedded resource and subscribes to the dialog's Closed event, so the icon is hidden and
 * disposed however the dialog closes. The check mark on showHideMenuItem records whether the
 * dialog is shown; ShowMe and HideMe keep it in step, and ShowHide toggles on it. Exit removes the
 * icon first and then hands shutdown to the dialog's virtual Exit. Update requests go through
 * ServiceDialog.CheckForUpdate, so its installed-product check applies here too.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Security.Principal;

using Act.Shared;
using Act.Shared.Windows.Forms;
using Act.Framework;
using Act.Framework.Synchronization.Utils;

using Act.UI.Updater;

namespace Act.Synchronization.Service.Common
{
	public class TrayIcon
	{
		#region Context Menu Items

		protected System.Windows.Forms.ContextMenu contextMenu;
		protected System.Windows.Forms.NotifyIcon notifyIcon;
		protected System.Windows.Forms.MenuItem exitMenuItem;
		protected System.Windows.Forms.MenuItem showHideMenuItem;
		protected System.Windows.Forms.MenuItem menuItem1;
		protected System.Windows.Forms.MenuItem menuItem2;
		protected System.Windows.Forms.MenuItem aboutMenuItem;

		protected System.Windows.Forms.MenuItem menuItem5;
		protected System.Windows.Forms.MenuItem updateMenuItem;
		#endregion

		#region Fields

		/// <summary>
		/// The window this icon controls; its Show, Hide, Exit and CheckForUpdate are called from
		/// the menu handlers.
		/// </summary>
		protected ServiceDialog serviceDialog;

		/// <summary>
		/// A format string whose {0} is filled with the assembly version in OnAbout.
		/// </summary>
		protected string aboutMessage;

		/// <summary>
		/// Owns notifyIcon, which is created with this container.
		/// </summary>
		protected System.ComponentModel.IContainer components;

		#endregion

		public TrayIcon(ServiceDialog serviceDialog, string aboutMessage)
		{
			this.serviceDialog = serviceDialog;
			this.aboutMessage = aboutMessage;
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrayIcon));
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.showHideMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.aboutMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.updateMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.exitMenuItem = new System.Windows.Forms.MenuItem();
			// 
			// notifyIcon
			// 
			this.notifyIcon.ContextMenu = this.contextMenu;
			resources.ApplyResources(this.notifyIcon, "notifyIcon");
			this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseDoubleClick);
			// The string must match the namespace-qualified name of the icon embedded in this
			// assembly.
			this.notifyIcon.Icon = new System.Drawing.Icon(typeof(TrayIcon).Assembly.GetManifestResourceStream("Act.Synchronization.Service.Common.Running.ico"));
			// The icon leaves the tray with the dialog, however the dialog closes.
			this.serviceDialog.Closed += new System.EventHandler(this.serviceDialog_Closed);

			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.showHideMenuItem,
																						this.menuItem2,
																						this.aboutMenuItem,
																						this.menuItem1,
																						this.updateMenuItem,
																						this.menuItem5,
																						this.exitMenuItem});

			// 
			// showHideMenuItem
			// 
			this.showHideMenuItem.Checked = true;
			// Starts checked, which assumes the dialog is visible, so the first ShowHide hides it.
			this.showHideMenuItem.Index = 0;
			resources.ApplyResources(this.showHideMenuItem, "showHideMenuItem");
			this.showHideMenuItem.Click += new System.EventHandler(this.OnShowHide);

			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			resources.ApplyResources(this.menuItem2, "menuItem2");

			// 
			// aboutMenuItem
			// 
			this.aboutMenuItem.Index = 2;
			resources.ApplyResources(this.aboutMenuItem, "aboutMenuItem");
			this.aboutMenuItem.Click += new System.EventHandler(this.OnAbout);

			// 
			// menuItem1
			// 
			this.menuItem1.Index = 3;
			resources.ApplyResources(this.menuItem1, "menuItem1");

			// 
			// updateMenuItem
			// 
			this.updateMenuItem.Index = 4;
			resources.ApplyResources(this.updateMenuItem, "updateMenuItem");
			this.updateMenuItem.Click += new System.EventHandler(this.update_Click);

			// 
			// menuItem5
			// 
			this.menuItem5.Index = 5;
			resources.ApplyResources(this.menuItem5, "menuItem6");

			// 
			// exitMenuItem
			// 
			this.exitMenuItem.Index = 6;
			resources.ApplyResources(this.exitMenuItem, "exitMenuItem");
			this.exitMenuItem.Click += new System.EventHandler(this.OnExit);

		}

		#region Context Menu Handlers

		private void ShowMe()
		{
			serviceDialog.Show();
			this.showHideMenuItem.Checked = true;
		}

		private void HideMe()
		{
			serviceDialog.Hide();
			this.showHideMenuItem.Checked = false;
		}

		public void ShowHide()
		{
			// The choice comes from the check mark, not from the dialog's own Visible state.
			if (showHideMenuItem.Checked)
				HideMe();
			else
				ShowMe();
		}

		private void Exit()
		{
			if (this.notifyIcon != null)
			{
				// The icon is hidden before disposal so it leaves the tray right away.
				notifyIcon.Visible = false;
				notifyIcon.Dispose();
			}

			// In the base implementation this closes the dialog, which also raises Closed and runs
			// serviceDialog_Closed.
			serviceDialog.Exit();
		}

		#endregion

		#region Events

		private void notifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A double-click only ever shows the dialog; hiding needs the menu item.
			ShowMe();
		}

		private void serviceDialog_Closed(object sender, EventArgs e)
		{
			notifyIcon.Visible = false;
			notifyIcon.Dispose();
		}

		private void OnExit(object sender, EventArgs e)
		{
			Exit();
		}

		private void OnShowHide(object sender, EventArgs e)
		{
			ShowHide();
		}

		private void update_Click(object sender, EventArgs e)
		{
			// Going through the dialog means nothing is checked when the full ACT product is
			// installed.
			serviceDialog.CheckForUpdate();
		}

		private void OnAbout(object sender, EventArgs e)
		{
			MessageBox.Show(string.Format(this.aboutMessage, Assembly.GetExecutingAssembly().GetName().Version.ToString()), Resources.ActMessageTitle, MessageBoxButtons.OK);
		}
		#endregion

	}
}
