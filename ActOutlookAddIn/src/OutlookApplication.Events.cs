/*
 * Wraps the mail client's application for the add-in. The constructor stores the application and
 * its session, starts empty lists for the followed main and item windows, reads the current user's
 * address and subscribes to logon completion. HookEvents then attaches handlers to window
 * creation, item loading, new mail, option pages and quit. It also records the Outbox entry ID and
 * the entry IDs of the Inbox and Sent Items folder trees, and subscribes to items added to the
 * Inbox, Sent Items and Calendar.
 */
using System.Collections.Generic;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ActOutlookAddIn
{
    public partial class OutlookApplication
    {
        /// <summary>Follows the client's application; its events are hooked once the client has logged on.</summary>
        public OutlookApplication(Outlook.Application application)
        {
            m_Application = application;
            m_Session = application.Session;
            m_ExplorerWindows = new List<OutlookExplorer>();
            m_InspectorWindows = new List<OutlookInspector>();
            _activeEmail = GetCurrentOutlookUserEmail().EmailAddress;
            m_Application.MAPILogonComplete += OutlookApplication_MAPILogonComplete;
        }

        /// <summary>Hooks the windows, the application's events and the Inbox, Sent Items and Calendar folders.</summary>
        private void HookEvents()
        {
            m_Explorers = m_Application.Explorers;
            m_Explorers.NewExplorer += OutlookApplication_NewExplorer;
            // Explorers that were already open before the subscription go through the same
            // handler, so they are followed as if they had just opened; inspectors get no such
            // replay.
            foreach (Outlook.Explorer explorer in m_Explorers)
                OutlookApplication_NewExplorer(explorer);
            m_Inspectors = m_Application.Inspectors;
            m_Inspectors.NewInspector += OutlookApplication_NewInspector;

            m_Application.ItemLoad += OutlookApplication_ItemLoad;
            m_Application.NewMailEx += OutlookApplication_NewMailEx;
            m_Application.OptionsPagesAdd += OutlookApplication_OptionPagesAdd;
            m_Application.Quit += OutlookApplication_Quit;

            Outlook.Folder inbox = m_Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox);
            Outlook.Folder sent = m_Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail);
            m_OutboxFolderId = m_Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderOutbox).EntryID;
            m_InboxFolderTreeIds = GetEntryIdsForFolderTree(inbox, Outlook.OlItemType.olMailItem);
            m_SentFolderTreeIds = GetEntryIdsForFolderTree(sent, Outlook.OlItemType.olMailItem);

            // The Items collections are kept in fields because a COM collection held only in a
            // local can be garbage-collected, and its ItemAdd handler then stops firing.
            m_InboxFolderItems = inbox.Items;
            m_InboxFolderItems.ItemAdd += OutlookItems_ItemAdd;
            m_SentFolderItems = sent.Items;
            m_SentFolderItems.ItemAdd += SentItems_Add;
            m_CalendarItems = m_Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderCalendar).Items;
            m_CalendarItems.ItemAdd += OutlookItems_ItemAdd;
        }
    }
}
