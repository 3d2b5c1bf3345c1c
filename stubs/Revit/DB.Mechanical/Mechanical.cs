// Stand-in of the host's API (Autodesk.Revit.DB.Mechanical): ducts, their types, duct systems,
// the duct size table, duct insulation and spaces. A round duct has a diameter
// (RBS_CURVE_DIAMETER_PARAM); a rectangular or oval one a width and a height (RBS_CURVE_WIDTH_PARAM,
// RBS_CURVE_HEIGHT_PARAM), as its type's shape says. The size table belongs to the document but,
// as settings, is not undone by a rollback.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : MEPCurve
    {
        internal Duct()
        {
        }

        /// <summary>A duct of its type's shape and default size.</summary>
        public static Duct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            Duct duct = MepCurveCreation.Place<Duct, DuctType>(document, new Duct(), ductTypeId, levelId, startPoint, endPoint);
            MepCurveCreation.JoinSystem<MechanicalSystemType>(duct, systemTypeId);
            DuctType type = duct.DuctType;
            if (type.m_shape == ConnectorProfileType.Round)
            {
                duct.SetParam(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, type.m_defaultDiameter);
            }
            else
            {
                duct.SetParam(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, type.m_defaultWidth);
                duct.SetParam(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, type.m_defaultHeight);
            }
            return duct;
        }

        public DuctType DuctType
        {
            get => m_document?.GetElement(m_typeId) as DuctType;
            set => ChangeTypeId(value.Id);
        }
    }

    public class DuctType : MEPCurveType
    {
        internal ConnectorProfileType m_shape;
        internal double m_defaultDiameter;
        internal double m_defaultWidth;
        internal double m_defaultHeight;

        internal DuctType(string name, string familyName, ConnectorProfileType shape)
        {
            m_name = name;
            m_familyName = familyName;
            m_shape = shape;
        }

        public ConnectorProfileType Shape => m_shape;
    }

    public class MechanicalSystemType : MEPSystemType
    {
        internal MechanicalSystemType(string name)
        {
            m_name = name;
            m_familyName = "Duct System";
        }
    }

    public enum DuctShape
    {
        Round = 0,
        Rectangular = 1
    }

    /// <summary>The document's duct sizes, one sorted list per shape.</summary>
    public class DuctSizeSettings
    {
        private static readonly ConditionalWeakTable<Document, DuctSizeSettings> s_tables = new ConditionalWeakTable<Document, DuctSizeSettings>();

        private readonly Dictionary<DuctShape, List<MEPSize>> m_sizes = new Dictionary<DuctShape, List<MEPSize>>();

        private DuctSizeSettings()
        {
        }

        public static DuctSizeSettings GetDuctSizeSettings(Document document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            return s_tables.GetValue(document, d => new DuctSizeSettings());
        }

        public IEnumerable<MEPSize> this[DuctShape shape] =>
            m_sizes.TryGetValue(shape, out List<MEPSize> sizes) ? sizes.ToList() : new List<MEPSize>();

        /// <summary>Adds a size to a shape's list; a size of the same nominal value is replaced.</summary>
        public void AddSize(DuctShape shape, MEPSize size)
        {
            if (size == null)
                throw new ArgumentNullException(nameof(size));
            if (!m_sizes.TryGetValue(shape, out List<MEPSize> sizes))
                m_sizes[shape] = sizes = new List<MEPSize>();
            sizes.RemoveAll(s => Math.Abs(s.NominalDiameter - size.NominalDiameter) < 1e-9);
            sizes.Add(size);
            sizes.Sort((a, b) => a.NominalDiameter.CompareTo(b.NominalDiameter));
        }
    }

    public class DuctInsulation : InsulationLiningBase
    {
        internal DuctInsulation()
        {
        }
    }

    public class DuctLining : InsulationLiningBase
    {
        internal DuctLining()
        {
        }
    }

    public class Space : Element
    {
        internal Space()
        {
        }
    }
}
