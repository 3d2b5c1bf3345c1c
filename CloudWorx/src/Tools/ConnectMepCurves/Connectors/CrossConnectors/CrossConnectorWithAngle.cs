/*
 * Lets a cross fitting be inserted when the side curves meet the main line at an angle other than
 * 90 degrees. Both side curves are rotated to 90 degrees, the fitting is inserted, and the curves
 * are rotated back. The fitting's side connector angles are then set to match.
 */
using System;
using Autodesk.Revit.DB;
using CloudWorx.Tools.ConnectMepCurves.Connectors.ConnectorIntefaces;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Utils;
using SelviZa.LinearAlgebra;

namespace CloudWorx.Tools.ConnectMepCurves.Connectors.CrossConnectors;

internal class CrossConnectorWithAngle : CrossConnector, IMepConnectorWithAngle
{
    protected readonly double _angle;
    protected readonly double _rotationAngle;

    public CrossConnectorWithAngle(Document document, MEPCurve firstMainCurve, MEPCurve secondMainCurve, MEPCurve firstSideCurve,
        MEPCurve secondSideCurve)
        : base(document, firstMainCurve, secondMainCurve, firstSideCurve, secondSideCurve)
    {
        // AngleTo gives radians in 0..π. With 60 degrees, the rotation angle is 30 degrees.
        _angle = _firstMainCurve.Direction.AngleTo(_firstSideCurve.Direction);
        _rotationAngle = MathUtilities.DegreesToRadians(90) - _angle;
    }

    public void RotateToBePerpendicular()
    {
        var rotationAxis = GetRotationAxis();
        // Both side curves turn by the same angle about the same axis. RotateBack applies the
        // opposite sign, so the two calls cancel out.
        _firstSideCurve.MepCurve.Location.Rotate(rotationAxis, -_rotationAngle);
        _secondSideCurve.MepCurve.Location.Rotate(rotationAxis, -_rotationAngle);
    }

    public void RotateBack()
    {
        var rotationAxis = GetRotationAxis();
        _firstSideCurve.MepCurve.Location.Rotate(rotationAxis, _rotationAngle);
        _secondSideCurve.MepCurve.Location.Rotate(rotationAxis, _rotationAngle);
    }

    public void SetConnectorAngle(FamilyInstance connectorFamilyInstance)
    {
        // The rotation back comes first, so the connectors are set while the curves sit at their
        // original angle. With 60 degrees, the first side connector gets 120 degrees and the
        // second gets 60.
        RotateBack();
        var firstSideConnector = connectorFamilyInstance.GetConnectorConnectedTo(_firstSideCurve.NearConnector);
        firstSideConnector.Angle = Math.PI - _angle;
        var secondSideConnector = connectorFamilyInstance.GetConnectorConnectedTo(_secondSideCurve.NearConnector);
        secondSideConnector.Angle = _angle;
    }

    private Line GetRotationAxis()
    {
        // The axis runs through the insert point, normal to the main and side directions. Parallel
        // directions give a zero-length line, which CreateBound rejects.
        return Line.CreateBound(_insertPoint + _firstMainCurve.Direction.CrossProduct(_firstSideCurve.Direction), _insertPoint);
    }
}
