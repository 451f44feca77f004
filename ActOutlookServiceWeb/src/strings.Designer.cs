using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Act.Outlook.Service.Web
{
    /// <summary>
    /// Strongly-typed resource class for looking up localized strings.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class strings
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal strings()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Act.Outlook.Service.Web.strings", typeof(strings).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all resource lookups.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string ACTShortName
        {
            get { return ResourceManager.GetString("ACTShortName", resourceCulture); }
        }

        internal static string BrowseUserLogon
        {
            get { return ResourceManager.GetString("BrowseUserLogon", resourceCulture); }
        }

        internal static string ContactsCacheString
        {
            get { return ResourceManager.GetString("ContactsCacheString", resourceCulture); }
        }

        internal static string DatabaseInfoDisplayString
        {
            get { return ResourceManager.GetString("DatabaseInfoDisplayString", resourceCulture); }
        }

        internal static string DefaultDatabaseInfoDisplayString
        {
            get { return ResourceManager.GetString("DefaultDatabaseInfoDisplayString", resourceCulture); }
        }

        internal static string ErrorHandlersFileFolder
        {
            get { return ResourceManager.GetString("ErrorHandlersFileFolder", resourceCulture); }
        }

        internal static string ErrorHandlersFileName
        {
            get { return ResourceManager.GetString("ErrorHandlersFileName", resourceCulture); }
        }

        internal static string HistoryErrorLogDialogTitle
        {
            get { return ResourceManager.GetString("HistoryErrorLogDialogTitle", resourceCulture); }
        }

        internal static string HistorySuccessLogDialogTitle
        {
            get { return ResourceManager.GetString("HistorySuccessLogDialogTitle", resourceCulture); }
        }

        internal static string InvalidIconFile
        {
            get { return ResourceManager.GetString("InvalidIconFile", resourceCulture); }
        }

        internal static string InvalidImageNameNameNotSpecified
        {
            get { return ResourceManager.GetString("InvalidImageNameNameNotSpecified", resourceCulture); }
        }

        internal static string NoContactsSelectedMessage
        {
            get { return ResourceManager.GetString("NoContactsSelectedMessage", resourceCulture); }
        }

        internal static string Pause
        {
            get { return ResourceManager.GetString("Pause", resourceCulture); }
        }

        internal static string ReadHistoryXmlError
        {
            get { return ResourceManager.GetString("ReadHistoryXmlError", resourceCulture); }
        }

        internal static string Resume
        {
            get { return ResourceManager.GetString("Resume", resourceCulture); }
        }

        internal static string WebDBInfoFormat
        {
            get { return ResourceManager.GetString("WebDBInfoFormat", resourceCulture); }
        }

        internal static string WebDBInfoFormatDefault
        {
            get { return ResourceManager.GetString("WebDBInfoFormatDefault", resourceCulture); }
        }

        internal static string WebServiceCanNotBeReachedError
        {
            get { return ResourceManager.GetString("WebServiceCanNotBeReachedError", resourceCulture); }
        }
    }
}
