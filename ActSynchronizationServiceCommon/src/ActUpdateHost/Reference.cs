// Web reference proxy of the update service, as a generated web reference would be.
namespace Act.Synchronization.Service.Common.ActUpdateHost
{
	using System.ComponentModel;
	using System.Web.Services;
	using System.Web.Services.Protocols;

	[WebServiceBinding(Name = "UpdateServiceSoap", Namespace = "urn:ActUpdateHost")]
	[DesignerCategory("code")]
	public class UpdateService : SoapHttpClientProtocol
	{
		/// <summary>
		/// The request sends only the four input parameters; the SOAP response carries the return
		/// value and the seven out values.
		/// </summary>
		[SoapDocumentMethod("urn:ActUpdateHost/CheckForNewUpdate", RequestNamespace = "urn:ActUpdateHost", ResponseNamespace = "urn:ActUpdateHost")]
		public bool CheckForNewUpdate(string productID, string currentVersion, string culture, bool bRedirect, out string updateUrl,
			out string updateMessage, out string updateVersion, out string marketingUrl, out bool throttled, out bool bHotfixMessage, out string serverBalloonMessage)
		{
			// Invoke returns the return value at index 0, then the out parameters at 1 to 7 in
			// their declared order, so each cast must match its position.
			object[] results = this.Invoke("CheckForNewUpdate", new object[] { productID, currentVersion, culture, bRedirect });
			updateUrl = (string)results[1];
			updateMessage = (string)results[2];
			updateVersion = (string)results[3];
			marketingUrl = (string)results[4];
			throttled = (bool)results[5];
			bHotfixMessage = (bool)results[6];
			serverBalloonMessage = (string)results[7];
			return (bool)results[0];
		}
	}
}
