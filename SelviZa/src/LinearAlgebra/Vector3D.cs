/*
 * Holds a 3-D displacement with the operations geometry builds on: length, unit vector, dot and
 * cross products, angle, parallel test, perpendicular constructions, tolerance equality and a
 * lexicographic order. Exact equality, the ordering operators and the hash work on the raw
 * components. IsZeroLength, IsParallel and EqualsWithinAbsoluteTolerance instead apply bounds from
 * Tolerances. Both perpendicular methods use the private SmallestComponentIndex to pick the axis
 * the vector is least aligned with. Conversions go explicitly to Point3D and implicitly to
 * single-precision Vector3DFloat.
 */
using System;

using CloudWorx.Net;

namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// A 3-D direction or displacement: three doubles, a value type.
    /// </summary>
    public struct Vector3D : IEquatable<Vector3D>, IComparable<Vector3D>
    {
        private double _X;
        private double _Y;
        private double _Z;

        public double X { get { return _X; } set { _X = value; } }
        public double Y { get { return _Y; } set { _Y = value; } }
        public double Z { get { return _Z; } set { _Z = value; } }

        public static Vector3D XAxis { get { return new Vector3D(1.0, 0.0, 0.0); } }
        public static Vector3D YAxis { get { return new Vector3D(0.0, 1.0, 0.0); } }
        public static Vector3D ZAxis { get { return new Vector3D(0.0, 0.0, 1.0); } }
        public static Vector3D ZeroVector { get { return new Vector3D(0.0); } }

        public Vector3D(double x, double y, double z)
        {
            _X = x;
            _Y = y;
            _Z = z;
        }

        public Vector3D(double value) : this(value, value, value) { }

        public Vector3D(Vector3D other) : this(other._X, other._Y, other._Z) { }

        /// <summary>
        /// Components in [-1, 1) from a generator seeded with seed.
        /// </summary>
        public static Vector3D Random(int seed)
        {
            // The generator is seeded, so a given seed repeats the same vector on the same
            // runtime; the three calls draw X, Y and Z in that order.
            Random generator = new Random(seed);
            return new Vector3D(MathUtilities.RandomWithinRange(generator, 1.0),
                                MathUtilities.RandomWithinRange(generator, 1.0),
                                MathUtilities.RandomWithinRange(generator, 1.0));
        }

        /// <summary>
        /// Component 0, 1 or 2; any other index throws IndexOutOfRangeException.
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
                switch (index)
                {
                    case 0: _X = value; break;
                    case 1: _Y = value; break;
                    case 2: _Z = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public double LengthSquared { get { return _X * _X + _Y * _Y + _Z * _Z; } }

        public double Length { get { return Math.Sqrt(LengthSquared); } }

        /// <summary>
        /// Compares the squared length with Tolerances.LengthSquared, so no square root is needed.
        /// </summary>
        public bool IsZeroLength { get { return LengthSquared <= Tolerances.LengthSquared; } }

        /// <summary>
        /// The vector scaled to length 1; a zero vector stays zero.
        /// </summary>
        public Vector3D UnitVector()
        {
            double length = Length;
            // Only an exactly zero length returns the vector as is; a tiny but non-zero vector is
            // still divided and scaled up to length 1.
            return (length == 0.0) ? this : this / length;
        }

        public double Dot(Vector3D other)
        {
            return _X * other._X + _Y * other._Y + _Z * other._Z;
        }

        public Vector3D Cross(Vector3D other)
        {
            return new Vector3D(_Y * other._Z - _Z * other._Y,
                                _Z * other._X - _X * other._Z,
                                _X * other._Y - _Y * other._X);
        }

        /// <summary>
        /// Angle between the two vectors, 0 to π.
        /// </summary>
        public double AngleWith(Vector3D other)
        {
            double lengths = Length * other.Length;
            // A zero-length vector on either side gives 0 instead of dividing by zero.
            if (lengths == 0.0)
                return 0.0;
            // Rounding can push the cosine just past ±1, where Math.Acos gives NaN; clamping keeps
            // the angle within 0 to π. E.g. (1, 0, 0) with (0, 1, 0) has dot 0, so the angle is
            // π/2.
            return Math.Acos(MathUtilities.BoundValue<double>(Dot(other) / lengths, -1.0, 1.0));
        }

        /// <summary>
        /// Parallel or anti-parallel within Tolerances.SinSquaredAngle.
        /// </summary>
        public bool IsParallel(Vector3D other)
        {
            // Uses |a×b|² = |a|²|b|²sin²θ, so the test compares sin²θ with
            // Tolerances.SinSquaredAngle without any square root or division.
            double lengths = LengthSquared * other.LengthSquared;
            // A zero vector is never reported parallel to anything.
            if (lengths == 0.0)
                return false;
            return Cross(other).LengthSquared <= Tolerances.SinSquaredAngle * lengths;
        }

        /// <summary>
        /// A perpendicular vector of the same length: the largest and smallest components swap
        /// places and one is negated, e.g. (1, 3, 2) gives (-3, 1, 0). A zero vector gives the
        /// unit vector on the axis of the smallest component.
        /// </summary>
        public Vector3D PerpendicularVector()
        {
            // For (1, 3, 2): small is 0 and large is 1, so result[1] = 1 and result[0] = -3,
            // giving (-3, 1, 0), whose dot with the input is 0.
            int small = SmallestComponentIndex();
            int large = 0;
            for (int i = 1; i < 3; i++)
                if (Math.Abs(this[i]) > Math.Abs(this[large]))
                    large = i;
            // Happens when all magnitudes tie, e.g. (2, 2, 2): small and large are both 0, large
            // moves to 1, and the result is (-2, 2, 0).
            if (large == small)
                large = (small + 1) % 3;

            Vector3D result = new Vector3D(0.0);
            result[large] = this[small];
            result[small] = -this[large];
            // For a zero input both swapped components are zero, so the small axis is set to 1 to
            // return a non-zero vector, e.g. (0, 0, 0) gives (1, 0, 0).
            if (result.IsZeroLength)
                result[small] = 1.0;
            return result;
        }

        /// <summary>
        /// The unit vector perpendicular to this one that is closest to the world axis this one
        /// is least aligned with, e.g. X for a vector along Z.
        /// </summary>
        public Vector3D PerpendicularVectorAligned()
        {
            Vector3D unit = UnitVector();
            Vector3D axis = new Vector3D(0.0);
            axis[unit.SmallestComponentIndex()] = 1.0;
            // Subtracts the axis's part along unit, leaving a vector perpendicular to unit. E.g.
            // for (0, 0, 5), unit is (0, 0, 1), the axis is X, the dot is 0, and the result is (1,
            // 0, 0).
            return (axis - axis.Dot(unit) * unit).UnitVector();
        }

        private int SmallestComponentIndex()
        {
            // Ties keep the lower index because the comparison is strict, e.g. (0, 0, 5) gives 0
            // and (3, -3, 3) gives 0.
            int small = 0;
            for (int i = 1; i < 3; i++)
                if (Math.Abs(this[i]) < Math.Abs(this[small]))
                    small = i;
            return small;
        }

        public bool EqualsWithinAbsoluteTolerance(Vector3D other, double tolerance)
        {
            return MathUtilities.EqualsWithinAbsoluteTolerance(_X, other._X, tolerance)
                && MathUtilities.EqualsWithinAbsoluteTolerance(_Y, other._Y, tolerance)
                && MathUtilities.EqualsWithinAbsoluteTolerance(_Z, other._Z, tolerance);
        }

        public bool EqualsWithinAbsoluteTolerance(Vector3D other)
        {
            return EqualsWithinAbsoluteTolerance(other, Tolerances.Length);
        }

        public bool EqualsWithinRelativeTolerance(Vector3D other, double epsilon)
        {
            // The components go to MathUtilities as arrays in X, Y, Z order, so both vectors line
            // up component by component.
            return MathUtilities.EqualsWithinRelativeTolerance(new double[] { _X, _Y, _Z },
                new double[] { other._X, other._Y, other._Z }, epsilon);
        }

        /// <summary>
        /// Orders by X, then Y, then Z; returns -1, 0 or 1.
        /// </summary>
        public int CompareTo(Vector3D other)
        {
            // Lexicographic order: Y only counts when the X values are equal, e.g. (1, 9, 9) < (2,
            // 0, 0).
            for (int i = 0; i < 3; i++)
            {
                if (this[i] < other[i]) return -1;
                if (this[i] > other[i]) return 1;
            }
            return 0;
        }

        public bool Equals(Vector3D other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return (obj is Vector3D) && Equals((Vector3D)obj);
        }

        public override int GetHashCode()
        {
            return _X.GetHashCode() ^ (_Y.GetHashCode() << 7) ^ (_Z.GetHashCode() << 14);
        }

        public override string ToString()
        {
            return StringTable.Vector3DFormat(_X, _Y, _Z);
        }

        public static bool operator ==(Vector3D a, Vector3D b)
        {
            return a._X == b._X && a._Y == b._Y && a._Z == b._Z;
        }

        public static bool operator !=(Vector3D a, Vector3D b)
        {
            return !(a == b);
        }

        public static bool operator <(Vector3D a, Vector3D b)
        {
            // < and > follow CompareTo's lexicographic order, unlike Point3D's component-wise
            // tests that require every axis to agree.
            return a.CompareTo(b) < 0;
        }

        public static bool operator >(Vector3D a, Vector3D b)
        {
            return a.CompareTo(b) > 0;
        }

        public static Vector3D operator -(Vector3D v)
        {
            return new Vector3D(-v._X, -v._Y, -v._Z);
        }

        public static Vector3D operator +(Vector3D a, Vector3D b)
        {
            return new Vector3D(a._X + b._X, a._Y + b._Y, a._Z + b._Z);
        }

        public static Vector3D operator -(Vector3D a, Vector3D b)
        {
            return new Vector3D(a._X - b._X, a._Y - b._Y, a._Z - b._Z);
        }

        public static Vector3D operator *(Vector3D v, double s)
        {
            return new Vector3D(v._X * s, v._Y * s, v._Z * s);
        }

        public static Vector3D operator *(double s, Vector3D v)
        {
            return v * s;
        }

        public static Vector3D operator /(Vector3D v, double s)
        {
            // Division by zero follows double rules and gives infinities or NaN, as UnitVector
            // avoids by checking the length first.
            return new Vector3D(v._X / s, v._Y / s, v._Z / s);
        }

        public static explicit operator Point3D(Vector3D v)
        {
            return new Point3D(v._X, v._Y, v._Z);
        }

        public static implicit operator Vector3DFloat(Vector3D v)
        {
            // Implicit even though each component rounds to float, so a Vector3D can be passed
            // where a Vector3DFloat is expected and loses precision without a cast in sight.
            return new Vector3DFloat((float)v._X, (float)v._Y, (float)v._Z);
        }
    }
}
