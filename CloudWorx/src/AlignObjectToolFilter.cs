/*
 * Selection filter rejecting point cloud instances and levels and accepting every other element,
 * judging references by the element they resolve to.
 */
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

namespace CloudWorx
{
    public class AlignObjectToolFilter : ISelectionFilter
    {
        private readonly Document _document;

        public AlignObjectToolFilter(Document document)
        {
            _document = document;
        }

        public bool AllowElement(Element elem)
        {
            if (elem is PointCloudInstance)
            {
                return false;
            }

            if (elem is Level)
            {
                return false;
            }

            return true;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // An unresolved reference yields null, which fails both type checks and is therefore
            // allowed.
            Element elem = _document.GetElement(reference);
            return AllowElement(elem);
        }
    }
}
