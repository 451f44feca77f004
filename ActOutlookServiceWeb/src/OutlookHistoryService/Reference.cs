// Web reference proxy of the history web service (DRADEVANOutlookSrvc/DRADEVANHistoryService.asmx),
// as a generated web reference would be.
namespace Act.Outlook.Service.Web.OutlookHistoryService
{
    using System;
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    [WebServiceBinding(Name = "DRADEVANHistoryServiceSoap", Namespace = DRADEVANHistoryService.Namespace)]
    [DesignerCategory("code")]
    public class DRADEVANHistoryService : SoapHttpClientProtocol
    {
        public const string Namespace = "urn:DRADEVANOutlookSrvc";

        /// <summary>Tests the logon that the encrypted database information names.</summary>
        [SoapDocumentMethod(Namespace + "/TestLogOn", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public bool TestLogOn(ref string error, string dbInfo)
        {
            object[] results = this.Invoke("TestLogOn", new object[] { error, dbInfo });
            error = (string)results[1];
            return (bool)results[0];
        }

        /// <summary>Creates a contact; a duplicate comes back in request.DupeContacts with an empty id.</summary>
        [SoapDocumentMethod(Namespace + "/CreateContact", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public Guid CreateContact(ref CreateContactRequest request, string dbInfo)
        {
            object[] results = this.Invoke("CreateContact", new object[] { request, dbInfo });
            request = (CreateContactRequest)results[1];
            return (Guid)results[0];
        }

        /// <summary>All contacts of the address book that have an e-mail address.</summary>
        [SoapDocumentMethod(Namespace + "/GetAddressBookContacts", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public OutlookContact[] GetAddressBookContacts(string dbInfo)
        {
            return (OutlookContact[])this.Invoke("GetAddressBookContacts", new object[] { dbInfo })[0];
        }

        /// <summary>The contacts whose name, company or e-mail address contains the text.</summary>
        [SoapDocumentMethod(Namespace + "/QueryContaining", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public OutlookContact[] QueryContaining(string dbInfo, string target)
        {
            return (OutlookContact[])this.Invoke("QueryContaining", new object[] { dbInfo, target })[0];
        }
    }

    [XmlType(Namespace = DRADEVANHistoryService.Namespace)]
    public class OutlookContact
    {
        public Guid ID;
        public string Name;
        public string FirstName;
        public string LastName;
        public string Company;
        public string EmailAddress;
        public string[] EmailAddressList;

        public override string ToString()
        {
            return Name;
        }
    }

    [XmlType(Namespace = DRADEVANHistoryService.Namespace)]
    public class CreateContactRequest
    {
        public string FullName;
        public string bEmail;
        public OutlookContact[] DupeContacts;
    }
}
