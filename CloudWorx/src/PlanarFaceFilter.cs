/*
 * The filter keeps every element and judges only the picked geometry, so a face pick gets through
 * only on a planar face.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace CloudWorx
{
    /// <summary>
    /// Lets a face pick accept planar faces only.
    /// </summary>
    public class PlanarFaceFilter : ISelectionFilter
    {
        private readonly Document _document;

        public PlanarFaceFilter(Document document)
        {
            _document = document;
        }

        public bool AllowElement(Element elem) { return true; }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // If the reference does not resolve to an element, the null-conditional gives null,
            // which is not a PlanarFace, so the pick is rejected.
            Element element = _document.GetElement(reference);
            return element?.GetGeometryObjectFromReference(reference) is PlanarFace;
        }
    }
}
