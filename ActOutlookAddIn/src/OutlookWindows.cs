using System;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ActOutlookAddIn
{
    /// <summary>A main window of the mail client that the add-in follows until it closes.</summary>
    public class OutlookExplorer
    {
        public event EventHandler Close;

        public OutlookExplorer(Outlook.Explorer explorer)
        {
            Explorer = explorer;
            explorer.Close += () => Close?.Invoke(this, EventArgs.Empty);
        }

        public Outlook.Explorer Explorer { get; }
        public Outlook.Selection Selection => Explorer.Selection;
        public Outlook.MAPIFolder CurrentFolder => Explorer.CurrentFolder;
    }

    /// <summary>An item window of the mail client that the add-in follows until it closes.</summary>
    public class OutlookInspector
    {
        public event EventHandler Close;

        public OutlookInspector(Outlook.Inspector inspector)
        {
            Inspector = inspector;
            inspector.Close += () => Close?.Invoke(this, EventArgs.Empty);
        }

        public Outlook.Inspector Inspector { get; }
    }
}
