using System;

using Act.Outlook.Service.Interfaces;

namespace Act.Outlook.Service.Web
{
    /// <summary>
    /// Web database information class.
    /// </summary>
    public class WebDatabaseInfo : IDatabaseInfo
    {
        private bool defaultDatabase;
        private string databaseHost = string.Empty, databaseName = string.Empty, userName = string.Empty, password = string.Empty;
        private string dbApiUrl = string.Empty;
        private string url = string.Empty, virtualName = string.Empty;
        private string padFile = string.Empty;

        internal WebDatabaseInfo()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="WebDatabaseInfo"/> class.
        /// </summary>
        /// <param name="host">Host name.</param>
        /// <param name="database">Database name.</param>
        /// <param name="user">User name.</param>
        /// <param name="password">Password.</param>
        /// <param name="defaultDatabase">If is default database.</param>
        /// <param name="serviceUrl">Web url.</param>
        /// <param name="virtualName">Virtual name.</param>
        public WebDatabaseInfo(string host, string database, string user, string password, bool defaultDatabase, string serviceUrl, string virtualName)
            : this(host, database, user, password, defaultDatabase, serviceUrl, virtualName, String.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebDatabaseInfo"/> class.
        /// </summary>
        /// <param name="host">Host name.</param>
        /// <param name="database">Database name.</param>
        /// <param name="user">User name.</param>
        /// <param name="password">Password.</param>
        /// <param name="defaultDatabase">If is default database.</param>
        /// <param name="serviceUrl">Web url.</param>
        /// <param name="virtualName">Virtual name.</param>
        /// <param name="padFile">PAD file name.</param>
        public WebDatabaseInfo(string host, string database, string user, string password, bool defaultDatabase, string serviceUrl, string virtualName, string padFile)
        {
            this.databaseHost = (host == null) ? string.Empty : host;
            this.databaseName = (database == null) ? string.Empty : database;
            this.userName = (user == null) ? string.Empty : user.Trim();
            this.password = (password == null) ? string.Empty : password;
            this.url = (serviceUrl == null) ? string.Empty : serviceUrl;
            this.virtualName = (virtualName == null) ? string.Empty : virtualName;
            this.padFile = (padFile == null) ? string.Empty : padFile;
            this.defaultDatabase = defaultDatabase;
        }

        /// <summary>
        /// Gets host name.
        /// </summary>
        public string Host
        {
            get { return databaseHost; }
        }

        /// <summary>
        /// Gets database name.
        /// </summary>
        public string Database
        {
            get { return databaseName; }
        }

        /// <summary>
        /// Gets user name.
        /// </summary>
        public string UserName
        {
            get { return userName; }
        }

        /// <summary>
        /// Gets Password.
        /// </summary>
        public string Password
        {
            get { return password; }
        }

        /// <summary>
        /// Gets if it is default database.
        /// </summary>
        public bool DefaultDatabase
        {
            get { return defaultDatabase; }
        }

        /// <summary>
        /// Gets web url.
        /// </summary>
        public string Url
        {
            get { return url; }
        }

        /// <summary>
        /// Gets virtual folder name.
        /// </summary>
        public string VirtualFolderName
        {
            get { return virtualName; }
        }

        /// <summary>
        /// Gets or sets database api url.
        /// </summary>
        public string DBAPIURL
        {
            get { return dbApiUrl; }
            set { dbApiUrl = value; }
        }

        /// <summary>
        /// A ToString method for Web customers, it doesn't look for PAD files.
        /// </summary>
        public string AltToString()
        {
            if (DefaultDatabase)
            {
                return string.Format(strings.WebDBInfoFormatDefault, Url, Database);
            }
            else
            {
                return string.Format(strings.WebDBInfoFormat, Url, Database);
            }
        }

        /// <summary>
        /// Overrides ToString method.
        /// </summary>
        /// <returns>Display information.</returns>
        public override string ToString()
        {
            return AltToString();
        }

        /// <summary>
        /// Overrides Equals method.
        /// </summary>
        /// <param name="value">Web database info object.</param>
        /// <returns>True of false.</returns>
        public override bool Equals(object value)
        {
            WebDatabaseInfo instance = value as WebDatabaseInfo;
            if (instance == null)
            {
                return false;
            }
            bool equal = false;

            string thisHost = (this.Host == null) ? string.Empty : this.Host.ToLower();
            string thisDatabase = (this.Database == null) ? string.Empty : this.Database.ToLower();
            string thisUserName = (this.UserName == null) ? string.Empty : this.UserName.Trim().ToLower();
            string thisPassword = (this.Password == null) ? string.Empty : this.Password;
            string thisUrl = (this.Url == null) ? string.Empty : this.Url.ToLower();
            string thisVirtualFolder = (this.VirtualFolderName == null)? string.Empty : this.VirtualFolderName.ToLower();

            string otherHost = (instance.Host == null) ? string.Empty : instance.Host.ToLower();
            string otherDatabase = (instance.Database == null) ? string.Empty : instance.Database.ToLower();
            string otherUserName = (instance.UserName == null)? string.Empty : instance.UserName.Trim().ToLower();
            string otherPassword = (instance.Password == null) ? string.Empty : instance.Password;
            string otherUrl = (instance.Url == null) ? string.Empty : instance.Url.ToLower();
            string otherVirtualFolder = (instance.VirtualFolderName == null) ? string.Empty : instance.VirtualFolderName.ToLower();

            // logic condenses a few checking, had to write this a few times
            if (thisHost.Equals(otherHost) && thisDatabase.Equals(otherDatabase) && thisUserName.Equals(otherUserName) && thisPassword.Equals(otherPassword) && thisUrl.Equals(otherUrl) && thisVirtualFolder.Equals(otherVirtualFolder))
            {
                equal = true;
            }
            return equal;
        }

        /// <summary>
        /// Overrides GetHashCode method.
        /// </summary>
        /// <returns>Hash number.</returns>
        public override int GetHashCode()
        {
            return (this.databaseHost.ToLower().GetHashCode() ^ this.databaseName.ToLower().GetHashCode()) ^ (this.userName.ToLower().GetHashCode() ^ (this.password.GetHashCode() ^ this.url.ToLower().GetHashCode()));
        }

        public string PadFile
        {
            get { return this.padFile; }
        }
    }
}
