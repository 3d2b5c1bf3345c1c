// Stand-in of the host's API (Autodesk.Revit.UI.Selection): the user's selection and picks. The
// picks take the user's clicks from HostInput (see HostInput.cs); an empty queue is Esc.
using System;
using System.Collections.Generic;
using System.Linq;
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
            XYZ point = (XYZ)TakeItem(o => o is XYZ, "a point");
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
                object item = TakeItem(o => o is Reference || o is ElementId, "an element");
                Element element = item is Reference r ? doc.GetElement(r) : doc.GetElement((ElementId)item);
                if (element == null)
                {
                    Console.WriteLine("[Selection] not in the document: " + item);
                    continue;
                }
                Reference reference = item as Reference ?? new Reference(element);
                // What is under the cursor is resolved first; the filter then judges that.
                if (objectType != ObjectType.Element)
                    reference = OnGeometry(element, reference, objectType);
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
            object item = TakeItem(o => o is XYZ || (o is XYZ[] c && c.Length == 2 && c[0] != null && c[1] != null), "a box");
            if (item is XYZ[] corners)
                return new PickedBox(corners[0], corners[1]);
            XYZ second = (XYZ)TakeItem(o => o is XYZ, "a box corner");
            return new PickedBox((XYZ)item, second);
        }

        /// <summary>
        /// A click on an element hits what is under it: for a reference with a point and no
        /// geometry yet, the element's face nearest the point (or, for a point pick, its nearest
        /// face or curve). The reference keeps the clicked point.
        /// </summary>
        private static Reference OnGeometry(Element element, Reference reference, ObjectType objectType)
        {
            XYZ point = reference.GlobalPoint;
            if (point == null || reference.GeometryObject != null)
                return reference;
            GeometryObject best = null;
            double bestDistance = double.MaxValue;
            foreach (GeometryObject g in Flatten(element.get_Geometry(new Options { ComputeReferences = true })))
            {
                double d;
                if (g is Face face)
                    d = face.Triangles.Min(t => DistanceToTriangle(point, t[0], t[1], t[2]));
                else if (g is Curve curve && objectType == ObjectType.PointOnElement)
                    d = curve.Project(point)?.Distance ?? double.MaxValue;
                else
                    continue;
                if (d < bestDistance)
                {
                    best = g;
                    bestDistance = d;
                }
            }
            Reference hit = (best as Face)?.Reference ?? (best as Curve)?.Reference;
            if (hit == null)
                return reference;
            return new Reference(element.Id, best, best.m_stableIndex) { GlobalPoint = point };
        }

        private static IEnumerable<GeometryObject> Flatten(IEnumerable<GeometryObject> geometry)
        {
            if (geometry == null)
                yield break;
            foreach (GeometryObject g in geometry)
            {
                if (g is Solid solid)
                {
                    foreach (Face f in solid.Faces)
                        yield return f;
                }
                else if (g is GeometryInstance instance)
                {
                    foreach (GeometryObject inner in Flatten(instance.GetInstanceGeometry()))
                        yield return inner;
                }
                else
                {
                    yield return g;
                }
            }
        }

        // Distance from p to the triangle abc: to its plane when p projects inside it, else to
        // its nearest edge.
        private static double DistanceToTriangle(XYZ p, XYZ a, XYZ b, XYZ c)
        {
            XYZ n = (b - a).CrossProduct(c - a);
            if (!n.IsZeroLength())
            {
                n = n.Normalize();
                double h = (p - a).DotProduct(n);
                XYZ q = p - h * n;
                if ((b - a).CrossProduct(q - a).DotProduct(n) >= 0
                    && (c - b).CrossProduct(q - b).DotProduct(n) >= 0
                    && (a - c).CrossProduct(q - c).DotProduct(n) >= 0)
                    return Math.Abs(h);
            }
            return Math.Min(DistanceToSegment(p, a, b), Math.Min(DistanceToSegment(p, b, c), DistanceToSegment(p, c, a)));
        }

        private static double DistanceToSegment(XYZ p, XYZ a, XYZ b)
        {
            XYZ ab = b - a;
            double len2 = ab.DotProduct(ab);
            double t = len2 == 0 ? 0 : Math.Max(0, Math.Min(1, (p - a).DotProduct(ab) / len2));
            return p.DistanceTo(a + t * ab);
        }

        private static void Prompt(string statusPrompt)
        {
            if (!string.IsNullOrEmpty(statusPrompt))
                Console.WriteLine("[Pick] " + statusPrompt);
        }

        // The head of the queue when it is what the pick wants; Esc otherwise (an item of another
        // kind stays in the queue).
        private static object TakeItem(Func<object, bool> wanted, string what)
        {
            object item = HostInput.Peek();
            if (item == null || item == HostInput.Escape)
            {
                HostInput.Take();
                throw new OperationCanceledException("The user cancelled the pick.");
            }
            if (!wanted(item))
                throw new OperationCanceledException("The pick wants " + what + " but the input holds " + item + ".");
            return HostInput.Take();
        }
    }
}
