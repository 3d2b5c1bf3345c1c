// Stand-in of the host's API (Autodesk.Revit.Creation): the factories of a document (doc.Create, doc.FamilyCreate)
// and of the application (app.Create).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        internal Application() { }
        public Options NewGeometryOptions() => new Options();
    }

    public class ItemFactoryBase
    {
        internal readonly DB.Document m_document;

        internal ItemFactoryBase(DB.Document document) { m_document = document; }

        /// <summary>A model curve on the work plane; the curve must lie in the plane. Lines give ModelLine, arcs ModelArc.</summary>
        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            if (geometryCurve == null)
                throw new ArgumentNullException(nameof(geometryCurve));
            if (sketchPlane == null)
                throw new ArgumentNullException(nameof(sketchPlane));
            Plane plane = sketchPlane.GetPlane();
            IList<XYZ> pts = geometryCurve.IsBound ? geometryCurve.Tessellate() : new List<XYZ> { geometryCurve.Evaluate(0, false) };
            if (pts.Any(p => Math.Abs(plane.SignedDistance(p)) > 1e-6))
                throw new ArgumentException("Curve must be in the plane.", nameof(geometryCurve));
            if (geometryCurve is Line line)
            {
                WarnIfSlightlyOffAxis(line);
                return CurveElement.Make<ModelLine>(m_document, geometryCurve, sketchPlane.Id);
            }
            if (geometryCurve is Arc)
                return CurveElement.Make<ModelArc>(m_document, geometryCurve, sketchPlane.Id);
            // Ellipses, splines and any other curve kind come back here as a plain ModelCurve,
            // unlike Revit, which returns the matching subclass such as ModelEllipse,
            // ModelNurbSpline or ModelHermiteSpline.
            return CurveElement.Make<ModelCurve>(m_document, geometryCurve, sketchPlane.Id);
        }

        // The host warns about a line within a fraction of a degree of an axis, but not on it.
        private void WarnIfSlightlyOffAxis(Line line)
        {
            const double limit = 0.2 * Math.PI / 180.0;
            foreach (XYZ axis in new[] { XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ })
            {
                double a = line.Direction.AngleTo(axis);
                a = Math.Min(a, Math.PI - a);
                if (a > 1e-9 && a < limit)
                {
                    m_document.PostFailure(BuiltInFailures.InaccurateFailures.InaccurateLine, FailureSeverity.Warning,
                        "Line is slightly off axis and may cause inaccuracies.");
                    return;
                }
            }
        }

        /// <summary>A detail curve drawn in the view.</summary>
        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            if (view == null)
                throw new ArgumentNullException(nameof(view));
            // Neither the view's kind nor whether the curve lies in the view's plane is checked
            // here, unlike Revit, which rejects views that cannot hold detail curves and curves
            // outside the view's plane.
            DetailCurve c = CurveElement.Make<DetailCurve>(m_document, geometryCurve, view.m_sketchPlaneId);
            c.m_viewId = view.Id;
            return c;
        }
    }

    public partial class Document : ItemFactoryBase
    {
        internal Document(DB.Document document) : base(document) { }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType) =>
            FamilyInstance.Place(m_document, symbol, location, null, null, null, (int)structuralType);

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType) =>
            FamilyInstance.Place(m_document, symbol, location, null, null, level, (int)structuralType);

        /// <summary>An instance hosted by the element (a wall for doors and windows), or unhosted when host is null.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType) =>
            FamilyInstance.Place(m_document, symbol, location, null, host, level, (int)structuralType);

        /// <summary>A curve-based instance (beam, slanted column) along the curve.</summary>
        public FamilyInstance NewFamilyInstance(Curve curve, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            if (curve == null || !curve.IsBound)
                throw new ArgumentException("The curve must be bound.", nameof(curve));
            return FamilyInstance.Place(m_document, symbol, null, curve, null, level, (int)structuralType);
        }

        /// <summary>A footprint roof on the level; its sketch lines come back as model curves, one per footprint curve.</summary>
        public FootPrintRoof NewFootPrintRoof(CurveArray footPrint, Level level, RoofType roofType, out ModelCurveArray footPrintToModelCurvesMapping)
        {
            if (footPrint == null || footPrint.Size < 3)
                throw new ArgumentException("The footprint needs at least three curves.", nameof(footPrint));
            if (level == null)
                throw new ArgumentNullException(nameof(level));
            if (roofType == null)
                throw new ArgumentNullException(nameof(roofType));
            List<Curve> curves = footPrint.ToList();
            var roof = new FootPrintRoof { m_footprint = curves.Select(c => c.Clone()).ToList(), m_typeId = roofType.Id, m_levelId = level.Id };
            roof.m_params[nameof(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM)] = ParamValue.Of(0.0);
            roof.m_params[nameof(BuiltInParameter.ROOF_SLOPE)] = ParamValue.Of(0.0, SpecTypeId.Angle);
            m_document.AddElement(roof);
            footPrintToModelCurvesMapping = new ModelCurveArray();
            SketchPlane plane = SketchPlane.Create(m_document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, curves[0].GetEndPoint(0).Z)));
            foreach (Curve c in curves)
            {
                ModelCurve mc = c is Line ? (ModelCurve)CurveElement.Make<ModelLine>(m_document, c, plane.Id) : CurveElement.Make<ModelArc>(m_document, c, plane.Id);
                // The curves are the roof's sketch, not model lines of the document: they keep only their ids.
                m_document.RemoveElement(mc.Id);
                mc.m_valid = true;
                roof.m_sketchCurves.Add(mc.Id);
                footPrintToModelCurvesMapping.Append(mc);
            }
            return roof;
        }

        /// <summary>An elbow joining two curves' connectors at the intersection of the curves (see NewFitting).</summary>
        public FamilyInstance NewElbowFitting(Connector connector1, Connector connector2) =>
            NewFitting(RoutingPreferenceRuleGroupType.Elbows, connector1, connector2);

        public FamilyInstance NewTeeFitting(Connector connector1, Connector connector2, Connector connector3) =>
            NewFitting(RoutingPreferenceRuleGroupType.Junctions, connector1, connector2, connector3);

        public FamilyInstance NewCrossFitting(Connector connector1, Connector connector2, Connector connector3, Connector connector4) =>
            NewFitting(RoutingPreferenceRuleGroupType.Crosses, connector1, connector2, connector3, connector4);

        /// <summary>
        /// Simplified fitting: the first rule of the group in the curve type's routing preferences (or the type's
        /// Elbow/Tee/Cross symbol) placed where the curves meet (the point nearest to all their lines). The curves' ends
        /// move to that point and their connectors connect to the fitting's.
        /// </summary>
        private FamilyInstance NewFitting(RoutingPreferenceRuleGroupType group, params Connector[] connectors)
        {
            if (connectors.Any(c => c == null))
                throw new ArgumentNullException(nameof(connectors));
            var curves = connectors.Select(c => c.Owner as MEPCurve).ToList();
            if (curves.Any(c => c == null))
                throw new ArgumentException("The connectors must belong to MEP curves.");
            if (connectors.Any(c => c.IsConnected))
                throw new InvalidOperationException("A connector is already connected.");
            var type = m_document.GetElement(curves[0].GetTypeId()) as MEPCurveType;
            FamilySymbol symbol = null;
            if (type != null)
            {
                RoutingPreferenceManager rpm = type.RoutingPreferenceManager;
                if (rpm.GetNumberOfRules(group) > 0)
                    symbol = m_document.GetElement(rpm.GetRule(group, 0).MEPPartId) as FamilySymbol;
                if (symbol == null)
                    symbol = group == RoutingPreferenceRuleGroupType.Elbows ? type.Elbow : group == RoutingPreferenceRuleGroupType.Junctions ? type.Tee : type.Cross;
            }
            if (symbol == null)
                throw new InvalidOperationException("No fitting family is set for the curve type.");
            if (!symbol.IsActive)
                symbol.Activate();

            XYZ point = MeetingPoint(curves.Select(c => (Line)c.m_curve).ToList());
            for (int i = 0; i < connectors.Length; i++)
            {
                MEPCurve c = curves[i];
                XYZ p0 = c.m_curve.GetEndPoint(0), p1 = c.m_curve.GetEndPoint(1);
                // Tee/cross main runs passing through the point keep their ends.
                if (point.DistanceTo(p0) > 1e-9 && point.DistanceTo(p1) > 1e-9 && c.m_curve.Project(point).Distance < 1e-6 && connectors[i].Origin.DistanceTo(point) > c.m_curve.Length / 2)
                    continue;
                XYZ a = connectors[i].Index == 0 ? point : p0, b = connectors[i].Index == 0 ? p1 : point;
                if (a.DistanceTo(b) >= DB.Document.ShortCurve)
                {
                    c.m_curve = Line.CreateBound(a, b);
                    c.Touch();
                }
            }
            FamilyInstance fitting = FamilyInstance.Place(m_document, symbol, point, null, null, curves[0].ReferenceLevel, 0);
            fitting.m_connectorPoints = connectors.Select(c => c.Origin).ToList();
            var fittingConnectors = fitting.MEPModel.ConnectorManager.Connectors.Cast<Connector>().ToList();
            for (int i = 0; i < connectors.Length; i++)
                connectors[i].ConnectTo(fittingConnectors[i]);
            return fitting;
        }

        // Least-squares point nearest to all the lines.
        private static XYZ MeetingPoint(List<Line> lines)
        {
            double[,] a = new double[3, 3];
            double[] b = new double[3];
            foreach (Line l in lines)
            {
                XYZ d = l.Direction, o = l.Origin;
                double[] dv = { d.X, d.Y, d.Z }, ov = { o.X, o.Y, o.Z };
                for (int i = 0; i < 3; i++)
                    for (int j = 0; j < 3; j++)
                    {
                        double m = (i == j ? 1 : 0) - dv[i] * dv[j];
                        a[i, j] += m;
                        b[i] += m * ov[j];
                    }
            }
            double det = Det(a);
            if (Math.Abs(det) < 1e-12)
                return lines[0].GetEndPoint(1);
            var r = new double[3];
            for (int k = 0; k < 3; k++)
            {
                double[,] m = (double[,])a.Clone();
                for (int i = 0; i < 3; i++) m[i, k] = b[i];
                r[k] = Det(m) / det;
            }
            return new XYZ(r[0], r[1], r[2]);
        }

        private static double Det(double[,] m) =>
            m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1]) - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0]) + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
    }

    public class FamilyItemFactory : ItemFactoryBase
    {
        internal FamilyItemFactory(DB.Document document) : base(document) { }

        /// <summary>An extrusion form of a family document: the closed profile (model-curve references) swept along direction.</summary>
        public GenericForm NewExtrusionForm(bool isSolid, ReferenceArray profile, XYZ direction)
        {
            if (!m_document.IsFamilyDocument)
                throw new InvalidOperationException("Forms can only be made in a family document.");
            var curves = new List<Curve>();
            foreach (Reference r in profile.ToList())
            {
                Element e = m_document.GetElement(r);
                Curve c = (e as CurveElement)?.GeometryCurve ?? (r.GeometryObject as Curve) ?? (r.GeometryObject as Edge)?.AsCurve();
                if (c == null)
                    throw new ArgumentException("A profile reference is not a curve.", nameof(profile));
                curves.Add(c);
            }
            List<Curve> ordered = Chain(curves);
            var loop = new CurveLoop();
            foreach (Curve c in ordered)
                loop.Append(c);
            Solid solid = GeometryOps.Extrude(new List<CurveLoop> { loop }, direction, direction.GetLength());
            // isSolid is ignored here, so the form is always solid, unlike Revit, which makes a
            // void form when isSolid is false.
            var form = new GenericForm(solid)
            {
                m_extrusion = Tuple.Create(ordered.Select(c => c.GetEndPoint(0)).ToList(), direction)
            };
            return m_document.AddElement(form);
        }

        // Orders and orients curves into one chain.
        private static List<Curve> Chain(List<Curve> curves)
        {
            var left = curves.ToList();
            var result = new List<Curve> { left[0] };
            left.RemoveAt(0);
            while (left.Count > 0)
            {
                XYZ end = result[result.Count - 1].GetEndPoint(1);
                int i = left.FindIndex(c => c.GetEndPoint(0).IsAlmostEqualTo(end, 5e-4) || c.GetEndPoint(1).IsAlmostEqualTo(end, 5e-4));
                if (i < 0)
                    throw new ArgumentException("The profile is not a closed chain of curves.");
                Curve next = left[i];
                left.RemoveAt(i);
                result.Add(next.GetEndPoint(0).IsAlmostEqualTo(end, 5e-4) ? next : GeometryOps.Reverse(next));
            }
            return result;
        }
    }
}
