// Stand-in of the host's API (Autodesk.Revit.UI): the host's user-interface application, the view
// of it an add-in gets at start-up, and the idle-time event.
using System;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public class UIApplication : IDisposable
    {
        private static readonly List<UIApplication> s_all = new List<UIApplication>();

        private UIDocument m_active;

        /// <summary>Stand-in entry point: the host's UI around an application.</summary>
        public UIApplication(Application application)
        {
            Application = application ?? throw new ArgumentNullException(nameof(application));
            lock (s_all)
                s_all.Add(this);
        }

        public Application Application { get; }

        public UIDocument ActiveUIDocument => m_active;

        // No main window here; the add-in's dialogs get no owner.
        public IntPtr MainWindowHandle => IntPtr.Zero;

        public event EventHandler<IdlingEventArgs> Idling;

        /// <summary>
        /// Stand-in entry point: makes a document the active one, as when the user switches to its
        /// window.
        /// </summary>
        public UIDocument Activate(Document document)
        {
            m_active = UIDocument.Of(document, this);
            return m_active;
        }

        /// <summary>
        /// Stand-in entry point: what the host does when it is idle. It raises Idling and then runs
        /// the handlers of the external events raised since last time. Returns how many ran.
        /// </summary>
        public int Idle()
        {
            Idling?.Invoke(this, new IdlingEventArgs());
            return ExternalEvent.RunRaised(this);
        }

        public void Dispose()
        {
            lock (s_all)
                s_all.Remove(this);
        }

        // The UI application around an application: the one made for it, or a new one.
        internal static UIApplication Of(Application application)
        {
            lock (s_all)
            {
                foreach (UIApplication a in s_all)
                {
                    if (a.Application == application)
                        return a;
                }
            }
            return new UIApplication(application);
        }
    }

    /// <summary>What an add-in's OnStartup and OnShutdown get: the ribbon and the application's events.</summary>
    public class UIControlledApplication
    {
        private readonly UIApplication m_uiApplication;
        private readonly List<string> m_tabs = new List<string>();
        private readonly List<RibbonPanel> m_panels = new List<RibbonPanel>();

        /// <summary>Stand-in entry point: what the host hands an add-in at start-up.</summary>
        public UIControlledApplication(UIApplication uiApplication)
        {
            m_uiApplication = uiApplication ?? throw new ArgumentNullException(nameof(uiApplication));
        }

        public ControlledApplication ControlledApplication => m_uiApplication.Application.ControlledApplication;

        public event EventHandler<IdlingEventArgs> Idling
        {
            add { m_uiApplication.Idling += value; }
            remove { m_uiApplication.Idling -= value; }
        }

        public void CreateRibbonTab(string tabName)
        {
            if (string.IsNullOrEmpty(tabName))
                throw new ArgumentException("The tab name is empty.", nameof(tabName));
            if (m_tabs.Contains(tabName))
                throw new ArgumentException("Tab " + tabName + " already exists.", nameof(tabName));
            m_tabs.Add(tabName);
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!m_tabs.Contains(tabName))
                throw new ArgumentException("Tab " + tabName + " does not exist.", nameof(tabName));
            foreach (RibbonPanel p in m_panels)
            {
                if (p.TabName == tabName && p.Name == panelName)
                    throw new ArgumentException("Panel " + panelName + " already exists.", nameof(panelName));
            }
            var panel = new RibbonPanel(tabName, panelName);
            m_panels.Add(panel);
            return panel;
        }

        /// <summary>Stand-in record: the tabs created, in order.</summary>
        public IList<string> GetRibbonTabs() => m_tabs.AsReadOnly();

        /// <summary>The panels created on a tab, in order.</summary>
        public List<RibbonPanel> GetRibbonPanels(string tabName) => m_panels.FindAll(p => p.TabName == tabName);

        /// <summary>
        /// Stand-in record: the push button of this name on any panel, in a pulldown or split
        /// button too; null when there is none.
        /// </summary>
        public PushButton FindPushButton(string name)
        {
            foreach (RibbonPanel panel in m_panels)
            {
                foreach (RibbonItem item in panel.GetItems())
                {
                    if (item is PushButton push && push.Name == name)
                        return push;
                    if (item is PulldownButton pulldown)
                    {
                        foreach (PushButton inner in pulldown.GetItems())
                        {
                            if (inner.Name == name)
                                return inner;
                        }
                    }
                }
            }
            return null;
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs
    {
    }
}
