/*
 * Describes a cross fitting joining two main curves and two side curves that meet at one point.
 * The constructor computes the insert point from the two main curves and wraps all four curves
 * around it. Perpendicularity is decided from the first main and first side curve only.
 * CreateConnector hands the wrappers' near connectors to Revit's NewCrossFitting.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CloudWorx.Tools.ConnectMepCurves.Connectors.ConnectorIntefaces;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Utils;

namespace CloudWorx.Tools.ConnectMepCurves.Connectors.CrossConnectors;

internal abstract class CrossConnector : BaseMepConnector
{
    protected readonly MepCurveWrapper _firstMainCurve;
    protected readonly MepCurveWrapper _secondMainCurve;
    protected readonly MepCurveWrapper _firstSideCurve;
    protected readonly MepCurveWrapper _secondSideCurve;

    protected CrossConnector(Document document, MEPCurve firstMainCurve, MEPCurve secondMainCurve, MEPCurve firstSideCurve,
        MEPCurve secondSideCurve)
        : base(document, MepConnectorType.Cross, RoutingPreferenceRuleGroupType.Crosses, true)
    {
        _insertPoint = ConnectorHelper.GetCentralPoint(firstMainCurve, secondMainCurve);
        // The order main, main, side, side is kept both in the fields and in what SetMepCurves
        // receives.
        var mepCurves = new List<MepCurveWrapper>
        {
            new MepCurveWrapper(firstMainCurve, _insertPoint),
            new MepCurveWrapper(secondMainCurve, _insertPoint),
            new MepCurveWrapper(firstSideCurve, _insertPoint),
            new MepCurveWrapper(secondSideCurve, _insertPoint)
        };
        _firstMainCurve = mepCurves[0];
        _secondMainCurve = mepCurves[1];
        _firstSideCurve = mepCurves[2];
        _secondSideCurve = mepCurves[3];
        IsPerpendicularConnector = _firstMainCurve.MepLine.IsMepCurvePerpendicular(_firstSideCurve.MepLine);
        SetMepCurves(mepCurves);
    }

    public override FamilyInstance CreateConnector()
    {
        return _document.Create.NewCrossFitting(_firstMainCurve.NearConnector, _secondMainCurve.NearConnector,
            _firstSideCurve.NearConnector, _secondSideCurve.NearConnector);
    }
}
