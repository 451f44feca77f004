// Stand-in for the mail client's object model (Microsoft.Office.Interop.Outlook): the members that
// the add-in calls, on plain in-memory objects. Collections are 1-based as in the client.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olTaskItem = 3 }
    public enum OlDefaultFolders { olFolderSentMail = 5, olFolderInbox = 6, olFolderCalendar = 9, olFolderOutbox = 4 }
    public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }
    public enum OlResponseStatus { olResponseNone = 0, olResponseOrganized = 1, olResponseTentative = 2, olResponseAccepted = 3, olResponseDeclined = 4, olResponseNotResponded = 5 }
    public enum OlReferenceType { olStrong = 0, olWeak = 1 }
    public enum OlAddressEntryUserType
    {
        olExchangeUserAddressEntry = 0, olExchangeDistributionListAddressEntry = 1, olExchangePublicFolderAddressEntry = 2,
        olExchangeAgentAddressEntry = 3, olExchangeOrganizationAddressEntry = 4, olExchangeRemoteUserAddressEntry = 5,
        olOutlookContactAddressEntry = 10, olOutlookDistributionListAddressEntry = 11, olLdapAddressEntry = 20, olSmtpAddressEntry = 30, olOtherAddressEntry = 40
    }

    public delegate void ApplicationEvents_11_ItemLoadEventHandler(object item);
    public delegate void ApplicationEvents_11_NewMailExEventHandler(string entryIDCollection);
    public delegate void ApplicationEvents_11_QuitEventHandler();
    public delegate void ApplicationEvents_11_MAPILogonCompleteEventHandler();
    public delegate void ApplicationEvents_11_OptionsPagesAddEventHandler(PropertyPages pages);
    public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer explorer);
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector inspector);
    public delegate void ExplorerEvents_10_CloseEventHandler();
    public delegate void InspectorEvents_10_CloseEventHandler();
    public delegate void ItemsEvents_ItemAddEventHandler(object item);

    public class PropertyPages { }

    /// <summary>The mail client: one session over a mailbox loaded from a file.</summary>
    public class Application
    {
        /// <summary>
        /// ItemLoad and OptionsPagesAdd are declared but never raised in this stub, whereas Outlook
        /// raises them when an item is loaded and when its Options dialog opens.
        /// </summary>
        public event ApplicationEvents_11_ItemLoadEventHandler ItemLoad;
        public event ApplicationEvents_11_NewMailExEventHandler NewMailEx;
        public event ApplicationEvents_11_QuitEventHandler Quit;
        public event ApplicationEvents_11_MAPILogonCompleteEventHandler MAPILogonComplete;
        public event ApplicationEvents_11_OptionsPagesAddEventHandler OptionsPagesAdd;

        public Application(string mailboxFile)
        {
            Session = new NameSpace(this, XDocument.Load(mailboxFile).Root);
            Explorers = new Explorers();
            Inspectors = new Inspectors();
        }

        public NameSpace Session { get; }
        public Explorers Explorers { get; }
        public Inspectors Inspectors { get; }

        public Explorer ActiveExplorer() => Explorers.Count > 0 ? Explorers[Explorers.Count] : null;

        public object CreateItem(OlItemType type)
        {
            switch (type)
            {
                case OlItemType.olMailItem: return new MailItem(Session) { Parent = Session.GetDefaultFolder(OlDefaultFolders.olFolderOutbox) };
                case OlItemType.olAppointmentItem: return new AppointmentItem(Session) { Parent = Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar) };
                // Any item type other than mail or appointment throws NotSupportedException here,
                // whereas Outlook's CreateItem also creates contacts, tasks and other items.
                default: throw new NotSupportedException(type.ToString());
            }
        }

        /// <summary>
        /// referenceType is ignored and a WeakReference is always returned, whereas Outlook gives a
        /// strong or a weak reference depending on that argument.
        /// </summary>
        public object GetObjectReference(object item, OlReferenceType referenceType) => new WeakReference(item);

        // What the client does, raised by the host.
        public void RaiseMAPILogonComplete() => MAPILogonComplete?.Invoke();

        /// <summary>New mail arrives: moved into the Inbox (raising its ItemAdd), then NewMailEx with its entry id.</summary>
        public void Receive(MailItem mail)
        {
            mail.Move(Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
            NewMailEx?.Invoke(mail.EntryID);
        }

        /// <summary>The client quits.</summary>
        public void RaiseQuit() => Quit?.Invoke();
    }

    /// <summary>The session: folders, the current user and items by entry id.</summary>
    public class NameSpace
    {
        private readonly Dictionary<OlDefaultFolders, Folder> defaults = new Dictionary<OlDefaultFolders, Folder>();
        internal readonly Dictionary<string, object> ItemsById = new Dictionary<string, object>();
        private static int nextId;

        internal NameSpace(Application application, XElement mailbox)
        {
            Application = application;
            XElement user = mailbox.Element("CurrentUser");
            CurrentUser = new Recipient(AddressEntry.Parse(user, this), OlMailRecipientType.olTo);
            foreach (XElement folder in mailbox.Elements("Folder"))
            {
                Folder f = new Folder(this, folder, null);
                Folders.Add(f);
                OlDefaultFolders kind;
                if (Enum.TryParse((string)folder.Attribute("Default") ?? "", out kind))
                    defaults[kind] = f;
            }
        }

        public Application Application { get; }
        public Recipient CurrentUser { get; }
        public Folders Folders { get; } = new Folders();

        // Entry ids are unique across sessions, as the client's are.
        internal string NewEntryId() => System.Threading.Interlocked.Increment(ref nextId).ToString("X16");

        /// <summary>
        /// Only folders marked with a Default attribute in the mailbox file are known; any other
        /// kind throws KeyNotFoundException, whereas Outlook returns that default folder of the
        /// store.
        /// </summary>
        public Folder GetDefaultFolder(OlDefaultFolders folder) => defaults[folder];

        /// <summary>
        /// storeID is ignored in this stub; the entry id is looked up only in this session's map.
        /// </summary>
        public object GetItemFromID(string entryID, object storeID = null)
        {
            object item;
            if (!ItemsById.TryGetValue(entryID, out item))
                throw new System.Runtime.InteropServices.COMException("The item could not be found: " + entryID);
            return item;
        }

        public Recipient CreateRecipient(string address) => new Recipient(new AddressEntry { Address = address, Name = address, AddressEntryUserType = OlAddressEntryUserType.olSmtpAddressEntry }, OlMailRecipientType.olTo);
    }

    public class MAPIFolder
    {
        public string EntryID { get; protected set; }
        public string Name { get; protected set; }
        public OlItemType DefaultItemType { get; protected set; }
        public Folders Folders { get; } = new Folders();
        public Items Items { get; protected set; }
    }

    public class Folder : MAPIFolder
    {
        internal Folder(NameSpace session, XElement folder, Folder parent)
        {
            EntryID = session.NewEntryId();
            Name = (string)folder.Attribute("Name");
            DefaultItemType = (string)folder.Attribute("Default") == "olFolderCalendar" ? OlItemType.olAppointmentItem : OlItemType.olMailItem;
            Items = new Items(session, this);
            foreach (XElement sub in folder.Elements("Folder"))
                Folders.Add(new Folder(session, sub, this));
            foreach (XElement mail in folder.Elements("Mail"))
                Items.Load(MailItem.Parse(mail, session));
            foreach (XElement appointment in folder.Elements("Appointment"))
                Items.Load(AppointmentItem.Parse(appointment, session));
        }
    }

    public class Folders : IEnumerable
    {
        private readonly List<MAPIFolder> folders = new List<MAPIFolder>();
        public int Count => folders.Count;
        public MAPIFolder this[int index] => folders[index - 1];
        internal void Add(MAPIFolder folder) => folders.Add(folder);
        public IEnumerator GetEnumerator() => folders.GetEnumerator();
    }

    /// <summary>The items of a folder; adding one raises ItemAdd.</summary>
    public class Items : IEnumerable
    {
        private readonly List<object> items = new List<object>();
        private readonly NameSpace session;
        private readonly Folder folder;

        internal Items(NameSpace session, Folder folder)
        {
            this.session = session;
            this.folder = folder;
        }

        public event ItemsEvents_ItemAddEventHandler ItemAdd;

        public int Count => items.Count;
        public object this[int index] => items[index - 1];
        public IEnumerator GetEnumerator() => items.GetEnumerator();

        internal void Load(OutlookItem item)
        {
            item.Parent = folder;
            items.Add(item);
            session.ItemsById[item.EntryID] = item;
        }

        /// <summary>Puts the item into this folder and raises ItemAdd.</summary>
        public void Add(OutlookItem item)
        {
            // Unlike Outlook's Items.Add, which takes an item type and creates a new item in the
            // folder, this takes an existing item, files it here and raises ItemAdd at once within
            // the call.
            Load(item);
            ItemAdd?.Invoke(item);
        }

        internal void Remove(OutlookItem item)
        {
            items.Remove(item);
            session.ItemsById.Remove(item.EntryID);
        }
    }

    /// <summary>What every item has: its entry id, its folder and its text.</summary>
    public abstract class OutlookItem
    {
        protected OutlookItem(NameSpace session)
        {
            Session = session;
            EntryID = session.NewEntryId();
        }

        internal NameSpace Session { get; }
        public string EntryID { get; }
        public object Parent { get; internal set; }
        public string Subject { get; set; } = string.Empty;
        public string Body { get; set; } = string.Empty;

        /// <summary>Saves the item as a file (here: its subject and body as text).</summary>
        public void SaveAs(string path, object type = null) => File.WriteAllText(path, Subject + Environment.NewLine + Body);

        /// <summary>
        /// This stub only removes the item from its folder and from the id map; Outlook's Delete
        /// moves it to the Deleted Items folder.
        /// </summary>
        public void Delete() => ((Folder)Parent)?.Items.Remove(this);

        /// <summary>Moves the item into the folder, which raises that folder's ItemAdd.</summary>
        public object Move(MAPIFolder destination)
        {
            ((Folder)Parent)?.Items.Remove(this);
            destination.Items.Add(this);
            return this;
        }
    }

    public class MailItem : OutlookItem
    {
        internal MailItem(NameSpace session) : base(session)
        {
            Recipients = new Recipients(session);
            PropertyAccessor = new PropertyAccessor();
        }

        public bool Sent { get; set; }
        /// <summary>
        /// Counts the characters of subject, body and HTML body, whereas Outlook reports the item's
        /// size in bytes, headers and attachments included.
        /// </summary>
        public int Size => (Subject?.Length ?? 0) + (Body?.Length ?? 0) + (HTMLBody?.Length ?? 0);
        public DateTime SentOn { get; set; } = new DateTime(4501, 1, 1);
        public DateTime ReceivedTime { get; set; } = new DateTime(4501, 1, 1);
        public string HTMLBody { get; set; } = string.Empty;
        public string SenderEmailAddress => Sender?.Address ?? string.Empty;
        public string SenderName => Sender?.Name ?? string.Empty;
        public string SenderEmailType => Sender?.AddressEntryUserType == OlAddressEntryUserType.olExchangeUserAddressEntry ? "EX" : "SMTP";
        public AddressEntry Sender { get; set; }
        public Recipients Recipients { get; }
        public PropertyAccessor PropertyAccessor { get; }

        /// <summary>&lt;Mail Subject="" Sent="" ReceivedTime=""&gt;&lt;From .../&gt;&lt;To .../&gt;&lt;Cc .../&gt;&lt;Body&gt;..&lt;/Body&gt;&lt;/Mail&gt;</summary>
        public static MailItem Parse(XElement mail, NameSpace session)
        {
            MailItem item = new MailItem(session)
            {
                Subject = (string)mail.Attribute("Subject") ?? string.Empty,
                Body = (string)mail.Element("Body") ?? string.Empty,
                Sent = (bool?)mail.Attribute("Sent") ?? false,
            };
            item.HTMLBody = "<html><body>" + item.Body + "</body></html>";
            if (mail.Attribute("SentOn") != null) item.SentOn = (DateTime)mail.Attribute("SentOn");
            if (mail.Attribute("ReceivedTime") != null) item.ReceivedTime = (DateTime)mail.Attribute("ReceivedTime");
            if (mail.Element("From") != null) item.Sender = AddressEntry.Parse(mail.Element("From"), session);
            foreach (XElement r in mail.Elements().Where(e => e.Name == "To" || e.Name == "Cc" || e.Name == "Bcc"))
                item.Recipients.Add(new Recipient(AddressEntry.Parse(r, session), r.Name == "To" ? OlMailRecipientType.olTo : r.Name == "Cc" ? OlMailRecipientType.olCC : OlMailRecipientType.olBCC));
            return item;
        }
    }

    /// <summary>MAPI properties of an item by their schema name.</summary>
    public class PropertyAccessor
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>
        {
            { "http://schemas.microsoft.com/mapi/proptag/0x0E070003", 8 },
        };

        /// <summary>
        /// A schema name that was never set throws KeyNotFoundException here, whereas Outlook
        /// raises a COM error for an unknown property.
        /// </summary>
        public object GetProperty(string schemaName) => properties[schemaName];
        public void SetProperty(string schemaName, object value) => properties[schemaName] = value;
    }

    public class AppointmentItem : OutlookItem
    {
        internal AppointmentItem(NameSpace session) : base(session)
        {
            Recipients = new Recipients(session);
        }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool AllDayEvent { get; set; }
        public string Location { get; set; } = string.Empty;
        public string RequiredAttendees { get; set; } = string.Empty;
        public bool ResponseRequested { get; set; }
        public OlResponseStatus ResponseStatus { get; set; }
        public bool ReminderSet { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        internal AddressEntry Organizer { get; set; }
        public Recipients Recipients { get; private set; }

        public AddressEntry GetOrganizer() => Organizer ?? Session.CurrentUser.AddressEntry;

        /// <summary>The client shows the appointment; here it is kept in its calendar.</summary>
        public void Display(object modal = null)
        {
            if (!((Folder)Parent).Items.Cast<object>().Contains(this))
                ((Folder)Parent).Items.Add(this);
        }

        /// <summary>&lt;Appointment Subject="" Start="" End="" Location="" ResponseRequested="" ResponseStatus=""&gt;&lt;Organizer .../&gt;&lt;/Appointment&gt;</summary>
        public static AppointmentItem Parse(XElement appointment, NameSpace session)
        {
            AppointmentItem item = new AppointmentItem(session)
            {
                Subject = (string)appointment.Attribute("Subject") ?? string.Empty,
                Body = (string)appointment.Element("Body") ?? string.Empty,
                Start = (DateTime)appointment.Attribute("Start"),
                End = (DateTime)appointment.Attribute("End"),
                Location = (string)appointment.Attribute("Location") ?? string.Empty,
                ResponseRequested = (bool?)appointment.Attribute("ResponseRequested") ?? false,
                ResponseStatus = (OlResponseStatus)Enum.Parse(typeof(OlResponseStatus), (string)appointment.Attribute("ResponseStatus") ?? "olResponseNone"),
            };
            if (appointment.Element("Organizer") != null) item.Organizer = AddressEntry.Parse(appointment.Element("Organizer"), session);
            foreach (XElement r in appointment.Elements("Attendee"))
                item.Recipients.Add(new Recipient(AddressEntry.Parse(r, session), OlMailRecipientType.olTo));
            return item;
        }
    }

    public class Recipients : IEnumerable
    {
        private readonly List<Recipient> recipients = new List<Recipient>();
        internal Recipients(NameSpace session) { }
        public int Count => recipients.Count;
        public Recipient this[int index] => recipients[index - 1];
        internal void Add(Recipient recipient) => recipients.Add(recipient);
        public IEnumerator GetEnumerator() => recipients.GetEnumerator();

        /// <summary>Adds a recipient by address (To).</summary>
        public Recipient Add(string address)
        {
            Recipient recipient = new Recipient(new AddressEntry { Address = address, Name = address, AddressEntryUserType = OlAddressEntryUserType.olSmtpAddressEntry }, OlMailRecipientType.olTo);
            recipients.Add(recipient);
            return recipient;
        }
    }

    public class Recipient
    {
        internal Recipient(AddressEntry entry, OlMailRecipientType type)
        {
            AddressEntry = entry;
            Type = (int)type;
        }

        public AddressEntry AddressEntry { get; }
        public int Type { get; }
        public string Address => AddressEntry.Address;
        public string Name => AddressEntry.Name;
    }

    /// <summary>An address: SMTP, an exchange user, a contact or a distribution list with members.</summary>
    public class AddressEntry
    {
        public string Address { get; set; }
        public string Name { get; set; }
        public OlAddressEntryUserType AddressEntryUserType { get; set; }
        public AddressEntries Members { get; } = new AddressEntries();

        /// <summary>
        /// Always builds an ExchangeUser from this entry's address and name, whatever its type;
        /// Outlook returns null when the entry is not an Exchange user.
        /// </summary>
        public ExchangeUser GetExchangeUser() => new ExchangeUser { PrimarySmtpAddress = Address, Name = Name };

        /// <summary>
        /// Always returns a list over this entry's members; Outlook returns null when the entry is
        /// not an Exchange distribution list.
        /// </summary>
        public ExchangeDistributionList GetExchangeDistributionList() => new ExchangeDistributionList { Members = Members };

        /// <summary>&lt;X Address="" Name="" Type="olSmtpAddressEntry"&gt;&lt;Member .../&gt;&lt;/X&gt;</summary>
        internal static AddressEntry Parse(XElement e, NameSpace session)
        {
            AddressEntry entry = new AddressEntry
            {
                Address = (string)e.Attribute("Address"),
                Name = (string)e.Attribute("Name") ?? (string)e.Attribute("Address"),
                AddressEntryUserType = (OlAddressEntryUserType)Enum.Parse(typeof(OlAddressEntryUserType), (string)e.Attribute("Type") ?? "olSmtpAddressEntry"),
            };
            foreach (XElement member in e.Elements("Member"))
                entry.Members.Add(Parse(member, session));
            return entry;
        }
    }

    public class AddressEntries : IEnumerable
    {
        private readonly List<AddressEntry> entries = new List<AddressEntry>();
        public int Count => entries.Count;
        internal void Add(AddressEntry entry) => entries.Add(entry);
        public IEnumerator GetEnumerator() => entries.GetEnumerator();
    }

    public class ExchangeUser
    {
        public string PrimarySmtpAddress { get; set; }
        public string Name { get; set; }
    }

    public class ExchangeDistributionList
    {
        public AddressEntries Members { get; set; }
    }

    public class Selection : IEnumerable
    {
        private readonly List<object> items;
        internal Selection(IEnumerable<object> items) { this.items = items.ToList(); }
        public int Count => items.Count;
        public object this[int index] => items[index - 1];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A main window: its current folder and the selected items.</summary>
    public class Explorer
    {
        /// <summary>
        /// Close is never raised by this stub, whereas Outlook raises it when the window closes.
        /// </summary>
        public event ExplorerEvents_10_CloseEventHandler Close;

        public MAPIFolder CurrentFolder { get; set; }
        public Selection Selection { get; private set; } = new Selection(new object[0]);
        public object ActiveInlineResponse { get; set; }

        /// <summary>The user selects these items.</summary>
        public void Select(params object[] items) => Selection = new Selection(items);
    }

    public class Explorers : IEnumerable
    {
        private readonly List<Explorer> explorers = new List<Explorer>();
        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;
        public int Count => explorers.Count;
        public Explorer this[int index] => explorers[index - 1];
        public IEnumerator GetEnumerator() => explorers.GetEnumerator();

        /// <summary>The client opens a main window on the folder.</summary>
        public Explorer Add(MAPIFolder folder)
        {
            Explorer explorer = new Explorer { CurrentFolder = folder };
            explorers.Add(explorer);
            NewExplorer?.Invoke(explorer);
            return explorer;
        }
    }

    /// <summary>An item window.</summary>
    public class Inspector
    {
        /// <summary>
        /// Close is never raised by this stub, whereas Outlook raises it when the item window
        /// closes.
        /// </summary>
        public event InspectorEvents_10_CloseEventHandler Close;
    }

    public class Inspectors : IEnumerable
    {
        private readonly List<Inspector> inspectors = new List<Inspector>();
        /// <summary>
        /// No window can be added here, so NewInspector is never raised and Count stays zero,
        /// whereas Outlook raises it each time an item window opens.
        /// </summary>
        public event InspectorsEvents_NewInspectorEventHandler NewInspector;
        public int Count => inspectors.Count;
        public IEnumerator GetEnumerator() => inspectors.GetEnumerator();
    }

    // Item kinds that the add-in only tells apart.
    public class ContactItem { }
    public class DistListItem { }
    public class DocumentItem { }
    public class JournalItem { }
    public class MeetingItem { }
    public class MobileItem { }
    public class NoteItem { }
    public class PostItem { }
    public class RemoteItem { }
    public class ReportItem { }
    public class SharingItem { }
    public class StorageItem { }
    public class TaskItem { }
}
