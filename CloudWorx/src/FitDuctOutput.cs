using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace CloudWorx
{
    /// <summary>
    /// Choices returned by the fit duct settings dialog and used for every duct placed in one
    /// command run.
    /// </summary>
    public class FitDuctOutput
    {
        public Level Level { get; set; }

        public ConnectorProfileType FitDuctType { get; set; }

        public MEPSystemType MepSystemType { get; set; }

        public DuctType DuctType { get; set; }
    }
}
