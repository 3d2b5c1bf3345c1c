/*
 * A cross fitting that is inserted perpendicular and then linked to both side curves through
 * separate elbows. It exposes the side angle, detaches both side curves from the fitting and lists
 * them for elbow insertion.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CloudWorx.Tools.ConnectMepCurves.Connectors.ConnectorIntefaces;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Utils;

namespace CloudWorx.Tools.ConnectMepCurves.Connectors.CrossConnectors;

internal sealed class CrossConnectorWithElbow : CrossConnectorWithAngle, IMepConnectorWithElbow
{
    public CrossConnectorWithElbow(Document document, MEPCurve firstMainCurve, MEPCurve secondMainCurve, MEPCurve firstSideCurve,
        MEPCurve secondSideCurve)
        : base(document, firstMainCurve, secondMainCurve, firstSideCurve, secondSideCurve)
    {
    }

    /// <summary>
    /// In radians. BaseConnectorCreator converts it to degrees for its 88..92 check.
    /// </summary>
    public double Angle => _angle;

    /// <summary>
    /// Both sides are detached before the curves are rotated back and reconnected through elbows.
    /// </summary>
    public void DisconnectSideConnectors(FamilyInstance connectorFamilyInstance)
    {
        connectorFamilyInstance.DisconnectConnector(_firstSideCurve.NearConnector);
        connectorFamilyInstance.DisconnectConnector(_secondSideCurve.NearConnector);
    }

    public IEnumerable<MepCurveWrapper> GetSideCurves()
    {
        return new[]
        {
            _firstSideCurve,
            _secondSideCurve
        };
    }

}
