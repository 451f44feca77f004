using System;

namespace Act.Outlook.Service.Interfaces
{
	/// <summary>
	/// Work that runs on a background thread while a progress dialog shows it: Progress is raised
	/// for each item done, Done at the end, and HaltWorker stops it between items.
	/// </summary>
	public interface IBackgroundTask
	{
		event EventHandler Progress;
		event EventHandler Done;

		int Count { get; }
		bool Cancelled { get; }

		void Run();
		void HaltWorker();
	}
}
