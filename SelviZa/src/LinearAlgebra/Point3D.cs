/*
 * Holds a 3-D position with the 2-D point's arithmetic plus a Z coordinate, an indexer over
 * coordinates 0 to 2, tolerance equality and strict component-wise order tests. Exact equality
 * goes through operator ==. EqualsWithinAbsoluteTolerance instead checks each coordinate through
 * MathUtilities, with Tolerances.Length as the default bound. The difference of two points is a
 * Vector3D, a point plus or minus a vector stays a point, and an explicit cast narrows the point
 * to single-precision Point3DFloat.
 */
using System;

using CloudWorx.Net;

namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// A 3-D position: three doubles, unmanaged, so arrays of it can be pinned and copied to
    /// native code.
    /// </summary>
    public struct Point3D : IEquatable<Point3D>
    {
        private double _X;
        private double _Y;
        private double _Z;

        public double X { get { return _X; } set { _X = value; } }
        public double Y { get { return _Y; } set { _Y = value; } }
        public double Z { get { return _Z; } set { _Z = value; } }

        public static Point3D Origin { get { return new Point3D(0.0); } }

        public Point3D(double x, double y, double z)
        {
            _X = x;
            _Y = y;
            _Z = z;
        }

        public Point3D(double value) : this(value, value, value) { }

        /// <summary>
        /// Coordinate 0, 1 or 2; any other index throws IndexOutOfRangeException.
        /// </summary>
        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return _X;
                    case 1: return _Y;
                    case 2: return _Z;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                // The setter changes this instance, so it only takes effect on a variable, field
                // or array element, not on a copy returned from a property.
                switch (index)
                {
                    case 0: _X = value; break;
                    case 1: _Y = value; break;
                    case 2: _Z = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public double DistanceTo(Point3D other)
        {
            return (this - other).Length;
        }

        public bool EqualsWithinAbsoluteTolerance(Point3D other, double tolerance)
        {
            // All three coordinates must pass for a true result, and && stops at the first
            // coordinate that fails.
            return MathUtilities.EqualsWithinAbsoluteTolerance(_X, other._X, tolerance)
                && MathUtilities.EqualsWithinAbsoluteTolerance(_Y, other._Y, tolerance)
                && MathUtilities.EqualsWithinAbsoluteTolerance(_Z, other._Z, tolerance);
        }

        public bool EqualsWithinAbsoluteTolerance(Point3D other)
        {
            // Uses Tolerances.Length as the absolute bound for each coordinate separately, not for
            // the distance between the points.
            return EqualsWithinAbsoluteTolerance(other, Tolerances.Length);
        }

        /// <summary>
        /// True when every coordinate is strictly less than the other's.
        /// </summary>
        public bool IsComponentWiseLessThan(Point3D other)
        {
            // Strict on every axis: a point that shares any coordinate with other is neither less
            // nor greater, e.g. (0, 0, 0) against (1, 0, 1) gives false both ways.
            return _X < other._X && _Y < other._Y && _Z < other._Z;
        }

        /// <summary>
        /// True when every coordinate is strictly greater than the other's.
        /// </summary>
        public bool IsComponentWiseGreaterThan(Point3D other)
        {
            return _X > other._X && _Y > other._Y && _Z > other._Z;
        }

        public bool Equals(Point3D other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return (obj is Point3D) && Equals((Point3D)obj);
        }

        public override int GetHashCode()
        {
            // Shifts of 7 and 14 bits place the three hashes differently before the XOR, so
            // permuted coordinates such as (1, 2, 3) and (3, 2, 1) need not collide.
            return _X.GetHashCode() ^ (_Y.GetHashCode() << 7) ^ (_Z.GetHashCode() << 14);
        }

        public override string ToString()
        {
            return StringTable.Point3DFormat(_X, _Y, _Z);
        }

        public static bool operator ==(Point3D a, Point3D b)
        {
            return a._X == b._X && a._Y == b._Y && a._Z == b._Z;
        }

        public static bool operator !=(Point3D a, Point3D b)
        {
            return !(a == b);
        }

        public static Vector3D operator -(Point3D a, Point3D b)
        {
            return new Vector3D(a._X - b._X, a._Y - b._Y, a._Z - b._Z);
        }

        public static Point3D operator -(Point3D p)
        {
            // Mirrors the point through the origin, e.g. (1, -2, 3) becomes (-1, 2, -3).
            return new Point3D(-p._X, -p._Y, -p._Z);
        }

        /// <summary>
        /// Coordinate sum, as used for centroids.
        /// </summary>
        public static Point3D operator +(Point3D a, Point3D b)
        {
            return new Point3D(a._X + b._X, a._Y + b._Y, a._Z + b._Z);
        }

        public static Point3D operator +(Point3D p, Vector3D v)
        {
            return new Point3D(p._X + v.X, p._Y + v.Y, p._Z + v.Z);
        }

        public static Point3D operator -(Point3D p, Vector3D v)
        {
            return new Point3D(p._X - v.X, p._Y - v.Y, p._Z - v.Z);
        }

        /// <summary>
        /// Shifts all three coordinates by the same amount, e.g. (1, 2, 3) + 1 is (2, 3, 4).
        /// </summary>
        public static Point3D operator +(Point3D p, double d)
        {
            return new Point3D(p._X + d, p._Y + d, p._Z + d);
        }

        public static Point3D operator -(Point3D p, double d)
        {
            return new Point3D(p._X - d, p._Y - d, p._Z - d);
        }

        public static Point3D operator *(Point3D p, double s)
        {
            return new Point3D(p._X * s, p._Y * s, p._Z * s);
        }

        public static Point3D operator *(double s, Point3D p)
        {
            return p * s;
        }

        public static Point3D operator /(Point3D p, double s)
        {
            // Division by zero follows double rules and gives infinities or NaN instead of
            // throwing.
            return new Point3D(p._X / s, p._Y / s, p._Z / s);
        }

        public static explicit operator Vector3D(Point3D p)
        {
            return new Vector3D(p._X, p._Y, p._Z);
        }

        public static explicit operator Point3DFloat(Point3D p)
        {
            // Each coordinate rounds to the nearest float, so large values or fine differences
            // lose precision, and casting back does not restore them.
            return new Point3DFloat((float)p._X, (float)p._Y, (float)p._Z);
        }
    }
}
