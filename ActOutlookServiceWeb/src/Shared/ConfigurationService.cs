/*
 * Provides typed, registry-backed settings for the configuration services. Each property reads
 * through Get and writes through Set, and both open the key that the subclass's RegistryKey names
 * under rootKey for that single call. Values are stored as strings and converted back on read;
 * when a value is absent or unreadable, the read falls back to the property's default. Subclasses
 * supply the key and the Database property and raise DefaultDatabaseChanged through
 * OnDefaultDatabaseChanged. Static helpers open or create keys and pass log entries to the shared
 * logging service.
 */
using System;
using Microsoft.Win32;

using Act.Outlook.Service.Interfaces;

namespace Act.Outlook.Service.Shared
{
    /// <summary>
    /// Base of the configuration services: every setting is a value under RegistryKey in the
    /// current user's registry, with a default while the value is absent.
    /// </summary>
    public abstract class ConfigurationService : IConfigurationService
    {
        protected IServiceProvider serviceProvider;
        /// <summary>
        /// Root for every read and write; the field is protected, so a subclass may point it
        /// elsewhere before use.
        /// </summary>
        protected RegistryKey rootKey = Registry.CurrentUser;

        public event EventHandler DefaultDatabaseChanged;

        protected ConfigurationService(IServiceProvider services)
        {
            serviceProvider = services;
        }

        /// <summary>The key, under the root key, that holds the settings.</summary>
        protected abstract string RegistryKey { get; }

        public abstract IDatabaseInfo Database { get; set; }

        protected void OnDefaultDatabaseChanged()
        {
            // Without subscribers the event field is null, so this test avoids a
            // NullReferenceException.
            if (DefaultDatabaseChanged != null)
                DefaultDatabaseChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Opens the key read-only if it exists, and otherwise creates it.
        /// </summary>
        public static RegistryKey OpenCreateKey(RegistryKey root, string key)
        {
            return OpenCreateKey(root, key, false);
        }

        public static RegistryKey OpenCreateKey(RegistryKey root, string key, bool writable)
        {
            // CreateSubKey returns a writable key, so a newly created key is writable even when
            // writable is false.
            return root.OpenSubKey(key, writable) ?? root.CreateSubKey(key);
        }

        /// <summary>Hands the entry to the process's logging service.</summary>
        public static void LogMessage(LogInfo logInfo)
        {
            // Resolves the logging service through the shared provider on each call; when none is
            // registered, the entry is dropped without an error.
            ILoggingService logging = Services.GetServiceProvider().GetService(typeof(ILoggingService)) as ILoggingService;
            if (logging != null)
                logging.LogMessage(logInfo);
        }

        private T Get<T>(string name, T defaultValue)
        {
            // Even a read creates the settings key when it is missing, because OpenCreateKey falls
            // back to CreateSubKey.
            using (RegistryKey key = OpenCreateKey(rootKey, RegistryKey))
            {
                object value = key == null ? null : key.GetValue(name);
                if (value == null)
                    return defaultValue;
                try
                {
                    // Enums go through Enum.Parse because Set stored their name, and
                    // Convert.ChangeType does not convert a string to an enum. Example: "60000"
                    // becomes 60000.0 for QueueRetryInterval, and "True" becomes true.
                    return typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), value.ToString()) : (T)Convert.ChangeType(value, typeof(T));
                }
                catch (Exception)
                {
                    // Any value that fails to parse or convert, such as "abc" for an int setting,
                    // gives the default instead of throwing.
                    return defaultValue;
                }
            }
        }

        private void Set(string name, object value)
        {
            // The key is opened writable so that SetValue can succeed on an existing key.
            using (RegistryKey key = OpenCreateKey(rootKey, RegistryKey, true))
            {
                // A write that cannot get the key fails with a localized message naming the root
                // and the key; Get, by contrast, falls back to the default.
                if (key == null)
                    throw new ConfigurationServiceException(string.Format(Localization.GetText("NullRegistryKeyExceptionMessage"), rootKey, RegistryKey));
                // Every value, numbers and enums included, is written as its ToString text in a
                // string registry value, and Get relies on that form.
                key.SetValue(name, value.ToString());
            }
        }

        /// <summary>
        /// Each property pairs a value name with its default. Reading an absent value returns that
        /// default without writing it, and the getter and setter must use the same value name.
        /// </summary>
        public double QueueRetryInterval { get { return Get("QueueRetryInterval", 60000d); } set { Set("QueueRetryInterval", value); } }
        public double QueueStartDelayInterval { get { return Get("QueueStartDelayInterval", 30000d); } set { Set("QueueStartDelayInterval", value); } }
        public int SuccessLogFileDeleteInterval { get { return Get("SuccessLogFileDeleteInterval", 30); } set { Set("SuccessLogFileDeleteInterval", value); } }
        public int ErrorLogFileDeleteInterval { get { return Get("ErrorLogFileDeleteInterval", 30); } set { Set("ErrorLogFileDeleteInterval", value); } }
        public bool NotifyNewMessages { get { return Get("NotifyNewMessages", true); } set { Set("NotifyNewMessages", value); } }
        public int SuccessLogPurgeFrequency { get { return Get("SuccessLogPurgeFrequency", 7); } set { Set("SuccessLogPurgeFrequency", value); } }
        public int ErrorLogPurgeFrequency { get { return Get("ErrorLogPurgeFrequency", 7); } set { Set("ErrorLogPurgeFrequency", value); } }
        /// <summary>
        /// Enum settings default to the enum's zero value, default(T), when the value is absent or
        /// cannot be parsed.
        /// </summary>
        public RecordHistoryOption DefaultSendRecordHistoryOption { get { return Get("DefaultSendRecordHistoryOption", default(RecordHistoryOption)); } set { Set("DefaultSendRecordHistoryOption", value); } }
        public RecordHistoryOption DefaultReceiveRecordHistoryOption { get { return Get("DefaultReceiveRecordHistoryOption", default(RecordHistoryOption)); } set { Set("DefaultReceiveRecordHistoryOption", value); } }
        public RecordHistoryOption DefaultAttachRecordHistoryOption { get { return Get("DefaultAttachRecordHistoryOption", default(RecordHistoryOption)); } set { Set("DefaultAttachRecordHistoryOption", value); } }
        public HistoryFormatOptions FormatSendOption { get { return Get("FormatSendOption", default(HistoryFormatOptions)); } set { Set("FormatSendOption", value); } }
        public HistoryFormatOptions FormatReceiveOption { get { return Get("FormatReceiveOption", default(HistoryFormatOptions)); } set { Set("FormatReceiveOption", value); } }
        public HistoryFormatOptions FormatAttachOption { get { return Get("FormatAttachOption", default(HistoryFormatOptions)); } set { Set("FormatAttachOption", value); } }
        public bool HistorySendPrivateOption { get { return Get("HistorySendPrivateOption", false); } set { Set("HistorySendPrivateOption", value); } }
        public bool HistoryReceivePrivateOption { get { return Get("HistoryReceivePrivateOption", false); } set { Set("HistoryReceivePrivateOption", value); } }
        public bool HistoryAttachPrivateOption { get { return Get("HistoryAttachPrivateOption", false); } set { Set("HistoryAttachPrivateOption", value); } }
        public bool HistoryNotifyOfUnmatchedContacts { get { return Get("HistoryNotifyOfUnmatchedContacts", true); } set { Set("HistoryNotifyOfUnmatchedContacts", value); } }
        public bool AutoConfigDBOnUserNameChange { get { return Get("AutoConfigDBOnUserNameChange", false); } set { Set("AutoConfigDBOnUserNameChange", value); } }
        public int WriteToEventLogEveryXErrors { get { return Get("WriteToEventLogEveryXErrors", 10); } set { Set("WriteToEventLogEveryXErrors", value); } }
        public bool WriteToEventLogOnRecordError { get { return Get("WriteToEventLogOnRecordError", true); } set { Set("WriteToEventLogOnRecordError", value); } }
        public bool ExcludeMyRecordOption_QuickAttach { get { return Get("ExcludeMyRecordOption_QuickAttach", false); } set { Set("ExcludeMyRecordOption_QuickAttach", value); } }
        public bool ExcludeMyRecordOption_AutoAttach { get { return Get("ExcludeMyRecordOption_AutoAttach", false); } set { Set("ExcludeMyRecordOption_AutoAttach", value); } }
        public bool HistoryCreateContactsOption { get { return Get("HistoryCreateContactsOption", false); } set { Set("HistoryCreateContactsOption", value); } }
        public QuickAttachContactType QuickAttachContactType { get { return Get("QuickAttachContactType", default(QuickAttachContactType)); } set { Set("QuickAttachContactType", value); } }
        public int BumpItemsFromQueueMaxDays { get { return Get("BumpItemsFromQueueMaxDays", 30); } set { Set("BumpItemsFromQueueMaxDays", value); } }
        public int NewMessagesTimeInterval { get { return Get("NewMessagesTimeInterval", 5); } set { Set("NewMessagesTimeInterval", value); } }
        public int ErrorMessagesTimeInterval { get { return Get("ErrorMessagesTimeInterval", 5); } set { Set("ErrorMessagesTimeInterval", value); } }
        public OutlookInvitationAlarmsOptions OutlookInvitationAlarmsOption { get { return Get("OutlookInvitationAlarmsOption", default(OutlookInvitationAlarmsOptions)); } set { Set("OutlookInvitationAlarmsOption", value); } }
        public OutlookInvitationCreateActivityOptions OutlookInvitationCreateActivityOption { get { return Get("OutlookInvitationCreateActivityOption", default(OutlookInvitationCreateActivityOptions)); } set { Set("OutlookInvitationCreateActivityOption", value); } }
        public bool IsOutlookInvitationCreateContacts { get { return Get("IsOutlookInvitationCreateContacts", false); } set { Set("IsOutlookInvitationCreateContacts", value); } }

        /// <summary>
        /// Holds no resources; the method is virtual so subclasses can add their own cleanup.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
