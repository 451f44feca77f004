// Stand-in for the maker's Act.Framework library: only the members that the project calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;

namespace Act.Framework
{
    public class ActFramework
    {
        public Preferences Preferences { get; } = new Preferences();
    }

    public class Preferences
    {
        public UserPreferences UserPreferences { get; } = new UserPreferences();
    }

    /// <summary>User preferences kept as string values under HKCU\Software\Act\Preferences.</summary>
    public class UserPreferences
    {
        public string GetStringValue(string key, string defaultValue)
        {
            using (RegistryKey preferences = Registry.CurrentUser.OpenSubKey(@"Software\Act\Preferences"))
                return preferences?.GetValue(key) as string ?? defaultValue;
        }
    }
}

namespace Act.Framework.Synchronization.Utils
{
    /// <summary>A synchronized database: its name, the machine that hosts it and its PAD file.</summary>
    public class Database
    {
        public Database(string name, string machine)
        {
            Name = name;
            Machine = machine;
        }

        public string Name { get; }
        public string Machine { get; }
        public string PadFile { get; set; }
    }

    /// <summary>The sync server's configuration: an XML file listing its databases.</summary>
    public class ServerConfig
    {
        public List<Database> Databases { get; } = new List<Database>();

        public void CreateEmptyFile(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            new XDocument(new XElement("ServerConfig", new XElement("Databases"))).Save(path);
        }

        public void LoadFile(string path)
        {
            Databases.Clear();
            foreach (XElement element in XDocument.Load(path).Descendants("Database"))
                Databases.Add(new Database((string)element.Attribute("Name"), (string)element.Attribute("Machine")) { PadFile = (string)element.Attribute("PadFile") });
        }

        public void SaveFile(string path)
        {
            new XDocument(new XElement("ServerConfig", new XElement("Databases",
                Databases.Select(d => new XElement("Database", new XAttribute("Name", d.Name ?? ""), new XAttribute("Machine", d.Machine ?? ""), new XAttribute("PadFile", d.PadFile ?? "")))))).Save(path);
        }

        public bool ContainsDatabase(Database database)
        {
            return Databases.Any(d => string.Equals(d.Name, database.Name, System.StringComparison.OrdinalIgnoreCase) && string.Equals(d.Machine, database.Machine, System.StringComparison.OrdinalIgnoreCase));
        }

        public void AddDatabase(Database database)
        {
            Databases.Add(database);
        }

        public void RemoveDatabase(Database database)
        {
            Databases.RemoveAll(d => d == database || (d.Name == database.Name && d.Machine == database.Machine));
        }
    }

    /// <summary>A PAD file: a small XML file naming a database and its host, e.g.
    /// &lt;PAD&gt;&lt;DatabaseName&gt;Sales&lt;/DatabaseName&gt;&lt;Host&gt;SRV1&lt;/Host&gt;&lt;/PAD&gt;; a web
    /// database's file also names its web address (Url) and virtual folder (VirtualName).</summary>
    public class PADFile
    {
        public string DatabaseName { get; private set; }
        public string Host { get; private set; }
        public string Url { get; private set; }
        public string VirtualName { get; private set; }

        public void OpenPAD(string path)
        {
            XElement root = XDocument.Load(path).Root;
            DatabaseName = (string)root.Element("DatabaseName");
            Host = (string)root.Element("Host");
            Url = (string)root.Element("Url");
            VirtualName = (string)root.Element("VirtualName");
            if (string.IsNullOrEmpty(DatabaseName) || string.IsNullOrEmpty(Host))
                throw new InvalidDataException("Not a valid PAD file: " + path);
        }
    }
}
