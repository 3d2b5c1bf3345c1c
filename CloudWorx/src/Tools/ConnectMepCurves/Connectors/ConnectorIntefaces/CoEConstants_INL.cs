/*
 * Declares the contracts for connectors that join MEP curves. A base contract exposes the curves,
 * the routing rule group, the connector kind, whether creation is possible and the creation call;
 * an angle contract adds rotation and angle setting, and an elbow contract adds side-curve
 * handling and an angle value. The connector kind enum sits alongside them.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CloudWorx.Tools.ConnectMepCurves.Connectors.ConnectorIntefaces
{
    internal interface IBaseMepConnector
    {
        IEnumerable<MEPCurve> MepCurves { get; }

        bool CanBeCreated { get; }

        RoutingPreferenceRuleGroupType RoutingPreferenceRuleGroupType { get; }

        DataStructures.MepConnectorType ConnectorType { get; }

        bool IsPerpendicularConnector { get; }

        FamilyInstance CreateConnector();
    }

    internal interface IMepConnectorWithElbow : IMepConnectorWithAngle, IBaseMepConnector
    {
        /// <summary>
        /// Takes a FamilyInstance, the type that CreateConnector returns; SetConnectorAngle takes
        /// the same type.
        /// </summary>
        void DisconnectSideConnectors(FamilyInstance connectorFamilyInstance);

        IEnumerable<DataStructures.MepCurveWrapper> GetSideCurves();

        double Angle { get; }
    }

    internal interface IMepConnectorWithAngle : IBaseMepConnector
    {
        void RotateToBePerpendicular();

        void RotateBack();

        void SetConnectorAngle(FamilyInstance connectorFamilyInstance);
    }
}

namespace CloudWorx.Tools.ConnectMepCurves.DataStructures
{
    public enum MepConnectorType
    {
        Elbow,

        Tee,

        Cross
    }
}
