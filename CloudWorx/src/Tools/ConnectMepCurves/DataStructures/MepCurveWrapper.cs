/*
 * Captures a curve together with its connectors nearest to and farthest from a reference point,
 * its direction and its line, so connector code can read them without recomputing. All values are
 * read once in the constructor, so later changes to the curve are not reflected.
 */
using Autodesk.Revit.DB;
using CloudWorx.Tools.ConnectMepCurves.Utils;

namespace CloudWorx.Tools.ConnectMepCurves.DataStructures
{
    internal sealed class MepCurveWrapper
    {
        public MepCurveWrapper(MEPCurve mepCurve, XYZ point)
        {
            MepCurve = mepCurve;
            NearConnector = ConnectorHelper.GetNearConnector(mepCurve, point);
            FarConnector = ConnectorHelper.GetFarConnector(mepCurve, point);
            Direction = mepCurve.GetDirection();
            MepLine = mepCurve.GetLine();
        }

        public MEPCurve MepCurve { get; }

        public Connector NearConnector { get; }

        public Connector FarConnector { get; }

        public XYZ Direction { get; }

        public Line MepLine { get; }
    }
}
