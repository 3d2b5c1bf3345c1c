/*
 * Supplies the pipe-specific steps for the base analyzer. New pieces are pipes that copy the
 * source pipe's system type, pipe type, segment and insulation. Diameters are averaged, and tees
 * and crosses use the angle-based connector classes. The document's pipe insulations are collected
 * once at construction and searched by host id each time a new piece is created.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using CloudWorx.Tools.ConnectMepCurves.Connectors.CrossConnectors;
using CloudWorx.Tools.ConnectMepCurves.Connectors.TeeConnectors;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Utils;
using System.Collections.Generic;
using System.Linq;
using MepCurve = Autodesk.Revit.DB.MEPCurve;

namespace CloudWorx.Tools.ConnectMepCurves.ConnectorAnalyzers
{
  internal sealed class PipeConnectorAnalyzer : BaseConnectorAnalyzer
  {
    private readonly IEnumerable<PipeInsulation> _pipeInsulations;

    public PipeConnectorAnalyzer(UIDocument uiDocument, ConnectorToolData connectorToolData)
      : base(uiDocument, connectorToolData)
    {
      // The list is filled when the analyzer is built, so insulations created afterwards, such as
      // those added in CreatePipe, are not in it.
      _pipeInsulations = GetPipeInsulations();
    }

    protected override MepCurve CreateMepCurve(MepCurve curveToGetParameters, Line newCurveLine, ElementId levelId)
    {
      return CreatePipe((Pipe)curveToGetParameters, newCurveLine, levelId);
    }

    protected override void PrepareCurvesParameters(IEnumerable<MepCurve> curves)
    {
      double size = (_firstMepCurve.Diameter + _secondMepCurve.Diameter) / 2;
      foreach (MepCurve curve in curves)
      {
        if (curve.Diameter != size)
          curve.SetPipeDiameter(_document, size);
      }
    }

    protected override CrossConnectorWithAngle CreateCrossConnector(
      List<MepCurve> mainCurves, List<MepCurve> sideCurves)
    {
      return new CrossConnectorWithAngle(_document, mainCurves[0], mainCurves[1],
        sideCurves[0], sideCurves[1]);
    }

    protected override TeeConnectorWithAngle CreateTeeConnector(List<MepCurve> mainCurves, MepCurve sideCurve)
    {
      return new TeeConnectorWithAngle(_document, mainCurves[0], mainCurves[1], sideCurve);
    }

    private IEnumerable<PipeInsulation> GetPipeInsulations()
    {
      return new FilteredElementCollector(_document)
        .OfClass(typeof(PipeInsulation))
        .ToElements()
        .Cast<PipeInsulation>();
    }

    private MepCurve CreatePipe(Pipe pipeToGetParameters, Line line, ElementId levelId)
    {
      Pipe? pipe = null;
      Util.DoTransaction(_document, "Create pipe", () =>
      {
        // The segment is not among the creation arguments, so it is set from the source pipe right
        // after creation through the segment parameter.
        pipe = Pipe.Create(_document,
          pipeToGetParameters.MEPSystem.GetTypeId(), pipeToGetParameters.PipeType.Id,
          levelId,
          line.GetEndPoint(0), line.GetEndPoint(1));
        pipe.get_Parameter(BuiltInParameter.RBS_PIPE_SEGMENT_PARAM)
          .Set(pipeToGetParameters.PipeSegment.Id);
        // Runs in the same transaction as the pipe creation, so the new pipe and its insulation
        // are committed together.
        PipeInsulation? pipeInsulation = GetPipeInslationFromPipe(pipeToGetParameters);   
        if (pipeInsulation != null) 
        {
            // The thickness and the insulation type of the source insulation are copied.
            PipeInsulation.Create(_document, pipe.Id, pipeInsulation.GetTypeId(), pipeInsulation.Thickness);
        }
      });
      return pipe!;
    }

    private PipeInsulation? GetPipeInslationFromPipe(Pipe pipe)
    {
      // A linear search that returns the first insulation hosted by the given pipe, or null when
      // there is none.
      foreach (var pipeInsulation in _pipeInsulations)
        if (pipeInsulation.HostElementId == pipe.Id)
          return pipeInsulation;
      return null;
    }
  }
}
