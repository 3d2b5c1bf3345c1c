using Autodesk.Revit.DB;

namespace Garrolor.Coe
{
    /// <summary>
    /// Contains constants that can be used to look up parameter and other related values.
    /// </summary>
    public static class FlangeConst
    {

        #region Flange
        /// <summary>
        /// Family parameter names used for lookup; they must match the family files exactly.
        /// </summary>
        public const string FlangeDiameter = "Flange Diameter";
        public const string FlangeThickness = "Flange Thickness";
        public const string NeckFlangeLength = "Length";
        public const string PipeRadius = "Radius";
        public const string RaisedFace  = "Raised Face";
        public const string HubDiameter  = "Hub Base OD";

        #endregion
    }
}
