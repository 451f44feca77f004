/*
 * Defines connector contracts: a base connector that supplies a service provider, an address-book
 * dialog and a password string, and a web variant that adds a URL and database string. It also
 * defines a queue provider with a start and stop lifecycle and a Stopped event, and an
 * options-page UI.
 */
using System;
using System.Windows.Forms;

namespace Act.Outlook.Service.Interfaces
{
	public interface IConnector
	{
		IServiceProvider GetServiceProvider();
		bool ShowAddressBook(IWin32Window parent);
		string RecryptedPassword();
	}

	public interface IWebConnector : IConnector
	{
		string GetDatabaseInfoString();
		string Url { get; }
	}

	public interface IQueueProvider : IDisposable
	{
		IUserInterface UserInterface { get; }
		/// <summary>
		/// Takes an ISynchronizeInvoke, the object a provider can use to marshal work onto its
		/// owner's thread.
		/// </summary>
		void Start(System.ComponentModel.ISynchronizeInvoke synchronizingObject);
		void Stop();
		void ShowProgressDialog();
		event EventHandler Stopped;

		void ChangePassword(string hostName, string databaseName, string userName, string newPassword);
	}

	public interface IUserInterface
	{
		Control OptionsControl { get; }
		string TitleText { get; }
		bool HasChanges { get; }
		void Save();
	}
}
