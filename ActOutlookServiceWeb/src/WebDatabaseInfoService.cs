using System;
using System.Collections.Generic;

using Act.Outlook.Service.Interfaces;

namespace Act.Outlook.Service.Web
{
    /// <summary>
    /// Web database information class for OutlookHistory 3.0.1
    /// Used to get database infomation from configuration service for actihis.dll 
    /// </summary>
    public class WebDatabaseInfoService : IDatabaseInfoService, IDisposable
    {
        // to serve as headers for display
        private const string USERNAME = "username";
        private const string HOST = "host";
        private const string DATABASE = "database";
        private const string PASSWORD = "password";
        private const string URL = "Url";
        private const string VIRTUAL = "virtualName";
        private const string DEFAULTDATABASE = "defaultdatabase";

        private IServiceProvider serviceProvider;

        public WebDatabaseInfoService(IServiceProvider services)
        {
            this.serviceProvider = services; 
        }

        #region IDatabaseInfoService Members

        /// <summary>
        /// Returns list of database info names
        /// </summary>
        public IList<string> DatabaseInfoNames
        {
            get
            {
                return new List<string>() { HOST, DATABASE, USERNAME, PASSWORD, URL, VIRTUAL, DEFAULTDATABASE };
            }
        }

        /// <summary>
        /// Creates IDatabaseInfo object from list of name / value pairs (empty data not supported by spec, return exception)
        /// </summary>
        public IDatabaseInfo CreateIDatabaseInfo(IDictionary<string, string> databaseInfoNameValuePairs)
        {
            if (!databaseInfoNameValuePairs.ContainsKey(URL) || !databaseInfoNameValuePairs.ContainsKey(VIRTUAL))
            {
                //We need to get the configured or default address for default url/folder names to use.  This 
                //only works if the calling Plug-in implements the IConfigurationService interface.
                IConfigurationService config = (IConfigurationService)serviceProvider.GetService(typeof(IConfigurationService));
                if (!databaseInfoNameValuePairs.ContainsKey(URL))
                {
                    databaseInfoNameValuePairs.Add(URL, ((WebDatabaseInfo)config.Database).Url);
                }
                if (!databaseInfoNameValuePairs.ContainsKey(VIRTUAL))
                {
                    databaseInfoNameValuePairs.Add(VIRTUAL, ((WebDatabaseInfo)config.Database).VirtualFolderName);
                }
            }
            bool defaultDatabase = false;
            if (databaseInfoNameValuePairs.ContainsKey(DEFAULTDATABASE))
            {
                if (!bool.TryParse(databaseInfoNameValuePairs[DEFAULTDATABASE], out defaultDatabase))
                    defaultDatabase = false;
            }
            return new WebDatabaseInfo(
                databaseInfoNameValuePairs[HOST],
                databaseInfoNameValuePairs[DATABASE],
                databaseInfoNameValuePairs[USERNAME],
                databaseInfoNameValuePairs[PASSWORD],
                defaultDatabase,
                databaseInfoNameValuePairs[URL],
                databaseInfoNameValuePairs[VIRTUAL]
                );
        }

        /// <summary>
        /// Gets the name value pairs for current database info.  A new dictionary is returned so that this method
        /// does not have an effect on the configured database, should there be a need to update it.
        /// </summary>
        public IDictionary<string, string> CurrentDatabaseInformation
        {
            get 
            {
                IConfigurationService config = (IConfigurationService)serviceProvider.GetService(typeof(IConfigurationService));
                return new Dictionary<string, string>()
                {
                    { HOST, config.Database.Host },
                    { DATABASE, config.Database.Database },
                    { USERNAME, config.Database.UserName },
                    { PASSWORD, config.Database.Password },
                    { URL, ((WebDatabaseInfo)config.Database).Url },
                    { VIRTUAL, ((WebDatabaseInfo)config.Database).VirtualFolderName },
                    { DEFAULTDATABASE, config.Database.DefaultDatabase.ToString() }
                    };
            }
        }

        #endregion

        /// <summary>
        /// Create IDatabaseInfo object
        /// </summary>
        /// <param name="host">host</param>
        /// <param name="databaseName">database name</param>
        /// <param name="user">user name</param>
        /// <param name="password">password</param>
        /// <param name="defaultDatabase">is default database</param>
        /// <param name="url">web service url</param>
        /// <param name="virtualName">virtual folder name</param>
        /// <returns></returns>
        public IDatabaseInfo CreateIDatabaseInfo(string host, string databaseName, string user, string password,
            bool defaultDatabase, string url, string virtualName)
        {
            return new WebDatabaseInfo(host,databaseName,user, password, defaultDatabase,url,virtualName);
        }

        #region IDisposable Members

        public void Dispose()
        {
            this.serviceProvider = null;
        }

        #endregion
    }
}
