/*
 * Common contract for history logs: initialization, removal by file name, purging before a given
 * time with start and complete events, a viewer window, and entry listing. Adding entries is left
 * to the success and error sub-interfaces.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Act.Outlook.Service.Interfaces
{
	public delegate void LogServiceEventHandler(ILogHandlerServiceEntry entryItem);
	public interface ILogHandlerService
	{
		void InitializeLog();
		void RemoveEntry(IEmailHistoryInfo historyInfo, string xmlFileName);
		void Purge(DateTime purgeBefore);
		void ViewLog(IWin32Window parent);
		event EventHandler PurgeStart;
		event EventHandler PurgeComplete;

		List<ILogHandlerServiceEntry> GetEntries();
	}
}
