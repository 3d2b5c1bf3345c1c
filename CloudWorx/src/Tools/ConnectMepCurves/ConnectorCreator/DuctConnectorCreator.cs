/*
 * Makes the chosen fitting families available to duct routing by adding them as rules to the curve
 * type's RoutingPreferenceManager, both in the connector's own rule group and in the elbow group.
 * Setup adds a rule only when no rule in the group already refers to the symbol. Validation
 * re-runs the same scan, so repeated setup does not add a duplicate rule.
 */
using Autodesk.Revit.DB;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Exceptions;
using CloudWorx.Tools.ConnectMepCurves.Utils;

namespace CloudWorx.Tools.ConnectMepCurves.ConnectorCreator;

internal class DuctConnectorCreator : BaseConnectorCreator
{
    public DuctConnectorCreator(ConnectorToolData connectorToolData)
        : base(connectorToolData)
    {
    }

    protected override void SetDefaultMainConnectorFamily()
    {
        // The group comes from the connector, for example RoutingPreferenceRuleGroupType.Crosses
        // for a cross.
        SetupRoutingPreferences(_connectorToolData.MepConnector.RoutingPreferenceRuleGroupType, _connectorToolData.ConnectorFamilySymbol);
    }

    protected override void ValidateDefaultMainConnectorFamily()
    {
        if (!IsFamilyAddedToRoutingManager(
            _connectorToolData.MepConnector.RoutingPreferenceRuleGroupType, _connectorToolData.ConnectorFamilySymbol))
        {
            throw new CannotCreateDefaultConnectorException(_connectorToolData.MepConnector.ConnectorType, null);
        }
    }

    protected override void SetAdditionalElbowFamily(FamilySymbol elbowFamily)
    {
        SetupRoutingPreferences(RoutingPreferenceRuleGroupType.Elbows, elbowFamily);
    }

    protected override bool ValidateAdditionalElbowFamily(FamilySymbol elbowFamily)
    {
        return IsFamilyAddedToRoutingManager(RoutingPreferenceRuleGroupType.Elbows, elbowFamily);
    }

    /// <summary>
    /// Each new rule is named "Connector rule" and is added in its own DoTransaction call. A symbol
    /// already present leaves the manager untouched.
    /// </summary>
    private void SetupRoutingPreferences(RoutingPreferenceRuleGroupType ruleGroupType, FamilySymbol connectorFamilySymbol)
    {
        if (!IsFamilyAddedToRoutingManager(ruleGroupType, connectorFamilySymbol))
        {
            _document.DoTransaction("Changing connector Routing Preference", () =>
            {
                var newRule = new RoutingPreferenceRule(connectorFamilySymbol.Id, "Connector rule");
                _connectorToolData.MepCurveType.RoutingPreferenceManager.AddRule(ruleGroupType, newRule);
            });
        }
    }

    /// <summary>
    /// Scans the group linearly, comparing each rule's MEPPartId with the symbol Id. An empty group
    /// returns false.
    /// </summary>
    private bool IsFamilyAddedToRoutingManager(RoutingPreferenceRuleGroupType ruleGroupType, FamilySymbol connectorFamilySymbol)
    {
        var routingPreferenceManager = _connectorToolData.MepCurveType.RoutingPreferenceManager;
        var number = routingPreferenceManager.GetNumberOfRules(ruleGroupType);
        for (var i = 0; i < number; i++)
        {
            if (routingPreferenceManager.GetRule(ruleGroupType, i).MEPPartId == connectorFamilySymbol.Id)
            {
                return true;
            }
        }

        return false;
    }
}
