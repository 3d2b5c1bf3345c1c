/*
 * A tee fitting whose single side curve is detached after perpendicular insertion and then
 * reconnected through one elbow. Angle exposes the side angle in radians for the base class's
 * near-90 check.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CloudWorx.Tools.ConnectMepCurves.Connectors.ConnectorIntefaces;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Utils;

namespace CloudWorx.Tools.ConnectMepCurves.Connectors.TeeConnectors;

internal sealed class TeeConnectorWithElbow : TeeConnectorWithAngle, IMepConnectorWithElbow
{
    public TeeConnectorWithElbow(Document document, MEPCurve firstMainCurve, MEPCurve secondMainCurve, MEPCurve sideCurve)
        : base(document, firstMainCurve, secondMainCurve, sideCurve)
    {
    }

    public double Angle => _angle;

    public void DisconnectSideConnectors(FamilyInstance connectorFamilyInstance)
    {
        // Only the side curve's connector is detached.
        connectorFamilyInstance.DisconnectConnector(_sideCurve.NearConnector);
    }

    public IEnumerable<MepCurveWrapper> GetSideCurves()
    {
        return new[] { _sideCurve };
    }

}
