using Act.WebAPI;

namespace ActOutlookAddIn
{
    partial class ActRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        private System.ComponentModel.IContainer components = null;
        private ILogSupport _log;

        private string TypeName => nameof(ActRibbon);

        internal Microsoft.Office.Tools.Ribbon.RibbonTab ActTab;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup Contacts;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton CreateContact;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton AttachToContacts;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton QuickAttachToContacts;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnAddressBook;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup Activities;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton CreateActivity;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton ScheduleActivity;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup Preferences;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton ChangePreferences;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton SynchronizeNow;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup grpDatabaseSettings;
        internal Microsoft.Office.Tools.Ribbon.RibbonLabel lblSelectDatabase;
        internal Microsoft.Office.Tools.Ribbon.RibbonDropDown cboDatabases;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnInformation;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup grpInfo;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton btnLearnMore;

        private void InitializeComponent()
        {
            this.ActTab = this.Factory.CreateRibbonTab();
            this.Contacts = this.Factory.CreateRibbonGroup();
            this.CreateContact = this.Factory.CreateRibbonButton();
            this.AttachToContacts = this.Factory.CreateRibbonButton();
            this.QuickAttachToContacts = this.Factory.CreateRibbonButton();
            this.btnAddressBook = this.Factory.CreateRibbonButton();
            this.Activities = this.Factory.CreateRibbonGroup();
            this.CreateActivity = this.Factory.CreateRibbonButton();
            this.ScheduleActivity = this.Factory.CreateRibbonButton();
            this.Preferences = this.Factory.CreateRibbonGroup();
            this.ChangePreferences = this.Factory.CreateRibbonButton();
            this.SynchronizeNow = this.Factory.CreateRibbonButton();
            this.grpDatabaseSettings = this.Factory.CreateRibbonGroup();
            this.lblSelectDatabase = this.Factory.CreateRibbonLabel();
            this.cboDatabases = this.Factory.CreateRibbonDropDown();
            this.btnInformation = this.Factory.CreateRibbonButton();
            this.grpInfo = this.Factory.CreateRibbonGroup();
            this.btnLearnMore = this.Factory.CreateRibbonButton();
            // 
            // ActTab
            // 
            this.ActTab.Name = "ActTab";
            this.ActTab.Groups.Add(this.Contacts);
            this.ActTab.Groups.Add(this.Activities);
            this.ActTab.Groups.Add(this.Preferences);
            this.ActTab.Groups.Add(this.grpDatabaseSettings);
            this.ActTab.Groups.Add(this.grpInfo);
            // 
            // Contacts
            // 
            this.Contacts.Name = "Contacts";
            this.Contacts.Items.Add(this.CreateContact);
            this.Contacts.Items.Add(this.AttachToContacts);
            this.Contacts.Items.Add(this.QuickAttachToContacts);
            this.Contacts.Items.Add(this.btnAddressBook);
            this.CreateContact.Name = "CreateContact";
            this.CreateContact.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.CreateContact_Click);
            this.AttachToContacts.Name = "AttachToContacts";
            this.AttachToContacts.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.AttachToContacts_Click);
            this.QuickAttachToContacts.Name = "QuickAttachToContacts";
            this.QuickAttachToContacts.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.QuickAttachToContacts_Click);
            this.btnAddressBook.Name = "btnAddressBook";
            this.btnAddressBook.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnAddressBook_Click);
            // 
            // Activities
            // 
            this.Activities.Name = "Activities";
            this.Activities.Items.Add(this.CreateActivity);
            this.Activities.Items.Add(this.ScheduleActivity);
            this.CreateActivity.Name = "CreateActivity";
            this.CreateActivity.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.CreateActivity_Click);
            this.ScheduleActivity.Name = "ScheduleActivity";
            this.ScheduleActivity.Visible = false;
            this.ScheduleActivity.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ScheduleActivity_Click);
            // 
            // Preferences
            // 
            this.Preferences.Name = "Preferences";
            this.Preferences.Items.Add(this.ChangePreferences);
            this.Preferences.Items.Add(this.SynchronizeNow);
            this.ChangePreferences.Name = "ChangePreferences";
            this.ChangePreferences.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ChangePreferences_Click);
            this.SynchronizeNow.Name = "SynchronizeNow";
            this.SynchronizeNow.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.SynchronizeNow_Click);
            // 
            // grpDatabaseSettings
            // 
            this.grpDatabaseSettings.Name = "grpDatabaseSettings";
            this.grpDatabaseSettings.Items.Add(this.lblSelectDatabase);
            this.grpDatabaseSettings.Items.Add(this.cboDatabases);
            this.grpDatabaseSettings.Items.Add(this.btnInformation);
            this.lblSelectDatabase.Name = "lblSelectDatabase";
            this.cboDatabases.Name = "cboDatabases";
            this.cboDatabases.SelectionChanged += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.cboDatabases_SelectionChanged);
            this.btnInformation.Name = "btnInformation";
            this.btnInformation.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnInformation_Click);
            // 
            // grpInfo
            // 
            this.grpInfo.Name = "grpInfo";
            this.grpInfo.Items.Add(this.btnLearnMore);
            this.btnLearnMore.Name = "btnLearnMore";
            this.btnLearnMore.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.btnLearnMore_Click);
            // 
            // ActRibbon
            // 
            this.Name = "ActRibbon";
            this.RibbonType = "Microsoft.Outlook.Explorer";
            this.Tabs.Add(this.ActTab);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.ActRibbon_Load);
        }
    }

    partial class ThisRibbonCollection
    {
        internal ActRibbon ActRibbon
        {
            get { return this.GetRibbon<ActRibbon>(); }
        }
    }
}
