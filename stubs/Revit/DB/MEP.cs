// Stand-in of the host's API (Autodesk.Revit.DB): MEP base classes (curves, their types, systems, segments, sizes,
// routing preferences, insulation base) and connectors. The concrete pipes, ducts, trays, conduits and insulations
// (DB.Plumbing, DB.Mechanical, DB.Electrical) derive from these.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>One connection of an element's connector (by index) to another element's connector. Immutable.</summary>
    internal sealed class ConnectionRecord
    {
        public ConnectionRecord(int index, ElementId otherId, int otherIndex)
        {
            Index = index; OtherId = otherId; OtherIndex = otherIndex;
        }
        public int Index { get; }
        public ElementId OtherId { get; }
        public int OtherIndex { get; }
    }

    /// <summary>A connector: a view onto its owner's connector point and connection records.</summary>
    public class Connector
    {
        /// <summary>
        /// Revit's Connector also carries AllRefs, Shape, Radius, Width, Height, Domain,
        /// ConnectorType and more. Here a connector has only its origin, coordinate system, angle
        /// and connection tests, and AllRefs has to be worked out through the other elements'
        /// connectors.
        /// </summary>
        internal Connector(Element owner, int index)
        {
            Owner = owner; Index = index;
        }

        public Element Owner { get; }
        internal int Index { get; }

        private List<ConnectionRecord> Records =>
            Owner is MEPCurve c ? c.m_connections : Owner is FamilyInstance fi ? fi.m_connections : new List<ConnectionRecord>();

        private void SetRecords(List<ConnectionRecord> records)
        {
            if (Owner is MEPCurve c) c.m_connections = records;
            else if (Owner is FamilyInstance fi) fi.m_connections = records;
            Owner.Touch();
        }

        public XYZ Origin
        {
            get
            {
                if (Owner is MEPCurve c)
                    return c.m_curve.GetEndPoint(Index);
                if (Owner is FamilyInstance fi && Index < fi.m_connectorPoints.Count)
                    return fi.m_connectorPoints[Index];
                return XYZ.Zero;
            }
        }

        /// <summary>Origin at the connector; Z points out of the owner, X across (horizontal when it can be), Y = Z x X.</summary>
        public Transform CoordinateSystem
        {
            get
            {
                XYZ z;
                if (Owner is MEPCurve c)
                {
                    XYZ d = (c.m_curve.GetEndPoint(1) - c.m_curve.GetEndPoint(0)).Normalize();
                    z = Index == 0 ? -d : d;
                }
                else if (Owner is FamilyInstance fi && Index < fi.m_connectorPoints.Count && !(fi.m_connectorPoints[Index] - fi.m_point).IsZeroLength())
                    z = (fi.m_connectorPoints[Index] - fi.m_point).Normalize();
                else
                    z = XYZ.BasisZ;
                XYZ x = Math.Abs(z.Z) > 1 - 1e-9 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(z).Normalize();
                return new Transform(Origin, x, z.CrossProduct(x), z);
            }
        }

        /// <summary>Angle of a fitting's connector (radians), kept by the fitting.</summary>
        public double Angle
        {
            get => Owner is FamilyInstance fi && fi.m_connectorAngles.TryGetValue(Index, out double a) ? a : 0.0;
            set
            {
                if (!(Owner is FamilyInstance fi))
                    throw new InvalidOperationException("Only a fitting's connector has an angle.");
                fi.m_connectorAngles = new Dictionary<int, double>(fi.m_connectorAngles) { [Index] = value };
                fi.Touch();
            }
        }

        public bool IsConnected => Records.Any(r => r.Index == Index);

        public bool IsConnectedTo(Connector connector) =>
            Records.Any(r => r.Index == Index && r.OtherId == connector.Owner.Id && r.OtherIndex == connector.Index);

        public void ConnectTo(Connector connector)
        {
            if (IsConnectedTo(connector))
                return;
            SetRecords(Records.Concat(new[] { new ConnectionRecord(Index, connector.Owner.Id, connector.Index) }).ToList());
            connector.SetRecords(connector.Records.Concat(new[] { new ConnectionRecord(connector.Index, Owner.Id, Index) }).ToList());
        }

        public void DisconnectFrom(Connector connector)
        {
            if (!IsConnectedTo(connector))
                throw new ArgumentException("The connectors are not connected.", nameof(connector));
            SetRecords(Records.Where(r => !(r.Index == Index && r.OtherId == connector.Owner.Id && r.OtherIndex == connector.Index)).ToList());
            connector.SetRecords(connector.Records.Where(r => !(r.Index == connector.Index && r.OtherId == Owner.Id && r.OtherIndex == Index)).ToList());
        }

        public override bool Equals(object obj) => obj is Connector c && c.Owner.Id == Owner.Id && c.Index == Index;
        public override int GetHashCode() => Owner.Id.GetHashCode() * 31 + Index;
    }

    /// <summary>
    /// Only size, emptiness and enumeration exist here. Revit's ConnectorSet also has Insert,
    /// Erase, Contains, Clear and forward and reverse iterators.
    /// </summary>
    public class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> m_items;
        internal ConnectorSet(IEnumerable<Connector> items) { m_items = items.ToList(); }
        public int Size => m_items.Count;
        public bool IsEmpty => m_items.Count == 0;
        public IEnumerator GetEnumerator() => m_items.GetEnumerator();
    }

    /// <summary>
    /// Only Connectors and Owner exist here. Revit's ConnectorManager also offers Lookup by
    /// connector id and UnusedConnectors.
    /// </summary>
    public class ConnectorManager
    {
        private readonly Element m_owner;
        internal ConnectorManager(Element owner) { m_owner = owner; }

        public ConnectorSet Connectors
        {
            get
            {
                int n = m_owner is MEPCurve ? 2 : m_owner is FamilyInstance fi ? fi.m_connectorPoints.Count : 0;
                return new ConnectorSet(Enumerable.Range(0, n).Select(i => new Connector(m_owner, i)));
            }
        }

        public Element Owner => m_owner;
    }

    public class MEPModel
    {
        private readonly FamilyInstance m_owner;
        internal MEPModel(FamilyInstance owner) { m_owner = owner; }
        public ConnectorManager ConnectorManager => new ConnectorManager(m_owner);
    }

    public enum ConnectorProfileType
    {
        Round = 0,
        Rectangular = 1,
        Oval = 2,
    }

    /// <summary>
    /// Base of pipes, ducts, cable trays and conduits: a location curve with a connector at each end. Sizes are the
    /// RBS_CURVE_DIAMETER/WIDTH/HEIGHT parameters (subclasses map their own parameters onto them with ParameterKey).
    /// </summary>
    public class MEPCurve : HostObject, ICurveLocated
    {
        internal Curve m_curve;
        internal ElementId m_systemTypeId = ElementId.InvalidElementId;
        internal ElementId m_systemId = ElementId.InvalidElementId;
        internal List<ConnectionRecord> m_connections = new List<ConnectionRecord>();

        internal MEPCurve() { }

        Curve ICurveLocated.LocationCurveValue { get => m_curve; set => m_curve = value; }

        public override Location Location => new LocationCurve(this);

        public ConnectorManager ConnectorManager => new ConnectorManager(this);

        public double Diameter => GetParamDouble(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
        public double Width => GetParamDouble(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
        public double Height => GetParamDouble(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);

        public Level ReferenceLevel
        {
            get => m_document?.GetElement(m_levelId) as Level;
            set { m_levelId = value?.Id ?? ElementId.InvalidElementId; Touch(); }
        }

        public MEPSystem MEPSystem => m_document?.GetElement(m_systemId) as MEPSystem;

        internal override bool DependsOn(ElementId id) => m_typeId == id || m_levelId == id;

        internal override void TransformBy(Transform transform) => m_curve = m_curve.CreateTransformed(transform);

        internal override Parameter ComputedParameter(BuiltInParameter parameterId) =>
            parameterId == BuiltInParameter.CURVE_ELEM_LENGTH
                ? new Parameter(this, parameterId, () => ParamValue.Of(m_curve.Length, SpecTypeId.Length, true))
                : parameterId == BuiltInParameter.CURVE_ELEM_DIAMETER && this is Plumbing.Pipe
                ? new Parameter(this, parameterId, () => ParamValue.Of(OutsideDiameter(), SpecTypeId.Length, true))
                : null;

        // A pipe's outside diameter: that of its segment's size of its (nominal) diameter.
        private double OutsideDiameter() =>
            (m_document?.GetElement(GetParamId(BuiltInParameter.RBS_PIPE_SEGMENT_PARAM)) as Segment)?.GetSizes()
                .FirstOrDefault(s => Math.Abs(s.NominalDiameter - Diameter) < 1e-9)?.OuterDiameter ?? Diameter;

        // The curve's diameter is one value under both names (a pipe answers CURVE_ELEM_DIAMETER with its outside diameter).
        internal override string ParameterKey(BuiltInParameter parameterId) =>
            parameterId == BuiltInParameter.CURVE_ELEM_DIAMETER ? nameof(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM) : base.ParameterKey(parameterId);

        /// <summary>A round curve is a cylinder of its diameter (or a box of width by height) along the location line.</summary>
        internal override GeometryElement BuildGeometry(Options options)
        {
            if (!(m_curve is Line line))
                return new GeometryElement(new[] { m_curve.Clone() });
            XYZ d = line.Direction;
            XYZ x = Math.Abs(d.Z) > 0.999 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(d).Normalize();
            XYZ y = d.CrossProduct(x);
            XYZ start = line.GetEndPoint(0);
            var loop = new CurveLoop();
            double dia = Diameter;
            if (dia > 0)
            {
                loop.Append(Arc.Create(start, dia / 2, 0, Math.PI, x, y));
                loop.Append(Arc.Create(start, dia / 2, Math.PI, 2 * Math.PI, x, y));
            }
            else
            {
                double w = Math.Max(Width, 1e-3), h = Math.Max(Height, 1e-3);
                XYZ[] c = { start - x * (w / 2) - y * (h / 2), start + x * (w / 2) - y * (h / 2), start + x * (w / 2) + y * (h / 2), start - x * (w / 2) + y * (h / 2) };
                for (int i = 0; i < 4; i++)
                    loop.Append(Line.CreateBound(c[i], c[(i + 1) % 4]));
            }
            return new GeometryElement(new[] { GeometryOps.Extrude(new List<CurveLoop> { loop }, d, line.Length) });
        }
    }

    /// <summary>Base of pipe, duct, cable tray and conduit types: fittings and routing preferences.</summary>
    public class MEPCurveType : HostObjAttributes
    {
        internal ElementId m_elbowId = ElementId.InvalidElementId;
        internal ElementId m_teeId = ElementId.InvalidElementId;
        internal ElementId m_crossId = ElementId.InvalidElementId;
        internal List<KeyValuePair<RoutingPreferenceRuleGroupType, RoutingPreferenceRule>> m_rules =
            new List<KeyValuePair<RoutingPreferenceRuleGroupType, RoutingPreferenceRule>>();

        internal MEPCurveType() { }

        public FamilySymbol Elbow
        {
            get => m_document?.GetElement(m_elbowId) as FamilySymbol;
            set { m_elbowId = value?.Id ?? ElementId.InvalidElementId; Touch(); }
        }

        public FamilySymbol Tee
        {
            get => m_document?.GetElement(m_teeId) as FamilySymbol;
            set { m_teeId = value?.Id ?? ElementId.InvalidElementId; Touch(); }
        }

        public FamilySymbol Cross
        {
            get => m_document?.GetElement(m_crossId) as FamilySymbol;
            set { m_crossId = value?.Id ?? ElementId.InvalidElementId; Touch(); }
        }

        public RoutingPreferenceManager RoutingPreferenceManager => new RoutingPreferenceManager(this);

        /// <summary>Profile of the type's curves: duct types have their own; trays are rectangular, pipes and conduits round.</summary>
        public ConnectorProfileType Shape =>
            this is Mechanical.DuctType duct ? duct.Shape
            : this is Electrical.CableTrayType ? ConnectorProfileType.Rectangular
            : ConnectorProfileType.Round;
    }

    public enum RoutingPreferenceRuleGroupType
    {
        Segments = 0,
        Elbows = 1,
        Junctions = 2,
        Crosses = 3,
        Transitions = 4,
        Unions = 5,
        MechanicalJoints = 6,
        TransitionsRectangularToRound = 7,
        TransitionsRectangularToOval = 8,
        TransitionsOvalToRound = 9,
        Caps = 10,
    }

    /// <summary>
    /// Revit's RoutingPreferenceRule also holds criteria, such as size ranges added with
    /// AddCriterion. Here a rule is only a part id and a description, so every rule applies to
    /// every size.
    /// </summary>
    public class RoutingPreferenceRule
    {
        public RoutingPreferenceRule(ElementId mepPartId, string description)
        {
            MEPPartId = mepPartId; Description = description;
        }

        public ElementId MEPPartId { get; }
        public string Description { get; }
    }

    /// <summary>The rules of a curve type, per group, in order (a view onto the type).</summary>
    public class RoutingPreferenceManager
    {
        private readonly MEPCurveType m_type;
        internal RoutingPreferenceManager(MEPCurveType type) { m_type = type; }

        private List<RoutingPreferenceRule> Rules(RoutingPreferenceRuleGroupType group) =>
            m_type.m_rules.Where(kv => kv.Key == group).Select(kv => kv.Value).ToList();

        public int GetNumberOfRules(RoutingPreferenceRuleGroupType groupType) => Rules(groupType).Count;

        public RoutingPreferenceRule GetRule(RoutingPreferenceRuleGroupType groupType, int index)
        {
            List<RoutingPreferenceRule> rules = Rules(groupType);
            if (index < 0 || index >= rules.Count)
                throw new ArgumentOutOfRangeException(nameof(index));
            return rules[index];
        }

        public void AddRule(RoutingPreferenceRuleGroupType groupType, RoutingPreferenceRule rule)
        {
            m_type.m_rules = m_type.m_rules.Concat(new[] { new KeyValuePair<RoutingPreferenceRuleGroupType, RoutingPreferenceRule>(groupType, rule) }).ToList();
            m_type.Touch();
        }

        public void RemoveRule(RoutingPreferenceRuleGroupType groupType, int index)
        {
            RoutingPreferenceRule rule = GetRule(groupType, index);
            m_type.m_rules = m_type.m_rules.Where(kv => !(kv.Key == groupType && kv.Value == rule)).ToList();
            m_type.Touch();
        }
    }

    /// <summary>
    /// Empty in this stub. Revit's MEPSystem exposes the system's base equipment, its elements, its
    /// connector manager and its system type.
    /// </summary>
    public class MEPSystem : Element
    {
        internal MEPSystem() { }
    }

    public class MEPSystemType : ElementType
    {
        internal MEPSystemType() { }
    }

    public class MEPSize
    {
        public MEPSize(double nominalDiameter, double innerDiameter, double outerDiameter, bool usedInSizeLists, bool usedInSizing)
        {
            NominalDiameter = nominalDiameter; InnerDiameter = innerDiameter; OuterDiameter = outerDiameter;
            UsedInSizeLists = usedInSizeLists; UsedInSizing = usedInSizing;
        }

        public double NominalDiameter { get; }
        public double InnerDiameter { get; }
        public double OuterDiameter { get; }
        public bool UsedInSizeLists { get; }
        public bool UsedInSizing { get; }
    }

    /// <summary>A segment (material and schedule) with its list of sizes.</summary>
    public class Segment : ElementType
    {
        internal List<MEPSize> m_sizes = new List<MEPSize>();

        internal Segment() { }

        public ICollection<MEPSize> GetSizes() => m_sizes.OrderBy(s => s.NominalDiameter).ToList();

        /// <summary>Adds a size; a size of the same nominal diameter is replaced.</summary>
        public void AddSize(MEPSize size)
        {
            m_sizes = m_sizes.Where(s => Math.Abs(s.NominalDiameter - size.NominalDiameter) > 1e-9).Concat(new[] { size }).ToList();
            Touch();
        }

        public void RemoveSize(double nominalDiameter)
        {
            m_sizes = m_sizes.Where(s => Math.Abs(s.NominalDiameter - nominalDiameter) > 1e-9).ToList();
            Touch();
        }
    }

    /// <summary>Base of pipe and duct insulation: a thickness around a host element.</summary>
    public class InsulationLiningBase : Element
    {
        internal ElementId m_hostElementId = ElementId.InvalidElementId;
        internal double m_thickness;

        internal InsulationLiningBase() { }

        public ElementId HostElementId => m_hostElementId;

        public double Thickness
        {
            get => m_thickness;
            set
            {
                if (value <= 0)
                    throw new ArgumentException("The thickness must be positive.", nameof(value));
                m_thickness = value;
                Touch();
            }
        }

        internal override bool DependsOn(ElementId id) => m_typeId == id || m_hostElementId == id;
    }

    public enum PartType
    {
        Undefined = 0,
        Elbow = 5,
        Tee = 6,
        Cross = 8,
        TapTee = 12,
        TapCross = 13,
    }
}
