/*
 * Holds the settings form's choices: level, profile kind, curve type, and whether created elements
 * get aligned.
 */
using Autodesk.Revit.DB;

namespace CloudWorx
{
    public class FitCableHolderOutput
    {
        public Level Level { get; set; }

        public FitProfileType FitProfileType { get; set; }

        public MEPCurveType MEPCurveType { get; set; }

        public bool AlignCableHolder { get; set; }
    }
}
