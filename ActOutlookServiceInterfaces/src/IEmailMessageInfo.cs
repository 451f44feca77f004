/*
 * Holds a message's addresses, delivery time, subject and body, and keeps the From, To, Cc and Bcc
 * lists as RecipientInfo values.
 */
using System;
using System.Collections.Generic;

namespace Act.Outlook.Service.Interfaces
{
	public interface IEmailMessageInfo
	{

		List<string> MessageAddresses { get; set; }
		DateTime MessageDeliveryTime { get; set; }
		string Subject { get; set; }
		string Body { get; set; }

		/// <summary>
		/// SenderEmail is a plain string list, separate from the From list of RecipientInfo.
		/// </summary>
		List<string> SenderEmail { get; set; }
		List<RecipientInfo> From { get; set; }
		List<RecipientInfo> To { get; set; }
		List<RecipientInfo> Cc { get; set; }
		List<RecipientInfo> Bcc { get; set; }

		/// <summary>
		/// Each Add method takes an address and a display name for one recipient list.
		/// </summary>
		void AddFromAddress(string emailAddress, string displayName);
		void AddToAddress(string emailAddress, string displayName);
		void AddCCAddress(string emailAddress, string displayName);
		void AddBCCAddress(string emailAddress, string displayName);

	}
}
