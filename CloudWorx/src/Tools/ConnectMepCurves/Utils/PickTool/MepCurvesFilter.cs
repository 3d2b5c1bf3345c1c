/*
 * A selection filter that lets users pick only ducts, pipes, conduits and duct or pipe insulation.
 * A picked reference is resolved to its element and judged by the same type test.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;

namespace CloudWorx.Tools.ConnectMepCurves.Utils.PickTool
{
    public sealed class MepCurvesFilter : ISelectionFilter
    {
        private readonly Document _document;

        public MepCurvesFilter(Document document)
        {
            _document = document;
        }

        public bool AllowElement(Element elem)
        {
            // Insulation is allowed because the pick tool maps an insulation pick to its host pipe
            // or duct.
            return elem is Duct or Pipe or DuctInsulation or PipeInsulation or Conduit;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            var element = _document.GetElement(reference);
            return AllowElement(element);
        }
    }
}
