using System.Linq;
using Autodesk.Revit.DB;

namespace CloudWorx
{
    internal static class FitDuctUtil
    {
        /// <summary>
        /// The profile shape of a curve type, e.g. Round for a round duct type.
        /// </summary>
        public static ConnectorProfileType GetShape(Document document, MEPCurveType mepCurveType)
        {
            return mepCurveType.Shape;
        }

        /// <summary>
        /// The facing direction of a rectangular curve element: the height direction of its end
        /// connectors, perpendicular to the width side.
        /// </summary>
        public static XYZ GetFaceDirectionFromMEPCurve(MEPCurve mepCurve)
        {
            var connector = mepCurve.ConnectorManager.Connectors.Cast<Connector>().First();
            return connector.CoordinateSystem.BasisY;
        }
    }
}
