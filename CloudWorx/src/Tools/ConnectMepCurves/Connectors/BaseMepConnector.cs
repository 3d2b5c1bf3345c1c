/*
 * Holds the state that every connector kind shares: the target document, the connector and
 * rule-group types, whether it can be created, and which curves it joins. Each subclass supplies
 * CreateConnector and, from its own constructor, sets the insert point, the perpendicular flag and
 * the curve list.
 */
using Autodesk.Revit.DB;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Connectors.ConnectorIntefaces;
using System.Collections.Generic;
using System.Linq;

namespace CloudWorx.Tools.ConnectMepCurves.Connectors
{
    internal abstract class BaseMepConnector : IBaseMepConnector
    {
        protected readonly Document _document;
        protected XYZ _insertPoint;

        protected BaseMepConnector(Document document, MepConnectorType connectorType, RoutingPreferenceRuleGroupType routingPreferenceRuleGroupType, bool canBeCreated = true)
        {
            _document = document;
            ConnectorType = connectorType;
            RoutingPreferenceRuleGroupType = routingPreferenceRuleGroupType;
            CanBeCreated = canBeCreated;
        }

        public MepConnectorType ConnectorType { get; }

        public bool CanBeCreated { get; }

        public RoutingPreferenceRuleGroupType RoutingPreferenceRuleGroupType { get; }

        public bool IsPerpendicularConnector { get; protected set; }

        public IEnumerable<MEPCurve> MepCurves { get; private set; }

        public abstract FamilyInstance CreateConnector();

        protected void SetMepCurves(IEnumerable<MepCurveWrapper> wrappers)
        {
            // This is a lazy LINQ projection over the given wrappers, so each enumeration reads
            // them again. The property stays null until a subclass calls this method.
            MepCurves = wrappers.Select(w => w.MepCurve);
        }
    }
}
