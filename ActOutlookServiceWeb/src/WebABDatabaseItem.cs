using System;
using Act.Outlook.Service.Interfaces;

namespace Act.Outlook.Service.Web
{
    /// <summary>
    /// Web A/B database item class.
    /// </summary>
    public class WebABDatabaseItem :WebDatabaseInfo
    {
        private string name;
        private string host;
        private bool defaultDatabase;
        private int index;
        private bool valid;
        private string url;
        private string virtualName;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebABDatabaseItem"/> class.
        /// </summary>
        /// <param name="pad">PAD file name.</param>
        /// <param name="user">User name.</param>
        /// <param name="pass">Password.</param>
        /// <param name="defaultDatabase">If this is default.</param>
        /// <param name="key">Index key.</param>
        /// <param name="host">Host name.</param>
        /// <param name="database">Database name.</param>
        /// <param name="url">Web url.</param>
        /// <param name="virtualName">Virtual name.</param>
        public WebABDatabaseItem(string pad, string user, string pass, bool defaultDatabase, int key, string host,
            string database, string url, string virtualName)
            : base(host, database, user, pass, defaultDatabase, url, virtualName, pad)
        {
            this.index = key;
            this.host = (host == null) ? string.Empty : host;
            this.name = (database == null) ? string.Empty : database;
            this.url = url;
            this.virtualName = virtualName;
            this.defaultDatabase = defaultDatabase;
            this.valid = true;
        }

        /// <summary>
        /// Gets registry index key.
        /// </summary>
        public int RegistryKey
        {
            get { return index; }
        }

        /// <summary>
        /// Gets if valid.
        /// </summary>
        public bool IsValid
        {
            get { return valid; }
        }

        /// <summary>
        /// Gets web url.
        /// </summary>
        public string URL
        {
            get { return url; }
        }

        /// <summary>
        /// Gets virtual name.
        /// </summary>
        public string VirtualName
        {
            get { return virtualName; }
        }

        /// <summary>
        /// Overrides ToString method.
        /// </summary>
        /// <returns>Display informatin.</returns>
        public override string ToString()
        {
            if (DefaultDatabase)
            {
                return string.Format(strings.DefaultDatabaseInfoDisplayString, Host, Database);
            }
            else
            {
                return string.Format(strings.DatabaseInfoDisplayString, Host, Database);
            }
        }

        /// <summary>
        /// Overrides Equals method.
        /// </summary>
        /// <param name="obj">Web database item object.</param>
        /// <returns>true of false.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            WebABDatabaseItem item = obj as WebABDatabaseItem;
            if (item == null)
                return base.Equals(obj);
            return item.index == this.index;
        }

        /// <summary>
        /// Overrides GetHashCode method.
        /// </summary>
        /// <returns>Hash number.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
