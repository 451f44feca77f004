// Host example: does what the native address-book provider does with the RallaRix COM objects,
// step by step as the command line names them, and prints what came back.
//   setup PAD USER PASSWORD   WebAddressBook.ShowConfigDlg with the arrays filled in (press OK)
//   configured                DatabaseControlHelper.ConfiguredDatabase and its credentials
//   logon PAD USER PASSWORD   IActFramework.LogOn, then IsLoggedOn
//   browse                    Contacts.GetAllEmails and the cursor over them
//   query TEXT                Contacts.QueryContaining
//   create NAME=ADDRESS ...   ProgressControl.Run for the recipients, then the dupes dialog
//   logoff                    IActFramework.LogOff
//   library                   the web history service library (ActOutlookServiceWeb) as its callers use it
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Interop;
using Act.Outlook.Service.Interfaces;
using Act.Outlook.Service.Shared;
using Act.Outlook.Service.Web;
using RallaRix;

public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        // The one framework instance is shared by every step, so a logon made by "logon" carries
        // over to the "browse", "query" and "logoff" steps that follow it in the same run.
        IActFramework framework = new WebFramework();
        // Each step takes its own arguments by pre-incrementing i. For example, "logon a.pad bob
        // pw browse" reads three values, which leaves i on "pw", and the loop's i++ then lands on
        // "browse". A step given too few arguments throws IndexOutOfRangeException.
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "setup":
                    // Each array starts with one element and is passed by ref, so ShowConfigDlg
                    // may replace it. The next line prints whatever arrays came back, pairing
                    // paths[n] with users[n] by index.
                    string[] paths = { args[++i] }, users = { args[++i] }, passwords = { args[++i] };
                    ((IWebAddressBook)new WebAddressBook()).ShowConfigDlg(0, ref paths, ref users, ref passwords);
                    Console.WriteLine("setup: {0}", string.Join(", ", paths.Select((p, n) => p + " as " + users[n])));
                    break;
                case "configured":
                    // Only the text before the first colon of the credentials string is printed.
                    Console.WriteLine("configured: {0} ({1})", DatabaseControlHelper.ConfiguredDatabase, DatabaseControlHelper.ConfiguredUserCredentials.Split(':')[0]);
                    break;
                case "logon":
                    framework.LogOn(args[++i], args[++i], args[++i]);
                    Console.WriteLine("logon: IsLoggedOn {0}", framework.IsLoggedOn);
                    break;
                case "browse":
                    IActContactManager contacts = framework.Contacts;
                    // A null Contacts ends this step with a message instead of a null dereference.
                    if (contacts == null) { Console.WriteLine("browse: no contacts (not logged on)"); break; }
                    contacts.GetAllEmails();
                    Print("browse", contacts);
                    break;
                case "query":
                    IActContactManager found = framework.Contacts;
                    found.QueryContaining(args[++i]);
                    // First moves the cursor to the first match, because Print walks it from its
                    // current position.
                    found.First();
                    Print("query " + args[i], found);
                    break;
                case "create":
                    List<RecipientInfo> recipients = new List<RecipientInfo>();
                    // Arguments are taken as recipients while they contain '='. For example,
                    // "create a=x@y b=z@w logoff" takes two recipients and leaves "logoff" as the
                    // next step. Text after a second '=' in one argument is dropped, because only
                    // pair[1] is kept.
                    while (i + 1 < args.Length && args[i + 1].Contains("="))
                    {
                        string[] pair = args[++i].Split('=');
                        recipients.Add(new RecipientInfo { DisplayName = pair[0], EmailAddress = pair[1] });
                    }
                    ProgressControl task = new ProgressControl(recipients, DatabaseControlHelper.ConfiguredDatabase);
                    task.Run();
                    // Count and Dupes are read only after Run returns.
                    Console.WriteLine("create: {0} recipients, dupes: {1}", task.Count, string.Join(", ", task.Dupes.Select(d => d.DisplayName)));
                    if (task.Dupes.Count > 0)
                        new DupesControl().Display(null, task.Dupes);
                    break;
                case "library":
                    IServiceProvider services = Services.GetServiceProvider();
                    IConfigurationService config = (IConfigurationService)services.GetService(typeof(IConfigurationService));
                    Console.WriteLine("library: configured database {0}", config.Database);
                    // The entry keyed "password" is filtered out before the current database
                    // information is printed.
                    Console.WriteLine("library: current information {0}", string.Join(", ", ((IDatabaseInfoService)services.GetService(typeof(IDatabaseInfoService))).CurrentDatabaseInformation.Where(p => p.Key != "password")));
                    foreach (IDatabaseInfo book in ((IOutlookAddressBookService)services.GetService(typeof(IOutlookAddressBookService))).AddressBooks)
                        Console.WriteLine("library: address book {0}, logon {1}", book, new WebServiceHelper().TestLogon((WebDatabaseInfo)book));
                    Console.WriteLine("library: branded text {0}", new WebBrandedImagesService().GetBrandedIconText());
                    break;
                case "logoff":
                    framework.LogOff();
                    Console.WriteLine("logoff: IsLoggedOn {0}", framework.IsLoggedOn);
                    break;
            }
        }
    }

    /// <summary>
    /// Prints the cursor's Count and LastError, then advances with Next until IsEOF, printing one
    /// line per contact. Each contact's email addresses are gathered by walking a second cursor
    /// (FirstEmail, NextEmail, IsEmailEOF).
    /// </summary>
    private static void Print(string step, IActContactManager contacts)
    {
        Console.WriteLine("{0}: {1} contacts{2}", step, contacts.Count, contacts.LastError == null ? "" : ", error: " + contacts.LastError);
        for (; !contacts.IsEOF; contacts.Next())
        {
            // The cast throws InvalidCastException if the manager is of another implementation.
            DRADEVANOutlookContactManager manager = (DRADEVANOutlookContactManager)contacts;
            List<string> emails = new List<string>();
            for (manager.FirstEmail(); !manager.IsEmailEOF; manager.NextEmail())
                emails.Add(manager.CurrentEmail);
            Console.WriteLine("  {0}. {1} | {2} {3} | {4} | {5} | {6}", contacts.Index, contacts.Name, contacts.FirstName, contacts.LastName, contacts.CompanyName, contacts.BusinessEmail, string.Join("; ", emails));
        }
    }
}
