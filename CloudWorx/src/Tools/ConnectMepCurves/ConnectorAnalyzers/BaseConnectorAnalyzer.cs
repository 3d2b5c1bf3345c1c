/*
 * Decides how two MEP curves are joined and reshapes them for that joint. Analyze first checks
 * whether the curves are parallel. If they are not, it finds the closest points between them and,
 * from IsEndPoint on each point, picks an elbow, tee or cross. The moving and splitting steps each
 * run in their own transaction. Then the subclass hooks equalize sizes and build the connector,
 * which is stored in MepConnector. Subclasses decide how new curve pieces are created, how sizes
 * are set and which tee and cross classes are used.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Tools.ConnectMepCurves.Connectors;
using CloudWorx.Tools.ConnectMepCurves.Connectors.Connections;
using CloudWorx.Tools.ConnectMepCurves.Connectors.CrossConnectors;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Exceptions;
using CloudWorx.Tools.ConnectMepCurves.Connectors.TeeConnectors;
using CloudWorx.Tools.ConnectMepCurves.Utils;
using System.Collections.Generic;
using System.Linq;
using MepCurve = Autodesk.Revit.DB.MEPCurve;
using CloudWorx.Tools.ConnectMepCurves.Connectors.ElbowConnectors;

namespace CloudWorx.Tools.ConnectMepCurves.ConnectorAnalyzers
{
  internal abstract class BaseConnectorAnalyzer
  {
    private readonly UIDocument _uiDocument;
    protected readonly Document _document;
    protected readonly MepCurve _firstMepCurve;
    protected readonly MepCurve _secondMepCurve;
    protected readonly ConnectorToolData _connectorToolData;

    public BaseMepConnector MepConnector { get; private set; }

    protected BaseConnectorAnalyzer(UIDocument uiDocument, ConnectorToolData connectorToolData)
    {
      _uiDocument = uiDocument;
      _document = connectorToolData.Document;
      _firstMepCurve = connectorToolData.MainMepCurve;
      _secondMepCurve = connectorToolData.SideMepCurve;
      _connectorToolData = connectorToolData;
    }

    public void Analyze()
    {
      Curve firstCurve = _firstMepCurve.GetCurve();
      Curve secondCurve = _secondMepCurve.GetCurve();
      // Parallel curves are not analyzed further and always get an elbow.
      if (_firstMepCurve.ArePipeParallel(_secondMepCurve))
      {
        CreateElbowConnector();
        return;
      }
      var curvesIntersectionAnalyzer = new CurvesIntersectionAnalyzer(firstCurve, secondCurve);
      curvesIntersectionAnalyzer.ComputeClosestPoints();
      // If both closest points are end points, the result is an elbow, and if neither is, a cross.
      // Otherwise the curve whose point is not an end point becomes the main curve of a tee and is
      // split there.
      bool isStartFirstCurve = firstCurve.IsEndPoint(curvesIntersectionAnalyzer.PointOnFirstCurve);
      bool isStartSecondCurve = secondCurve.IsEndPoint(curvesIntersectionAnalyzer.PointOnSecondCurve);
      if (isStartFirstCurve && isStartSecondCurve)
        CreateElbowConnector();
      else if (!isStartFirstCurve && !isStartSecondCurve)
        CreateCrossConnector(curvesIntersectionAnalyzer.PointOnFirstCurve,
          curvesIntersectionAnalyzer.PointOnSecondCurve);
      else if (isStartFirstCurve)
        CreateTeeConnector(_secondMepCurve, _firstMepCurve, curvesIntersectionAnalyzer.PointOnSecondCurve);
      else
        CreateTeeConnector(_firstMepCurve, _secondMepCurve, curvesIntersectionAnalyzer.PointOnFirstCurve);
    }

    private void CreateElbowConnector()
    {
      ConnectCurves();
      // Sizes are equalized only after the fitting call succeeds; if ConnectCurves throws, neither
      // curve is resized and MepConnector is not set.
      PrepareCurvesParameters(new[] { _firstMepCurve, _secondMepCurve });
      MepConnector = new ElbowConnector(_document, _firstMepCurve, _secondMepCurve);
    }

    private void CreateCrossConnector(XYZ closestPointFirstCurve, XYZ closestPointSecondCurve)
    {
      // Both curves are shifted onto the midpoint of their closest points so that they share one
      // crossing point. Example: closest points (0,0,0) and (0,0,2) give (0,0,1), so the first
      // curve moves by +1 in Z and the second by −1.
      var closestPoint = (closestPointFirstCurve + closestPointSecondCurve) / 2;
      MoveCurve(_firstMepCurve, closestPointFirstCurve, closestPoint);
      MoveCurve(_secondMepCurve, closestPointSecondCurve, closestPoint);
      // Splitting after the move keeps the split point on both shifted curves. Each list holds the
      // shortened original at index 0 and the new piece at index 1.
      var firstCurves = SplitMepCurve(_firstMepCurve, closestPoint);
      var secondCurves = SplitMepCurve(_secondMepCurve, closestPoint);
      PrepareCurvesParameters(firstCurves.Concat(secondCurves));
      MepConnector = CreateCrossConnector(firstCurves, secondCurves);
    }

    protected abstract CrossConnectorWithAngle CreateCrossConnector(
      List<MepCurve> mainCurves, List<MepCurve> sideCurves);

    private void CreateTeeConnector(MepCurve mainCurve, MepCurve sideCurve, XYZ closestPointMainCurve)
    {
      // The main curve is split at its closest point, and then the side curve is stretched so that
      // one of its ends lands on that same point.
      List<MepCurve> curves = SplitMepCurve(mainCurve, closestPointMainCurve);
      MoveCurve(sideCurve, closestPointMainCurve);
      PrepareCurvesParameters(
        curves.Concat([sideCurve]));
      MepConnector = CreateTeeConnector(curves, sideCurve);
    }

    private void ConnectCurves()
    {
      var curves = new List<MepCurve> { _firstMepCurve, _secondMepCurve };
      var fittingPipeInRevit = new FittingPipeInRevit(_uiDocument);
      Line firstLine = _firstMepCurve.GetLine();
      Line secondLine = _secondMepCurve.GetLine();
      var allPoints = new List<XYZ>
      {
        firstLine.GetEndPoint(0), // 0
        firstLine.GetEndPoint(1), // 1
        secondLine.GetEndPoint(0), // 2
        secondLine.GetEndPoint(1), // 3
      };
      List<double> sizes = [
        _firstMepCurve.GetCurveSize(_connectorToolData.Shape), 
        _secondMepCurve.GetCurveSize(_connectorToolData.Shape)
      ];
      // A false result from the fitting call becomes FailConnectMepCurvesException, which stops
      // Analyze before any resizing or connector creation.
      if (!fittingPipeInRevit.ConnectCylinderInRevit(allPoints, sizes, curves))
        throw new FailConnectMepCurvesException(null);
    }

    private void MoveCurve(MepCurve mepCurve, XYZ pointOnCurve, XYZ newPoint)
    {
      using var transaction = new SafeTransaction(_document, "Moving MEP curve line");
      transaction.Start();
      mepCurve.Location.Move(newPoint - pointOnCurve);
      transaction.Commit();
    }

    /// <summary>
    /// Replaces the end nearer to newPoint and keeps the far end. Example: for a curve from (0,0,0)
    /// to (5,0,0) and newPoint (6,0,0), the start is 6 away and the end is 1 away, so the result
    /// runs from (0,0,0) to (6,0,0). On a tie the end point is replaced.
    /// </summary>
    private void MoveCurve(MepCurve mepCurve, XYZ newPoint)
    {
      Curve curve = mepCurve.GetCurve();
      XYZ startPoint = curve.GetEndPoint(0);
      XYZ endPoint = curve.GetEndPoint(1);
      Line newCurveLine = startPoint.DistanceTo(newPoint) < endPoint.DistanceTo(newPoint)
        ? Line.CreateBound(endPoint, newPoint)
        : Line.CreateBound(startPoint, newPoint);
      ChangeMepCurveLine(mepCurve, newCurveLine);
    }

    private List<MepCurve> SplitMepCurve(MepCurve mepCurve, XYZ splitPoint)
    {
      // Both ends are read before the line is changed, because afterwards the element's curve
      // stops at the split point and the original end would be lost.
      Curve curve = mepCurve.GetCurve();
      XYZ startPoint = curve.GetEndPoint(0);
      XYZ endPoint = curve.GetEndPoint(1);
      ChangeMepCurveLine(mepCurve, Line.CreateBound(startPoint, splitPoint));
      // The new piece runs from the old end to the split point, so both pieces meet at the split
      // point. It is placed on the original curve's reference level.
      return [mepCurve, CreateMepCurve(mepCurve, Line.CreateBound(endPoint, splitPoint), mepCurve.ReferenceLevel.Id)];
    }

    protected abstract TeeConnectorWithAngle CreateTeeConnector(List<MepCurve> mainCurves, MepCurve sideCurve);

    private void ChangeMepCurveLine(MepCurve mepCurve, Line newLine)
    {
      var locationCurve = (LocationCurve)mepCurve.Location;
      using var transaction = new SafeTransaction(_document, "Changing MEP curve line");
      transaction.Start();
      locationCurve.Curve = newLine;
      transaction.Commit();
    }

    protected abstract MepCurve CreateMepCurve(MepCurve curveToGetParameters, Line newCurveLine, ElementId levelId);

    protected abstract void PrepareCurvesParameters(IEnumerable<MepCurve> curves);
  }
}
