// Stand-in for the maker's Act.Shared library: only the members that the project calls.
using System;
using System.Drawing;
using System.Globalization;
using System.Security.Principal;
using System.Windows.Forms;

namespace Act.Shared
{
    /// <summary>Help provider that binds a control to a help topic id.</summary>
    public class ACTHelpProvider : HelpProvider
    {
        public static void SetHelpProvider(ACTHelpProvider provider, Control control, string helpID, bool showHelp)
        {
            provider.SetHelpKeyword(control, helpID);
            provider.SetHelpNavigator(control, HelpNavigator.TopicId);
            provider.SetShowHelp(control, showHelp);
        }
    }
}

namespace Act.Shared.Win32
{
    public static class Shell32
    {
        /// <summary>True when the current user is an administrator (root under Mono).</summary>
        public static bool IsUserAnAdmin()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}

namespace Act.Shared.Images
{
    public static class ImageManager
    {
        /// <summary>Blank placeholder image for any name.</summary>
        public static Image GetImageByName(string name)
        {
            Bitmap bitmap = new Bitmap(300, 80);
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(Color.WhiteSmoke);
            return bitmap;
        }
    }
}

namespace Act.Shared.Diagnostics
{
    public enum TraceCategory { Sync }

    public static class Trace
    {
        public static void WriteLine(Exception exception, TraceCategory category, System.Diagnostics.TraceLevel level)
        {
            System.Diagnostics.Trace.WriteLine(level + ": " + exception, category.ToString());
        }
    }
}

namespace Act.Shared.Utilities
{
    public static class AysncThreadCultureInfo
    {
        public static CultureInfo ThreadUICultureInfo
        {
            get { return CultureInfo.CurrentUICulture; }
        }
    }
}

namespace Act.Shared.Localization
{
    public static class ResourceManagerExtensions
    {
        /// <summary>The culture the product is installed in: the machine's UI culture.</summary>
        public static string GetInstalledCulture(this System.ComponentModel.ComponentResourceManager resources)
        {
            return CultureInfo.InstalledUICulture.Name;
        }
    }
}
