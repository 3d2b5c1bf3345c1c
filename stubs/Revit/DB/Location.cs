// Stand-in of the host's API (Autodesk.Revit.DB): element locations and moving, rotating and copying elements.
// A Location is a view onto its element's fields; changing it changes the element.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Location
    {
        internal readonly Element m_owner;
        internal Location(Element owner) { m_owner = owner; }

        public bool Move(XYZ translation)
        {
            m_owner.TransformBy(Transform.CreateTranslation(translation));
            m_owner.Touch();
            return true;
        }

        public bool Rotate(Line axis, double angle)
        {
            m_owner.TransformBy(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
            m_owner.Touch();
            return true;
        }
    }

    /// <summary>Elements placed along a curve keep it in this interface.</summary>
    internal interface ICurveLocated
    {
        Curve LocationCurveValue { get; set; }
    }

    /// <summary>Elements placed at a point keep it in this interface.</summary>
    internal interface IPointLocated
    {
        XYZ LocationPointValue { get; set; }
    }

    public class LocationCurve : Location
    {
        internal LocationCurve(Element owner) : base(owner) { }

        public Curve Curve
        {
            get => ((ICurveLocated)m_owner).LocationCurveValue;
            set
            {
                ((ICurveLocated)m_owner).LocationCurveValue = value ?? throw new ArgumentNullException(nameof(value));
                m_owner.Touch();
            }
        }

        /// <summary>Elements whose location curve has an end at this end (within the short-curve tolerance).</summary>
        public ElementArray get_ElementsAtJoin(int end)
        {
            XYZ p = Curve.GetEndPoint(end);
            double tol = ApplicationServices.Application.ShortCurveToleranceValue;
            var joined = m_owner.Document.AllElements()
                .Where(e => e != m_owner && e is ICurveLocated cl && cl.LocationCurveValue != null && cl.LocationCurveValue.IsBound
                    && (cl.LocationCurveValue.GetEndPoint(0).DistanceTo(p) < tol || cl.LocationCurveValue.GetEndPoint(1).DistanceTo(p) < tol))
                .Where(e => e.GetType() == m_owner.GetType() || (e is HostObject && m_owner is HostObject));
            return new ElementArray(joined);
        }
    }

    public class LocationPoint : Location
    {
        internal LocationPoint(Element owner) : base(owner) { }

        public XYZ Point
        {
            get => ((IPointLocated)m_owner).LocationPointValue;
            set
            {
                XYZ old = ((IPointLocated)m_owner).LocationPointValue;
                m_owner.TransformBy(Transform.CreateTranslation(value - old));
                m_owner.Touch();
            }
        }

        /// <summary>Rotation of the element about its vertical axis, radians.</summary>
        public double Rotation => m_owner is FamilyInstance fi ? XYZ.BasisX.AngleOnPlaneTo(fi.HandOrientation, XYZ.BasisZ) : 0.0;
    }

    public static class ElementTransformUtils
    {
        private static Element Get(Document document, ElementId id) =>
            document.GetElement(id) ?? throw new ArgumentException($"Element {id} is not in the document.");

        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation)
        {
            Element e = Get(document, elementToMove);
            e.TransformBy(Transform.CreateTranslation(translation));
            e.Touch();
        }

        public static void MoveElements(Document document, ICollection<ElementId> elementsToMove, XYZ translation)
        {
            foreach (ElementId id in elementsToMove)
                MoveElement(document, id, translation);
        }

        /// <summary>Rotates by angle (radians, right-handed) about the axis line.</summary>
        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)
        {
            Element e = Get(document, elementToRotate);
            e.TransformBy(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
            e.Touch();
        }

        public static void RotateElements(Document document, ICollection<ElementId> elementsToRotate, Line axis, double angle)
        {
            foreach (ElementId id in elementsToRotate)
                RotateElement(document, id, axis, angle);
        }

        /// <summary>
        /// CopyElement returns only the one new element's id here, and the copy is not marked as
        /// touched as moved elements are; Revit also copies dependent elements and can return
        /// several ids.
        /// </summary>
        public static ICollection<ElementId> CopyElement(Document document, ElementId elementToCopy, XYZ translation)
        {
            Element source = Get(document, elementToCopy);
            Element copy = document.CopyElement(source);
            copy.TransformBy(Transform.CreateTranslation(translation));
            return new List<ElementId> { copy.Id };
        }

        /// <summary>
        /// Copies elements into a document (the same or another). Families come along with their types; a type whose
        /// name already exists in the destination is used instead of a copy when the handler says UseDestinationTypes
        /// (the default).
        /// </summary>
        public static ICollection<ElementId> CopyElements(Document sourceDocument, ICollection<ElementId> elementsToCopy,
            Document destinationDocument, Transform transform, CopyPasteOptions options)
        {
            var map = new Dictionary<ElementId, ElementId>();
            var result = new List<ElementId>();
            foreach (ElementId id in elementsToCopy)
            {
                Element source = Get(sourceDocument, id);
                ElementId copied = CopyOne(source, destinationDocument, map, options);
                if (sourceDocument == destinationDocument || !(source is ElementType))
                {
                    Element c = destinationDocument.GetElement(copied);
                    if (transform != null && !(c is ElementType))
                        c.TransformBy(transform);
                }
                result.Add(copied);
            }
            return result;
        }

        private static ElementId CopyOne(Element source, Document dest, Dictionary<ElementId, ElementId> map, CopyPasteOptions options)
        {
            if (map.TryGetValue(source.Id, out ElementId done))
                return done;
            Document src = source.Document;
            if (src != dest && source is ElementType type)
            {
                ElementType existing = dest.ElementsOf<ElementType>()
                    .FirstOrDefault(t => t.GetType() == type.GetType() && t.Name == type.Name && t.FamilyName == type.FamilyName);
                // A handler answering Abort here does not cancel anything: the type is imported as
                // a fresh copy, whereas in Revit Abort cancels the whole copy operation.
                if (existing != null && (options?.Handler == null
                    || options.Handler.OnDuplicateTypeNamesFound(new DuplicateTypeNamesHandlerArgs()) == DuplicateTypeAction.UseDestinationTypes))
                {
                    map[source.Id] = existing.Id;
                    return existing.Id;
                }
            }
            if (src != dest && source is Family family)
            {
                Family existingFamily = dest.ElementsOf<Family>().FirstOrDefault(f => f.Name == family.Name);
                if (existingFamily != null)
                {
                    map[source.Id] = existingFamily.Id;
                    return existingFamily.Id;
                }
            }
            Element copy = dest.ImportElement(source);
            map[source.Id] = copy.Id;
            if (src != dest)
            {
                if (copy is FamilySymbol symbol)
                {
                    Family sourceFamily = src.GetElement(symbol.m_familyId) as Family;
                    if (sourceFamily != null)
                        symbol.m_familyId = CopyOne(sourceFamily, dest, map, options);
                }
                else if (source.m_typeId != ElementId.InvalidElementId && src.GetElement(source.m_typeId) is Element t)
                    copy.m_typeId = CopyOne(t, dest, map, options);
            }
            return copy.Id;
        }
    }

    public class CopyPasteOptions
    {
        public CopyPasteOptions() { }
        internal IDuplicateTypeNamesHandler Handler { get; private set; }
        public void SetDuplicateTypeNamesHandler(IDuplicateTypeNamesHandler handler) => Handler = handler;
    }

    public interface IDuplicateTypeNamesHandler
    {
        DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args);
    }

    public class DuplicateTypeNamesHandlerArgs
    {
        internal DuplicateTypeNamesHandlerArgs() { }
    }

    public enum DuplicateTypeAction
    {
        UseDestinationTypes = 0,
        Abort = 1,
    }
}
