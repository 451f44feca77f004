/*
 * Builds the add-in when the mail client loads it: the constructor fills the globals and the
 * ribbon collection and subscribes to Startup and Shutdown. Startup creates the API helper and
 * wraps the client's application. It then hands the helper a scheduler and dispatcher for
 * connecting the primary database, and logs the outcome when that finishes. Shutdown passes on to
 * the helper.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using ActOutlookAddIn.Services;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ActOutlookAddIn
{
    /// <summary>
    /// The add-in: the mail client's runtime creates it for the client's application and raises
    /// Startup; it prepares the databases and follows the client's events.
    /// </summary>
    public partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        private AddinAPIHelper apiHelper;

        public ThisAddIn(Outlook.Application application)
        {
            Application = application;
            // The globals are set in the constructor, before any ribbons are requested, since
            // CreateRibbonObjects reads Globals.Ribbons.
            Globals.ThisAddIn = this;
            Globals.Factory = new Microsoft.Office.Tools.Outlook.Factory();
            Globals.Ribbons = new ThisRibbonCollection(new ActRibbon());
            Startup += ThisAddIn_Startup;
            Shutdown += ThisAddIn_Shutdown;
        }

        public Outlook.Application Application { get; }

        public OutlookApplication OutlookApplication { get; private set; }

        protected override Microsoft.Office.Tools.Ribbon.RibbonBase[] CreateRibbonObjects() => new Microsoft.Office.Tools.Ribbon.RibbonBase[] { Globals.Ribbons.ActRibbon };

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            apiHelper = new AddinAPIHelper();
            // Taken while Startup runs: with a synchronization context, the work is posted back to
            // it; otherwise it goes to the default thread-pool scheduler.
            TaskScheduler scheduler = System.Threading.SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default;
            OutlookApplication = new OutlookApplication(Application);
            // The primary database connects on the client's UI thread once Startup has returned.
            apiHelper.PrepareApi(scheduler, Dispatcher.CurrentDispatcher).ContinueWith(t =>
                ServiceContainer.Logger.LogDebug($"ThisAddIn_Startup: primary database connected {(t.IsFaulted ? false : t.Result)}"));
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            // The null check covers a shutdown without a prior Startup, where the helper was never
            // created.
            apiHelper?.Shutdown();
        }
    }

    /// <summary>The add-in's globals, as the runtime sets them.</summary>
    internal sealed partial class Globals
    {
        internal static ThisAddIn ThisAddIn { get; set; }
        internal static Microsoft.Office.Tools.Outlook.Factory Factory { get; set; }
        internal static ThisRibbonCollection Ribbons { get; set; }
    }

    /// <summary>The add-in's ribbons.</summary>
    internal sealed partial class ThisRibbonCollection
    {
        private readonly Microsoft.Office.Tools.Ribbon.RibbonBase[] ribbons;

        internal ThisRibbonCollection(params Microsoft.Office.Tools.Ribbon.RibbonBase[] ribbons)
        {
            this.ribbons = ribbons;
        }

        /// <summary>
        /// Returns the first ribbon of type T, or null when none matches.
        /// </summary>
        private T GetRibbon<T>() where T : Microsoft.Office.Tools.Ribbon.RibbonBase
        {
            foreach (Microsoft.Office.Tools.Ribbon.RibbonBase ribbon in ribbons)
                if (ribbon is T found)
                    return found;
            return null;
        }
    }
}
