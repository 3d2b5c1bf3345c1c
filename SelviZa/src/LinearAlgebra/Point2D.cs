/*
 * Holds a 2-D position with exact equality, checked coordinate by coordinate. Equals(Point2D),
 * Equals(object) and != all go through operator ==, and the hash mixes both coordinates so equal
 * points hash alike. Subtracting two points gives a Vector2D, whose length is the distance between
 * them. Adding a vector or a scalar, or scaling, gives another point, and the text form comes from
 * StringTable.
 */
using System;

using CloudWorx.Net;

namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// A 2-D position: two doubles, a value type.
    /// </summary>
    public struct Point2D : IEquatable<Point2D>
    {
        private double _X;
        private double _Y;

        public double X { get { return _X; } set { _X = value; } }
        public double Y { get { return _Y; } set { _Y = value; } }

        public Point2D(double x, double y)
        {
            _X = x;
            _Y = y;
        }

        /// <summary>
        /// Both coordinates get the one value, e.g. new Point2D(2) is (2, 2).
        /// </summary>
        public Point2D(double value) : this(value, value) { }

        public double DistanceSquaredTo(Point2D other)
        {
            // Skips the square root, so it suits comparing distances: (0, 0) to (3, 4) gives 25
            // here and 5 from DistanceTo.
            return (this - other).LengthSquared;
        }

        public double DistanceTo(Point2D other)
        {
            return (this - other).Length;
        }

        public bool Equals(Point2D other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return (obj is Point2D) && Equals((Point2D)obj);
        }

        public override int GetHashCode()
        {
            // Shifting Y's hash left by 7 bits before the XOR keeps (a, b) and (b, a) from always
            // colliding, as a plain XOR of the two would.
            return _X.GetHashCode() ^ (_Y.GetHashCode() << 7);
        }

        public override string ToString()
        {
            return StringTable.Point2DFormat(_X, _Y);
        }

        public static bool operator ==(Point2D a, Point2D b)
        {
            // Exact comparison with no tolerance, so points that differ only by rounding error are
            // unequal.
            return a._X == b._X && a._Y == b._Y;
        }

        public static bool operator !=(Point2D a, Point2D b)
        {
            return !(a == b);
        }

        public static Vector2D operator -(Point2D a, Point2D b)
        {
            return new Vector2D(a._X - b._X, a._Y - b._Y);
        }

        /// <summary>
        /// Coordinate sum, as used for centroids.
        /// </summary>
        public static Point2D operator +(Point2D a, Point2D b)
        {
            return new Point2D(a._X + b._X, a._Y + b._Y);
        }

        public static Point2D operator +(Point2D p, Vector2D v)
        {
            return new Point2D(p._X + v.X, p._Y + v.Y);
        }

        /// <summary>
        /// Adds d to both coordinates, e.g. (1, 2) + 0.5 is (1.5, 2.5).
        /// </summary>
        public static Point2D operator +(Point2D p, double d)
        {
            return new Point2D(p._X + d, p._Y + d);
        }

        public static Point2D operator -(Point2D p, double d)
        {
            return new Point2D(p._X - d, p._Y - d);
        }

        public static Point2D operator *(Point2D p, double s)
        {
            return new Point2D(p._X * s, p._Y * s);
        }

        public static Point2D operator *(double s, Point2D p)
        {
            return p * s;
        }

        /// <summary>
        /// Reads the position as its displacement from the origin, e.g. (3, 4) becomes a vector of
        /// length 5.
        /// </summary>
        public static explicit operator Vector2D(Point2D p)
        {
            return new Vector2D(p._X, p._Y);
        }
    }
}
