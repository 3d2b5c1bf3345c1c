// Stand-in of the host's API (Autodesk.Revit.DB): points, vectors, transforms and boxes.
// Internal units are feet and radians, as in the host.
using System;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    /// <summary>Immutable 3D point or vector.</summary>
    public class XYZ
    {
        private readonly double m_x, m_y, m_z;

        public XYZ() { }

        public XYZ(double x, double y, double z)
        {
            m_x = x; m_y = y; m_z = z;
        }

        public double X => m_x;
        public double Y => m_y;
        public double Z => m_z;

        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public double GetLength() => Math.Sqrt(m_x * m_x + m_y * m_y + m_z * m_z);

        public bool IsZeroLength() => GetLength() == 0.0;

        /// <summary>Unit vector of the same direction; a zero vector stays zero.</summary>
        public XYZ Normalize()
        {
            double len = GetLength();
            return len == 0.0 ? new XYZ(0, 0, 0) : new XYZ(m_x / len, m_y / len, m_z / len);
        }

        public XYZ Negate() => new XYZ(-m_x, -m_y, -m_z);

        public double DotProduct(XYZ source) => m_x * source.m_x + m_y * source.m_y + m_z * source.m_z;

        public XYZ CrossProduct(XYZ source) =>
            new XYZ(m_y * source.m_z - m_z * source.m_y,
                    m_z * source.m_x - m_x * source.m_z,
                    m_x * source.m_y - m_y * source.m_x);

        public double DistanceTo(XYZ source) => (this - source).GetLength();

        /// <summary>Angle between the two vectors, in [0, pi].</summary>
        public double AngleTo(XYZ source)
        {
            double l = GetLength() * source.GetLength();
            if (l == 0.0)
                return 0.0;
            // atan2 of |cross| and dot is exact also near 0 and pi.
            return Math.Atan2(CrossProduct(source).GetLength(), DotProduct(source));
        }

        /// <summary>Counterclockwise angle (seen against normal) from this vector to right, both projected on the plane; in [0, 2pi).</summary>
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            XYZ n = normal.Normalize();
            XYZ a = this - n * DotProduct(n);
            XYZ b = right - n * right.DotProduct(n);
            double angle = Math.Atan2(a.CrossProduct(b).DotProduct(n), a.DotProduct(b));
            if (angle < 0)
                angle += 2 * Math.PI;
            if (angle >= 2 * Math.PI)
                angle -= 2 * Math.PI;
            return angle;
        }

        public bool IsAlmostEqualTo(XYZ source) => IsAlmostEqualTo(source, 1.0e-9);

        public bool IsAlmostEqualTo(XYZ source, double tolerance) =>
            Math.Abs(m_x - source.m_x) <= tolerance &&
            Math.Abs(m_y - source.m_y) <= tolerance &&
            Math.Abs(m_z - source.m_z) <= tolerance;

        public static XYZ operator +(XYZ l, XYZ r) => new XYZ(l.m_x + r.m_x, l.m_y + r.m_y, l.m_z + r.m_z);
        public static XYZ operator -(XYZ l, XYZ r) => new XYZ(l.m_x - r.m_x, l.m_y - r.m_y, l.m_z - r.m_z);
        public static XYZ operator -(XYZ s) => new XYZ(-s.m_x, -s.m_y, -s.m_z);
        public static XYZ operator *(XYZ l, double v) => new XYZ(l.m_x * v, l.m_y * v, l.m_z * v);
        public static XYZ operator *(double v, XYZ r) => new XYZ(r.m_x * v, r.m_y * v, r.m_z * v);
        public static XYZ operator /(XYZ l, double v) => new XYZ(l.m_x / v, l.m_y / v, l.m_z / v);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F9}, {1:F9}, {2:F9})", m_x, m_y, m_z);
    }

    /// <summary>Immutable 2D parameter pair.</summary>
    public class UV
    {
        public UV() { }
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
        public static UV Zero => new UV(0, 0);
    }

    /// <summary>Affine transform: origin plus three basis vectors (columns).</summary>
    public class Transform
    {
        public Transform(Transform source)
        {
            BasisX = source.BasisX; BasisY = source.BasisY; BasisZ = source.BasisZ; Origin = source.Origin;
        }

        internal Transform(XYZ origin, XYZ bx, XYZ by, XYZ bz)
        {
            Origin = origin; BasisX = bx; BasisY = by; BasisZ = bz;
        }

        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }
        public XYZ Origin { get; set; }

        public static Transform Identity => new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        internal bool IsIdentityTransform =>
            Origin.IsAlmostEqualTo(XYZ.Zero) && BasisX.IsAlmostEqualTo(XYZ.BasisX) &&
            BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);

        public static Transform CreateTranslation(XYZ vector) =>
            new Transform(vector, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        /// <summary>Right-handed rotation by angle (radians) about an axis through the origin.</summary>
        public static Transform CreateRotation(XYZ axis, double angle)
        {
            XYZ k = axis.Normalize();
            return new Transform(XYZ.Zero, Rotate(XYZ.BasisX, k, angle), Rotate(XYZ.BasisY, k, angle), Rotate(XYZ.BasisZ, k, angle));
        }

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            Transform r = CreateRotation(axis, angle);
            // p' = R(p - o) + o
            r.Origin = origin - r.OfVector(origin);
            return r;
        }

        // Rodrigues' formula.
        private static XYZ Rotate(XYZ v, XYZ k, double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            return v * c + k.CrossProduct(v) * s + k * (k.DotProduct(v) * (1 - c));
        }

        public XYZ OfPoint(XYZ point) => Origin + OfVector(point);

        public XYZ OfVector(XYZ vec) => BasisX * vec.X + BasisY * vec.Y + BasisZ * vec.Z;

        /// <summary>this * right: applies right first, then this.</summary>
        public Transform Multiply(Transform right) =>
            new Transform(OfPoint(right.Origin), OfVector(right.BasisX), OfVector(right.BasisY), OfVector(right.BasisZ));

        public static Transform operator *(Transform l, Transform r) => l.Multiply(r);

        public Transform ScaleBasis(double scale) =>
            new Transform(Origin, BasisX * scale, BasisY * scale, BasisZ * scale);

        internal double Determinant => BasisX.DotProduct(BasisY.CrossProduct(BasisZ));

        public Transform Inverse
        {
            get
            {
                // Rows of the inverse of the column matrix [X Y Z] are (Y x Z, Z x X, X x Y) / det.
                double det = Determinant;
                // Nothing checks for a singular basis here. With a determinant of 0 (for example a
                // zero BasisZ), these divisions give infinite or NaN components, yet a transform
                // is still returned. The host's Inverse instead throws InvalidOperationException
                // for a transform that is not invertible.
                XYZ r0 = BasisY.CrossProduct(BasisZ) / det;
                XYZ r1 = BasisZ.CrossProduct(BasisX) / det;
                XYZ r2 = BasisX.CrossProduct(BasisY) / det;
                XYZ bx = new XYZ(r0.X, r1.X, r2.X);
                XYZ by = new XYZ(r0.Y, r1.Y, r2.Y);
                XYZ bz = new XYZ(r0.Z, r1.Z, r2.Z);
                var inv = new Transform(XYZ.Zero, bx, by, bz);
                inv.Origin = -inv.OfVector(Origin);
                return inv;
            }
        }

        public override string ToString() => $"Origin {Origin} X {BasisX} Y {BasisY} Z {BasisZ}";
    }

    public class BoundingBoxXYZ
    {
        public BoundingBoxXYZ() { }
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
        public Transform Transform { get; set; } = Transform.Identity;
        public bool Enabled { get; set; } = true;
    }

    public class BoundingBoxUV
    {
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV)
        {
            Min = new UV(minU, minV); Max = new UV(maxU, maxV);
        }
        public UV Min { get; }
        public UV Max { get; }
    }

    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint; MaximumPoint = maximumPoint;
        }
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
    }

    public class Frame : IDisposable
    {
        public Frame(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin; BasisX = basisX; BasisY = basisY; BasisZ = basisZ;
        }
        public XYZ Origin { get; }
        public XYZ BasisX { get; }
        public XYZ BasisY { get; }
        public XYZ BasisZ { get; }
        internal Transform ToTransform() => new Transform(Origin, BasisX, BasisY, BasisZ);
        /// <summary>
        /// Dispose does nothing in this stub; in the host it releases the object's native
        /// resources.
        /// </summary>
        public void Dispose() { }
    }
}
