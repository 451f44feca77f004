// Host example: the mail client and its add-in runtime for the add-in (ActOutlookAddIn). It installs the
// database configuration named on the command line where the add-in reads it, loads the mailbox
// into the client's stand-in, creates ThisAddIn and raises Startup as the runtime does, then does
// what a user of the client does, step by step, and prints what the databases hold.
//   OutlookHost MAILBOX.xml DATABASES.xml STEP...
//   receive SUBJECT    the mail arrives in the Inbox (ItemAdd, then NewMailEx)
//   send SUBJECT       the mail is sent: it lands in Sent Items
//   accept SUBJECT     the accepted invitation is added to the calendar
//   delete SUBJECT     the appointment is deleted from the calendar
//   select SUBJECT,... the mails are selected in the main window
//   press BUTTON       a ribbon button is pressed (its name, e.g. QuickAttachToContacts)
//   database NAME      another database is chosen in the ribbon
//   quit               the client quits
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Act.WebAPI.Driver;
using ActOutlookAddIn;
using ActOutlookAddIn.Services;
using Microsoft.Office.Tools.Ribbon;
using Outlook = Microsoft.Office.Interop.Outlook;

public static class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: OutlookHost MAILBOX.xml DATABASES.xml STEP...");
            return 2;
        }
        Install(args[1]);
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        AnswerMessageBoxes();

        Outlook.Application client = new Outlook.Application(args[0]);
        Outlook.Explorer explorer = client.Explorers.Add(client.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox));
        ThisAddIn addIn = new ThisAddIn(client);
        addIn.RaiseStartup();
        client.RaiseMAPILogonComplete();
        RibbonBase ribbon = addIn.GetRibbons()[0];
        ribbon.RaiseLoad();
        Pump();
        Console.WriteLine("start: active database {0}, connected {1}; ribbon {2}", Databases.ActiveDatabase.Name, Databases.ActiveDatabase.Connected,
            string.Join(", ", Controls(ribbon).OfType<RibbonButton>().Where(b => b.Visible).Select(b => b.Label + (b.Enabled ? "" : " (disabled)"))));
        Console.WriteLine("start: databases {0}", string.Join(", ", ((RibbonDropDown)Controls(ribbon).First(c => c.Name == "cboDatabases")).Items.Select(i => i.Label)));

        for (int i = 2; i < args.Length; i++)
        {
            string step = args[i], argument = i + 1 < args.Length ? args[i + 1] : null;
            if (step != "quit") i++;
            // The add-in runtime reports an exception from the add-in's callback and goes on.
            try
            {
                switch (step)
                {
                    case "receive": client.Receive((Outlook.MailItem)Find(client, argument)); break;
                    case "send": ((Outlook.MailItem)Find(client, argument)).Move(client.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail)); break;
                    case "accept": ((Outlook.AppointmentItem)Find(client, argument)).Move(client.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderCalendar)); break;
                    case "delete": ((Outlook.OutlookItem)Find(client, argument)).Delete(); break;
                    case "select": explorer.Select(argument.Split(',').Select(s => Find(client, s)).ToArray()); break;
                    case "press": ((RibbonButton)Controls(ribbon).First(c => c.Name == argument)).PerformClick(); break;
                    case "database":
                        RibbonDropDown databases = (RibbonDropDown)Controls(ribbon).First(c => c.Name == "cboDatabases");
                        databases.Choose(databases.Items.First(item => item.Label == argument));
                        break;
                    case "quit":
                        client.RaiseQuit();
                        addIn.RaiseShutdown();
                        break;
                    default: Console.Error.WriteLine("unknown step " + step); return 2;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("{0} {1}: the add-in failed: {2}", step, argument, e.Message);
            }
            Pump();
            string pressed = step == "press" ? $" ({argument} {(((RibbonButton)Controls(ribbon).First(c => c.Name == argument)).Enabled ? "enabled" : "disabled")} again)" : "";
            Console.WriteLine("{0} {1}: active {2}; Change Preferences {3}{4}", step, step == "quit" ? "" : argument, Databases.ActiveDatabase.Name,
                ((RibbonButton)Controls(ribbon).First(c => c.Name == "ChangePreferences")).Enabled ? "enabled" : "disabled", pressed);
        }

        foreach (ActDatabase database in Databases.Databases)
            Print(database);
        Console.WriteLine("windows after quit: explorers {0}, inspectors {1}", OutlookApplication.ExplorerWindows.Count, OutlookApplication.InspectorWindows.Count);
        return 0;
    }

    private static IActDatabaseService Databases => ServiceContainer.Current.Get<IActDatabaseService>();

    /// <summary>Puts the configuration where the add-in reads it, its data files named in full.</summary>
    private static void Install(string databasesFile)
    {
        XDocument configuration = XDocument.Load(databasesFile);
        string folder = Path.GetDirectoryName(Path.GetFullPath(databasesFile));
        foreach (XElement database in configuration.Root.Elements("Database"))
            database.SetAttributeValue("DataFile", Path.Combine(folder, (string)database.Attribute("DataFile")));
        Directory.CreateDirectory(Path.GetDirectoryName(ActDatabaseConfiguration.FileName));
        configuration.Save(ActDatabaseConfiguration.FileName);
    }

    /// <summary>The user reads each message box (title and text) and answers it with its default button.</summary>
    private static void AnswerMessageBoxes()
    {
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                string text = (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
                Console.WriteLine("message box: {0}: {1}", box.Text, text.Replace(Environment.NewLine, " | ").Trim());
                box.Close();
            }
        };
        timer.Start();
    }

    /// <summary>Lets the client's UI thread run what the add-in queued, and its background work finish.</summary>
    private static void Pump()
    {
        for (int i = 0; i < 15; i++)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    private static object Find(Outlook.Application client, string subject)
    {
        IEnumerable<Outlook.MAPIFolder> All(Outlook.Folders folders) => folders.Cast<Outlook.MAPIFolder>().SelectMany(f => new[] { f }.Concat(All(f.Folders)));
        return All(client.Session.Folders).SelectMany(f => f.Items.Cast<Outlook.OutlookItem>()).First(item => item.Subject == subject);
    }

    private static IEnumerable<RibbonControl> Controls(RibbonBase ribbon)
    {
        foreach (RibbonTab tab in ribbon.Tabs)
            foreach (RibbonGroup group in tab.Groups)
                foreach (RibbonControl control in group.Items)
                    yield return control;
    }

    private static void Print(ActDatabase database)
    {
        ActWebApiClient api = database.Api;
        Console.WriteLine("database {0}{1}: connected {2}", database.Name, database.IsPrimary ? " (primary)" : "", database.Connected);
        if (!database.Connected) return;
        foreach (var contact in api.Store.Contacts)
            Console.WriteLine("  contact {0} <{1}>", contact.FullName, contact.EmailAddress);
        foreach (var history in api.Store.Histories)
            Console.WriteLine("  history \"{0}\" {1:yyyy-MM-dd HH:mm} {2} on {3}{4}", history.Subject, history.StartTime, history.Received ? "received" : "sent",
                string.Join(", ", history.Contacts.Select(c => c.DisplayName)), history.IsPrivate ? " (private)" : "");
        foreach (var activity in api.Store.Activities)
            Console.WriteLine("  activity {0} \"{1}\" {2:yyyy-MM-dd HH:mm} with {3}", activity.ActivityTypeName, activity.Subject, activity.StartTime, string.Join(", ", activity.Contacts.Select(c => c.DisplayName)));
        foreach (var preference in api.Store.Preferences)
            Console.WriteLine("  preference {0} = {1}", preference.Key, preference.Value);
    }
}
