namespace ActOutlookAddIn.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("ActOutlookAddIn.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static string ActAddressBook_Title => ResourceManager.GetString("ActAddressBook_Title");
        internal static string ActRibbon_Activities => ResourceManager.GetString("ActRibbon_Activities");
        internal static string ActRibbon_AttachContacts => ResourceManager.GetString("ActRibbon_AttachContacts");
        internal static string ActRibbon_AttachContactsTip => ResourceManager.GetString("ActRibbon_AttachContactsTip");
        internal static string ActRibbon_ChangePreferences => ResourceManager.GetString("ActRibbon_ChangePreferences");
        internal static string ActRibbon_ContactCreated => ResourceManager.GetString("ActRibbon_ContactCreated");
        internal static string ActRibbon_Create => ResourceManager.GetString("ActRibbon_Create");
        internal static string ActRibbon_CreateActivity => ResourceManager.GetString("ActRibbon_CreateActivity");
        internal static string ActRibbon_CreateContact => ResourceManager.GetString("ActRibbon_CreateContact");
        internal static string ActRibbon_CreateContact_Tip => ResourceManager.GetString("ActRibbon_CreateContact_Tip");
        internal static string ActRibbon_FailContact => ResourceManager.GetString("ActRibbon_FailContact");
        internal static string ActRibbon_HistoryCreated => ResourceManager.GetString("ActRibbon_HistoryCreated");
        internal static string ActRibbon_LearnMoreURL => ResourceManager.GetString("ActRibbon_LearnMoreURL");
        internal static string ActRibbon_NoContactsMatched => ResourceManager.GetString("ActRibbon_NoContactsMatched");
        internal static string ActRibbon_NoHistCreated => ResourceManager.GetString("ActRibbon_NoHistCreated");
        internal static string ActRibbon_NoHistoryShort => ResourceManager.GetString("ActRibbon_NoHistoryShort");
        internal static string ActRibbon_Preferences => ResourceManager.GetString("ActRibbon_Preferences");
        internal static string ActRibbon_PrefsSaved => ResourceManager.GetString("ActRibbon_PrefsSaved");
        internal static string ActRibbon_QuickAttach => ResourceManager.GetString("ActRibbon_QuickAttach");
        internal static string ActRibbon_QuickAttachTip => ResourceManager.GetString("ActRibbon_QuickAttachTip");
        internal static string ActRibbon_SenderExcluded => ResourceManager.GetString("ActRibbon_SenderExcluded");
        internal static string ActRibbon_SyncNow => ResourceManager.GetString("ActRibbon_SyncNow");
        internal static string ActRibbon_act => ResourceManager.GetString("ActRibbon_act");
        internal static string ActRibbon_btnLearnMore => ResourceManager.GetString("ActRibbon_btnLearnMore");
        internal static string ActRibbon_grpInfo => ResourceManager.GetString("ActRibbon_grpInfo");
        internal static string ActivityCreated => ResourceManager.GetString("ActivityCreated");
        internal static string AttachContacts_btnCancel => ResourceManager.GetString("AttachContacts_btnCancel");
        internal static string AttachContacts_chkPrivate => ResourceManager.GetString("AttachContacts_chkPrivate");
        internal static string Caption_Title_ActForOutlook => ResourceManager.GetString("Caption_Title_ActForOutlook");
        internal static string CreateActivity_AddAttendeesLabel => ResourceManager.GetString("CreateActivity_AddAttendeesLabel");
        internal static string CreateActivity_addButton => ResourceManager.GetString("CreateActivity_addButton");
        internal static string CreateActivity_alarmLabel => ResourceManager.GetString("CreateActivity_alarmLabel");
        internal static string CreateActivity_allDayCheck => ResourceManager.GetString("CreateActivity_allDayCheck");
        internal static string CreateActivity_attendeesTabLabel => ResourceManager.GetString("CreateActivity_attendeesTabLabel");
        internal static string CreateActivity_creationTitle => ResourceManager.GetString("CreateActivity_creationTitle");
        internal static string CreateActivity_detailsLabel => ResourceManager.GetString("CreateActivity_detailsLabel");
        internal static string CreateActivity_endDateLabel => ResourceManager.GetString("CreateActivity_endDateLabel");
        internal static string CreateActivity_endTimeLabel => ResourceManager.GetString("CreateActivity_endTimeLabel");
        internal static string CreateActivity_locationLabel => ResourceManager.GetString("CreateActivity_locationLabel");
        internal static string CreateActivity_regardingLabel => ResourceManager.GetString("CreateActivity_regardingLabel");
        internal static string CreateActivity_startDateLabel => ResourceManager.GetString("CreateActivity_startDateLabel");
        internal static string CreateActivity_startTimeLabel => ResourceManager.GetString("CreateActivity_startTimeLabel");
        internal static string CreateActivity_typeLabel => ResourceManager.GetString("CreateActivity_typeLabel");
        internal static string CreateHistory => ResourceManager.GetString("CreateHistory");
        internal static string MsgSetupPrefs => ResourceManager.GetString("MsgSetupPrefs");
        internal static string MsgTitle => ResourceManager.GetString("MsgTitle");
        internal static string NoContactsSelectedMsg => ResourceManager.GetString("NoContactsSelectedMsg");
        internal static string Ribbon_ActiveDatabaseSettings_Caption => ResourceManager.GetString("Ribbon_ActiveDatabaseSettings_Caption");
        internal static string Ribbon_Information_Caption => ResourceManager.GetString("Ribbon_Information_Caption");
        internal static string Ribbon_SelectDatabase_Caption => ResourceManager.GetString("Ribbon_SelectDatabase_Caption");
        internal static string Ribbon_SelectDatabase_Tooltip => ResourceManager.GetString("Ribbon_SelectDatabase_Tooltip");
        internal static string SendEmailText => ResourceManager.GetString("SendEmailText");
    }
}
