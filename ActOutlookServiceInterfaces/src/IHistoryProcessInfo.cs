/*
 * Records when a history item was entered, as one settable time.
 */
using System;

namespace Act.Outlook.Service.Interfaces
{
	public interface IHistoryProcessInfo
	{
		DateTime EntryDateTime { get; set; }
	}
}
