// Replacement for the maker's Act.WebAPI library: only the members that the add-in calls.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace Act.WebAPI
{
    /// <summary>The add-in's log, as the services call it.</summary>
    public interface ILogSupport
    {
        void LogError(Exception exception, string method = "");
        void LogDebug(string message);
        void BeginMethod(string typeName, string methodName = "");
        void EndMethod(string typeName, string methodName = "");
    }

    /// <summary>Writes debug lines to ActOutlookAddIn.log in the user's application data.</summary>
    public class Logger
    {
        public static string LogFile { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Act", "ActOutlookAddIn.log");

        public void WriteDebug(string source, string message)
        {
            lock (typeof(Logger))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                File.AppendAllText(LogFile, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{source}] {message}{Environment.NewLine}");
            }
        }
    }

    public static class Utilities
    {
        /// <summary>A value under HKLM\SOFTWARE\<paramref name="key"/>, or null.</summary>
        public static string HKLMSOFTWARE_KeyValue(string key, string value) => Read(RegistryView.Registry32, key, value);

        /// <summary>The same in the 64-bit view of the registry.</summary>
        public static string HKLMSOFTWARE_KeyValue64(string key, string value) => Read(RegistryView.Registry64, key, value);

        private static string Read(RegistryView view, string key, string value)
        {
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            using (RegistryKey sub = hklm.OpenSubKey(@"SOFTWARE\" + key))
                return sub?.GetValue(value) as string;
        }
    }
}

namespace Act.WebAPI.Exceptions
{
    /// <summary>An error answer of the database's web API.</summary>
    public class WebApiException : Exception
    {
        public WebApiException(int statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }
}

namespace Act.WebAPI.Contracts
{
    public class Contact
    {
        public string Id { get; set; }
        public string FullName { get; set; }
        public string EmailAddress { get; set; }
        public bool? IsUser { get; set; }
        /// <summary>Every e-mail field of the contact by field name.</summary>
        public Dictionary<string, string> EmailFields { get; set; } = new Dictionary<string, string>();
    }

    public class EmbeddedContact
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
    }

    public class EmbeddedActivityContact
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
    }

    public class ActivityType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class ActivityOccurrence
    {
        public string Id { get; set; }
        public int? ActivityTypeId { get; set; }
        public string ActivityTypeName { get; set; }
        public List<EmbeddedActivityContact> Contacts { get; set; } = new List<EmbeddedActivityContact>();
        public string Subject { get; set; }
        public string Details { get; set; }
        public string Location { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public bool IsPrivate { get; set; }
        public bool IsTimeless { get; set; }
        public bool IsAlarmed { get; set; }
        public int LeadMinutes { get; set; }
        public string ActivityPriorityName { get; set; }
        public bool IsAlarmCleared { get; set; }
        public bool IsCleared { get; set; }
    }
}

namespace Act.WebAPI.Contracts
{
    public class ContactField
    {
        public string name { get; set; }
    }

    public class Preference
    {
        public string Key { get; set; }
        public object Value { get; set; }
    }

    public class User
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class History
    {
        public string Id { get; set; }
        public string Subject { get; set; }
        public string Details { get; set; }
        public DateTime StartTime { get; set; }
        public bool IsPrivate { get; set; }
        public bool Received { get; set; }
        public List<EmbeddedContact> Contacts { get; set; } = new List<EmbeddedContact>();
        public List<string> Attachments { get; set; } = new List<string>();
    }
}
