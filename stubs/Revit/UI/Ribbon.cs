// Stand-in of the host's API (Autodesk.Revit.UI): the ribbon. Nothing is drawn; the panels and
// buttons an add-in creates are recorded (UIControlledApplication.GetRibbonTabs/GetRibbonPanels,
// RibbonPanel.GetItems, PulldownButton.GetItems, UIControlledApplication.FindPushButton), so a
// host can find a button by name and run the class it names.
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// Only ChmFile is defined in this stub. The host's enum has further kinds, such as Url and
    /// ContextId.
    /// </summary>
    public enum ContextualHelpType
    {
        ChmFile = 3
    }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpLocation, string helpPath)
        {
            HelpType = helpLocation;
            HelpPath = helpPath;
        }

        public ContextualHelpType HelpType { get; }

        public string HelpPath { get; }

        public string HelpTopicUrl { get; set; }
    }

    public abstract class RibbonItemData
    {
        private ContextualHelp m_help;

        protected RibbonItemData(string name, string text)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("The item name is empty.", nameof(name));
            Name = name;
            Text = text;
        }

        public string Name { get; }

        public string Text { get; set; }

        public string ToolTip { get; set; }

        public void SetContextualHelp(ContextualHelp contextualHelp)
        {
            m_help = contextualHelp;
        }

        internal ContextualHelp Help => m_help;

        internal abstract RibbonItem CreateItem(string panelName);
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text)
            : base(name, text)
        {
        }

        public ImageSource Image { get; set; }

        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
            : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }

        public string ClassName { get; set; }

        public string AvailabilityClassName { get; set; }

        internal override RibbonItem CreateItem(string panelName) => new PushButton(this, panelName);
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text)
            : base(name, text)
        {
        }

        internal override RibbonItem CreateItem(string panelName) => new PulldownButton(this, panelName);
    }

    public class SplitButtonData : ButtonData
    {
        public SplitButtonData(string name, string text)
            : base(name, text)
        {
        }

        internal override RibbonItem CreateItem(string panelName) => new SplitButton(this, panelName);
    }

    public class RibbonItem
    {
        internal RibbonItem(RibbonItemData data, string panelName)
        {
            Name = data.Name;
            ItemText = data.Text;
            ToolTip = data.ToolTip;
            PanelName = panelName;
            ContextualHelp = data.Help;
        }

        public string Name { get; }

        public string ItemText { get; set; }

        public string ToolTip { get; set; }

        /// <summary>Stand-in record: the panel the item is on.</summary>
        public string PanelName { get; }

        /// <summary>Stand-in record: true for an item added by AddStackedItems.</summary>
        public bool IsStacked { get; internal set; }

        /// <summary>Stand-in record: the help attached to the item's data.</summary>
        public ContextualHelp ContextualHelp { get; }
    }

    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data, string panelName)
            : base(data, panelName)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
            AvailabilityClassName = data.AvailabilityClassName;
            Image = data.Image;
            LargeImage = data.LargeImage;
        }

        public string AssemblyName { get; }

        public string ClassName { get; }

        public string AvailabilityClassName { get; set; }

        public ImageSource Image { get; set; }

        public ImageSource LargeImage { get; set; }
    }

    public class PulldownButton : RibbonItem
    {
        private readonly List<PushButton> m_items = new List<PushButton>();

        internal PulldownButton(ButtonData data, string panelName)
            : base(data, panelName)
        {
            Image = data.Image;
            LargeImage = data.LargeImage;
        }

        public ImageSource Image { get; set; }

        public ImageSource LargeImage { get; set; }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            foreach (PushButton b in m_items)
            {
                if (b.Name == buttonData.Name)
                    throw new ArgumentException("Item " + buttonData.Name + " already exists.", nameof(buttonData));
            }
            var button = new PushButton(buttonData, PanelName);
            m_items.Add(button);
            return button;
        }

        public IList<PushButton> GetItems() => m_items.AsReadOnly();
    }

    public class SplitButton : PulldownButton
    {
        internal SplitButton(SplitButtonData data, string panelName)
            : base(data, panelName)
        {
        }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> m_items = new List<RibbonItem>();

        internal RibbonPanel(string tabName, string name)
        {
            TabName = tabName;
            Name = name;
            Title = name;
        }

        public string Name { get; }

        public string Title { get; set; }

        /// <summary>Stand-in record: the tab the panel is on.</summary>
        public string TabName { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            return Add(itemData, false);
        }

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2)
        {
            return new List<RibbonItem> { Add(item1, true), Add(item2, true) };
        }

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2, RibbonItemData item3)
        {
            return new List<RibbonItem> { Add(item1, true), Add(item2, true), Add(item3, true) };
        }

        public IList<RibbonItem> GetItems() => m_items.AsReadOnly();

        private RibbonItem Add(RibbonItemData data, bool stacked)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            foreach (RibbonItem i in m_items)
            {
                if (i.Name == data.Name)
                    throw new ArgumentException("Item " + data.Name + " already exists in panel " + Name + ".", nameof(data));
            }
            RibbonItem item = data.CreateItem(Name);
            item.IsStacked = stacked;
            m_items.Add(item);
            return item;
        }
    }
}
