/*
 * Carries the document, its levels and the candidate conduit and cable tray types into the
 * settings form.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CloudWorx
{
    public class FitCableHolderInput
    {
        public Document Document { get; set; }

        public List<Level> Levels { get; set; }

        public List<MEPCurveType> MepCurveTypes { get; set; }
    }
}
