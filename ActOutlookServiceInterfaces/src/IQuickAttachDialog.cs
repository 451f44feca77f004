/*
 * Exposes the quick-attach form: an internal interface returns the Form, and a public service
 * builds a controllable dialog from a service provider.
 */
using System;
using System.Windows.Forms;

namespace Act.Outlook.Service.Interfaces
{
	internal interface IProvideQuickAttachDlgService
	{
		Form GetQuickAttachDlg();
	}

	public interface IQuickAttachDlgService
	{
		IQuickAttachDialog QuickAttachDlg(IServiceProvider provider);
	}

	public interface IQuickAttachDialog
	{
		void ShowMainWindow();
		void HideMainWindow();
		void QuitDialog();
		Form Form { get; }
		bool IsMainWindowVisible { get; }
	}
}
