// Stand-in for the add-in runtime (Microsoft.Office.Tools, Microsoft.Office.Tools.Ribbon): the add-in
// base, the ribbon base and factory, and the ribbon controls with their labels, state and events.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Microsoft.Office.Tools
{
    /// <summary>The base of an add-in: the host creates it and raises Startup and Shutdown.</summary>
    public abstract class AddInBase : Component
    {
        public event EventHandler Startup;
        public event EventHandler Shutdown;

        public void RaiseStartup() => Startup?.Invoke(this, EventArgs.Empty);

        /// <summary>The ribbons that the runtime shows for the add-in.</summary>
        public Ribbon.RibbonBase[] GetRibbons() => CreateRibbonObjects();

        protected virtual Ribbon.RibbonBase[] CreateRibbonObjects() => new Ribbon.RibbonBase[0];
        public void RaiseShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    /// <summary>What the runtime hands the add-in to create its ribbons.</summary>
    public class Factory
    {
        private readonly Ribbon.RibbonFactory ribbonFactory = new Ribbon.RibbonFactory();

        public Ribbon.RibbonFactory GetRibbonFactory() => ribbonFactory;
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public class RibbonUIEventArgs : EventArgs { }

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControlEventArgs(RibbonControl control) { Control = control; }
        public RibbonControl Control { get; }
    }

    /// <summary>The client's ribbon: Invalidate asks it to read the controls again.</summary>
    public interface IRibbonUI
    {
        void Invalidate();
    }

    public class RibbonUI : IRibbonUI
    {
        public void Invalidate()
        {
        }
    }

    public class RibbonFactory
    {
        public RibbonTab CreateRibbonTab() => new RibbonTab();
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();
        public RibbonButton CreateRibbonButton() => new RibbonButton();
        public RibbonDropDown CreateRibbonDropDown() => new RibbonDropDown();
        public RibbonDropDownItem CreateRibbonDropDownItem() => new RibbonDropDownItem();
        public RibbonLabel CreateRibbonLabel() => new RibbonLabel();
    }

    /// <summary>The base of a ribbon: the host loads it (Load) and its controls raise their events.</summary>
    public class RibbonBase : Component
    {
        public event RibbonUIEventHandler Load;

        public RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
        }

        public RibbonFactory Factory { get; }
        public IRibbonUI RibbonUI { get; private set; }
        public string Name { get; set; }
        public string RibbonType { get; set; }
        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();

        /// <summary>The client shows the ribbon.</summary>
        public void RaiseLoad()
        {
            RibbonUI = new RibbonUI();
            Load?.Invoke(this, new RibbonUIEventArgs());
        }
    }

    public abstract class RibbonControl : Component
    {
        public string Id => Name;
        public string Name { get; set; }
        public string Label { get; set; }
        public string ScreenTip { get; set; }
        public string SuperTip { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public object Tag { get; set; }
    }

    public class RibbonTab : RibbonControl
    {
        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public class RibbonGroup : RibbonControl
    {
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public class RibbonLabel : RibbonControl { }

    public class RibbonButton : RibbonControl
    {
        public event RibbonControlEventHandler Click;

        /// <summary>The user presses the button (only an enabled one reacts).</summary>
        public void PerformClick()
        {
            if (Enabled)
                Click?.Invoke(this, new RibbonControlEventArgs(this));
        }
    }

    public class RibbonDropDownItem
    {
        public string Label { get; set; }
        public object Tag { get; set; }
    }

    public class RibbonDropDown : RibbonControl
    {
        public event RibbonControlEventHandler SelectionChanged;
        public IList<RibbonDropDownItem> Items { get; } = new List<RibbonDropDownItem>();
        public RibbonDropDownItem SelectedItem { get; set; }

        /// <summary>The user chooses an item.</summary>
        public void Choose(RibbonDropDownItem item)
        {
            SelectedItem = item;
            SelectionChanged?.Invoke(this, new RibbonControlEventArgs(this));
        }
    }
}
