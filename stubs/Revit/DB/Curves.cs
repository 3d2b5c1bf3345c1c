// Stand-in of the host's API (Autodesk.Revit.DB): curves (line, arc, ellipse), planes, curve loops and arrays.
// Feet and radians. A curve is evaluated on a raw parameter: distance along the direction for lines, angle for arcs
// and ellipses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class GeometryObject
    {
        internal int m_stableIndex = -1;
        /// <summary>
        /// Fixed at true for every geometry object in this stub, while Revit gives false for
        /// geometry that was not obtained directly from an element.
        /// </summary>
        public bool IsElementGeometry => true;
        public ElementId GraphicsStyleId { get; internal set; } = ElementId.InvalidElementId;
    }

    public abstract class Curve : GeometryObject
    {
        internal double m_t0, m_t1;
        internal bool m_bound = true;

        internal abstract XYZ Eval(double t);
        internal abstract XYZ Tangent(double t);
        internal abstract Curve Copy();
        internal abstract Curve TransformedBy(Transform transform);
        internal virtual double PeriodLength => double.PositiveInfinity;

        public bool IsBound => m_bound;

        public XYZ GetEndPoint(int index)
        {
            if (!m_bound)
                throw new InvalidOperationException("The curve is unbound.");
            if (index != 0 && index != 1)
                throw new ArgumentOutOfRangeException(nameof(index));
            return Eval(index == 0 ? m_t0 : m_t1);
        }

        public double GetEndParameter(int index)
        {
            if (index != 0 && index != 1)
                throw new ArgumentOutOfRangeException(nameof(index));
            return index == 0 ? m_t0 : m_t1;
        }

        public XYZ Evaluate(double parameter, bool normalized) =>
            Eval(normalized ? m_t0 + parameter * (m_t1 - m_t0) : parameter);

        /// <summary>
        /// Curves without their own override (ellipses here) get a sum of 512 chords, which comes
        /// out a little short of the exact length Revit returns.
        /// </summary>
        public virtual double Length
        {
            get
            {
                if (!m_bound)
                    return double.PositiveInfinity;
                // Numeric length for curves without a closed form.
                const int n = 512;
                double len = 0;
                XYZ prev = Eval(m_t0);
                for (int i = 1; i <= n; i++)
                {
                    XYZ p = Eval(m_t0 + (m_t1 - m_t0) * i / n);
                    len += p.DistanceTo(prev);
                    prev = p;
                }
                return len;
            }
        }

        public Reference Reference { get; internal set; }

        /// <summary>Points along the curve, ends included; straight lines give their two ends.</summary>
        public virtual IList<XYZ> Tessellate()
        {
            double t0 = m_bound ? m_t0 : 0, t1 = m_bound ? m_t1 : 2 * Math.PI;
            // About 5 degrees per segment for curved shapes.
            int n = Math.Max(2, (int)Math.Ceiling(Math.Abs(t1 - t0) / (Math.PI / 36)));
            var pts = new List<XYZ>(n + 1);
            for (int i = 0; i <= n; i++)
                pts.Add(Eval(t0 + (t1 - t0) * i / n));
            return pts;
        }

        /// <summary>Nearest point of the curve (within its bounds when bound).</summary>
        public virtual IntersectionResult Project(XYZ point)
        {
            double lo = m_bound ? m_t0 : 0, hi = m_bound ? m_t1 : 2 * Math.PI;
            int n = 720;
            double best = lo, bestD = double.MaxValue;
            for (int i = 0; i <= n; i++)
            {
                double t = lo + (hi - lo) * i / n;
                double d = Eval(t).DistanceTo(point);
                if (d < bestD) { bestD = d; best = t; }
            }
            // Golden-section refinement around the best sample.
            double step = (hi - lo) / n;
            double a = Math.Max(lo, best - step), b = Math.Min(hi, best + step);
            for (int k = 0; k < 80; k++)
            {
                double m1 = b - (b - a) / 1.618033988749895, m2 = a + (b - a) / 1.618033988749895;
                if (Eval(m1).DistanceTo(point) < Eval(m2).DistanceTo(point)) b = m2; else a = m1;
            }
            double tt = (a + b) / 2;
            XYZ q = Eval(tt);
            return new IntersectionResult(q, tt, q.DistanceTo(point));
        }

        public void MakeUnbound() => m_bound = false;

        public void MakeBound(double startParameter, double endParameter)
        {
            m_t0 = startParameter; m_t1 = endParameter; m_bound = true;
        }

        /// <summary>A copy moved by offsetDist along tangent x referenceVector.</summary>
        public virtual Curve CreateOffset(double offsetDist, XYZ referenceVector)
        {
            // Every curve is only shifted here, so an offset arc keeps its radius and moves
            // sideways, unlike Revit, where the offset of an arc is a concentric arc whose radius
            // changes by offsetDist.
            XYZ n = referenceVector.Normalize();
            XYZ dir = Tangent(m_bound ? (m_t0 + m_t1) / 2 : 0).CrossProduct(n).Normalize();
            return TransformedBy(Transform.CreateTranslation(dir * offsetDist));
        }

        public Curve CreateTransformed(Transform transform) => TransformedBy(transform);

        public Curve Clone() => Copy();

        public XYZ ComputeDerivative(double parameter) => Tangent(parameter);
    }

    public class Line : Curve
    {
        private XYZ m_origin;
        private XYZ m_direction;

        private Line(XYZ origin, XYZ direction, double t0, double t1, bool bound)
        {
            m_origin = origin; m_direction = direction; m_t0 = t0; m_t1 = t1; m_bound = bound;
        }

        /// <summary>Line between two points; points closer than the short-curve tolerance are refused, as by the host.</summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            double len = endpoint1.DistanceTo(endpoint2);
            if (len < ApplicationServices.Application.ShortCurveToleranceValue)
                throw new ArgumentException("Curve length is too small for Revit's tolerance.");
            return new Line(endpoint1, (endpoint2 - endpoint1) / len, 0.0, len, true);
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            if (direction.IsZeroLength())
                throw new ArgumentException("The direction is zero.", nameof(direction));
            return new Line(origin, direction.Normalize(), 0.0, 0.0, false);
        }

        /// <summary>Start point of a bound line, the given origin of an unbound one.</summary>
        public XYZ Origin => m_bound ? Eval(m_t0) : m_origin;
        public XYZ Direction => m_direction;

        internal override XYZ Eval(double t) => m_origin + m_direction * t;
        internal override XYZ Tangent(double t) => m_direction;
        internal override Curve Copy() => new Line(m_origin, m_direction, m_t0, m_t1, m_bound);

        internal override Curve TransformedBy(Transform transform)
        {
            // A scaling transform scales the parameter range too.
            double scale = transform.OfVector(m_direction).GetLength();
            return new Line(transform.OfPoint(m_origin), transform.OfVector(m_direction).Normalize(), m_t0 * scale, m_t1 * scale, m_bound);
        }

        public override double Length => m_bound ? Math.Abs(m_t1 - m_t0) : double.PositiveInfinity;

        public override IList<XYZ> Tessellate() => new List<XYZ> { GetEndPoint(0), GetEndPoint(1) };

        public override IntersectionResult Project(XYZ point)
        {
            double t = (point - m_origin).DotProduct(m_direction);
            if (m_bound)
                t = Math.Max(m_t0, Math.Min(m_t1, t));
            XYZ q = Eval(t);
            return new IntersectionResult(q, t, q.DistanceTo(point));
        }
    }

    /// <summary>Circular arc: center + r(cos t X + sin t Y), t in [t0, t1] (radians).</summary>
    public class Arc : Curve
    {
        private XYZ m_center, m_x, m_y;
        private double m_radius;

        private Arc(XYZ center, double radius, XYZ x, XYZ y, double t0, double t1)
        {
            m_center = center; m_radius = radius; m_x = x.Normalize(); m_y = y.Normalize(); m_t0 = t0; m_t1 = t1;
        }

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle) =>
            Create(plane.Origin, radius, startAngle, endAngle, plane.XVec, plane.YVec);

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            if (radius <= 0)
                throw new ArgumentException("The radius must be positive.", nameof(radius));
            if (endAngle <= startAngle)
                throw new ArgumentException("The end angle must be greater than the start angle.", nameof(endAngle));
            return new Arc(center, radius, xAxis, yAxis, startAngle, endAngle);
        }

        /// <summary>Arc from end0 to end1 through pointOnArc.</summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ a = end0, b = pointOnArc, c = end1;
            XYZ ab = b - a, ac = c - a;
            XYZ n = ab.CrossProduct(ac);
            double n2 = n.DotProduct(n);
            if (n2 < 1e-18)
                throw new ArgumentException("The three points are collinear.");
            // Circumcenter of the triangle a, b, c.
            XYZ center = a + (n.CrossProduct(ab) * ac.DotProduct(ac) + ac.CrossProduct(n) * ab.DotProduct(ab)) / (2 * n2);
            double r = center.DistanceTo(a);
            XYZ normal = n.Normalize();
            XYZ x = (a - center).Normalize();
            XYZ y = normal.CrossProduct(x);
            double angC = AngleIn(c - center, x, y);
            return new Arc(center, r, x, y, 0.0, angC);
        }

        private static double AngleIn(XYZ v, XYZ x, XYZ y)
        {
            double ang = Math.Atan2(v.DotProduct(y), v.DotProduct(x));
            return ang <= 0 ? ang + 2 * Math.PI : ang;
        }

        public XYZ Center => m_center;
        public double Radius => m_radius;
        public XYZ Normal => m_x.CrossProduct(m_y).Normalize();
        public XYZ XDirection => m_x;
        public XYZ YDirection => m_y;

        internal override XYZ Eval(double t) => m_center + m_x * (m_radius * Math.Cos(t)) + m_y * (m_radius * Math.Sin(t));
        internal override XYZ Tangent(double t) => (m_y * Math.Cos(t) - m_x * Math.Sin(t)) * m_radius;
        internal override Curve Copy() => new Arc(m_center, m_radius, m_x, m_y, m_t0, m_t1) { m_bound = m_bound };
        internal override Curve TransformedBy(Transform t) =>
            new Arc(t.OfPoint(m_center), m_radius * t.OfVector(m_x).GetLength(), t.OfVector(m_x), t.OfVector(m_y), m_t0, m_t1) { m_bound = m_bound };

        public override double Length => m_bound ? m_radius * Math.Abs(m_t1 - m_t0) : 2 * Math.PI * m_radius;

        public override IntersectionResult Project(XYZ point)
        {
            XYZ v = point - m_center;
            double t = Math.Atan2(v.DotProduct(m_y), v.DotProduct(m_x));
            if (m_bound)
            {
                while (t < m_t0) t += 2 * Math.PI;
                while (t > m_t0 + 2 * Math.PI) t -= 2 * Math.PI;
                if (t > m_t1)
                {
                    // Outside the sweep: the nearer end.
                    double d0 = Eval(m_t0).DistanceTo(point), d1 = Eval(m_t1).DistanceTo(point);
                    t = d0 <= d1 ? m_t0 : m_t1;
                }
            }
            XYZ q = Eval(t);
            return new IntersectionResult(q, t, q.DistanceTo(point));
        }
    }

    /// <summary>Ellipse or elliptic arc: center + a cos t X + b sin t Y.</summary>
    public class Ellipse : Curve
    {
        private XYZ m_center, m_x, m_y;
        private double m_rx, m_ry;

        private Ellipse(XYZ center, double rx, double ry, XYZ x, XYZ y, double t0, double t1)
        {
            m_center = center; m_rx = rx; m_ry = ry; m_x = x.Normalize(); m_y = y.Normalize(); m_t0 = t0; m_t1 = t1;
        }

        public static Curve CreateCurve(XYZ center, double xRadius, double yRadius, XYZ xAxis, XYZ yAxis, double startParameter, double endParameter)
        {
            if (xRadius <= 0 || yRadius <= 0)
                throw new ArgumentException("The radii must be positive.");
            if (endParameter <= startParameter)
                throw new ArgumentException("The end parameter must be greater than the start parameter.");
            if (Math.Abs(xRadius - yRadius) < 1e-9)
                return Arc.Create(center, xRadius, startParameter, endParameter, xAxis, yAxis);
            return new Ellipse(center, xRadius, yRadius, xAxis, yAxis, startParameter, endParameter);
        }

        public XYZ Center => m_center;
        public double RadiusX => m_rx;
        public double RadiusY => m_ry;
        public XYZ XDirection => m_x;
        public XYZ YDirection => m_y;
        public XYZ Normal => m_x.CrossProduct(m_y).Normalize();

        internal override XYZ Eval(double t) => m_center + m_x * (m_rx * Math.Cos(t)) + m_y * (m_ry * Math.Sin(t));
        internal override XYZ Tangent(double t) => m_y * (m_ry * Math.Cos(t)) - m_x * (m_rx * Math.Sin(t));
        internal override Curve Copy() => new Ellipse(m_center, m_rx, m_ry, m_x, m_y, m_t0, m_t1) { m_bound = m_bound };
        internal override Curve TransformedBy(Transform t) =>
            new Ellipse(t.OfPoint(m_center), m_rx * t.OfVector(m_x).GetLength(), m_ry * t.OfVector(m_y).GetLength(),
                t.OfVector(m_x), t.OfVector(m_y), m_t0, m_t1) { m_bound = m_bound };
    }

    /// <summary>Hermite-free stand-in of a free-form curve: a polyline through given points.</summary>
    internal class PolyCurve : Curve
    {
        private readonly List<XYZ> m_points;

        internal PolyCurve(IList<XYZ> points)
        {
            m_points = points.ToList(); m_t0 = 0; m_t1 = m_points.Count - 1;
        }

        internal override XYZ Eval(double t)
        {
            int i = Math.Max(0, Math.Min(m_points.Count - 2, (int)Math.Floor(t)));
            double f = t - i;
            return m_points[i] + (m_points[i + 1] - m_points[i]) * f;
        }

        internal override XYZ Tangent(double t)
        {
            int i = Math.Max(0, Math.Min(m_points.Count - 2, (int)Math.Floor(t)));
            return m_points[i + 1] - m_points[i];
        }

        internal override Curve Copy() => new PolyCurve(m_points);
        internal override Curve TransformedBy(Transform t) => new PolyCurve(m_points.Select(t.OfPoint).ToList());
        public override IList<XYZ> Tessellate() => m_points.ToList();
    }

    public class IntersectionResult
    {
        internal IntersectionResult(XYZ point, double parameter, double distance)
        {
            XYZPoint = point; Parameter = parameter; Distance = distance;
        }

        public XYZ XYZPoint { get; }
        public double Parameter { get; }
        public double Distance { get; }
    }

    public class Plane
    {
        private Plane(XYZ origin, XYZ x, XYZ y, XYZ normal)
        {
            Origin = origin; XVec = x; YVec = y; Normal = normal;
        }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            XYZ n = normal.Normalize();
            if (n.IsZeroLength())
                throw new ArgumentException("The normal is zero.", nameof(normal));
            // A basis in the plane: X horizontal (Z x normal), or the global X for a horizontal plane.
            XYZ x = Math.Abs(n.Z) > 0.999999 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(n).Normalize();
            XYZ y = n.CrossProduct(x).Normalize();
            return new Plane(origin, x, y, n);
        }

        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY)
        {
            XYZ x = basisX.Normalize(), y = basisY.Normalize();
            if (Math.Abs(x.DotProduct(y)) > 1e-6)
                throw new ArgumentException("The basis vectors are not orthogonal.");
            return new Plane(origin, x, y, x.CrossProduct(y).Normalize());
        }

        public static Plane CreateByThreePoints(XYZ point1, XYZ point2, XYZ point3)
        {
            XYZ x = (point2 - point1).Normalize();
            XYZ n = (point2 - point1).CrossProduct(point3 - point1).Normalize();
            return new Plane(point1, x, n.CrossProduct(x), n);
        }

        public XYZ Origin { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }
        public XYZ Normal { get; }

        internal Plane TransformedBy(Transform t) =>
            new Plane(t.OfPoint(Origin), t.OfVector(XVec).Normalize(), t.OfVector(YVec).Normalize(), t.OfVector(Normal).Normalize());

        /// <summary>Signed distance of a point from the plane (along the normal).</summary>
        internal double SignedDistance(XYZ p) => Normal.DotProduct(p - Origin);

        internal XYZ ProjectPoint(XYZ p) => p - Normal * SignedDistance(p);
    }

    public class CurveLoop : IEnumerable<Curve>, IDisposable
    {
        private readonly List<Curve> m_curves = new List<Curve>();

        // Distance under which two curve ends count as joined, in feet.
        internal const double VertexTolerance = 5e-4;

        public CurveLoop() { }

        public static CurveLoop Create(IList<Curve> curves)
        {
            var loop = new CurveLoop();
            foreach (Curve c in curves)
                loop.Append(c);
            return loop;
        }

        public void Append(Curve curve)
        {
            if (m_curves.Count > 0 && !m_curves[m_curves.Count - 1].GetEndPoint(1).IsAlmostEqualTo(curve.GetEndPoint(0), VertexTolerance))
                throw new ArgumentException("The curve is not contiguous with the loop.");
            m_curves.Add(curve);
        }

        public int NumberOfCurves() => m_curves.Count;

        public bool IsOpen() => m_curves.Count == 0 || !m_curves[0].GetEndPoint(0).IsAlmostEqualTo(m_curves[m_curves.Count - 1].GetEndPoint(1), VertexTolerance);

        /// <summary>Counterclockwise seen from the tip of normal (signed area of the tessellated loop).</summary>
        public bool IsCounterclockwise(XYZ normal)
        {
            List<XYZ> pts = Points().ToList();
            XYZ sum = XYZ.Zero;
            for (int i = 0; i < pts.Count; i++)
                sum += pts[i].CrossProduct(pts[(i + 1) % pts.Count]);
            return sum.DotProduct(normal) > 0;
        }

        internal IEnumerable<XYZ> Points()
        {
            foreach (Curve c in m_curves)
            {
                IList<XYZ> t = c.Tessellate();
                for (int i = 0; i < t.Count - 1; i++)
                    yield return t[i];
            }
        }

        internal CurveLoop TransformedBy(Transform t)
        {
            var loop = new CurveLoop();
            foreach (Curve c in m_curves)
                loop.m_curves.Add(c.CreateTransformed(t));
            return loop;
        }

        public IEnumerator<Curve> GetEnumerator() => m_curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_curves.GetEnumerator();
        public void Dispose() { }
    }

    public class CurveArray : IEnumerable
    {
        private readonly List<Curve> m_curves = new List<Curve>();

        public CurveArray() { }

        public void Append(Curve item) => m_curves.Add(item);
        public int Size => m_curves.Count;
        public bool IsEmpty => m_curves.Count == 0;

        public Curve this[int index]
        {
            get => m_curves[index];
            set => m_curves[index] = value;
        }

        internal List<Curve> ToList() => m_curves.ToList();

        public IEnumerator GetEnumerator() => m_curves.GetEnumerator();
    }

    public class Point : GeometryObject
    {
        private Point(XYZ coord) { Coord = coord; }
        public static Point Create(XYZ coord) => new Point(coord);
        public XYZ Coord { get; }
    }
}
