// Stand-in of the host's API (Autodesk.Revit.DB): geometry read back from elements (solids of planar, cylindrical,
// conical and revolved faces with edges, meshes, instances), references, and geometry construction.
// Faces keep their edge loops and a triangulation; areas, volumes and centroids are computed from them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Reference
    {
        public Reference(Element element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            ElementId = element.Id;
        }

        /// <summary>Stand-in entry point: a pick of a point on an element (what a point-on-element click gives).</summary>
        public Reference(Element element, XYZ globalPoint) : this(element)
        {
            GlobalPoint = globalPoint;
        }

        internal Reference(ElementId elementId, GeometryObject geometryObject, int stableIndex)
        {
            ElementId = elementId; GeometryObject = geometryObject; StableIndex = stableIndex;
        }

        public ElementId ElementId { get; }

        /// <summary>The picked point, or null when the reference came from no pick.</summary>
        public XYZ GlobalPoint { get; internal set; }

        internal GeometryObject GeometryObject { get; }
        internal int StableIndex { get; } = -1;

        /// <summary>A copy of a face or edge reference with the picked point (what a face pick gives).</summary>
        public Reference WithGlobalPoint(XYZ point) =>
            new Reference(ElementId, GeometryObject, StableIndex) { GlobalPoint = point };
    }

    public class ReferenceArray : IEnumerable
    {
        private readonly List<Reference> m_items = new List<Reference>();
        public ReferenceArray() { }
        public void Append(Reference reference) => m_items.Add(reference);
        public int Size => m_items.Count;
        internal List<Reference> ToList() => m_items.ToList();
        public IEnumerator GetEnumerator() => m_items.GetEnumerator();
    }

    public enum ViewDetailLevel
    {
        Undefined = 0,
        Coarse = 1,
        Medium = 2,
        Fine = 3,
    }

    public class Options
    {
        public Options() { }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public bool IncludeNonVisibleObjects { get; set; }
        public bool ComputeReferences { get; set; }
        public View View { get; set; }
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> m_objects;

        internal GeometryElement(IEnumerable<GeometryObject> objects) { m_objects = objects.ToList(); }

        public IEnumerator<GeometryObject> GetEnumerator() => m_objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_objects.GetEnumerator();

        public GeometryElement GetTransformed(Transform transform) =>
            new GeometryElement(m_objects.Select(o => GeometryOps.Transformed(o, transform)));

        internal IEnumerable<XYZ> CollectPoints()
        {
            foreach (GeometryObject o in m_objects)
                foreach (XYZ p in GeometryOps.Points(o))
                    yield return p;
        }

        internal GeometryObject FindByStableIndex(int index)
        {
            foreach (GeometryObject o in m_objects)
            {
                if (o.m_stableIndex == index) return o;
                if (o is Solid s)
                {
                    foreach (Face f in s.FaceList) if (f.m_stableIndex == index) return f;
                    foreach (Edge e in s.EdgeList) if (e.m_stableIndex == index) return e;
                }
                if (o is GeometryInstance gi)
                {
                    GeometryObject inner = gi.GetInstanceGeometry().FindByStableIndex(index);
                    if (inner != null) return inner;
                }
            }
            return null;
        }

        /// <summary>Numbers faces and edges and gives them references to the element.</summary>
        internal GeometryElement WithReferences(ElementId owner)
        {
            int n = 0;
            foreach (GeometryObject o in m_objects)
                Number(o, owner, ref n);
            return this;
        }

        private static void Number(GeometryObject o, ElementId owner, ref int n)
        {
            o.m_stableIndex = n++;
            if (o is Solid s)
            {
                foreach (Face f in s.FaceList) { f.m_stableIndex = n++; f.Reference = new Reference(owner, f, f.m_stableIndex); }
                foreach (Edge e in s.EdgeList) { e.m_stableIndex = n++; e.Reference = new Reference(owner, e, e.m_stableIndex); }
            }
            else if (o is Face f)
                f.Reference = new Reference(owner, f, f.m_stableIndex);
            else if (o is Curve c)
                c.Reference = new Reference(owner, c, c.m_stableIndex);
            else if (o is GeometryInstance gi)
            {
                foreach (GeometryObject inner in gi.GetInstanceGeometry())
                    Number(inner, owner, ref n);
            }
        }
    }

    public class GeometryInstance : GeometryObject
    {
        private readonly GeometryElement m_symbolGeometry;
        private readonly Transform m_transform;
        private GeometryElement m_instanceGeometry;

        internal GeometryInstance(GeometryElement symbolGeometry, Transform transform)
        {
            m_symbolGeometry = symbolGeometry; m_transform = transform;
        }

        public GeometryElement SymbolGeometry => m_symbolGeometry;
        public Transform Transform => new Transform(m_transform);

        /// <summary>The symbol's geometry placed by the instance transform (the same objects on each call).</summary>
        public GeometryElement GetInstanceGeometry() =>
            m_instanceGeometry ?? (m_instanceGeometry = m_symbolGeometry.GetTransformed(m_transform));
    }

    public class Solid : GeometryObject
    {
        internal readonly List<Face> FaceList;
        internal readonly List<Edge> EdgeList;

        internal Solid(IEnumerable<Face> faces)
        {
            FaceList = faces.ToList();
            EdgeList = new List<Edge>();
            foreach (Face f in FaceList)
                foreach (CurveLoop loop in f.Loops)
                    foreach (Curve c in loop)
                        if (!EdgeList.Any(e => SameCurve(e.Curve, c)))
                            EdgeList.Add(new Edge(c));
        }

        private static bool SameCurve(Curve a, Curve b)
        {
            XYZ a0 = a.GetEndPoint(0), a1 = a.GetEndPoint(1), b0 = b.GetEndPoint(0), b1 = b.GetEndPoint(1);
            return (a0.IsAlmostEqualTo(b0, 1e-7) && a1.IsAlmostEqualTo(b1, 1e-7)) || (a0.IsAlmostEqualTo(b1, 1e-7) && a1.IsAlmostEqualTo(b0, 1e-7));
        }

        public FaceArray Faces => new FaceArray(FaceList);
        public EdgeArray Edges => new EdgeArray(EdgeList);

        public double SurfaceArea => FaceList.Sum(f => f.Area);

        /// <summary>Volume from the faces' triangles (divergence theorem; faces oriented outward).</summary>
        public double Volume
        {
            get
            {
                double v = 0;
                foreach (Face f in FaceList)
                    foreach (XYZ[] t in f.Triangles)
                        v += t[0].DotProduct(t[1].CrossProduct(t[2])) / 6.0;
                return Math.Abs(v);
            }
        }

        public XYZ ComputeCentroid()
        {
            double vol = 0;
            XYZ sum = XYZ.Zero;
            foreach (Face f in FaceList)
                foreach (XYZ[] t in f.Triangles)
                {
                    double v = t[0].DotProduct(t[1].CrossProduct(t[2])) / 6.0;
                    vol += v;
                    sum += (t[0] + t[1] + t[2]) * (v / 4.0);
                }
            if (Math.Abs(vol) < 1e-12)
            {
                List<XYZ> pts = FaceList.SelectMany(f => f.Triangles.SelectMany(t => t)).ToList();
                return pts.Count == 0 ? XYZ.Zero : pts.Aggregate(XYZ.Zero, (a, b) => a + b) / pts.Count;
            }
            return sum / vol;
        }

        internal Solid TransformedBy(Transform t) => new Solid(FaceList.Select(f => f.TransformedBy(t)));
    }

    public class FaceArray : IEnumerable
    {
        private readonly List<Face> m_items;
        internal FaceArray(List<Face> items) { m_items = items; }
        public int Size => m_items.Count;
        public bool IsEmpty => m_items.Count == 0;
        public Face this[int index] => m_items[index];
        public IEnumerator GetEnumerator() => m_items.GetEnumerator();
    }

    public class EdgeArray : IEnumerable
    {
        private readonly List<Edge> m_items;
        internal EdgeArray(List<Edge> items) { m_items = items; }
        public int Size => m_items.Count;
        public bool IsEmpty => m_items.Count == 0;
        public Edge this[int index] => m_items[index];
        public IEnumerator GetEnumerator() => m_items.GetEnumerator();
    }

    public class Edge : GeometryObject
    {
        internal Edge(Curve curve) { Curve = curve; }

        internal Curve Curve { get; }
        public Reference Reference { get; internal set; }
        public Curve AsCurve() => Curve.Clone();
        public double ApproximateLength => Curve.Length;

        /// <summary>Point (Origin) and first and second derivatives (BasisX, BasisY) at a normalized parameter.</summary>
        public Transform ComputeDerivatives(double parameter)
        {
            double t0 = Curve.GetEndParameter(0), t1 = Curve.GetEndParameter(1);
            double t = t0 + parameter * (t1 - t0);
            double h = Math.Max(1e-6, Math.Abs(t1 - t0) * 1e-5);
            XYZ d1 = Curve.Tangent(t) * (t1 - t0);
            XYZ d2 = (Curve.Tangent(t + h) - Curve.Tangent(t - h)) / (2 * h) * ((t1 - t0) * (t1 - t0));
            return new Transform(Curve.Eval(t), d1, d2, d1.CrossProduct(d2));
        }
    }

    public enum SetComparisonResult
    {
        Disjoint = 2,
        Overlap = 4,
        Subset = 8,
        Superset = 16,
        Equal = 64,
    }

    /// <summary>A bounded face: edge loops (first is the outer one) and a triangulation.</summary>
    public abstract class Face : GeometryObject
    {
        internal List<CurveLoop> Loops;
        internal List<XYZ[]> Triangles;

        public Reference Reference { get; internal set; }

        public double Area => Triangles.Sum(t => (t[1] - t[0]).CrossProduct(t[2] - t[0]).GetLength() / 2.0);

        public IList<CurveLoop> GetEdgesAsCurveLoops() => Loops.ToList();

        /// <summary>The face's triangles as a mesh.</summary>
        public Mesh Triangulate() => new Mesh(Triangles);

        /// <summary>
        /// The levelOfDetail argument is ignored in this stub, and the face's stored triangles come
        /// back at any value. In Revit, a value from 0 to 1 sets how finely the face is
        /// tessellated.
        /// </summary>
        public Mesh Triangulate(double levelOfDetail) => new Mesh(Triangles);

        /// <summary>Outward normal at a point given in the face's (u, v) parameters.</summary>
        public abstract XYZ ComputeNormal(UV point);

        internal abstract XYZ EvaluateUV(UV point);
        internal abstract UV ProjectUV(XYZ point);
        internal abstract Face TransformedBy(Transform t);

        public XYZ Evaluate(UV params_) => EvaluateUV(params_);

        public BoundingBoxUV GetBoundingBox()
        {
            List<UV> uvs = Triangles.SelectMany(t => t).Select(ProjectUV).ToList();
            if (uvs.Count == 0)
                return new BoundingBoxUV(0, 0, 0, 0);
            return new BoundingBoxUV(uvs.Min(p => p.U), uvs.Min(p => p.V), uvs.Max(p => p.U), uvs.Max(p => p.V));
        }

        /// <summary>Overlap when the curve meets the face away from its boundary (touching an edge or corner is not enough).</summary>
        public SetComparisonResult Intersect(Curve curve)
        {
            List<(XYZ a, XYZ b, bool infinite)> segments;
            if (curve is Line line && !line.IsBound)
                segments = new List<(XYZ, XYZ, bool)> { (line.Origin, line.Origin + line.Direction, true) };
            else
            {
                IList<XYZ> pts = curve.Tessellate();
                segments = Enumerable.Range(0, pts.Count - 1).Select(i => (pts[i], pts[i + 1], false)).ToList();
            }
            List<Curve> boundary = Loops.SelectMany(l => l).ToList();
            foreach (var s in segments)
                foreach (XYZ[] t in Triangles)
                    foreach (XYZ hit in GeometryOps.SegmentTriangleHits(s.a, s.b, s.infinite, t))
                        if (boundary.All(c => c.Project(hit).Distance > 1e-6))
                            return SetComparisonResult.Overlap;
            return SetComparisonResult.Disjoint;
        }

        public XYZ ComputeDerivativesOrigin() => Triangles.Count > 0 ? Triangles[0][0] : XYZ.Zero;
    }

    public class PlanarFace : Face
    {
        internal PlanarFace(XYZ origin, XYZ xVector, XYZ normal, List<CurveLoop> loops)
        {
            Origin = origin;
            FaceNormal = normal.Normalize();
            XVector = xVector.Normalize();
            YVector = FaceNormal.CrossProduct(XVector);
            Loops = loops;
            Triangles = GeometryOps.TriangulatePlanar(loops, FaceNormal);
        }

        /// <summary>A planar face bounded by one polygon (points in order, counterclockwise about the outward normal).</summary>
        internal static PlanarFace FromPolygon(IList<XYZ> pts, XYZ normal)
        {
            var loop = new CurveLoop();
            for (int i = 0; i < pts.Count; i++)
                loop.Append(Line.CreateBound(pts[i], pts[(i + 1) % pts.Count]));
            return new PlanarFace(pts[0], pts[1] - pts[0], normal, new List<CurveLoop> { loop });
        }

        public XYZ FaceNormal { get; }
        public XYZ Origin { get; }
        public XYZ XVector { get; }
        public XYZ YVector { get; }

        public override XYZ ComputeNormal(UV point) => FaceNormal;
        internal override XYZ EvaluateUV(UV p) => Origin + XVector * p.U + YVector * p.V;
        internal override UV ProjectUV(XYZ p) => new UV((p - Origin).DotProduct(XVector), (p - Origin).DotProduct(YVector));

        internal override Face TransformedBy(Transform t) =>
            new PlanarFace(t.OfPoint(Origin), t.OfVector(XVector), t.OfVector(FaceNormal) * Math.Sign(t.Determinant == 0 ? 1 : t.Determinant),
                Loops.Select(l => l.TransformedBy(t)).ToList());
    }

    /// <summary>Face of revolution about an axis (cylinder, cone, general); u = angle, v = height along the axis.</summary>
    public class RevolvedFace : Face
    {
        internal XYZ m_refDir;
        internal Func<double, double> m_radiusAt;

        internal RevolvedFace(XYZ origin, XYZ axis, XYZ refDir, Func<double, double> radiusAt, List<CurveLoop> loops, List<XYZ[]> triangles)
        {
            Origin = origin; Axis = axis.Normalize(); m_refDir = refDir.Normalize(); m_radiusAt = radiusAt;
            Loops = loops; Triangles = triangles;
        }

        public XYZ Axis { get; }
        public XYZ Origin { get; }

        internal XYZ YDir => Axis.CrossProduct(m_refDir);

        internal override XYZ EvaluateUV(UV p) =>
            Origin + Axis * p.V + (m_refDir * Math.Cos(p.U) + YDir * Math.Sin(p.U)) * m_radiusAt(p.V);

        internal override UV ProjectUV(XYZ p)
        {
            XYZ d = p - Origin;
            double v = d.DotProduct(Axis);
            XYZ radial = d - Axis * v;
            return new UV(Math.Atan2(radial.DotProduct(YDir), radial.DotProduct(m_refDir)), v);
        }

        public override XYZ ComputeNormal(UV point)
        {
            double h = 1e-5;
            XYZ du = EvaluateUV(new UV(point.U + h, point.V)) - EvaluateUV(new UV(point.U - h, point.V));
            XYZ dv = EvaluateUV(new UV(point.U, point.V + h)) - EvaluateUV(new UV(point.U, point.V - h));
            return du.CrossProduct(dv).Normalize();
        }

        internal RevolvedFace CopyTransformed(Transform t) =>
            new RevolvedFace(t.OfPoint(Origin), t.OfVector(Axis), t.OfVector(m_refDir), m_radiusAt,
                Loops.Select(l => l.TransformedBy(t)).ToList(), Triangles.Select(tr => tr.Select(t.OfPoint).ToArray()).ToList());

        internal override Face TransformedBy(Transform t) => CopyTransformed(t);
    }

    public class CylindricalFace : RevolvedFace
    {
        internal CylindricalFace(XYZ origin, XYZ axis, XYZ refDir, double radius, List<CurveLoop> loops, List<XYZ[]> triangles)
            : base(origin, axis, refDir, v => radius, loops, triangles)
        {
            Radius = radius;
        }

        internal double Radius { get; }

        internal override Face TransformedBy(Transform t)
        {
            RevolvedFace r = CopyTransformed(t);
            return new CylindricalFace(r.Origin, r.Axis, r.m_refDir, Radius, r.Loops, r.Triangles);
        }
    }

    public class ConicalFace : RevolvedFace
    {
        internal ConicalFace(XYZ apexOrigin, XYZ axis, XYZ refDir, Func<double, double> radiusAt, List<CurveLoop> loops, List<XYZ[]> triangles)
            : base(apexOrigin, axis, refDir, radiusAt, loops, triangles) { }

        internal override Face TransformedBy(Transform t)
        {
            RevolvedFace r = CopyTransformed(t);
            return new ConicalFace(r.Origin, r.Axis, r.m_refDir, r.m_radiusAt, r.Loops, r.Triangles);
        }
    }

    public class Mesh : GeometryObject
    {
        internal readonly List<XYZ[]> m_triangles;
        internal Mesh(IEnumerable<XYZ[]> triangles) { m_triangles = triangles.ToList(); }
        public int NumTriangles => m_triangles.Count;
        public MeshTriangle get_Triangle(int idx) => new MeshTriangle(m_triangles[idx]);
        public IList<XYZ> Vertices => m_triangles.SelectMany(t => t).Distinct().ToList();
    }

    public class MeshTriangle
    {
        private readonly XYZ[] m_v;
        internal MeshTriangle(XYZ[] v) { m_v = v; }
        public XYZ get_Vertex(int idx) => m_v[idx];
    }

    /// <summary>Geometry helpers of the stand-in.</summary>
    internal static class GeometryOps
    {
        public static GeometryObject Transformed(GeometryObject o, Transform t)
        {
            switch (o)
            {
                case Solid s: return s.TransformedBy(t);
                case Face f: return f.TransformedBy(t);
                case Curve c: return c.CreateTransformed(t);
                case Point p: return Point.Create(t.OfPoint(p.Coord));
                case Mesh m: return new Mesh(m.m_triangles.Select(tr => tr.Select(t.OfPoint).ToArray()));
                case GeometryInstance gi: return new GeometryInstance(gi.SymbolGeometry, t.Multiply(gi.Transform));
                case GeometryElement ge: return ge.GetTransformed(t);
                default: return o;
            }
        }

        public static IEnumerable<XYZ> Points(GeometryObject o)
        {
            switch (o)
            {
                case Solid s: return s.FaceList.SelectMany(f => f.Triangles.SelectMany(t => t));
                case Face f: return f.Triangles.SelectMany(t => t);
                case Curve c: return c.IsBound ? c.Tessellate() : Enumerable.Empty<XYZ>();
                case Point p: return new[] { p.Coord };
                case Mesh m: return m.m_triangles.SelectMany(t => t);
                case GeometryInstance gi: return gi.GetInstanceGeometry().CollectPoints();
                case GeometryElement ge: return ge.CollectPoints();
                default: return Enumerable.Empty<XYZ>();
            }
        }

        /// <summary>Ear-clipping triangulation of the outer loop, minus holes' area handled by fan subtraction being skipped:
        /// holes are bridged into the outer polygon.</summary>
        public static List<XYZ[]> TriangulatePlanar(List<CurveLoop> loops, XYZ normal)
        {
            var result = new List<XYZ[]>();
            if (loops.Count == 0)
                return result;
            List<XYZ> outer = loops[0].Points().ToList();
            if (!Ccw(outer, normal))
                outer.Reverse();
            for (int h = 1; h < loops.Count; h++)
            {
                List<XYZ> hole = loops[h].Points().ToList();
                if (Ccw(hole, normal))
                    hole.Reverse();
                outer = Bridge(outer, hole);
            }
            EarClip(outer, normal, result);
            return result;
        }

        private static bool Ccw(List<XYZ> pts, XYZ normal)
        {
            XYZ sum = XYZ.Zero;
            for (int i = 0; i < pts.Count; i++)
                sum += pts[i].CrossProduct(pts[(i + 1) % pts.Count]);
            return sum.DotProduct(normal) >= 0;
        }

        // Joins a hole to the outer polygon through the closest pair of vertices.
        private static List<XYZ> Bridge(List<XYZ> outer, List<XYZ> hole)
        {
            int bi = 0, bj = 0;
            double best = double.MaxValue;
            for (int i = 0; i < outer.Count; i++)
                for (int j = 0; j < hole.Count; j++)
                {
                    double d = outer[i].DistanceTo(hole[j]);
                    if (d < best) { best = d; bi = i; bj = j; }
                }
            var r = new List<XYZ>();
            r.AddRange(outer.Take(bi + 1));
            for (int k = 0; k <= hole.Count; k++)
                r.Add(hole[(bj + k) % hole.Count]);
            r.Add(outer[bi]);
            r.AddRange(outer.Skip(bi + 1));
            return r;
        }

        private static void EarClip(List<XYZ> poly, XYZ normal, List<XYZ[]> result)
        {
            var pts = new List<XYZ>(poly);
            int guard = 0;
            while (pts.Count > 3 && guard++ < 10000)
            {
                bool clipped = false;
                for (int i = 0; i < pts.Count; i++)
                {
                    XYZ a = pts[(i + pts.Count - 1) % pts.Count], b = pts[i], c = pts[(i + 1) % pts.Count];
                    double turn = (b - a).CrossProduct(c - b).DotProduct(normal);
                    if (turn <= 1e-12)
                        continue;
                    bool inside = false;
                    foreach (XYZ p in pts)
                    {
                        if (p == a || p == b || p == c || p.IsAlmostEqualTo(a) || p.IsAlmostEqualTo(b) || p.IsAlmostEqualTo(c))
                            continue;
                        if (InTriangle(p, a, b, c, normal)) { inside = true; break; }
                    }
                    if (inside)
                        continue;
                    result.Add(new[] { a, b, c });
                    pts.RemoveAt(i);
                    clipped = true;
                    break;
                }
                if (!clipped)
                {
                    // Degenerate polygon: fall back to a fan.
                    for (int i = 1; i < pts.Count - 1; i++)
                        result.Add(new[] { pts[0], pts[i], pts[i + 1] });
                    return;
                }
            }
            if (pts.Count == 3)
                result.Add(new[] { pts[0], pts[1], pts[2] });
        }

        private static bool InTriangle(XYZ p, XYZ a, XYZ b, XYZ c, XYZ n) =>
            (b - a).CrossProduct(p - a).DotProduct(n) >= 0 &&
            (c - b).CrossProduct(p - b).DotProduct(n) >= 0 &&
            (a - c).CrossProduct(p - c).DotProduct(n) >= 0;

        // Points where a segment (or line) meets a triangle: the piercing point, or sample points of a coplanar
        // segment inside the triangle (Moller-Trumbore for the piercing case).
        public static IEnumerable<XYZ> SegmentTriangleHits(XYZ a, XYZ b, bool infinite, XYZ[] t)
        {
            XYZ dir = b - a;
            XYZ e1 = t[1] - t[0], e2 = t[2] - t[0];
            XYZ pv = dir.CrossProduct(e2);
            double det = e1.DotProduct(pv);
            if (Math.Abs(det) < 1e-12)
            {
                foreach (XYZ p in CoplanarHits(a, b, infinite, t))
                    yield return p;
                yield break;
            }
            XYZ tv = a - t[0];
            double u = tv.DotProduct(pv) / det;
            if (u < -1e-9 || u > 1 + 1e-9) yield break;
            XYZ qv = tv.CrossProduct(e1);
            double v = dir.DotProduct(qv) / det;
            if (v < -1e-9 || u + v > 1 + 1e-9) yield break;
            double s = e2.DotProduct(qv) / det;
            if (infinite || (s >= -1e-9 && s <= 1 + 1e-9))
                yield return a + dir * s;
        }

        private static IEnumerable<XYZ> CoplanarHits(XYZ a, XYZ b, bool infinite, XYZ[] t)
        {
            XYZ n = (t[1] - t[0]).CrossProduct(t[2] - t[0]);
            double len = n.GetLength();
            if (len < 1e-12)
                yield break;
            n = n / len;
            if (Math.Abs(n.DotProduct(a - t[0])) > 1e-6 || Math.Abs(n.DotProduct(b - t[0])) > 1e-6)
                yield break;
            double lo = 0, hi = 1;
            if (infinite)
            {
                double size = t.Max(p => p.DistanceTo(a)) / Math.Max(1e-12, (b - a).GetLength());
                lo = -size; hi = size;
            }
            const int samples = 64;
            for (int i = 0; i <= samples; i++)
            {
                XYZ p = a + (b - a) * (lo + (hi - lo) * i / samples);
                if (InTriangle(p, t[0], t[1], t[2], n))
                    yield return p;
            }
        }

        // ---- solid builders ----

        /// <summary>Extrudes closed profile loops (first outer) along dir by dist: bottom, top and one side face per profile curve.</summary>
        public static Solid Extrude(IList<CurveLoop> profile, XYZ dir, double dist)
        {
            XYZ d = dir.Normalize();
            if (dist < 0) { d = -d; dist = -dist; }
            XYZ offset = d * dist;
            var faces = new List<Face>();
            CurveLoop outer = profile[0];
            XYZ n = LoopNormal(outer);
            if (n.DotProduct(d) < 0) n = -n;
            XYZ origin = outer.First().GetEndPoint(0);
            XYZ xv = (outer.First().GetEndPoint(1) - origin).Normalize();
            var loops = profile.ToList();
            faces.Add(new PlanarFace(origin, xv, -n, loops));
            faces.Add(new PlanarFace(origin + offset, xv, n, loops.Select(l => l.TransformedBy(Transform.CreateTranslation(offset))).ToList()));
            foreach (CurveLoop loop in loops)
            {
                // Side normals point out of the material: the outer loop's sense about the extrusion decides, holes the other way.
                double sense = LoopNormal(loop).DotProduct(d) >= 0 ? 1 : -1;
                if (loop != outer)
                    sense = -sense;
                foreach (Curve c in loop)
                    faces.Add(SideFace(c, offset, sense));
            }
            return new Solid(faces);
        }

        private static Face SideFace(Curve c, XYZ offset, double sense)
        {
            XYZ p0 = c.GetEndPoint(0), p1 = c.GetEndPoint(1);
            var loop = new CurveLoop();
            Curve top = c.CreateTransformed(Transform.CreateTranslation(offset));
            loop.Append(c);
            loop.Append(Line.CreateBound(p1, p1 + offset));
            loop.Append(Reverse(top));
            loop.Append(Line.CreateBound(p0 + offset, p0));
            if (c is Line line)
            {
                XYZ normal = line.Direction.CrossProduct(offset.Normalize()).Normalize() * sense;
                return new PlanarFace(p0, line.Direction, normal, new List<CurveLoop> { loop });
            }
            IList<XYZ> pts = c.Tessellate();
            var tris = new List<XYZ[]>();
            for (int i = 0; i < pts.Count - 1; i++)
            {
                tris.Add(new[] { pts[i], pts[i + 1], pts[i + 1] + offset });
                tris.Add(new[] { pts[i], pts[i + 1] + offset, pts[i] + offset });
            }
            if (c is Arc arc)
            {
                XYZ axis = offset.Normalize();
                return new CylindricalFace(arc.Center, axis, arc.XDirection, arc.Radius, new List<CurveLoop> { loop }, tris);
            }
            return new RevolvedFace(p0, offset.Normalize(), (p1 - p0).Normalize(), v => 0, new List<CurveLoop> { loop }, tris);
        }

        public static Curve Reverse(Curve c)
        {
            IList<XYZ> t = c.Tessellate();
            if (c is Line)
                return Line.CreateBound(c.GetEndPoint(1), c.GetEndPoint(0));
            if (c is Arc a)
            {
                XYZ mid = c.Evaluate(0.5, true);
                return Arc.Create(c.GetEndPoint(1), c.GetEndPoint(0), mid);
            }
            return new PolyCurve(t.Reverse().ToList());
        }

        public static XYZ LoopNormal(CurveLoop loop)
        {
            List<XYZ> pts = loop.Points().ToList();
            XYZ sum = XYZ.Zero;
            for (int i = 0; i < pts.Count; i++)
                sum += pts[i].CrossProduct(pts[(i + 1) % pts.Count]);
            return sum.IsZeroLength() ? XYZ.BasisZ : sum.Normalize();
        }

        /// <summary>Box solid from a corner, three edge vectors.</summary>
        public static Solid Box(XYZ o, XYZ ex, XYZ ey, XYZ ez)
        {
            var loop = new CurveLoop();
            XYZ[] b = { o, o + ex, o + ex + ey, o + ey };
            for (int i = 0; i < 4; i++)
                loop.Append(Line.CreateBound(b[i], b[(i + 1) % 4]));
            return Extrude(new List<CurveLoop> { loop }, ez, ez.GetLength());
        }

        /// <summary>Revolves profile loops about the frame's Z axis: one revolved face per profile curve, meshed.</summary>
        public static Solid Revolve(Frame frame, IList<CurveLoop> profile, double startAngle, double endAngle)
        {
            XYZ o = frame.Origin, axis = frame.BasisZ.Normalize(), refDir = frame.BasisX.Normalize();
            var faces = new List<Face>();
            int steps = Math.Max(4, (int)Math.Ceiling(Math.Abs(endAngle - startAngle) / (Math.PI / 36)));
            foreach (CurveLoop loop in profile)
                foreach (Curve c in loop)
                {
                    IList<XYZ> pts = c.Tessellate();
                    var tris = new List<XYZ[]>();
                    for (int s = 0; s < steps; s++)
                    {
                        Transform r0 = Transform.CreateRotationAtPoint(axis, startAngle + (endAngle - startAngle) * s / steps, o);
                        Transform r1 = Transform.CreateRotationAtPoint(axis, startAngle + (endAngle - startAngle) * (s + 1) / steps, o);
                        for (int i = 0; i < pts.Count - 1; i++)
                        {
                            XYZ a = r0.OfPoint(pts[i]), b = r0.OfPoint(pts[i + 1]), cc = r1.OfPoint(pts[i + 1]), d = r1.OfPoint(pts[i]);
                            tris.Add(new[] { a, b, cc });
                            tris.Add(new[] { a, cc, d });
                        }
                    }
                    var loops = new List<CurveLoop> { loop };
                    Func<double, double> radius = v => RadiusOf(c, o, axis, v);
                    faces.Add(c is Line l && Math.Abs(l.Direction.DotProduct(axis)) > 1 - 1e-9 && RadialDistance(l.Origin, o, axis) > 1e-9
                        ? new CylindricalFace(o, axis, refDir, RadialDistance(l.Origin, o, axis), loops, tris)
                        : c is Line
                            ? new ConicalFace(o, axis, refDir, radius, loops, tris)
                            : new RevolvedFace(o, axis, refDir, radius, loops, tris));
                }
            return new Solid(faces);
        }

        private static double RadialDistance(XYZ p, XYZ o, XYZ axis)
        {
            XYZ d = p - o;
            return (d - axis * d.DotProduct(axis)).GetLength();
        }

        private static double RadiusOf(Curve c, XYZ o, XYZ axis, double v)
        {
            IList<XYZ> pts = c.Tessellate();
            for (int i = 0; i < pts.Count - 1; i++)
            {
                double v0 = (pts[i] - o).DotProduct(axis), v1 = (pts[i + 1] - o).DotProduct(axis);
                if ((v - v0) * (v - v1) <= 0 && Math.Abs(v1 - v0) > 1e-12)
                {
                    double f = (v - v0) / (v1 - v0);
                    return RadialDistance(pts[i], o, axis) * (1 - f) + RadialDistance(pts[i + 1], o, axis) * f;
                }
            }
            return RadialDistance(pts[0], o, axis);
        }

        /// <summary>Solid meshed between two loops (blend) or along a path (sweep).</summary>
        public static Solid Loft(IList<List<XYZ>> sections, bool capEnds)
        {
            var faces = new List<Face>();
            for (int k = 0; k < sections.Count - 1; k++)
            {
                List<XYZ> a = sections[k], b = sections[k + 1];
                int n = Math.Min(a.Count, b.Count);
                var tris = new List<XYZ[]>();
                for (int i = 0; i < n; i++)
                {
                    int j = (i + 1) % n;
                    tris.Add(new[] { a[i], a[j], b[j] });
                    tris.Add(new[] { a[i], b[j], b[i] });
                }
                var loop = new CurveLoop();
                faces.Add(new RevolvedFace(a[0], (b[0] - a[0]).Normalize(), (a[1 % n] - a[0]).Normalize(), v => 0, new List<CurveLoop>(), tris));
            }
            if (capEnds)
            {
                faces.Add(MeshFace(sections[0], true));
                faces.Add(MeshFace(sections[sections.Count - 1], false));
            }
            return new Solid(faces);
        }

        private static Face MeshFace(List<XYZ> pts, bool reverse)
        {
            var p = reverse ? pts.AsEnumerable().Reverse().ToList() : pts.ToList();
            var loop = new CurveLoop();
            for (int i = 0; i < p.Count; i++)
                if (p[i].DistanceTo(p[(i + 1) % p.Count]) > 1e-9)
                    loop.Append(Line.CreateBound(p[i], p[(i + 1) % p.Count]));
            XYZ n = LoopNormal(loop);
            return new PlanarFace(p[0], p[1] - p[0], n, new List<CurveLoop> { loop });
        }
    }

    public class SolidOptions
    {
        public SolidOptions(ElementId materialId, ElementId graphicsStyleId)
        {
            MaterialId = materialId; GraphicsStyleId = graphicsStyleId;
        }
        public ElementId MaterialId { get; set; }
        public ElementId GraphicsStyleId { get; set; }
    }

    public class VertexPair
    {
        public VertexPair(int top, int bottom) { Top = top; Bottom = bottom; }
        public int Top { get; }
        public int Bottom { get; }
    }

    public static class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist) =>
            GeometryOps.Extrude(profileLoops, extrusionDir, extrusionDist);

        /// <summary>
        /// In this stub, vertexPairs is ignored, and the two loops are matched only by resampling
        /// their points by index. Revit uses the vertex pairs to decide which vertices of the two
        /// profiles are joined.
        /// </summary>
        public static Solid CreateBlendGeometry(CurveLoop profileLoop0, CurveLoop profileLoop1, ICollection<VertexPair> vertexPairs)
        {
            List<XYZ> a = profileLoop0.Points().ToList(), b = profileLoop1.Points().ToList();
            // Resample the longer loop onto the shorter one's count.
            int n = Math.Max(a.Count, b.Count);
            return GeometryOps.Loft(new List<List<XYZ>> { Resample(a, n), Resample(b, n) }, true);
        }

        private static List<XYZ> Resample(List<XYZ> pts, int n)
        {
            if (pts.Count == n)
                return pts;
            var r = new List<XYZ>();
            for (int i = 0; i < n; i++)
                r.Add(pts[(int)Math.Floor((double)i * pts.Count / n)]);
            return r;
        }

        public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle) =>
            GeometryOps.Revolve(coordinateFrame, profileLoops, startAngle, endAngle);

        /// <summary>
        /// In this stub, solidOptions is ignored and the solid carries no material or graphics
        /// style. In Revit, the created solid takes the material and graphics style from the
        /// options.
        /// </summary>
        public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle, SolidOptions solidOptions) =>
            GeometryOps.Revolve(coordinateFrame, profileLoops, startAngle, endAngle);

        /// <summary>Sweeps the profile (given in the plane normal to the path at the attachment point) along the path.</summary>
        public static Solid CreateSweptGeometry(CurveLoop sweepPath, int pathAttachmentCrvIdx, double pathAttachmentParam, IList<CurveLoop> profileLoops)
        {
            // In this stub, only profileLoops[0] is swept and any further loops (holes) are
            // dropped. Revit sweeps every profile loop, so inner loops become voids in the solid.
            List<Curve> path = sweepPath.ToList();
            Curve attach = path[pathAttachmentCrvIdx];
            XYZ p0 = attach.Evaluate(pathAttachmentParam, false);
            XYZ t0 = attach.Tangent(pathAttachmentParam).Normalize();
            List<XYZ> profile = profileLoops[0].Points().ToList();
            var sections = new List<List<XYZ>>();
            XYZ prevT = t0;
            foreach (Curve c in path)
            {
                IList<XYZ> pts = c.Tessellate();
                for (int i = 0; i < pts.Count; i++)
                {
                    if (sections.Count > 0 && i == 0)
                        continue;
                    double param = c.GetEndParameter(0) + (c.GetEndParameter(1) - c.GetEndParameter(0)) * i / Math.Max(1, pts.Count - 1);
                    XYZ t = c.Tangent(param).Normalize();
                    // Rotate the profile from the attachment frame onto this point's tangent.
                    XYZ axis = t0.CrossProduct(t);
                    double ang = t0.AngleTo(t);
                    Transform rot = axis.IsZeroLength() ? Transform.Identity : Transform.CreateRotationAtPoint(axis, ang, p0);
                    Transform move = Transform.CreateTranslation(pts[i] - p0);
                    Transform tr = move.Multiply(rot);
                    sections.Add(profile.Select(tr.OfPoint).ToList());
                }
            }
            return GeometryOps.Loft(sections, true);
        }
    }

    public enum TessellatedShapeBuilderTarget
    {
        AnyGeometry = 0,
        Solid = 1,
        Mesh = 2,
    }

    public enum TessellatedShapeBuilderFallback
    {
        Mesh = 0,
        Salvage = 1,
        Abort = 2,
    }

    public class TessellatedFace
    {
        public TessellatedFace(IList<XYZ> vertices, ElementId materialId)
        {
            Loops = new List<IList<XYZ>> { vertices.ToList() };
            MaterialId = materialId;
        }

        public TessellatedFace(IList<IList<XYZ>> loops, ElementId materialId)
        {
            Loops = loops.Select(l => (IList<XYZ>)l.ToList()).ToList();
            MaterialId = materialId;
        }

        internal List<IList<XYZ>> Loops { get; }
        public ElementId MaterialId { get; }
    }

    public class TessellatedShapeBuilder
    {
        private readonly List<List<TessellatedFace>> m_sets = new List<List<TessellatedFace>>();
        private List<TessellatedFace> m_open;
        private TessellatedShapeBuilderResult m_result;

        public TessellatedShapeBuilder() { }

        public TessellatedShapeBuilderTarget Target { get; set; } = TessellatedShapeBuilderTarget.AnyGeometry;
        public TessellatedShapeBuilderFallback Fallback { get; set; } = TessellatedShapeBuilderFallback.Mesh;
        public ElementId GraphicsStyleId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// In this stub, isSolid is ignored, so a set opened as a solid and one opened as a shell
        /// are built the same way. In Revit, the flag states whether the faces are expected to
        /// enclose a volume.
        /// </summary>
        public void OpenConnectedFaceSet(bool isSolid)
        {
            if (m_open != null)
                throw new InvalidOperationException("A face set is already open.");
            m_open = new List<TessellatedFace>();
        }

        public void AddFace(TessellatedFace face)
        {
            if (m_open == null)
                throw new InvalidOperationException("No face set is open.");
            m_open.Add(face);
        }

        public void CloseConnectedFaceSet()
        {
            if (m_open == null)
                throw new InvalidOperationException("No face set is open.");
            m_sets.Add(m_open);
            m_open = null;
        }

        /// <summary>Each face set becomes a solid (target Solid or any) or a mesh.</summary>
        public void Build()
        {
            // In this stub, Fallback is never read: with target Solid or AnyGeometry, each face
            // set becomes a Solid whether or not its faces close up. In Revit, a set that cannot
            // form the requested target is handled by the Fallback setting, which gives a mesh,
            // salvages what it can, or aborts.
            var objects = new List<GeometryObject>();
            foreach (List<TessellatedFace> set in m_sets)
            {
                var faces = new List<Face>();
                var tris = new List<XYZ[]>();
                foreach (TessellatedFace tf in set)
                {
                    if (tf.Loops.Count == 0 || tf.Loops[0].Count < 3)
                        continue;
                    var loops = new List<CurveLoop>();
                    foreach (IList<XYZ> l in tf.Loops)
                    {
                        var loop = new CurveLoop();
                        for (int i = 0; i < l.Count; i++)
                            if (l[i].DistanceTo(l[(i + 1) % l.Count]) > 1e-9)
                                loop.Append(Line.CreateBound(l[i], l[(i + 1) % l.Count]));
                        loops.Add(loop);
                    }
                    XYZ n = GeometryOps.LoopNormal(loops[0]);
                    var face = new PlanarFace(tf.Loops[0][0], tf.Loops[0][1] - tf.Loops[0][0], n, loops);
                    faces.Add(face);
                    tris.AddRange(face.Triangles);
                }
                if (Target == TessellatedShapeBuilderTarget.Mesh)
                    objects.Add(new Mesh(tris) { GraphicsStyleId = GraphicsStyleId });
                else
                    objects.Add(new Solid(faces) { GraphicsStyleId = GraphicsStyleId });
            }
            m_result = new TessellatedShapeBuilderResult(objects);
        }

        public TessellatedShapeBuilderResult GetBuildResult()
        {
            if (m_result == null)
                throw new InvalidOperationException("Build has not been called.");
            return m_result;
        }
    }

    public class TessellatedShapeBuilderResult : IDisposable
    {
        private readonly List<GeometryObject> m_objects;
        internal TessellatedShapeBuilderResult(List<GeometryObject> objects) { m_objects = objects; }
        public IList<GeometryObject> GetGeometricalObjects() => m_objects.ToList();
        public void Dispose() { }
    }

    public static class HostObjectUtils
    {
        /// <summary>References to the upward-facing planar faces of the host's solid.</summary>
        public static IList<Reference> GetTopFaces(HostObject hostObject) =>
            FacesWhere(hostObject, f => f is PlanarFace p && p.FaceNormal.Z > 1e-6);

        /// <summary>References to the wall's side faces on the exterior (along Orientation) or interior side.</summary>
        public static IList<Reference> GetSideFaces(HostObject hostObject, ShellLayerType side)
        {
            XYZ orientation = (hostObject as Wall)?.Orientation ?? XYZ.BasisY;
            XYZ wanted = side == ShellLayerType.Exterior ? orientation : -orientation;
            return FacesWhere(hostObject, f => f is PlanarFace p && p.FaceNormal.DotProduct(wanted) > 1 - 1e-6);
        }

        private static IList<Reference> FacesWhere(Element e, Func<Face, bool> test)
        {
            var list = new List<Reference>();
            GeometryElement g = e.get_Geometry(new Options { ComputeReferences = true });
            if (g == null)
                return list;
            foreach (GeometryObject o in g)
                if (o is Solid s)
                    foreach (Face f in s.FaceList)
                        if (test(f) && f.Reference != null)
                            list.Add(f.Reference);
            return list;
        }
    }

    public enum ShellLayerType
    {
        Exterior = 0,
        Interior = 1,
    }
}
