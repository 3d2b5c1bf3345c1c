/*
 * Adapts the duct analyzer to conduits. It keeps the elbow-based tee and cross classes from
 * DuctConnectorAnalyzer but creates new pieces as conduits and equalizes their diameters.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using CloudWorx.Tools.ConnectMepCurves.Connectors.CrossConnectors;
using CloudWorx.Tools.ConnectMepCurves.Connectors.TeeConnectors;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Utils;
using System.Collections.Generic;
using MepCurve = Autodesk.Revit.DB.MEPCurve;

namespace CloudWorx.Tools.ConnectMepCurves.ConnectorAnalyzers
{
  internal sealed class ConduitConnectorAnalyzer : DuctConnectorAnalyzer
  {
    public ConduitConnectorAnalyzer(UIDocument uiDocument, ConnectorToolData connectorToolData)
      : base(uiDocument, connectorToolData) { }

    protected override MepCurve CreateMepCurve(MepCurve curveToGetParameters, Line newCurveLine, ElementId levelId)
    {
      // The source curve is not used here. The new piece takes the tool data's curve type, and
      // PrepareCurvesParameters sets its diameter later.
      return CreateConduit(newCurveLine, levelId);
    }

    protected override void PrepareCurvesParameters(IEnumerable<MepCurve> curves)
    {
      // The target is the mean of the two original diameters; for example, 0.1 and 0.2 give 0.15.
      // The exact comparison skips only curves that already have that value.
      double size = (_firstMepCurve.Diameter + _secondMepCurve.Diameter) / 2;
      foreach (MepCurve curve in curves)
      {
        if (curve.Diameter != size)
          curve.SetConduitDiameter(_document, size);
      }
    }

    private MepCurve CreateConduit(Line line, ElementId levelId)
    {
      Conduit? conduit = null;
      Util.DoTransaction(_document, "Create conduit", () =>
      {
        conduit = Conduit.Create(_document, _connectorToolData.MepCurveType.Id,
          line.GetEndPoint(0), line.GetEndPoint(1), levelId);
      });
      return conduit!;
    }
  }
}
