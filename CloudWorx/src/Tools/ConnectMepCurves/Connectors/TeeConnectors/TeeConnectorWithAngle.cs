/*
 * The single-side version of CrossConnectorWithAngle, for tees. Only the side curve is rotated to
 * 90 degrees for insertion and rotated back afterwards. The new fitting's side connector then
 * receives the angle.
 */
using System;
using Autodesk.Revit.DB;
using CloudWorx.Tools.ConnectMepCurves.Connectors.ConnectorIntefaces;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Utils;
using SelviZa.LinearAlgebra;

namespace CloudWorx.Tools.ConnectMepCurves.Connectors.TeeConnectors;

internal class TeeConnectorWithAngle : TeeConnector, IMepConnectorWithAngle
{
    protected readonly double _angle;
    protected readonly double _rotationAngle;

    public TeeConnectorWithAngle(Document document, MEPCurve firstMainCurve, MEPCurve secondMainCurve, MEPCurve sideCurve)
        : base(document, firstMainCurve, secondMainCurve, sideCurve)
    {
        _angle = _firstMainCurve.Direction.AngleTo(_sideCurve.Direction);
        // Example: a side curve at 45 degrees gives a rotation angle of 45 degrees.
        _rotationAngle = MathUtilities.DegreesToRadians(90) - _angle;
    }

    public void RotateToBePerpendicular()
    {
        _sideCurve.MepCurve.Location.Rotate(GetRotationAxis(), -_rotationAngle);
    }

    public void RotateBack()
    {
        _sideCurve.MepCurve.Location.Rotate(GetRotationAxis(), _rotationAngle);
    }

    public void SetConnectorAngle(FamilyInstance connectorFamilyInstance)
    {
        RotateBack();
        var sideConnector = connectorFamilyInstance.GetConnectorConnectedTo(_sideCurve.NearConnector);
        // With 45 degrees, the side connector is set to 135 degrees (π minus the angle).
        sideConnector.Angle = Math.PI - _angle;
    }

    private Line GetRotationAxis()
    {
        return Line.CreateBound(_insertPoint + _firstMainCurve.Direction.CrossProduct(_sideCurve.Direction), _insertPoint);
    }
}
