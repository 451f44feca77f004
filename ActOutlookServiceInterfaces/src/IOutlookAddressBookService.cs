/*
 * Lists address books as IDatabaseInfo and exposes the first one directly.
 */
using System;
using System.Collections.Generic;

namespace Act.Outlook.Service.Interfaces
{
	public interface IOutlookAddressBookService : IDisposable
	{
		List<IDatabaseInfo> AddressBooks { get; }
		IDatabaseInfo FirstAddressBook { get; }
	}
}
