/*
 * Each test gets a fresh copy of the sync service setup. The constructor saves a config file with
 * two databases to the common application data path and clears the service's registry key. It then
 * starts the update server on port 8731 with updates.xml and shows the dialog with its tray icon.
 * Dispose undoes this and also removes the install key. Tests drive the window through UiHelper
 * lookups by control type and caption, and they answer modal dialogs with its timer-polled
 * Answering. They read private fields of TrayIcon, PopupToastNotifier, UpdateHandler and the
 * message box form by reflection to check what a user would see. All of this state is
 * machine-wide, so the tests rely on UiHelper's assembly attribute that turns off parallel runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Act.Framework.Synchronization.Utils;
using Act.Shared.Windows.Forms;
using Act.Synchronization.Service.Common;
using Microsoft.Win32;
using StandInServers;
using Xunit;
using ServiceDialog = Act.Internet.Synchronization.Service.UI.ServiceDialog;

namespace ActTests
{
    /// <summary>The sync service program: its window, as Program.Main builds it, with the stand-in update server
    /// at the updater's default address (under Mono the app settings are lost once any web service call has run).</summary>
    public class SyncServiceTests : IDisposable
    {
        // The default path: under Mono the app settings are lost once the web services client has run.
        private static readonly string ConfigFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Act\ACT Data\syncConfigFile.xml";
        /// <summary>
        /// The tests write ProductId under this key. It is deleted before and after each test, so
        /// each test starts without a ProductId.
        /// </summary>
        private const string ServiceKey = @"Software\ACT\INTSyncService";
        private static readonly string Examples = Path.Combine(Repo.Root, "examples", "sync");
        /// <summary>
        /// This field initializer runs before the constructor body, so each test instance has its
        /// own server. The constructor starts it and Dispose stops it.
        /// </summary>
        private readonly SoapServer server = UpdateServer.Create(8731, Path.Combine(Examples, "updates.xml"));
        private readonly ServiceDialog dialog;
        private readonly TrayIcon trayIcon;

        public SyncServiceTests()
        {
            // Creates the Act\ACT Data folder before the config is saved there.
            // Directory.CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
            ServerConfig config = new ServerConfig();
            config.AddDatabase(new Database("Sales", "SRV1"));
            config.AddDatabase(new Database("Support", "SRV2"));
            config.SaveFile(ConfigFile);
            // The false argument makes the delete quiet when the key is absent, as it is on a
            // clean machine.
            Registry.LocalMachine.DeleteSubKeyTree(ServiceKey, false);
            server.Start();
            // The dialog is built only after the config is saved and the server has started.
            // StartListsTheDatabasesOfTheConfigFile expects it to show both saved databases.
            dialog = new ServiceDialog();
            // The About test expects "About " followed by the TrayIcon assembly version, so {0}
            // receives that version.
            trayIcon = new TrayIcon(dialog, "About {0}");
            dialog.Show();
        }

        public void Dispose()
        {
            // ToList takes a copy first, because disposing a form removes it from
            // Application.OpenForms, and changing that collection while enumerating it would
            // throw.
            foreach (Form toast in Application.OpenForms.OfType<PopupToastNotifier>().ToList())
                toast.Dispose();
            dialog.Dispose();
            server.Stop();
            Registry.LocalMachine.DeleteSubKeyTree(ServiceKey, false);
            // CheckForUpdateFollowsTheInstallKeyProductIdAndTheServiceAnswer creates this key. It
            // is removed here too, in case an assertion failed before that test deleted it.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\ACT\Install", false);
        }

        private ListView List => UiHelper.Find<ListView>(dialog);

        private string[] Listed => List.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();

        private string[] Saved()
        {
            ServerConfig config = new ServerConfig();
            config.LoadFile(ConfigFile);
            // Formats each entry the way the list shows it. For example, Database("Sales", "SRV1")
            // becomes \\SRV1\Sales, so Listed and Saved() can be compared directly.
            return config.Databases.Select(d => @"\\" + d.Machine + @"\" + d.Name).ToArray();
        }

        /// <summary>
        /// Last picks the most recently opened toast, because toasts from earlier checks in the
        /// same test can still be open.
        /// </summary>
        private static PopupToastNotifier Toast => Application.OpenForms.OfType<PopupToastNotifier>().Last();

        private static string ToastText => (string)typeof(PopupToastNotifier).GetField("content", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Toast);

        private NotifyIcon TrayNotifyIcon => (NotifyIcon)typeof(TrayIcon).GetField("notifyIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(trayIcon);

        private MenuItem TrayMenu(string text)
        {
            // Looks the item up by its exact text; First throws if the menu has no such item.
            Menu menu = (Menu)typeof(TrayIcon).GetField("contextMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(trayIcon);
            return menu.MenuItems.Cast<MenuItem>().First(m => m.Text == text);
        }

        [Fact]
        public void StartListsTheDatabasesOfTheConfigFile()
        {
            Assert.Equal(new[] { @"\\SRV1\Sales", @"\\SRV2\Support" }, Listed);
            Assert.Equal(ConfigFile, dialog.SyncServerConfigFile);
        }

        [Fact]
        public void AddingAPadFileListsAndSavesItsDatabaseOnce()
        {
            string pad = Path.Combine(Path.GetDirectoryName(ConfigFile), "Marketing.pad");
            File.WriteAllText(pad, "<PAD><DatabaseName>Marketing</DatabaseName><Host>SRV3</Host></PAD>");
            // Adds the same pad file twice. The assertion below expects Marketing only once, both
            // in the list and in the saved file.
            for (int i = 0; i < 2; i++)
                UiHelper.Answering(f => f.GetType().Name == "DialogForm", f =>
                {
                    // The open-file dialog's editable combo box (DropDown style) takes the file
                    // path, and Open accepts it.
                    UiHelper.All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = pad;
                    UiHelper.Find<Button>(f, "Open").PerformClick();
                }, () => UiHelper.Find<Button>(dialog, "&Add Database...").PerformClick());

            Assert.Equal(new[] { @"\\SRV1\Sales", @"\\SRV2\Support", @"\\SRV3\Marketing" }, Listed);
            Assert.Equal(Listed, Saved());
        }

        [Fact]
        public void RemoveTakesOnlyTheSelectedDatabase()
        {
            Button remove = UiHelper.Find<Button>(dialog, "&Remove Database");
            // Nothing is selected yet, so this click must leave both databases in place.
            remove.PerformClick();
            Assert.Equal(2, Listed.Length);

            List.Items[0].Selected = true;
            remove.PerformClick();
            Assert.Equal(new[] { @"\\SRV2\Support" }, Listed);
            Assert.Equal(Listed, Saved());
        }

        [Fact]
        public void CheckForUpdateFollowsTheInstallKeyProductIdAndTheServiceAnswer()
        {
            // Installed: the message box only.
            Registry.LocalMachine.CreateSubKey(@"Software\ACT\Install").Close();
            bool boxShown = false;
            // With the install key present, the check shows only a message box, which is closed
            // here, and no toast.
            UiHelper.Answering(f => f.GetType().Name == "MessageBoxForm", f => { boxShown = true; f.Close(); }, dialog.CheckForUpdate);
            Assert.True(boxShown);
            Assert.Empty(Application.OpenForms.OfType<PopupToastNotifier>());
            // This overload has no false argument, so it throws if the key is already gone.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\ACT\Install");

            // No ProductId: the latest version.
            dialog.CheckForUpdate();
            Assert.Equal("You're running the latest version.", ToastText);

            // The service knows a newer version of this product.
            Registry.LocalMachine.CreateSubKey(ServiceKey).SetValue("ProductId", "INTSYNC");
            dialog.CheckForUpdate();
            Assert.Equal("An Update is available!", ToastText);
            // This toast cannot be clicked, unlike the "New Developments!" balloon in the download
            // test.
            Assert.False(Toast.ContentClickable);

            // A hotfix message counts as an update too, shown as the server words it (here from the tray menu).
            Registry.LocalMachine.CreateSubKey(ServiceKey).SetValue("ProductId", "INTSYNC-HOTFIX");
            // The tray menu item runs the same check as the dialog button.
            TrayMenu("Check for Update").PerformClick();
            Assert.Equal("A hotfix is available for your version.", ToastText);
        }

        [Fact]
        public void DownloadFromTheDetailsDialogFetchesTheUpdateAndExits()
        {
            string downloaded = Path.Combine(Path.GetTempPath(), "ActUpdates", "SyncServiceUpdate.txt");
            // Removes any earlier download, so the ReadAllText below can only see the file fetched
            // by this test.
            File.Delete(downloaded);
            Registry.LocalMachine.CreateSubKey(ServiceKey).SetValue("ProductId", "INTSYNC");
            UiHelper.Find<Button>(dialog, "Check for &Update").PerformClick();
            // Only a balloon that begins with "New Developments!" opens the details on a click.
            PopupBalloon balloon = (PopupBalloon)typeof(UpdateHandler).GetField("popupBalloon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog.UpdateHandler);
            balloon.Display("New Developments! Version 2.0", null, 10);
            Assert.True(Toast.ContentClickable);

            string details = null;
            // The toast click is simulated by invoking Control's protected OnMouseClick with a
            // single left click at 100,30.
            UiHelper.Answering(f => f is UpdateDetails, f =>
            {
                details = UiHelper.Find<RichTextBox>(f).Text;
                UiHelper.Find<Button>(f, "Download").PerformClick();
            }, () => typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Toast, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 100, 30, 0) }));

            Assert.Equal("Internet Sync Service 2.0: faster synchronization.", details);
            Assert.Equal("Internet Sync Service 2.0 update package", File.ReadAllText(downloaded).Trim());
            // After the download, the dialog is disposed and the tray icon is hidden, which is
            // what the program does when it exits.
            Assert.True(dialog.IsDisposed);
            Assert.False(TrayNotifyIcon.Visible);
        }

        [Fact]
        public void TrayMenuShowsHidesAndExits()
        {
            // ShowHide toggles visibility, so the first call hides the shown dialog and the second
            // shows it again.
            trayIcon.ShowHide();
            Assert.False(dialog.Visible);
            trayIcon.ShowHide();
            Assert.True(dialog.Visible);

            string about = null;
            UiHelper.Answering(f => f.GetType().Name == "MessageBoxForm", f =>
            {
                // Reads the message box's private msgbox_text field, because the form shows no
                // text control that Find could read.
                about = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                f.Close();
            }, () => TrayMenu("About").PerformClick());
            Assert.Equal("About " + typeof(TrayIcon).Assembly.GetName().Version, about);

            new OwnTrayIcon(dialog); // a subclass in another assembly gets the same icon

            // Exit disposes the dialog. This menu is the one belonging to the fixture's trayIcon,
            // not the OwnTrayIcon above.
            TrayMenu("Exit").PerformClick();
            Assert.True(dialog.IsDisposed);
        }

        private class OwnTrayIcon : TrayIcon
        {
            public OwnTrayIcon(ServiceDialog dialog) : base(dialog, "{0}") { }
        }
    }
}
