/*
 * Runs a window that lists the databases a synchronization service is set up for, backed by a
 * ServerConfig file whose path a derived class supplies. The constructor creates serverConfig,
 * builds the controls and attaches help. It then loads the configuration, creating an empty file
 * first if none exists, and fills the list. Add and Remove change serverConfig, save the file at
 * once and update the list, so the file and the list stay in step. Update checks go through a
 * lazily created UpdateHandler, which receives StopService and Exit as delegates so that an
 * accepted download can stop the service and shut down.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Principal;

using Act.Shared;
using Act.Shared.Win32;
using Act.Shared.Windows.Forms;
using Act.Framework;
using Act.Framework.Synchronization.Utils;

using Act.UI.Updater;

namespace Act.Synchronization.Service.Common
{
	/// <summary>
	/// Passed through UpdateHandler to PopupBalloon, which invokes them before and after
	/// downloading an update.
	/// </summary>
	public delegate void StopServiceDelegate();
	public delegate void ExitDelegate();

	public class ServiceDialog : System.Windows.Forms.Form 
	{
		private System.ComponentModel.IContainer components;
		private NotifyIcon notifyIcon;
		private ContextMenu contextMenu;
		private MenuItem showHideMenuItem;
		private MenuItem menuItem2;
		private MenuItem aboutMenuItem;
		private MenuItem menuItem1;
		private MenuItem exitMenuItem;
		private Button updateButton;
		private MenuItem menuItem5;
		private Button exitButton;
		private ListView databaseListView;
		private Button addButton;
		private Label label1;
		private MenuItem stopServiceMenuItem;
		private MenuItem startServiceMenuItem;

		protected ServerConfig serverConfig;
		private ACTHelpProvider actHelpProvider;
		private UpdateHandler updateHandler;
		private Button removeButton;

		public ServiceDialog(string helpID)
		{
			// serverConfig must exist before LoadConfiguration, and LoadConfiguration must run
			// after InitializeComponent, because it fills databaseListView.
			serverConfig = new ServerConfig();

			InitializeComponent();

			// attach the help provider
			actHelpProvider = new ACTHelpProvider();
			ACTHelpProvider.SetHelpProvider(this.actHelpProvider, this, helpID, true);

			LoadConfiguration();
		}

		#region Properties
		public UpdateHandler UpdateHandler
		{
			get
			{
				// Created on first use, so UPDATER_REGISTERY_KEY is read at that moment; the
				// form's components container is handed to the updater.
				if (updateHandler == null)
					updateHandler = new UpdateHandler(components, UPDATER_REGISTERY_KEY, new StopServiceDelegate(StopService), new ExitDelegate(Exit));

				return updateHandler;
			}
		}

		public virtual string ActInstalledMessage
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Every load, create and save here uses this path, so the empty base value must be
		/// overridden.
		/// </summary>
		public virtual string SyncServerConfigFile
		{
			get
			{
				return string.Empty;
			}
		}
		#endregion

		/// <summary>
		/// Empty in the base; PopupBalloon calls it through the delegate just before downloading.
		/// </summary>
		protected virtual void StopService()
		{
		}

		/// <summary>
		/// Performs shutdown; derivatives may override.
		/// </summary>
		public virtual void Exit()
		{
			this.Close();
		}

		#region Update
		protected void updateButton_Click(object sender, System.EventArgs e)
		{
			CheckForUpdate();
		}

		const string PAD_EXTENSION_KEY = ".pad";
		const string PAD_FILTER_KEY = "Pad files (*.pad)|*.pad";
		const string DATABASE_LOC_PREF = "GENERAL/FILETYPELOCATIONS/DATABASE/LOCATION";

		public void CheckForUpdate()
		{
			// When the full ACT product is installed, only the derived message box appears and no
			// update check is made.
			if (Utilities.IsACTInstalled)
			{
				MessageBox.Show(ActInstalledMessage, Resources.ActMessageTitle, MessageBoxButtons.OK);
				return;
			}

			UpdateHandler.CheckForUpdate();
		}
		#endregion

		#region Configuration
		private void LoadConfiguration()
		{
			CreateSyncServerConfigFile();

			serverConfig.LoadFile(SyncServerConfigFile);
			foreach (Database database in serverConfig.Databases)
			{
				// For Machine "SRV1" and Name "Sales" the entry reads \\SRV1\Sales; Tag keeps the
				// Database so RemoveDatabase can find it.
				ListViewItem item = new ListViewItem(@"\\" + database.Machine + @"\" + database.Name);
				item.Tag = database;
				databaseListView.Items.Add(item);
			}
		}

		public void CreateSyncServerConfigFile()
		{
			FileInfo fileInfo = new FileInfo(SyncServerConfigFile);
			// Only a missing file is created, so an existing configuration is never replaced.
			if (!fileInfo.Exists)
				serverConfig.CreateEmptyFile(fileInfo.FullName);
		}

		protected virtual bool AddDatabase()
		{
			try
			{
				OpenFileDialog fileSearcher = new OpenFileDialog();

				fileSearcher.DefaultExt = PAD_EXTENSION_KEY;
				fileSearcher.Filter = PAD_FILTER_KEY;

				// Starts in the user's database-location preference, falling back to the Personal
				// (My Documents) folder.
				fileSearcher.InitialDirectory = new ActFramework().Preferences.UserPreferences.GetStringValue(DATABASE_LOC_PREF, System.Environment.GetFolderPath(Environment.SpecialFolder.Personal));

				if (fileSearcher.ShowDialog() == DialogResult.OK)
				{
					PADFile padFile = new PADFile();
					padFile.OpenPAD(fileSearcher.FileName);
					Database database = new Database(padFile.DatabaseName, padFile.Host);
					database.PadFile = fileSearcher.FileName;
					// A database that ContainsDatabase already reports is skipped and false is
					// returned, exactly as for a cancelled dialog.
					if (serverConfig.ContainsDatabase(database) == false)
					{
						serverConfig.AddDatabase(database);
						serverConfig.SaveFile(SyncServerConfigFile);

						ListViewItem item = new ListViewItem(@"\\" + database.Machine + @"\" + database.Name);
						item.Tag = database;
						databaseListView.Items.Add(item);

						return true;
					}
				}
			}
			catch(System.Exception exc)
			{
				// Failures such as an unreadable PAD file are shown to the user, and false is
				// returned.
				MessageBox.Show(exc.Message, Resources.ActMessageTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return false;
		}

		protected virtual bool RemoveDatabase()
		{
			try
			{
				ListView.SelectedListViewItemCollection items = databaseListView.SelectedItems;
				// MultiSelect is off, so at most one item is selected; with none selected nothing
				// changes and false is returned.
				if (items.Count > 0)
				{
					ListViewItem item = items[0];
					Database database = (Database)item.Tag;
					
					serverConfig.RemoveDatabase(database);
					serverConfig.SaveFile(SyncServerConfigFile);
					
					databaseListView.Items.Remove(item);
					return true;
				}
			}
			catch(System.Exception exc)
			{
				MessageBox.Show(exc.Message, Resources.ActMessageTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return false;
		}


		private void addButton_Click(object sender, System.EventArgs e)
		{
			AddDatabase();
		}

		private void removeButton_Click(object sender, System.EventArgs e)
		{
			RemoveDatabase();
		}

		protected virtual string UPDATER_REGISTERY_KEY
		{
			get
			{
				return string.Empty;
			}
		}
		#endregion

		private void exitButton_Click(object sender, System.EventArgs e)
		{
			Exit();
		}

		/// <summary>
		/// Disposing components also releases the objects created with that container.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing)
				if(components != null)
					components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// exitButton both carries DialogResult OK and calls Exit from its click handler.
		/// </summary>
		private void InitializeComponent() 
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceDialog));
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.showHideMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.aboutMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.exitMenuItem = new System.Windows.Forms.MenuItem();
			this.updateButton = new System.Windows.Forms.Button();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.exitButton = new System.Windows.Forms.Button();
			this.databaseListView = new System.Windows.Forms.ListView();
			this.addButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.stopServiceMenuItem = new System.Windows.Forms.MenuItem();
			this.startServiceMenuItem = new System.Windows.Forms.MenuItem();
			this.removeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// notifyIcon
			// 
			this.notifyIcon.ContextMenu = this.contextMenu;
			resources.ApplyResources(this.notifyIcon, "notifyIcon");
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.showHideMenuItem,
																						this.menuItem2,
																						this.aboutMenuItem,
																						this.menuItem1,
																						this.exitMenuItem});
			// 
			// showHideMenuItem
			// 
			this.showHideMenuItem.Checked = true;
			this.showHideMenuItem.Index = 0;
			resources.ApplyResources(this.showHideMenuItem, "showHideMenuItem");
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
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 3;
			resources.ApplyResources(this.menuItem1, "menuItem1");
			// 
			// exitMenuItem
			// 
			this.exitMenuItem.Index = 4;
			resources.ApplyResources(this.exitMenuItem, "exitMenuItem");
			// 
			// updateButton
			// 
			resources.ApplyResources(this.updateButton, "updateButton");
			this.updateButton.Name = "updateButton";
			this.updateButton.UseVisualStyleBackColor = true;
			this.updateButton.Click += new System.EventHandler(this.updateButton_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = -1;
			resources.ApplyResources(this.menuItem5, "menuItem5");
			// 
			// exitButton
			// 
			this.exitButton.CausesValidation = false;
			this.exitButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.exitButton, "exitButton");
			this.exitButton.Name = "exitButton";
			this.exitButton.Click += new System.EventHandler(this.exitButton_Click);
			// 
			// databaseListView
			// 
			this.databaseListView.FullRowSelect = true;
			resources.ApplyResources(this.databaseListView, "databaseListView");
			this.databaseListView.MultiSelect = false;
			this.databaseListView.Name = "databaseListView";
			this.databaseListView.UseCompatibleStateImageBehavior = false;
			this.databaseListView.View = System.Windows.Forms.View.List;
			// 
			// addButton
			// 
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.Name = "addButton";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// label1
			// 
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// stopServiceMenuItem
			// 
			this.stopServiceMenuItem.Index = -1;
			resources.ApplyResources(this.stopServiceMenuItem, "stopServiceMenuItem");
			// 
			// startServiceMenuItem
			// 
			this.startServiceMenuItem.Index = -1;
			resources.ApplyResources(this.startServiceMenuItem, "startServiceMenuItem");
			// 
			// removeButton
			// 
			resources.ApplyResources(this.removeButton, "removeButton");
			this.removeButton.Name = "removeButton";
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			// 
			// ServiceDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.updateButton);
			this.Controls.Add(this.exitButton);
			this.Controls.Add(this.databaseListView);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.removeButton);
			this.MaximizeBox = false;
			this.Name = "ServiceDialog";
			this.ResumeLayout(false);
		}
	}
}
