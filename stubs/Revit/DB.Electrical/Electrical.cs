// Stand-in of the host's API (Autodesk.Revit.DB.Electrical): cable trays and conduits, their types
// and the document's size tables. A tray's size is its RBS_CABLETRAY_WIDTH/HEIGHT_PARAM, a
// conduit's its RBS_CONDUIT_DIAMETER_PARAM (the curve width, height and diameter of MEPCurve). A
// conduit type names its size standard in RBS_CONDUIT_STANDARD_TYPE_PARAM. The size tables belong
// to the document but, as settings, are not undone by a rollback.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.DB.Electrical
{
    public class CableTrayConduitBase : MEPCurve
    {
        internal CableTrayConduitBase()
        {
        }
    }

    public class CableTray : CableTrayConduitBase
    {
        internal CableTray()
        {
        }

        /// <summary>A tray of the smallest size of the document's tray sizes.</summary>
        public static CableTray Create(Document document, ElementId cableTrayType, XYZ startPoint, XYZ endPoint, ElementId levelId)
        {
            CableTray tray = MepCurveCreation.Place<CableTray, CableTrayType>(document, new CableTray(), cableTrayType, levelId, startPoint, endPoint);
            double size = CableTraySizes.GetCableTraySizes(document).FirstOrDefault()?.NominalDiameter ?? 0.0;
            tray.SetParam(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM, size);
            tray.SetParam(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM, size);
            return tray;
        }

        internal override string ParameterKey(BuiltInParameter parameterId)
        {
            if (parameterId == BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM)
                return BuiltInParameter.RBS_CURVE_WIDTH_PARAM.ToString();
            if (parameterId == BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM)
                return BuiltInParameter.RBS_CURVE_HEIGHT_PARAM.ToString();
            return base.ParameterKey(parameterId);
        }
    }

    public class Conduit : CableTrayConduitBase
    {
        internal Conduit()
        {
        }

        /// <summary>A conduit of the smallest size of its type's standard.</summary>
        public static Conduit Create(Document document, ElementId conduitType, XYZ startPoint, XYZ endPoint, ElementId levelId)
        {
            Conduit conduit = MepCurveCreation.Place<Conduit, ConduitType>(document, new Conduit(), conduitType, levelId, startPoint, endPoint);
            string standard = conduit.Document.GetElement(conduitType).get_Parameter(BuiltInParameter.RBS_CONDUIT_STANDARD_TYPE_PARAM)?.AsString();
            double size = 0.0;
            foreach (KeyValuePair<string, ConduitSizes> kv in ConduitSizeSettings.GetConduitSizeSettings(document))
            {
                if (kv.Key == standard)
                    size = kv.Value.FirstOrDefault()?.NominalDiameter ?? 0.0;
            }
            conduit.SetParam(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM, size);
            return conduit;
        }

        internal override string ParameterKey(BuiltInParameter parameterId) =>
            parameterId == BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM
                ? BuiltInParameter.RBS_CURVE_DIAMETER_PARAM.ToString()
                : base.ParameterKey(parameterId);
    }

    public class CableTrayType : MEPCurveType
    {
        internal CableTrayType(string name)
        {
            m_name = name;
            m_familyName = "Cable Tray with Fittings";
        }
    }

    public class ConduitType : MEPCurveType
    {
        internal ConduitType(string name, string standard)
        {
            m_name = name;
            m_familyName = "Conduit with Fittings";
            m_params[BuiltInParameter.RBS_CONDUIT_STANDARD_TYPE_PARAM.ToString()] = ParamValue.Of(standard);
        }
    }

    /// <summary>The document's cable tray sizes (used for widths and heights alike), smallest first.</summary>
    public class CableTraySizes : IEnumerable<MEPSize>
    {
        private static readonly ConditionalWeakTable<Document, CableTraySizes> s_tables = new ConditionalWeakTable<Document, CableTraySizes>();

        private readonly List<MEPSize> m_sizes = new List<MEPSize>();

        private CableTraySizes()
        {
        }

        public static CableTraySizes GetCableTraySizes(Document document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            return s_tables.GetValue(document, d => new CableTraySizes());
        }

        /// <summary>Adds a size; a size of the same nominal value is replaced.</summary>
        public void AddSize(MEPSize size)
        {
            if (size == null)
                throw new ArgumentNullException(nameof(size));
            m_sizes.RemoveAll(s => Math.Abs(s.NominalDiameter - size.NominalDiameter) < 1e-9);
            m_sizes.Add(size);
            m_sizes.Sort((a, b) => a.NominalDiameter.CompareTo(b.NominalDiameter));
        }

        public IEnumerator<MEPSize> GetEnumerator() => m_sizes.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ConduitSize : IDisposable
    {
        public ConduitSize(double nominalDiameter, double innerDiameter, double outerDiameter, double bendRadius, bool usedInSizeLists, bool usedInSizing)
        {
            NominalDiameter = nominalDiameter;
            InnerDiameter = innerDiameter;
            OuterDiameter = outerDiameter;
            BendRadius = bendRadius;
            UsedInSizeLists = usedInSizeLists;
            UsedInSizing = usedInSizing;
        }

        public double NominalDiameter { get; }

        /// <summary>
        /// InnerDiameter, OuterDiameter, BendRadius, UsedInSizeLists and UsedInSizing are internal
        /// in this stub, unlike Revit, where add-in code can read them as public properties.
        /// </summary>
        internal double InnerDiameter { get; }

        internal double OuterDiameter { get; }

        internal double BendRadius { get; }

        internal bool UsedInSizeLists { get; }

        internal bool UsedInSizing { get; }

        /// <summary>
        /// Dispose does nothing in this stub, unlike Revit, where it releases the underlying object
        /// and leaves it unusable.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>The sizes of one conduit standard, smallest first.</summary>
    public class ConduitSizes : IEnumerable<ConduitSize>, IDisposable
    {
        internal readonly List<ConduitSize> m_sizes = new List<ConduitSize>();

        internal ConduitSizes()
        {
        }

        public IEnumerator<ConduitSize> GetEnumerator() => m_sizes.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }
    }

    /// <summary>The document's conduit standards, each with its sizes.</summary>
    public class ConduitSizeSettings : IEnumerable<KeyValuePair<string, ConduitSizes>>, IDisposable
    {
        private static readonly ConditionalWeakTable<Document, ConduitSizeSettings> s_tables = new ConditionalWeakTable<Document, ConduitSizeSettings>();

        private readonly List<KeyValuePair<string, ConduitSizes>> m_standards = new List<KeyValuePair<string, ConduitSizes>>();

        private ConduitSizeSettings()
        {
        }

        public static ConduitSizeSettings GetConduitSizeSettings(Document document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            return s_tables.GetValue(document, d => new ConduitSizeSettings());
        }

        /// <summary>
        /// Adds a size to a standard (made when it does not exist yet); false when the standard
        /// already has a size of that nominal diameter.
        /// </summary>
        public bool AddSize(string standardName, ConduitSize conduitSize)
        {
            if (string.IsNullOrEmpty(standardName))
                throw new ArgumentException("The standard name is empty.", nameof(standardName));
            if (conduitSize == null)
                throw new ArgumentNullException(nameof(conduitSize));
            ConduitSizes sizes = m_standards.FirstOrDefault(kv => kv.Key == standardName).Value;
            if (sizes == null)
            {
                sizes = new ConduitSizes();
                m_standards.Add(new KeyValuePair<string, ConduitSizes>(standardName, sizes));
            }
            if (sizes.m_sizes.Any(s => Math.Abs(s.NominalDiameter - conduitSize.NominalDiameter) < 1e-9))
                return false;
            sizes.m_sizes.Add(conduitSize);
            sizes.m_sizes.Sort((a, b) => a.NominalDiameter.CompareTo(b.NominalDiameter));
            return true;
        }

        public IEnumerator<KeyValuePair<string, ConduitSizes>> GetEnumerator() => m_standards.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }
    }
}
