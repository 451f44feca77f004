using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ActOutlookAddIn
{
    /// <summary>
    /// Which databases the add-in uses, which is primary, the credentials and the data file of
    /// each: &lt;Databases&gt;&lt;Database Name Primary User Password DataFile/&gt;&lt;/Databases&gt; in
    /// ActOutlookAddIn.databases.xml under the user's local application data (Act folder).
    /// </summary>
    public class ActDatabaseConfiguration
    {
        public static string FileName => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Act", "ActOutlookAddIn.databases.xml");

        public class DatabaseEntry
        {
            public string Name { get; set; }
            public bool IsPrimary { get; set; }
            public string User { get; set; }
            public string Password { get; set; }
            public string DataFile { get; set; }
        }

        public List<DatabaseEntry> Databases { get; } = new List<DatabaseEntry>();

        /// <summary>True when a database is configured and its data file is there.</summary>
        public bool IsInitialized() => Databases.Count > 0 && Databases.All(d => File.Exists(d.DataFile));

        public static ActDatabaseConfiguration Load()
        {
            var configuration = new ActDatabaseConfiguration();
            if (!File.Exists(FileName))
                return configuration;
            var folder = Path.GetDirectoryName(FileName);
            foreach (var database in XDocument.Load(FileName).Root.Elements("Database"))
                configuration.Databases.Add(new DatabaseEntry
                {
                    Name = (string)database.Attribute("Name"),
                    IsPrimary = (bool?)database.Attribute("Primary") ?? false,
                    User = (string)database.Attribute("User"),
                    Password = (string)database.Attribute("Password"),
                    DataFile = Path.Combine(folder, (string)database.Attribute("DataFile")),
                });
            return configuration;
        }
    }
}
