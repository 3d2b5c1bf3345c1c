/*
 * Supplies the duct-specific steps that the base analyzer calls. New pieces are created as ducts
 * that copy the source duct's system type and duct type. Sizes are averaged according to the
 * profile shape, and tees and crosses are built with the elbow variants of the connector classes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using CloudWorx.Tools.ConnectMepCurves.Connectors.CrossConnectors;
using CloudWorx.Tools.ConnectMepCurves.Connectors.TeeConnectors;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Utils;
using System.Collections.Generic;
using MepCurve = Autodesk.Revit.DB.MEPCurve;

namespace CloudWorx.Tools.ConnectMepCurves.ConnectorAnalyzers
{
  internal class DuctConnectorAnalyzer : BaseConnectorAnalyzer
  {
    public DuctConnectorAnalyzer(UIDocument uiDocument, ConnectorToolData connectorToolData)
      : base(uiDocument, connectorToolData) { }

    protected override MepCurve CreateMepCurve(MepCurve curveToGetParameters, Line newCurveLine, ElementId levelId)
    {
      // Casts the source to Duct, so a source that is not a duct throws InvalidCastException. The
      // conduit subclass overrides this method and avoids the cast.
      return CreateDuct((Duct)curveToGetParameters, newCurveLine, levelId);
    }

    protected override void PrepareCurvesParameters(IEnumerable<MepCurve> curves)
    {
      // Round profiles share one diameter; any other shape gets both its height and its width set
      // to the mean of the two original curves.
      if (_connectorToolData.Shape == ConnectorProfileType.Round)
        ChangeDiameter(curves);
      else
      {
        ChangeHeight(curves);
        ChangeWidth(curves);
      }
    }

    protected override CrossConnectorWithAngle CreateCrossConnector(
      List<MepCurve> mainCurves, List<MepCurve> sideCurves)
    {
      return new CrossConnectorWithElbow(_document, mainCurves[0], mainCurves[1], 
        sideCurves[0], sideCurves[1]);
    }

    protected override TeeConnectorWithAngle CreateTeeConnector(List<MepCurve> mainCurves, MepCurve sideCurve)
    {
      return new TeeConnectorWithElbow(_document, mainCurves[0], mainCurves[1], sideCurve);
    }

    private MepCurve CreateDuct(Duct ductToGetParameters, Line line, ElementId levelId)
    {
      Duct? duct = null;
      // The duct is created inside the transaction callback and captured through the closure
      // variable, which is returned after the callback has run.
      Util.DoTransaction(_document, "Create duct", () =>
      {
        duct = Duct.Create(_document,
          ductToGetParameters.MEPSystem.GetTypeId(), ductToGetParameters.DuctType.Id,
          levelId,
          line.GetEndPoint(0), line.GetEndPoint(1));
      });
      return duct!;
    }
  
    private void ChangeHeight(IEnumerable<MepCurve> curves)
    {
      // Example: heights 0.5 and 0.3 give 0.4, and each curve not exactly at 0.4 is resized, the
      // two originals included.
      double height = (_firstMepCurve.Height + _secondMepCurve.Height) / 2;
      foreach (MepCurve curve in curves)
      {
        if (curve.Height != height)
          curve.SetDuctHeight(_document, height);
      }
    }

    private void ChangeWidth(IEnumerable<MepCurve> curves)
    {
      double width = (_firstMepCurve.Width + _secondMepCurve.Width) / 2;
      foreach (MepCurve curve in curves)
      {
        if (curve.Width != width)
          curve.SetDuctWidth(_document, width);
      }
    }

    private void ChangeDiameter(IEnumerable<MepCurve> curves)
    {
      double diameter = (_firstMepCurve.Diameter + _secondMepCurve.Diameter) / 2;
      foreach (MepCurve curve in curves)
      {
        if (curve.Diameter != diameter)
          curve.SetDuctDiameter(_document, diameter);
      }
    }
  }
}
