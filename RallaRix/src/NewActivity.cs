/*
 * Hosts a WebBrowser that logs on to an Act web site and opens its activity page for an Outlook
 * item. LogOn posts the item's details and contact IDs to the site's silent login page, which is
 * asked to redirect to the activity helper page. Page script can call public members such as
 * setLoginStatus, because the form is its scripting object. Every browser event checks the page
 * for a closing marker, and the form closes itself when the marker appears or the login fails.
 */
using System;
using System.Text;
using System.Windows.Forms;

using Act.Outlook.Service.Interfaces;
using Act.Outlook.Service.Web;

using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Web;

namespace RallaRix
{
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public partial class NewActivity : Form
    {
        protected byte[] postData = null;

        protected IWin32Window _parent;
        protected RecipientInfo _address;
        protected string _databaseInfo;
        protected Guid[] _contactGuids;
        protected string _creationTime;
        protected string _subject, _body;
        protected bool isLoggedIn = false;
        protected WebDatabaseInfo _wdi;

        /// <summary>
        /// Unpacks the recipient and the site address from their objects and passes them to the
        /// main constructor.
        /// </summary>
        public NewActivity(IWin32Window parent, RecipientInfo address, string databaseInfo, Guid[] ContactGuids, string creationTime, string subject, string body, WebDatabaseInfo wdi)
            : this(parent, address.DisplayName, address.EmailAddress, databaseInfo, ContactGuids, creationTime, subject, body, wdi.Url, wdi.VirtualFolderName)
        {
        }

        protected object flags = 0;
        protected object targetFrame = string.Empty;
        protected object headers = string.Empty;

        protected string displayName = string.Empty, emailAddress = string.Empty;
        protected string defaultURL = string.Empty, defaultVirtual = string.Empty;
        protected string url = string.Empty, virtualName = string.Empty;

        /// <summary>
        /// Any exception during setup is swallowed, so the form may come back half set up.
        /// </summary>
        public NewActivity(IWin32Window parent, string displayName, string emailAddress, string databaseInfo, Guid[] ContactGuids, string creationTime, string subject, string body, string url, string virtualFolderName)
        {
            try
            {
                InitializeComponent();
                WebBrowser.AllowWebBrowserDrop = false;
                WebBrowser.IsWebBrowserContextMenuEnabled = false;
                WebBrowser.WebBrowserShortcutsEnabled = false;
                // Makes this form's public members callable from page script through
                // window.external; this needs the ComVisible attribute on the class.
                WebBrowser.ObjectForScripting = this;

                // Loads a blank page first, so the browser has a document before LogOn navigates.
                WebBrowser.Navigate("about:blank");

                this._parent = parent;
                this.displayName = displayName;
                this.emailAddress = emailAddress;
                this._databaseInfo = databaseInfo;
                this._contactGuids = ContactGuids;
                this._creationTime = creationTime;
                this._subject = subject;
                this._body = body;
                this.url = url;

                if (url.Length == 0)
                {
                    url = defaultURL;
                }

                this.virtualName = virtualFolderName;

                if (virtualName.Length == 0)
                {
                    virtualName = defaultVirtual;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Must run after construction, with url and virtualName set, because both URLs below are
        /// built from them. Exceptions are swallowed, so a failed build or navigation leaves the
        /// form on the blank page.
        /// </summary>
        public void LogOn()
        {
            try
            {
                string contactIDs = string.Empty;

                // Joins the contact GUIDs with commas and no trailing separator; two GUIDs give
                // "g1,g2".
                foreach (Guid guid in this._contactGuids)
                {
                    if (contactIDs != string.Empty)
                    {
                        contactIDs += ",";
                    }

                    contactIDs += guid.ToString();
                }

                Uri redirectURL = new Uri(string.Format("{0}/{1}/{2}", url, virtualName, "Activities/OutlookActivityHelper.aspx"));
                // Every value except _databaseInfo is URL-encoded. _databaseInfo is inserted as
                // given, so it must already be valid in a form body.
                string postmsg = string.Format("info={0}&name={1}&email={2}&redirUrl={3}&contactIDs={4}&creationTime={5}&subject={6}&body={7}",
                        _databaseInfo,
                        HttpUtility.UrlEncode(displayName),
                        HttpUtility.UrlEncode(emailAddress),
                        HttpUtility.UrlEncode(redirectURL.OriginalString),
                        HttpUtility.UrlEncode(contactIDs),
                        HttpUtility.UrlEncode(_creationTime),
                        HttpUtility.UrlEncode(_subject),
                        HttpUtility.UrlEncode(_body)
                );

                byte[] post = System.Text.Encoding.UTF8.GetBytes(postmsg);
                // This header makes the browser send post as a form submission rather than as raw
                // bytes.
                String headerInfo = "Content-Type: application/x-www-form-urlencoded" + Environment.NewLine;

                Uri loginURL = new Uri(string.Format("{0}/{1}/{2}", url, virtualName, "silentLogin.aspx"));

                // Sends a POST to silentLogin.aspx. The target frame is empty, so the page loads
                // in this control.
                this.WebBrowser.Navigate(loginURL, string.Empty, post, headerInfo); 
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called from page script. Any text other than "true" in any letter case counts as a
        /// failed login and closes the form.
        /// </summary>
        public void setLoginStatus(string status)
        {
            try
            {
                isLoggedIn = status.ToLower() == "true";

                if(!isLoggedIn)
                    Close();
            }
            catch (Exception)
            {
            }
        }

        private void NewActivity_Load(object sender, EventArgs e)
        {
        }

        public void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Focuses the Control.Parent of the form, not the _parent window passed to the
        /// constructor.
        /// </summary>
        private void NewActivity_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (Parent != null)
                Parent.Focus();
        }

        private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            this.TryToCloseWindow();
        }

        private void WebBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            this.TryToCloseWindow();
        }

        private void WebBrowser_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
        {
            this.TryToCloseWindow();
        }

        private void WebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            this.TryToCloseWindow();
        }

        /// <summary>
        /// Called from all four browser events, so the form closes as soon as the loaded page
        /// contains the text "Close This Window". Stop runs before Close so that the navigation is
        /// halted while the form closes.
        /// </summary>
        private void TryToCloseWindow()
        {
            if (this.WebBrowser.Document != null && this.WebBrowser.Document.Body != null &&
                this.WebBrowser.Document.Body.OuterHtml.IndexOf("Close This Window") >= 0)
            {
                this.WebBrowser.Stop();
                this.Close();
            }
        }
    }
}
