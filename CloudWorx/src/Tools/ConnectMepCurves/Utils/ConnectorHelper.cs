/*
 * Finds connectors on MEP curves and fittings by their distance to a point, and estimates where
 * two curves meet. GetCentralPoint pairs each endpoint of one curve with each endpoint of the
 * other and returns the midpoint of the closest pair. The nearest and farthest searches scan a
 * connector set once, keeping the best match so far. A family instance's connector manager comes
 * from its MEPModel; a curve's comes from the curve itself.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace CloudWorx.Tools.ConnectMepCurves.Utils
{
    internal static class ConnectorHelper
    {
        /// <summary>
        /// Returns the midpoint of the closest endpoint pair, one endpoint from each curve.
        /// Example: the first curve runs (0,0,0)-(10,0,0) and the second (12,0,0)-(12,5,0); the
        /// pair (10,0,0)/(12,0,0) is 2 apart, so the result is (11,0,0).
        /// </summary>
        public static XYZ GetCentralPoint(MEPCurve firstCurve, MEPCurve secondCurve)
        {
            var first = firstCurve.GetCurve();
            var second = secondCurve.GetCurve();

            var firstEnd0 = first.GetEndPoint(0);
            var firstEnd1 = first.GetEndPoint(1);
            var secondEnd0 = second.GetEndPoint(0);
            var secondEnd1 = second.GetEndPoint(1);

            // OrderBy is a stable sort, so when two pairs are equally close the one listed earlier
            // here wins.
            return new List<LineWrapper>
                {
                    new LineWrapper(firstEnd0, secondEnd0),
                    new LineWrapper(firstEnd0, secondEnd1),
                    new LineWrapper(firstEnd1, secondEnd0),
                    new LineWrapper(firstEnd1, secondEnd1)
                }
                .OrderBy(p => p.Distance)
                .First().Point;
        }

        /// <summary>
        /// Disconnects every connector of the instance that is joined to the given connector, not
        /// just the first one found.
        /// </summary>
        public static void DisconnectConnector(this FamilyInstance familyInstance, Connector connectedConnector)
        {
            foreach (Connector connector in GetConnectorManager(familyInstance)?.Connectors)
                if (connector.IsConnectedTo(connectedConnector))
                {
                    connector.DisconnectFrom(connectedConnector);
                }
        }

        /// <summary>
        /// Returns the first connector, in set order, that is joined to the given connector, or
        /// null when none is.
        /// </summary>
        public static Connector GetConnectorConnectedTo(this FamilyInstance familyInstance, Connector connectedConnector)
        {
            foreach (Connector connector in GetConnectorManager(familyInstance)?.Connectors)
                if (connector.IsConnectedTo(connectedConnector))
                {
                    return connector;
                }

            return null;
        }

        /// <summary>
        /// With ignoreConnected set, connectors that are already connected are skipped, so the
        /// result is the nearest free connector, or null when all are connected.
        /// </summary>
        public static Connector GetNearConnector(this FamilyInstance familyInstance, XYZ point, bool ignoreConnected = false)
        {
            return GetNearConnectorTo(GetConnectorManager(familyInstance).Connectors, point, ignoreConnected);
        }

        public static Connector GetNearConnector(MEPCurve mepCurve, XYZ point)
        {
            return GetNearConnectorTo(GetConnectorManager(mepCurve).Connectors, point);
        }

        public static Connector GetFarConnector(MEPCurve mepCurve, XYZ point)
        {
            return GetFarConnectorTo(GetConnectorManager(mepCurve).Connectors, point);
        }

        private static ConnectorManager GetConnectorManager(FamilyInstance familyInstance)
        {
            return familyInstance.MEPModel.ConnectorManager;
        }

        private static ConnectorManager GetConnectorManager(MEPCurve mepCurve)
        {
            return mepCurve.ConnectorManager;
        }

        /// <summary>
        /// The comparison is strict, so a later connector at an equal distance does not replace the
        /// current one and the first of any tie wins; an empty set returns null.
        /// </summary>
        private static Connector GetNearConnectorTo(ConnectorSet connectors, XYZ point, bool ignoreConnected = false)
        {
            Connector nearConnector = null;

            var minimalDistance = double.MaxValue;

            foreach (Connector connector in connectors)
            {
                if (ignoreConnected && connector.IsConnected)
                {
                    continue;
                }

                var distance = connector.Origin.DistanceTo(point);

                if (!(distance < minimalDistance))
                {
                    continue;
                }

                nearConnector = connector;
                minimalDistance = distance;
            }

            return nearConnector;
        }

        /// <summary>
        /// Distances are never negative, so the first connector always beats double.MinValue and
        /// only strictly farther connectors replace it; an empty set returns null.
        /// </summary>
        private static Connector GetFarConnectorTo(ConnectorSet connectors, XYZ point)
        {
            Connector farConnector = null;

            var maximumDistance = double.MinValue;

            foreach (Connector connector in connectors)
            {
                var distance = connector.Origin.DistanceTo(point);

                if (!(distance > maximumDistance))
                {
                    continue;
                }

                farConnector = connector;
                maximumDistance = distance;
            }

            return farConnector;
        }

        /// <summary>
        /// Computes the distance between two points and their midpoint once, in the constructor, so
        /// endpoint pairs can be ranked by distance.
        /// </summary>
        private sealed class LineWrapper
        {
            public LineWrapper(XYZ firstPoint, XYZ secondPoint)
            {
                Distance = firstPoint.DistanceTo(secondPoint);
                Point = (firstPoint + secondPoint) / 2;
            }

            public XYZ Point { get; }
            public double Distance { get; }
        }
    }
}
