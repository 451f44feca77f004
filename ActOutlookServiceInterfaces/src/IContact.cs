/*
 * Identifies a contact by its Guid alone.
 */
using System;

namespace Act.Outlook.Service.Interfaces
{
	public interface IContact
	{
		Guid ID { get; }
	}
}
