using Act.Outlook.Service.Interfaces;
using RallaRix.Dialogs;
using Act.Outlook.Service.Web;
using Act.Outlook.Service.Web.OutlookHistoryService;
using RallaRix.Resources;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace RallaRix
{
    public class ProgressControl : IBackgroundTask
    {
        #region EMBEDDED CLASSES
        #endregion
        #region INSTANCE VARIABLES
        IDatabaseInfo dbInfo;
        List<RecipientInfo> m_AddressRecords;
        BackgroundTaskProgressDialog m_progressDialog;
        bool m_halt;
        Thread m_ContactCreaterThread;
        System.Threading.ThreadStart m_threadProc;
        List<RecipientInfo> m_dupeList;

        #endregion
        #region PROPERTIES
        /// <summary>
        /// Indicates whether the contact creation thread was halted
        /// </summary>
        public bool Cancelled { get { return(m_halt); } }
        /// <summary>
        /// Returns the number of address records to be processed
        /// </summary>
        public int Count { 
            get { 
                return (m_AddressRecords.Count); 
            } 
        }

        /// <summary>
        /// A list of email addresses that resolved identically in the search, but proved to be different in detail. Indicated a Dupe
        /// </summary>
        public List<RecipientInfo> Dupes { get => m_dupeList;  }

        #endregion
        #region CONSTRUCTORS
        public ProgressControl(List<RecipientInfo> records, IDatabaseInfo info)
        {
            m_AddressRecords = records;
            dbInfo = info;
            m_threadProc = new ThreadStart(CreateContacts);
        }
        #endregion
        #region EVENT DELEGATES

        public event EventHandler Progress;                 // The signal is raised on the background thread. 
        public event EventHandler Done;                 // The signal is raised on the background thread. 
        #endregion
        #region EVENT HANDLERS
        #endregion
        #region METHODS
        /// <summary>
        /// Halt the thread that's creating the contacts.
        /// </summary>
        public void HaltWorker()
        {
            m_halt = true;
        }


        #region IBackgroundTask Members

        public void Run()
        {
            // Clearing the flag lets Run start again after an earlier cancel.
            this.m_halt = false;
            this.m_ContactCreaterThread = new Thread(this.m_threadProc);

            String msg = Strings.ProgressLabel;
            String caption = Strings.ProgressCaption;

            // show a form to allow the user the option to cancel the creation of contacts
            m_progressDialog = new BackgroundTaskProgressDialog(this, Count, caption, msg);
            m_progressDialog.ControlBox = true;

            this.m_ContactCreaterThread.Start();

            // thread has started running
            if ((this.m_ContactCreaterThread.ThreadState == ThreadState.Unstarted) || (this.m_ContactCreaterThread.IsAlive == true))
            {
                // ShowDialog blocks the calling thread until the dialog closes. If the worker has
                // already finished by now, no dialog is shown.
                m_progressDialog.ShowDialog();
            }
        }
        #endregion
        #region BACKGROUND THREAD
        /// <summary>
        /// Starting point for Creating Contacts Background Thread
        /// </summary>
        protected void CreateContacts()
        {
            if (m_AddressRecords != null)
            {
                try
                {
                    WebServiceHelper helper = new WebServiceHelper();
                    // Dupes stays null until the worker reaches this point.
                    m_dupeList = new List<RecipientInfo>();

                    for (int i = 0; i < Count; i++)
                    {
                        if (m_halt)
                        {
                            // Jumping the index to Count ends the loop, so a halt takes effect
                            // between records and never interrupts one already being created.
                            i = Count;
                        }
                        else
                        {
                            // A failure on one recipient is swallowed so the rest still run. That
                            // record is neither created nor listed as a dupe, and no Progress is
                            // raised for it.
                            try
                            {
                                CreateContactRequest request = new CreateContactRequest();
                                request.FullName = m_AddressRecords[i].DisplayName;
                                request.bEmail = m_AddressRecords[i].EmailAddress;
                                var guid = helper.CreateContact(ref request, dbInfo, true);
                                // A record counts as a dupe only when no contact was created and
                                // the request came back carrying duplicate contacts.
                                if ((guid == Guid.Empty) && (request.DupeContacts != null))
                                {
                                    m_dupeList.Add(m_AddressRecords[i]);
                                }

                                // The sender is the zero-based index of the record just handled.
                                // Handlers run on the worker thread.
                                if (Progress != null) Progress(i, null);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    HaltWorker();
                }
            }

            // Done is raised even when there were no records or the run was halted. Its sender is
            // always 0.
            if (Done != null) Done(0, null);
        }
        #endregion
        #endregion
    }
}
