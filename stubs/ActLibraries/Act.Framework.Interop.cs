// Stand-in for the host's interface assembly (Act.Framework.Interop): the COM interfaces that the
// native address-book provider calls, with exactly the members that the project implements.
using System;

namespace Act.Framework.Interop
{
    public enum ContactSortOrder { Name, Company, Email }
    public enum ContactLookupType { StartsWith, Contains, Equals }
    public enum AttachmentFormat { Text, Vcf }

    public interface IActActivityManager { }
    public interface IActGroupManager { }
    public interface IActCompanyManager { }
    public interface IActHistoryManager { }
    public interface IActPreferenceManager { }
    public interface ISpellChecker { }

    public interface IActFramework
    {
        void LogOn(string xmlPADFile, string userName, string password);
        void LogOff();
        void Cleanup();
        void DisplayHelp(long hWnd, uint mapID);
        bool IsProductTierWorkgroup();
        void PrepareForWarmStart();
        IActActivityManager Activities { get; }
        IActContactManager Contacts { get; }
        IActGroupManager Groups { get; }
        IActCompanyManager Companies { get; }
        IActHistoryManager Histories { get; }
        IActPreferenceManager Preferences { get; }
        ISpellChecker SpellChecker { get; }
        bool WriteOutPrefs { get; set; }
        string CurrentDatabase { get; }
        string CurrentAppDomain { get; }
        string CurrentAppDomainBaseDirectory { get; }
        string CurrentAppDomainConfigurationFile { get; }
        string LastError { get; }
        bool IsLoggedOn { get; }
        ISecurity Security { get; }
    }

    public interface IActContactManager
    {
        void GetAllEmails();
        void QueryContaining(string target);
        void First();
        bool Next();
        bool GoTo(string ID);
        void Parse(string contactName);
        void GetMyRecord();
        void GetAllContacts(ContactSortOrder sortOrder, bool ascending);
        bool LookupLastNames(ContactLookupType lookupType, string target);
        bool LookupFirstNames(ContactLookupType lookupType, string target);
        bool LookupCompanyNames(ContactLookupType lookupType, string target);
        bool LookupEmailAddresses(ContactLookupType lookupType, string target);
        void GetContactsInGroup(string groupID, ContactSortOrder sortOrder, bool ascending);
        void GetContactsInCompany(string companyID, ContactSortOrder sortOrder, bool ascending);
        void GetCurrentLookupContacts(ContactSortOrder sortOrder, bool ascending);
        string GetContactAttachment(string[] contactIDs, AttachmentFormat format, bool includeNotesHistory, bool includeActivities, bool includeSales);
        void CreateNewContact(string fullName, string businessEmail, long hWnd);
        void CreateNewContact(string namePrefix, string firstName, string middleName, string lastName, string nameSuffix);
        void SetLastEmailDate(string[] contactIDs, DateTime sentTime);
        string Name { get; set; }
        string BusinessEmail { get; set; }
        string CompanyName { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string MiddleName { get; set; }
        string NamePrefix { get; set; }
        string NameSuffix { get; set; }
        string ParsedFirstName { get; }
        string ParsedMiddleName { get; }
        string ParsedLastName { get; }
        string ParsedFirstNamePrefix { get; }
        string ParsedLastNamePrefix { get; }
        string ParsedLastNameSuffix { get; }
        int Index { get; }
        string ID { get; }
        int Count { get; }
        bool IsEOF { get; }
        string LastError { get; }
    }

    public interface ISecurity
    {
        string Encrypt(string string2Encrypt);
        string Decrypt(string hexString2Decrypt);
        bool CanCurrentUserExportData();
        bool CanCurrentUserCreateEditContacts();
        bool CanCurrentUserCreateEditGroups();
        bool CanCurrentUserCreateEditCompanies();
        bool CanCurrentUserCreateEditActivities();
        bool IsWordProcessingAllowed();
    }
}
