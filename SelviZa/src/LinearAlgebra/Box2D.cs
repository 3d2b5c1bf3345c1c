/*
 * Holds an axis-aligned 2D box as a min and a max corner, where min greater than max on either
 * axis marks it empty. Add, Union, Intersect and Offset change the box in place and return the
 * same instance so calls can be chained, while Expand returns a new box. IsEmpty is the test the
 * growing and shifting methods use to tell the empty marker from real corners.
 */
using CloudWorx.Net;
using SelviZa.Exceptions;
using System;
namespace SelviZa.LinearAlgebra
{
    public class Box2D : ICloneable
    {
        private Point2D _Min;
        private Point2D _Max;
        /// <summary>
        /// Starts empty: Max holds the most negative double and Min the largest, so IsEmpty is true
        /// until the first Add.
        /// </summary>
        public Box2D()
        {
            _Min = new Point2D(Double.MaxValue);
            _Max = new Point2D(Double.MinValue);
        }
        public Box2D(Point2D min, Point2D max)
        {
            _Min = min;
            _Max = max;
        }
        public Point2D Min
        {
            get { return _Min; }
        }
        public Point2D Max
        {
            get { return _Max; }
        }
        public Point2D LowerRightCorner
        {
            get { return new Point2D(_Max.X, _Min.Y); }
        }
        public Point2D UpperLeftCorner
        {
            get { return new Point2D(_Min.X, _Max.Y); }
        }
        public Point2D Center
        {
            get { return (_Max + _Min) * 0.5; }
        }
        public Vector2D Diagonal
        {
            get { return _Max - _Min; }
        }
        public bool IsSet
        {
            get { return (_Min.X <= _Max.X) && (_Min.Y <= _Max.Y); }
        }
        /// <summary>
        /// When the box is empty, the first point becomes both corners; later points only widen an
        /// axis. The else-if is enough because a non-empty box has min at or below max, so a
        /// coordinate cannot be both below min and above max.
        /// </summary>
        public void Add(Point2D point)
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
            }
        }
        public bool IsEmpty
        {
            get { return (_Max.X < _Min.X) || (_Max.Y < _Min.Y); }
        }
        /// <summary>
        /// Uses min 1 and max -1 rather than the constructor's extreme values; both pass IsEmpty,
        /// so code must test IsEmpty instead of comparing against one marker.
        /// </summary>
        public void SetEmpty()
        {
            //Our convention for an empty box (to match our convention
            // for an empty range).
            _Min = new Point2D(1.0);
            _Max = new Point2D(-1.0);
        }
        public Box2D Union(Box2D box)
        {
            if (box == null) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            //Note: an empty box adds nothing, so its marker corners are not added as points.
            if (box.IsEmpty) return this;
            Add(box._Min);
            Add(box._Max);

            return this;
        }
        /// <summary>
        /// Clamps each axis to the overlap and stops at the first axis that ends up with min above
        /// max. Example: X ranges [0,5] and [3,8] give [3,5]; [0,5] and [6,8] give min 6 above max
        /// 5, so the box is set empty.
        /// </summary>
        public Box2D Intersect(Box2D box)
        {
            if (box == null) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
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
            return this;
        }
        /// <summary>
        /// Clamps each coordinate into the box, giving the box point closest to the argument: box
        /// (0,0)-(5,5) and point (7,-2) give (5,0).
        /// </summary>
        public Point2D NearPoint(Point2D point)
        {
            var result = new Point2D();

            result.X = point.X < Min.X ? Min.X : point.X > Max.X ? Max.X : point.X;
            result.Y = point.Y < Min.Y ? Min.Y : point.Y > Max.Y ? Max.Y : point.Y;

            return result;
        }
        public Box2D Offset(Vector2D offsetVector)
        {
            // An empty box is left alone so its marker corners stay ordered as empty.
            if (IsEmpty) return this;
            _Min += offsetVector;
            _Max += offsetVector;
            return this;
        }
        /// <summary>
        /// Unlike the other changing methods, this leaves the current box as it is and builds a new
        /// one from the shifted corners.
        /// </summary>
        public Box2D Expand(double delta)
        {
            return new Box2D(_Min - delta, _Max + delta);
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

            Box2D b = obj as Box2D;

            if (b != null)
            {
                return b._Min == _Min && b._Max == _Max;
            }

            return false;
        }
        public override int GetHashCode()
        {
            //see description of GetHashCode in MSDN docs to see
            // why this is good enough
            int result = _Min.GetHashCode() ^
                         _Max.GetHashCode();
            return result;
        }
        /// <summary>
        /// Bounds are inclusive, so points on an edge count as inside.
        /// </summary>
        public bool Contains(Point2D point)
        {
            if (point.X < _Min.X) return false;
            if (point.X > _Max.X) return false;
            if (point.Y < _Min.Y) return false;
            if (point.Y > _Max.Y) return false;
            return true;
        }
        public object Clone()
        {
            return MemberwiseClone();
        }
        public bool Intersects(Box2D box)
        {
            if (box == null) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            return
            (MathUtilities.RangeOverlaps(_Min.X, _Max.X, box._Min.X, box._Max.X)) &&
            (MathUtilities.RangeOverlaps(_Min.Y, _Max.Y, box._Min.Y, box._Max.Y));
        }

        /// <summary>
        /// Checking the two corners is enough because an axis-aligned box holds everything between
        /// its min and max.
        /// </summary>
        public bool Contains(Box2D box)
        {
            if (box == null) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            return Contains(box._Min) && Contains(box._Max);
        }
        /// <summary>
        /// Outside is checked first, so Inside means the argument lies wholly within this box; any
        /// other touching case is Overlaps.
        /// </summary>
        public IntersectionType IntersectsBox(Box2D box)
        {
            if (box == null) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            if (!Intersects(box))
                return IntersectionType.Outside;

            if (Contains(box))
                return IntersectionType.Inside;

            return IntersectionType.Overlaps;
        }
    }
}
