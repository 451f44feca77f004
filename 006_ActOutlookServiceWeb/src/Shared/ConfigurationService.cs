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
            DefaultDatabaseChanged?.Invoke(this, EventArgs.Empty);
        }

        public static RegistryKey OpenCreateKey(RegistryKey root, string key)
        {
            return OpenCreateKey(root, key, false);
        }

        public static RegistryKey OpenCreateKey(RegistryKey root, string key, bool writable)
        {
            return root.OpenSubKey(key, writable) ?? root.CreateSubKey(key);
        }

        /// <summary>Hands the entry to the process's logging service.</summary>
        public static void LogMessage(LogInfo logInfo)
        {
            ILoggingService logging = Services.GetServiceProvider().GetService(typeof(ILoggingService)) as ILoggingService;
            logging?.LogMessage(logInfo);
        }

        private T Get<T>(string name, T defaultValue)
        {
            using (RegistryKey key = OpenCreateKey(rootKey, RegistryKey))
            {
                object value = key?.GetValue(name);
                if (value == null)
                    return defaultValue;
                try
                {
                    return typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), value.ToString()) : (T)Convert.ChangeType(value, typeof(T));
                }
                catch (Exception)
                {
                    return defaultValue;
                }
            }
        }

        private void Set(string name, object value)
        {
            using (RegistryKey key = OpenCreateKey(rootKey, RegistryKey, true))
            {
                if (key == null)
                    throw new ConfigurationServiceException(string.Format(Localization.GetText("NullRegistryKeyExceptionMessage"), rootKey, RegistryKey));
                key.SetValue(name, value.ToString());
            }
        }

        public double QueueRetryInterval { get => Get(nameof(QueueRetryInterval), 60000d); set => Set(nameof(QueueRetryInterval), value); }
        public double QueueStartDelayInterval { get => Get(nameof(QueueStartDelayInterval), 30000d); set => Set(nameof(QueueStartDelayInterval), value); }
        public int SuccessLogFileDeleteInterval { get => Get(nameof(SuccessLogFileDeleteInterval), 30); set => Set(nameof(SuccessLogFileDeleteInterval), value); }
        public int ErrorLogFileDeleteInterval { get => Get(nameof(ErrorLogFileDeleteInterval), 30); set => Set(nameof(ErrorLogFileDeleteInterval), value); }
        public bool NotifyNewMessages { get => Get(nameof(NotifyNewMessages), true); set => Set(nameof(NotifyNewMessages), value); }
        public int SuccessLogPurgeFrequency { get => Get(nameof(SuccessLogPurgeFrequency), 7); set => Set(nameof(SuccessLogPurgeFrequency), value); }
        public int ErrorLogPurgeFrequency { get => Get(nameof(ErrorLogPurgeFrequency), 7); set => Set(nameof(ErrorLogPurgeFrequency), value); }
        public RecordHistoryOption DefaultSendRecordHistoryOption { get => Get(nameof(DefaultSendRecordHistoryOption), default(RecordHistoryOption)); set => Set(nameof(DefaultSendRecordHistoryOption), value); }
        public RecordHistoryOption DefaultReceiveRecordHistoryOption { get => Get(nameof(DefaultReceiveRecordHistoryOption), default(RecordHistoryOption)); set => Set(nameof(DefaultReceiveRecordHistoryOption), value); }
        public RecordHistoryOption DefaultAttachRecordHistoryOption { get => Get(nameof(DefaultAttachRecordHistoryOption), default(RecordHistoryOption)); set => Set(nameof(DefaultAttachRecordHistoryOption), value); }
        public HistoryFormatOptions FormatSendOption { get => Get(nameof(FormatSendOption), default(HistoryFormatOptions)); set => Set(nameof(FormatSendOption), value); }
        public HistoryFormatOptions FormatReceiveOption { get => Get(nameof(FormatReceiveOption), default(HistoryFormatOptions)); set => Set(nameof(FormatReceiveOption), value); }
        public HistoryFormatOptions FormatAttachOption { get => Get(nameof(FormatAttachOption), default(HistoryFormatOptions)); set => Set(nameof(FormatAttachOption), value); }
        public bool HistorySendPrivateOption { get => Get(nameof(HistorySendPrivateOption), false); set => Set(nameof(HistorySendPrivateOption), value); }
        public bool HistoryReceivePrivateOption { get => Get(nameof(HistoryReceivePrivateOption), false); set => Set(nameof(HistoryReceivePrivateOption), value); }
        public bool HistoryAttachPrivateOption { get => Get(nameof(HistoryAttachPrivateOption), false); set => Set(nameof(HistoryAttachPrivateOption), value); }
        public bool HistoryNotifyOfUnmatchedContacts { get => Get(nameof(HistoryNotifyOfUnmatchedContacts), true); set => Set(nameof(HistoryNotifyOfUnmatchedContacts), value); }
        public bool AutoConfigDBOnUserNameChange { get => Get(nameof(AutoConfigDBOnUserNameChange), false); set => Set(nameof(AutoConfigDBOnUserNameChange), value); }
        public int WriteToEventLogEveryXErrors { get => Get(nameof(WriteToEventLogEveryXErrors), 10); set => Set(nameof(WriteToEventLogEveryXErrors), value); }
        public bool WriteToEventLogOnRecordError { get => Get(nameof(WriteToEventLogOnRecordError), true); set => Set(nameof(WriteToEventLogOnRecordError), value); }
        public bool ExcludeMyRecordOption_QuickAttach { get => Get(nameof(ExcludeMyRecordOption_QuickAttach), false); set => Set(nameof(ExcludeMyRecordOption_QuickAttach), value); }
        public bool ExcludeMyRecordOption_AutoAttach { get => Get(nameof(ExcludeMyRecordOption_AutoAttach), false); set => Set(nameof(ExcludeMyRecordOption_AutoAttach), value); }
        public bool HistoryCreateContactsOption { get => Get(nameof(HistoryCreateContactsOption), false); set => Set(nameof(HistoryCreateContactsOption), value); }
        public QuickAttachContactType QuickAttachContactType { get => Get(nameof(QuickAttachContactType), default(QuickAttachContactType)); set => Set(nameof(QuickAttachContactType), value); }
        public int BumpItemsFromQueueMaxDays { get => Get(nameof(BumpItemsFromQueueMaxDays), 30); set => Set(nameof(BumpItemsFromQueueMaxDays), value); }
        public int NewMessagesTimeInterval { get => Get(nameof(NewMessagesTimeInterval), 5); set => Set(nameof(NewMessagesTimeInterval), value); }
        public int ErrorMessagesTimeInterval { get => Get(nameof(ErrorMessagesTimeInterval), 5); set => Set(nameof(ErrorMessagesTimeInterval), value); }
        public OutlookInvitationAlarmsOptions OutlookInvitationAlarmsOption { get => Get(nameof(OutlookInvitationAlarmsOption), default(OutlookInvitationAlarmsOptions)); set => Set(nameof(OutlookInvitationAlarmsOption), value); }
        public OutlookInvitationCreateActivityOptions OutlookInvitationCreateActivityOption { get => Get(nameof(OutlookInvitationCreateActivityOption), default(OutlookInvitationCreateActivityOptions)); set => Set(nameof(OutlookInvitationCreateActivityOption), value); }
        public bool IsOutlookInvitationCreateContacts { get => Get(nameof(IsOutlookInvitationCreateContacts), false); set => Set(nameof(IsOutlookInvitationCreateContacts), value); }

        public virtual void Dispose()
        {
        }
    }
}
