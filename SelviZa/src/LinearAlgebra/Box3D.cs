using System;
using SelviZa.LinearAlgebra;
using System.Collections.Generic;
namespace SelviZa.LinearAlgebra
{
    /** A 3-dimensional box, or rectangular prism. */
    [Serializable]
    public class Box3D : ICloneable
    {
        /// <summary>
        /// Fixed schema identifier; keep the value unchanged.
        /// </summary>
        static private readonly Guid _Schema = new Guid("{F3EBE303-508A-412b-A4B6-40CB39F4EC25}");
        private Point3D _Min;
        private Point3D _Max;

        private static readonly Box3D _FullBox;
        /// <summary>
        /// Finite ±1e12 bounds stand for "everything", so Diagonal, Center and transforms stay
        /// finite instead of reaching infinities.
        /// </summary>
        private const double _MinFullBox = -1e12;
        private const double _MaxFullBox = 1e12;
        static Box3D()
        {
            _FullBox = new Box3D();
            _FullBox.SetFull();
        }

        public Box3D()
        {
            // Starts empty (Double.MaxValue over Double.MinValue), so the first Add sets both
            // corners.
            SetEmpty();
        }
        public Box3D(Point3D min, Point3D max)
        {
            _Min = min;
            _Max = max;
        }
        public static Box3D Full
        {
            // Returns a copy each time so callers that change the result in place cannot alter the
            // shared full box.
            get { return (Box3D)_FullBox.Clone(); }
        }
        public Point3D Min
        {
            get { return _Min; }
        }
        public Point3D Max
        {
            get { return _Max; }
        }
        public Point3D Center
        {
            get { return (this._Max + this._Min) * 0.5; }
        }
        public double Volume
        {
            get
            {
                if (this.IsEmpty) { return 0.0; }
                // Box from (0,0,0) to (2,3,4) gives 24. Empty boxes return 0 instead of a product
                // of negative extents.
                return ((this._Max.X - this._Min.X) * (this._Max.Y - this._Min.Y) * (this._Max.Z - this._Min.Z));
            }
        }
        public Vector3D Diagonal
        {
            get
            {
                return this._Max - this._Min;
            }
        }
        /// <summary>
        /// Determines whether this 3D box is actually set to a box with nonnegative dimensions.
        /// </summary>
        public bool IsSet
        {
            get { return (_Min.X <= _Max.X) && (_Min.Y <= _Max.Y) && (_Min.Z <= _Max.Z); }
        }

        /// <summary>
        /// Returns which octant of this box a certain point lies in.
        /// </summary>
        /// <param name="point">
        /// The point of interest contained in this box.
        /// </param>
        /// <returns>
        /// A byte in which the three least significant bits code
        /// the octant of this box in which the point lies.
        /// <list type="bullet">
        /// <listheader>Bit&nbsp;&nbsp;&nbsp;Value&nbsp;&nbsp;&nbsp;&nbsp;Coordinates &gt;= this center</listheader>
        /// <item>0&nbsp;&nbsp;&nbsp;1 &nbsp;&nbsp; &nbsp;&nbsp;&nbsp;X</item>
        /// <item>1&nbsp;&nbsp;&nbsp;2 &nbsp;&nbsp; &nbsp;&nbsp;&nbsp;Y</item>
        /// <item>2&nbsp;&nbsp;&nbsp;4 &nbsp;&nbsp; &nbsp;&nbsp;&nbsp;Z</item>
        /// </list>
        /// </returns>
        public byte OctantOf(Point3D point)
        {
            Point3D boxCenter = this.Center;
            // Points exactly on a center plane go to the upper half on that axis. For a box from 0
            // to 10, (5,2,7) gives 1|0|4 = 5.
            return (byte)((point.X >= boxCenter.X ? 1 : 0) |
                        (point.Y >= boxCenter.Y ? 2 : 0) |
                        (point.Z >= boxCenter.Z ? 4 : 0));
        }
        /// <summary>
        /// Returns one of the eight axially-aligned octants of the box.
        /// </summary>
        /// <param name="boxOctant">
        /// A byte in which the three least significant bits code
        /// the octant of this box in which the point lies.
        /// <list type="bullet">
        /// <listheader>Bit&nbsp;&nbsp;&nbsp;Value&nbsp;&nbsp;&nbsp;&nbsp;Coordinates &gt;= this center</listheader>
        /// <item>0&nbsp;&nbsp;&nbsp;1 &nbsp;&nbsp; &nbsp;&nbsp;&nbsp;X</item>
        /// <item>1&nbsp;&nbsp;&nbsp;2 &nbsp;&nbsp; &nbsp;&nbsp;&nbsp;Y</item>
        /// <item>2&nbsp;&nbsp;&nbsp;4 &nbsp;&nbsp; &nbsp;&nbsp;&nbsp;Z</item>
        /// </list>
        /// </param>
        /// <returns>
        /// The specified sub-octant of <B>this</B> larger box.
        /// </returns>
        public Box3D Octant(byte boxOctant)
        {
            Box3D smallBox = new Box3D();
            // Octant 0 is the all-lower corner and 7 the all-upper; only the low three bits of
            // boxOctant are read.
            smallBox.SetOctantOf(this, boxOctant);
            return smallBox;
        }
        public void Add(Box3D otherBox)
        {
            // Skips empty boxes so their Double.MaxValue/MinValue markers do not stretch this one.
            if (!otherBox.IsEmpty)
            {
                Add(otherBox._Min);
                Add(otherBox._Max);
            }
        }
        public void Add(Point3D point)
        {
            if (IsEmpty)
            { //empty
                _Min = _Max = point;
            }
            else
            {
                //update min
                if (point.X < _Min.X) _Min.X = point.X; else if (point.X > _Max.X) _Max.X = point.X;
                if (point.Y < _Min.Y) _Min.Y = point.Y; else if (point.Y > _Max.Y) _Max.Y = point.Y;
                // Each else is valid only for a non-empty box, where min ≤ max on every axis.
                if (point.Z < _Min.Z) _Min.Z = point.Z; else if (point.Z > _Max.Z) _Max.Z = point.Z;
            }
        }
        /// <summary>
        /// If the box is empty.
        /// </summary>
        /// <remarks>
        /// <p>We use the convention that min > max in any dimension 
        /// to mean an empty box. This convention allows us to define how a 
        /// union combination works in a natural way, and gets around the 
        /// problems with infinite coordinates.</p>
        /// </remarks>
        public bool IsEmpty
        {
            get { return (_Max.X < _Min.X) || (_Max.Y < _Min.Y) || (_Max.Z < _Min.Z); }
        }
        /// <summary>
        /// Empties the box.
        /// </summary>
        public void SetEmpty()
        {
            //Our convention for an empty box (to match our convention
            // for an empty range).
            _Min = new Point3D(Double.MaxValue);
            // Double.MinValue is the most negative double, so max is below min on every axis.
            _Max = new Point3D(Double.MinValue);
        }
        public bool IsFull()
        {
            // Full is matched by the exact ±1e12 values; a full box that has been expanded or
            // transformed no longer counts.
            return _Max.X == _MaxFullBox && _Max.Y == _MaxFullBox && _Max.Z == _MaxFullBox &&
                   _Min.X == _MinFullBox && _Min.Y == _MinFullBox && _Min.Z == _MinFullBox;
        }
        public void SetFull()
        {
            _Min = new Point3D(_MinFullBox);
            _Max = new Point3D(_MaxFullBox);
        }
        public Box3D Union(Box3D box)
        {
            //Note: an empty box adds nothing, so its marker corners are not added as points.
            if (box.IsEmpty) return this;
            Add(box._Min);
            Add(box._Max);
            return this;
        }
        public Box3D Intersect(Box3D box)
        {
            // Axes are clipped one at a time; the first axis whose range becomes inverted resets
            // the whole box to empty.
            if (_Min.X < box._Min.X)
            {
                _Min.X = box._Min.X;
            }
            if (_Max.X > box._Max.X)
            {
                _Max.X = box._Max.X;
            }
            if (_Min.X > _Max.X)
            {// this includes the case where one box is empty
                SetEmpty();
                return this;
            }

            if (_Min.Y < box._Min.Y)
            {
                _Min.Y = box._Min.Y;
            }
            if (_Max.Y > box._Max.Y)
            {
                _Max.Y = box._Max.Y;
            }
            if (_Min.Y > Max.Y)
            {
                SetEmpty();
                return this;
            }

            if (_Min.Z < box._Min.Z)
            {
                _Min.Z = box._Min.Z;
            }
            if (_Max.Z > box._Max.Z)
            {
                _Max.Z = box._Max.Z;
            }
            if (_Min.Z > _Max.Z)
            {
                SetEmpty();
                return this;
            }

            return this;
        }

        public Point3D NearPoint(Point3D point)
        {
            var result = new Point3D();

            result.X = point.X < Min.X ? Min.X : point.X > Max.X ? Max.X : point.X;
            result.Y = point.Y < Min.Y ? Min.Y : point.Y > Max.Y ? Max.Y : point.Y;
            result.Z = point.Z < Min.Z ? Min.Z : point.Z > Max.Z ? Max.Z : point.Z;

            return result;
        }
        /// <summary>
        /// Sets this box to one of the eight axially-aligned octants of <paramref name="box"/>.
        /// </summary>
        /// <param name="box">
        /// The full enclosing box.
        /// </param>
        /// <param name="octant">
        /// A byte in which the three least significant bits code
        /// the octant of the enclosing box in which this new box lies.
        /// <list type="bullet">
        /// <listheader>Bit&nbsp;&nbsp;&nbsp;Value&nbsp;&nbsp;&nbsp;&nbsp;Coordinates &gt;= this center</listheader>
        /// <item>0&nbsp;&nbsp;&nbsp;1 &nbsp;&nbsp; &nbsp;&nbsp;&nbsp;X</item>
        /// <item>1&nbsp;&nbsp;&nbsp;2 &nbsp;&nbsp; &nbsp;&nbsp;&nbsp;Y</item>
        /// <item>2&nbsp;&nbsp;&nbsp;4 &nbsp;&nbsp; &nbsp;&nbsp;&nbsp;Z</item>
        /// </list>
        /// </param>
        public void SetOctantOf(Box3D box, byte octant)
        {
            Point3D boxCenter = box.Center;
            Point3D max = box.Max;
            Point3D min = box.Min;
            // A clear bit keeps the lower half on that axis (max becomes the center), a set bit
            // the upper half. For a box 0..8 on X, bit 0 set gives 4..8.
            if ((octant & 0x01) == 0) max.X = boxCenter.X; else min.X = boxCenter.X;
            if ((octant & 0x02) == 0) max.Y = boxCenter.Y; else min.Y = boxCenter.Y;
            if ((octant & 0x04) == 0) max.Z = boxCenter.Z; else min.Z = boxCenter.Z;
            this._Min = min;
            this._Max = max;
        }
        public Box3D Offset(Vector3D offsetVector)
        {
            // Empty and full boxes are left unchanged so their marker corners remain recognisable.
            if (IsEmpty || IsFull()) return this;
            _Min += offsetVector;
            _Max += offsetVector;
            return this;
        }
        public void Expand(double delta)
        {
            // Changes this box in place, unlike Box2D.Expand. A negative delta larger than half an
            // extent inverts that axis and makes the box empty.
            _Min -= delta;
            _Max += delta;
        }

        public Point3D[] GetCorners()
        {
            // Indices 0–3 are the min-Z face and 4–7 the max-Z face, each ordered around the face
            // in the same direction.
            var result = new Point3D[8];
            result[0] = new Point3D(_Min.X, _Min.Y, _Min.Z);
            result[1] = new Point3D(_Max.X, _Min.Y, _Min.Z);
            result[2] = new Point3D(_Max.X, _Max.Y, _Min.Z);
            result[3] = new Point3D(_Min.X, _Max.Y, _Min.Z);
            result[4] = new Point3D(_Min.X, _Min.Y, _Max.Z);
            result[5] = new Point3D(_Max.X, _Min.Y, _Max.Z);
            result[6] = new Point3D(_Max.X, _Max.Y, _Max.Z);
            result[7] = new Point3D(_Min.X, _Max.Y, _Max.Z);

            return result;
        }

        public IEnumerable<Point3D> Corners
        {
            get
            {
                foreach (Point3D point in GetCorners())
                {
                    yield return point;
                }
            }
        }

        public bool Intersects(Box3D box)
        {
            return
            (MathUtilities.RangeOverlaps(_Min.X, _Max.X, box._Min.X, box._Max.X)) &&
            (MathUtilities.RangeOverlaps(_Min.Y, _Max.Y, box._Min.Y, box._Max.Y)) &&
            (MathUtilities.RangeOverlaps(_Min.Z, _Max.Z, box._Min.Z, box._Max.Z));
        }

        public bool Contains(Box3D box)
        {
            return Contains(box._Min) && Contains(box._Max);
        }
        public IntersectionType IntersectsBox(Box3D box)
        {
            if (!Intersects(box))
                return IntersectionType.Outside;

            if (Contains(box))
                return IntersectionType.Inside;

            return IntersectionType.Overlaps;
        }
        public bool Contains(Point3D point)
        {
            if (point.X < _Min.X) return false;
            if (point.X > _Max.X) return false;
            if (point.Y < _Min.Y) return false;
            if (point.Y > _Max.Y) return false;
            if (point.Z < _Min.Z) return false;
            if (point.Z > _Max.Z) return false;
            return true;
        }

        public bool Contains(Point3D p, double epsilon)
        {
            // Strict containment with margin: p must lie more than epsilon inside every face, so
            // points on the boundary are rejected for any epsilon ≥ 0.
            return !IsEmpty && Min.IsComponentWiseLessThan(p - new Vector3D(epsilon))
                   && Max.IsComponentWiseGreaterThan(p + new Vector3D(epsilon));
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true; //don't do the casting hack to compare value types
            }

            Box3D b = obj as Box3D;
            if (b == null)
                return false;
            return b._Min == _Min && b._Max == _Max;
        }
        public override int GetHashCode()
        {
            //see description of GetHashCode in MSDN docs to see
            // why this is good enough
            int result = _Min.GetHashCode() ^
                         _Max.GetHashCode();
            return result;
        }
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Returns this instance.
        /// </summary>
        public Box3D BoundingBox { get { return this; } }

        public void TransformBy(ITransform transform, bool invertTransform)
        {
            var newBounds = GetCorners();
            // Corners are taken before SetEmpty, which overwrites them; all eight are transformed
            // because under rotation min and max alone would not bound the result.
            SetEmpty();

            foreach (var point in newBounds)
            {
                if (invertTransform)
                    Add(transform.ApplyInverseTo(point));
                else
                    Add(transform.ApplyTo(point));
            }

            // Add() above blows out the dimensions for Full.
            // So restore them here
            Intersect(Full);
        }
        /// <summary>
        /// Checks box for equality using Tolerances.Length for the comparison 
        /// tolerance.
        /// </summary>
        /// <param name="pReg2">
        /// Box for comparison.
        /// </param>
        /// <returns>
        /// true if within tolerance
        /// </returns>
        public bool EqualsWithinAbsoluteTolerance(Box3D pReg2)
        {
            return EqualsWithinAbsoluteTolerance(pReg2, Tolerances.Length);
        }
        /// <summary>
        /// Checks box (this) for equality with another using user specified comparison tolerance.
        /// <p>Use a very small tolerance if you want to determinte that the boxes
        /// are very close to one another-- within the roundoff error.</p>
        /// <p>Use a larger tolerance if you want to determine that the box is 
        /// in a particular bounding range with most but not all coordinates.</p>
        /// </summary>
        /// <param name="pReg2">
        /// Box to test for equality.
        /// </param>
        /// <param name="tol">
        /// Absolute equality tolerance.
        /// </param>
        /// <returns>
        /// True if within passed tolerance
        /// </returns>
        public bool EqualsWithinAbsoluteTolerance(Box3D pReg2, double tol)
        {
            // Compares corner by corner; boxes are equal only when both min and max agree within
            // tol.
            return _Min.EqualsWithinAbsoluteTolerance(pReg2._Min, tol) &&
                   _Max.EqualsWithinAbsoluteTolerance(pReg2._Max, tol);
        }
    }
}
