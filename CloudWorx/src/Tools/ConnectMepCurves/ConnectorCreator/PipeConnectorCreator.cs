/*
 * Adds pipe-specific steps to the duct connector creator. When the default main fitting is set,
 * the pipe's segment is first made sure to be among the type's routing preference segment rules.
 * After a fitting is created, it receives insulation if the connected curves have some and the
 * fitting has none.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using System.Linq;

namespace CloudWorx.Tools.ConnectMepCurves.ConnectorCreator
{
  internal sealed class PipeConnectorCreator : DuctConnectorCreator
  {
    public PipeConnectorCreator(ConnectorToolData connectorToolData)
      : base(connectorToolData) { }

    protected override void SetDefaultMainConnectorFamily()
    {
      base.SetDefaultMainConnectorFamily();
      ValidateSegmentInRoutingPreferences();
    }

    protected override void PostCreationAction(FamilyInstance instance)
    {
      base.PostCreationAction(instance);
      var insulations = _baseMepConnector.MepCurves
        .Select(v => Util.GetMepCurveInsulation(v))
        .Where(v => v != null)
        .ToList();

      if (insulations.Count > 0)
      {
        if (Util.GetElementInsulation(instance, _document) == null)
        {
          Util.DoTransaction(_document, "Set pipe insulation", () =>
          {
            ElementId thicknessTypeId = insulations.First().GetTypeId();
            // Uses the first insulation's type, and the thickness is the mean over the insulated
            // curves only; for example, 0.05 and 0.1 give 0.075.
            double thickness = insulations.Sum(v => v.Thickness) / insulations.Count;
            PipeInsulation.Create(_document, instance.Id, thicknessTypeId, thickness);
          });
        }
      }
    }

    private void ValidateSegmentInRoutingPreferences()
    {
      if (_baseMepConnector.MepCurves.First() is not Pipe pipe)
        return;

      ElementId pipeSegmentId = pipe.PipeSegment.Id;
      RoutingPreferenceManager manager = _connectorToolData.MepCurveType.RoutingPreferenceManager;
      int numberOfRules = manager.GetNumberOfRules(RoutingPreferenceRuleGroupType.Segments);
      // Returns as soon as a segment rule refers to the pipe's segment; a rule for it is added
      // only when no rule matches.
      for (int i = 0; i < numberOfRules; i++)
      {
        RoutingPreferenceRule rule = manager.GetRule(RoutingPreferenceRuleGroupType.Segments, i);
        if (((PipeSegment)_document.GetElement(rule.MEPPartId)).Id == pipeSegmentId)
          return;
      }

      Util.DoTransaction(_document, "PipeSegment adding to routing preferences", () =>
      {
        var ruleToAdd = new RoutingPreferenceRule(pipeSegmentId, "");
        manager.AddRule(RoutingPreferenceRuleGroupType.Segments, ruleToAdd);
      });
    }
  }
}
