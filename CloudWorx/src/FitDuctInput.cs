using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace CloudWorx
{
    /// <summary>
    /// Data handed to the fit duct settings dialog: the document, its levels, the duct system types
    /// and the offered duct types.
    /// </summary>
    public class FitDuctInput
    {
        public Document Document { get; set; }

        public List<Level> Levels { get; set; }

        public List<MEPSystemType> MepSystemTypes { get; set; }

        public List<DuctType> DuctTypes { get; set; }
    }
}
