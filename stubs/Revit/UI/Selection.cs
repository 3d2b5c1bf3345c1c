// Stand-in of the host's API (Autodesk.Revit.UI.Selection): the user's selection and picks. The
// picks take the user's clicks from HostInput (see HostInput.cs); an empty queue is Esc.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using OperationCanceledException = Autodesk.Revit.Exceptions.OperationCanceledException;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType
    {
        Element = 1,
        PointOnElement = 2,
        Face = 4
    }

    public enum ObjectSnapTypes
    {
        None = 0
    }

    public enum PickBoxStyle
    {
        Enclosing = 1
    }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);

        bool AllowReference(Reference reference, XYZ position);
    }

    public class PickedBox
    {
        internal PickedBox(XYZ min, XYZ max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>The first corner picked.</summary>
        public XYZ Min { get; }

        /// <summary>The second corner picked.</summary>
        public XYZ Max { get; }
    }

    public class Selection
    {
        private readonly UIDocument m_uiDocument;
        private List<ElementId> m_ids = new List<ElementId>();

        internal Selection(UIDocument uiDocument)
        {
            m_uiDocument = uiDocument;
        }

        public ICollection<ElementId> GetElementIds()
        {
            Document doc = m_uiDocument.Document;
            m_ids = m_ids.FindAll(id => doc.GetElement(id) != null);
            return new List<ElementId>(m_ids);
        }

        /// <summary>Replaces the selection.</summary>
        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            if (elementIds == null)
                throw new ArgumentNullException(nameof(elementIds));
            var ids = new List<ElementId>();
            foreach (ElementId id in elementIds)
            {
                if (m_uiDocument.Document.GetElement(id) == null)
                    throw new ArgumentException("Element " + id + " is not in the document.", nameof(elementIds));
                if (!ids.Contains(id))
                    ids.Add(id);
            }
            m_ids = ids;
        }

        public XYZ PickPoint(string statusPrompt)
        {
            return PickPoint(ObjectSnapTypes.None, statusPrompt);
        }

        /// <summary>A click in the view: the next XYZ of the queue, dropped onto the view's work plane.</summary>
        public XYZ PickPoint(ObjectSnapTypes snapSettings, string statusPrompt)
        {
            Prompt(statusPrompt);
            XYZ point = TakeItem<XYZ>("a point");
            Plane plane = m_uiDocument.ActiveView?.SketchPlane?.GetPlane();
            if (plane != null)
                point = point - plane.Normal.DotProduct(point - plane.Origin) * plane.Normal;
            return point;
        }

        public Reference PickObject(ObjectType objectType)
        {
            return PickObject(objectType, null, null);
        }

        public Reference PickObject(ObjectType objectType, string statusPrompt)
        {
            return PickObject(objectType, null, statusPrompt);
        }

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter)
        {
            return PickObject(objectType, selectionFilter, null);
        }

        /// <summary>
        /// The next ElementId or Reference of the queue that the filter allows (AllowElement, and
        /// AllowReference for point and face picks); refused items are dropped, as a click the
        /// host does not accept.
        /// </summary>
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            Prompt(statusPrompt);
            Document doc = m_uiDocument.Document;
            while (true)
            {
                object item = HostInput.Take();
                if (item == null)
                    throw new OperationCanceledException("The user cancelled the pick.");
                Reference reference = item as Reference;
                if (reference == null && item is ElementId id && doc.GetElement(id) != null)
                    reference = new Reference(doc.GetElement(id));
                if (reference == null)
                    throw new OperationCanceledException("The pick got " + item + " instead of an element.");
                Element element = doc.GetElement(reference);
                if (element == null)
                    throw new OperationCanceledException("The picked element is not in the document.");
                if (selectionFilter != null
                    && (!selectionFilter.AllowElement(element)
                        || (objectType != ObjectType.Element && !selectionFilter.AllowReference(reference, reference.GlobalPoint))))
                {
                    Console.WriteLine("[Selection] refused: " + element);
                    continue;
                }
                return reference;
            }
        }

        /// <summary>Two corners: an XYZ[] of two from the queue, or two XYZ items in a row.</summary>
        public PickedBox PickBox(PickBoxStyle style, string statusPrompt)
        {
            Prompt(statusPrompt);
            if (HostInput.Peek() is XYZ[] corners)
            {
                HostInput.Take();
                if (corners.Length != 2 || corners[0] == null || corners[1] == null)
                    throw new OperationCanceledException("The box pick got " + corners.Length + " corners instead of 2.");
                return new PickedBox(corners[0], corners[1]);
            }
            XYZ first = TakeItem<XYZ>("a box corner");
            XYZ second = TakeItem<XYZ>("a box corner");
            return new PickedBox(first, second);
        }

        private static void Prompt(string statusPrompt)
        {
            if (!string.IsNullOrEmpty(statusPrompt))
                Console.WriteLine("[Pick] " + statusPrompt);
        }

        private static T TakeItem<T>(string what) where T : class
        {
            object item = HostInput.Take();
            if (item == null)
                throw new OperationCanceledException("The user cancelled the pick.");
            if (!(item is T value))
                throw new OperationCanceledException("The pick got " + item + " instead of " + what + ".");
            return value;
        }
    }
}
