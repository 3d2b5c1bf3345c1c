/*
 * Models a tee that joins two main curves and a side branch. The constructor fixes the type as Tee
 * with the Junctions rule group and places the insert point between the two main curves. It wraps
 * all three curves around that point so each one knows its nearest connector, then records the
 * curve list for the base class. CreateConnector hands those three near connectors to Revit, which
 * places the fitting with the first two as the run and the third as the branch.
 */
using Autodesk.Revit.DB;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Utils;
using CloudWorx.Tools.ConnectMepCurves.Connectors.ConnectorIntefaces;
using System.Collections.Generic;

namespace CloudWorx.Tools.ConnectMepCurves.Connectors.TeeConnectors
{
    internal abstract class TeeConnector : BaseMepConnector, IBaseMepConnector
    {
        protected readonly MepCurveWrapper _firstMainCurve;
        protected readonly MepCurveWrapper _secondMainCurve;
        protected readonly MepCurveWrapper _sideCurve;

        protected TeeConnector(Document document, MEPCurve firstMainCurve, MEPCurve secondMainCurve, MEPCurve sideCurve) 
            : base(document, MepConnectorType.Tee, RoutingPreferenceRuleGroupType.Junctions)
        {
            _insertPoint = ConnectorHelper.GetCentralPoint(firstMainCurve, secondMainCurve);

            var mepCurves = new List<MepCurveWrapper>()
            {
                new MepCurveWrapper(firstMainCurve, _insertPoint),
                new MepCurveWrapper(secondMainCurve, _insertPoint),
                new MepCurveWrapper(sideCurve, _insertPoint)
            };

            _firstMainCurve = mepCurves[0];
            _secondMainCurve = mepCurves[1];
            _sideCurve = mepCurves[2];

            // Only the first main curve is tested against the side branch; the second main curve
            // plays no part in this flag.
            IsPerpendicularConnector = _firstMainCurve.MepLine.IsMepCurvePerpendicular(_sideCurve.MepLine);

            SetMepCurves(mepCurves);
        }

        public override FamilyInstance CreateConnector() 
            => _document.Create.NewTeeFitting(_firstMainCurve.NearConnector, _secondMainCurve.NearConnector, _sideCurve.NearConnector);
    }
}
