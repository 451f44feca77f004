using System;
using Act.Outlook.Service.Shared;
using Act.Outlook.Service.Interfaces;

namespace Act.Outlook.Service.Web
{
    /// <summary>
    /// Factory class to retrieve Quick Attach Dialog object to the user.
    /// </summary>
    public class QuickAttachDlgService : IQuickAttachDlgService
    {
        /// <summary>
        /// Creates a QuickAttachDlg object.
        /// </summary>
        public IQuickAttachDialog QuickAttachDlg(IServiceProvider provider)
        {
            // Each call returns a new dialog built on the caller's provider; no instance is cached
            // or reused.
            return new QuickAttachDlg(provider);
        }
    }
}
