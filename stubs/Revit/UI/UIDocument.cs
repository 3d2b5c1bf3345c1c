// Stand-in of the host's API (Autodesk.Revit.UI): a document as the user sees it (active view,
// selection, open view windows) and a view window's zoom. Nothing is drawn; what a window shows is
// kept as state: its zoom corners (model points at the lower-left and upper-right of the window)
// and its window rectangle in pixels.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class UIDocument : IDisposable
    {
        // The user-interface state of a document, shared by every UIDocument of it.
        private sealed class Shared
        {
            public UIApplication Application;
            public Selection.Selection Selection;
            public readonly List<UIView> Views = new List<UIView>();
            public int Refreshes;
        }

        private static readonly ConditionalWeakTable<Document, Shared> s_shared = new ConditionalWeakTable<Document, Shared>();

        private readonly Shared m_shared;

        public UIDocument(Document document)
        {
            Document = document ?? throw new ArgumentNullException(nameof(document));
            m_shared = s_shared.GetValue(document, d => new Shared());
            if (m_shared.Selection == null)
                m_shared.Selection = new Selection.Selection(this);
        }

        public Document Document { get; }

        public UIApplication Application => m_shared.Application ?? (m_shared.Application = UIApplication.Of(Document.Application));

        public Selection.Selection Selection => m_shared.Selection;

        /// <summary>The document's active view; setting it opens a window for the view if it has none.</summary>
        public View ActiveView
        {
            get => Document.ActiveView;
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));
                if (value.Document != Document || !value.IsValidObject)
                    throw new ArgumentException("The view is not in this document.", nameof(value));
                Document.ActiveView = value;
                ViewOf(value);
            }
        }

        // Every view of the stand-in is a graphical view.
        public View ActiveGraphicalView => Document.ActiveView;

        /// <summary>The windows of the views that have been active, the active one included.</summary>
        public IList<UIView> GetOpenUIViews()
        {
            m_shared.Views.RemoveAll(v => !(Document.GetElement(v.ViewId) is View));
            if (Document.ActiveView != null)
                ViewOf(Document.ActiveView);
            return m_shared.Views.AsReadOnly();
        }

        public void RefreshActiveView()
        {
            m_shared.Refreshes++;
        }

        /// <summary>Stand-in record: how many times the active view was refreshed.</summary>
        public int RefreshCount => m_shared.Refreshes;

        /// <summary>Zooms the active view's window onto the element's bounding box.</summary>
        public void ShowElements(ElementId elementId)
        {
            Element element = Document.GetElement(elementId);
            if (element == null)
                throw new ArgumentException("Element " + elementId + " is not in the document.", nameof(elementId));
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            if (box != null && Document.ActiveView != null)
                ViewOf(Document.ActiveView).ZoomAndCenterRectangle(box.Min, box.Max);
        }

        public void Dispose()
        {
        }

        internal static UIDocument Of(Document document, UIApplication application)
        {
            var uiDocument = new UIDocument(document);
            uiDocument.m_shared.Application = application;
            return uiDocument;
        }

        private UIView ViewOf(View view)
        {
            UIView open = m_shared.Views.Find(v => v.ViewId == view.Id);
            if (open == null)
            {
                open = new UIView(view);
                m_shared.Views.Add(open);
            }
            return open;
        }
    }

    /// <summary>A window rectangle in screen pixels.</summary>
    public class Rectangle
    {
        public Rectangle(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }

        public int Top { get; }

        public int Right { get; }

        public int Bottom { get; }
    }

    public class UIView : IDisposable
    {
        // A new window shows this much of the model across its width (feet) around the view's origin.
        private const double InitialWidth = 100.0;

        private readonly View m_view;
        private XYZ m_corner1;
        private XYZ m_corner2;

        internal UIView(View view)
        {
            m_view = view;
            ViewId = view.Id;
            WindowRectangle = new Rectangle(0, 0, 1600, 900);
            XYZ right = view.RightDirection, up = view.UpDirection;
            double width = InitialWidth, height = InitialWidth * Height / Width;
            XYZ half = right * (width / 2) + up * (height / 2);
            XYZ origin = view.Origin ?? XYZ.Zero;
            m_corner1 = origin - half;
            m_corner2 = origin + half;
        }

        public ElementId ViewId { get; }

        /// <summary>Stand-in state: the window's rectangle in pixels (the host sets it).</summary>
        public Rectangle WindowRectangle { get; set; }

        public Rectangle GetWindowRectangle() => WindowRectangle;

        /// <summary>The model points at the lower-left and upper-right corners of the window.</summary>
        public IList<XYZ> GetZoomCorners() => new List<XYZ> { m_corner1, m_corner2 };

        /// <summary>
        /// Centres the window on the rectangle of the two corners and zooms so it just fits,
        /// widened to the window's aspect ratio.
        /// </summary>
        public void ZoomAndCenterRectangle(XYZ viewCorner1, XYZ viewCorner2)
        {
            if (viewCorner1 == null || viewCorner2 == null)
                throw new ArgumentNullException(viewCorner1 == null ? nameof(viewCorner1) : nameof(viewCorner2));
            XYZ right = m_view.RightDirection, up = m_view.UpDirection;
            XYZ center = (viewCorner1 + viewCorner2) / 2;
            XYZ diagonal = viewCorner2 - viewCorner1;
            double width = Math.Abs(diagonal.DotProduct(right));
            double height = Math.Abs(diagonal.DotProduct(up));
            double aspect = (double)Width / Height;
            if (width < height * aspect)
                width = height * aspect;
            else
                height = width / aspect;
            XYZ half = right * (width / 2) + up * (height / 2);
            m_corner1 = center - half;
            m_corner2 = center + half;
        }

        public void Dispose()
        {
        }

        private int Width => Math.Max(1, WindowRectangle.Right - WindowRectangle.Left);

        private int Height => Math.Max(1, WindowRectangle.Bottom - WindowRectangle.Top);
    }
}
