/*
 * Defines the queue of history files. A controller starts, stops, pauses and resumes the queue and
 * reports QueueStatus changes. A manager extends it: Initialize supplies the services, the folder
 * to watch, a file filter and a provider name. The manager raises events as items are processed,
 * removed or retried from errors, reports progress counts, and applies actions to failed files.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Act.Outlook.Service.Interfaces
{
	public delegate void QueueManagerItemProcessedEventHandler(IEmailHistoryInfo historyInfo);
	public delegate void QueueManagerItemRemovedEventHandler(IEmailHistoryInfo historyInfo, string xmlFileName, string reason);
	public delegate void QueueManagerErrorItemProcessedEventHandler(IEmailHistoryInfo historyInfo, string xmlFileName);
	/// <summary>
	/// Reports progress as a current item number out of a total; ProcessingProgress and
	/// StopProcessingProgress both use it.
	/// </summary>
	public delegate void ProcessingProgressHandler(int currentItem, int totalItems);
	public delegate void QueueStatusChangedHandler(QueueStatus newQueueStatus);

	/// <summary>
	/// Four states; QueueStatusChanged passes the new one to handlers.
	/// </summary>
	public enum QueueStatus
	{
		Idle,
		Processing,
		Paused,
		Stopped
	}

	public interface IQueueController
	{
		void Start();
		void Stop();
		void Pause();
		void Resume();

		QueueStatus QueueStatus
		{
			get;
		}
		event EventHandler Stopped;
		event QueueStatusChangedHandler QueueStatusChanged;
	}

	public interface IQueueManager : IQueueController, IDisposable
	{
		/// <summary>
		/// Initializes the class at the specified path. Filters the work queue with the provider name
		/// </summary>
		/// <param name="services">Service Provider</param>
		/// <param name="path">Path to be monitored</param>
		/// <param name="filter">Filter for files</param>
		/// <param name="providerName">Provider Name</param>
		void Initialize(IServiceProvider services, string path, string filter, string providerName);

		void SynchronizeErrorsAndErrorQueue();

		event QueueManagerItemProcessedEventHandler ItemProcessed;
		event QueueManagerItemRemovedEventHandler ItemRemoved;
		event QueueManagerErrorItemProcessedEventHandler ErrorItemProcessed;

		/// <summary>
		/// Applies one ErrorFileProccessType action to the listed files; the owner window is there
		/// to parent any dialog it shows.
		/// </summary>
		void ProcessErrorFile(IWin32Window owner, List<string> fileName, ErrorFileProccessType processType);
		void MarkProcessingQueueNotProcessed();

		event ProcessingProgressHandler ProcessingProgress;
		event ProcessingProgressHandler StopProcessingProgress;
	}
}
