using System;
using System.Collections.Generic;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.Core
{
    /// <summary>
    /// Axis-aligned 3-D box. A new box is empty (minimum above maximum) until a point is added.
    /// </summary>
    public class CmBbox3d
    {
        private Point3D _Min;
        private Point3D _Max;

        public Point3D MinCorner { get { return _Min; } }
        public Point3D MaxCorner { get { return _Max; } }

        public bool IsEmpty { get { return _Min.X > _Max.X || _Min.Y > _Max.Y || _Min.Z > _Max.Z; } }

        /// <summary>
        /// Extent along each axis; zero for an empty box.
        /// </summary>
        public Vector3D Size
        {
            get { return IsEmpty ? Vector3D.ZeroVector : _Max - _Min; }
        }

        /// <summary>
        /// The eight corners: 0-3 counter-clockwise at minimum Z starting at MinCorner, 4-7 above
        /// them, so 0 and 6 are opposite.
        /// </summary>
        public Point3D[] Corners
        {
            get
            {
                return new Point3D[]
                {
                    new Point3D(_Min.X, _Min.Y, _Min.Z), new Point3D(_Max.X, _Min.Y, _Min.Z),
                    new Point3D(_Max.X, _Max.Y, _Min.Z), new Point3D(_Min.X, _Max.Y, _Min.Z),
                    new Point3D(_Min.X, _Min.Y, _Max.Z), new Point3D(_Max.X, _Min.Y, _Max.Z),
                    new Point3D(_Max.X, _Max.Y, _Max.Z), new Point3D(_Min.X, _Max.Y, _Max.Z)
                };
            }
        }

        public CmBbox3d()
        {
            _Min = new Point3D(double.MaxValue);
            _Max = new Point3D(-double.MaxValue);
        }

        public CmBbox3d(CmBbox3d other)
        {
            _Min = other._Min;
            _Max = other._Max;
        }

        /// <summary>
        /// The box around the first count points.
        /// </summary>
        public CmBbox3d(int count, IList<Point3D> points) : this()
        {
            for (int i = 0; i < count; i++)
                Add(points[i]);
        }

        public static CmBbox3d CreateEmptyBox()
        {
            return new CmBbox3d();
        }

        public void Add(Point3D point)
        {
            for (int i = 0; i < 3; i++)
            {
                _Min[i] = Math.Min(_Min[i], point[i]);
                _Max[i] = Math.Max(_Max[i], point[i]);
            }
        }

        /// <summary>
        /// Grows to enclose another box; an empty or null box adds nothing.
        /// </summary>
        public void Add(CmBbox3d other)
        {
            if (other == null || other.IsEmpty)
                return;
            Add(other._Min);
            Add(other._Max);
        }

        public void Set(IList<Point3D> points)
        {
            Set(new Point3D(double.MaxValue), new Point3D(-double.MaxValue));
            foreach (Point3D point in points)
                Add(point);
        }

        public void Set(Point3D minCorner, Point3D maxCorner)
        {
            _Min = minCorner;
            _Max = maxCorner;
        }

        /// <summary>
        /// Moves each face outward by the matching component of amount.
        /// </summary>
        public void Inflate(Vector3D amount)
        {
            if (IsEmpty)
                return;
            _Min = _Min - amount;
            _Max = _Max + amount;
        }

        /// <summary>
        /// True for points inside or on the box.
        /// </summary>
        public bool Contains(Point3D point)
        {
            for (int i = 0; i < 3; i++)
                if (point[i] < _Min[i] || point[i] > _Max[i])
                    return false;
            return true;
        }
    }
}
