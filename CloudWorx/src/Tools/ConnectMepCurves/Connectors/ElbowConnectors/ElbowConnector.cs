/*
 * Describes an elbow fitting between two curves meeting at a central insert point, with the first
 * curve as main and the second as side. It implements no angle or elbow interface, so
 * BaseConnectorCreator inserts it through the plain path even when IsPerpendicularConnector is
 * false. NewElbowFitting receives both near connectors.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CloudWorx.Tools.ConnectMepCurves.Connectors.ConnectorIntefaces;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Utils;

namespace CloudWorx.Tools.ConnectMepCurves.Connectors.ElbowConnectors;

internal sealed class ElbowConnector : BaseMepConnector
{
    private readonly MepCurveWrapper _mainCurve;
    private readonly MepCurveWrapper _sideCurve;

    public ElbowConnector(Document document, MEPCurve firstMainCurve, MEPCurve secondMainCurve)
        : base(document, MepConnectorType.Elbow, RoutingPreferenceRuleGroupType.Elbows, !firstMainCurve.ArePipeParallelWithTolerance(secondMainCurve, 5d))
    {
        _insertPoint = ConnectorHelper.GetCentralPoint(firstMainCurve, secondMainCurve);
        var curveWrappers = new List<MepCurveWrapper>
        {
            new MepCurveWrapper(firstMainCurve, _insertPoint),
            new MepCurveWrapper(secondMainCurve, _insertPoint)
        };
        _mainCurve = curveWrappers[0];
        _sideCurve = curveWrappers[1];
        IsPerpendicularConnector = _mainCurve.MepLine.IsMepCurvePerpendicular(_sideCurve.MepLine);
        SetMepCurves(curveWrappers);
    }

    public override FamilyInstance CreateConnector()
    {
        return _document.Create.NewElbowFitting(_mainCurve.NearConnector, _sideCurve.NearConnector);
    }
}
