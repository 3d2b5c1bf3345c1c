using System;

using SelviZa.CycloneModel.Core;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// Line in 3D space
    /// </summary>
    public class CmLine3d : CmCurve3d
    {
        private Point3D _StartPoint;
        private Point3D _EndPoint;

        /// <summary>
        /// the direction of the line from start point to end point.
        /// </summary>
        public Vector3D Direction
        {
            // Computed on every access. For a zero-length line this follows whatever UnitVector
            // does with a zero vector.
            get { return (_EndPoint - _StartPoint).UnitVector(); }
        }

        /// <summary>
        /// Gets the length of the line.
        /// </summary>
        public double Length
        {
            get
            {
                // Never zero when built by the two-point constructor, because equal points are
                // separated there. TransformBy can still collapse the line.
                return (_EndPoint - _StartPoint).Length;
            }
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="other">The other to copy.</param>
        public CmLine3d(CmLine3d other)
            : base(other)
        {
            _StartPoint = other._StartPoint;
            _EndPoint = other._EndPoint;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="p1">The start point</param>
        /// <param name="p2">The end point</param>
        public CmLine3d(Point3D p1, Point3D p2)
        {
            // check for "short" line
            if (p1 == p2)
                p2 += new Vector3D(1e-5);

            _StartPoint = p1;
            _EndPoint = p2;
        }

        /// <summary>
        /// Determines whether the specified object is closed.
        /// </summary>
        /// <returns>True if closed, otherwise, false.</returns>
        public override bool IsClosed
        {
            get { return false; }
        }

        /// <summary>
        /// u runs from 0 at the start to 1 at the end. Values outside [0, 1] extrapolate along the
        /// line, and the exact endpoints are returned without arithmetic.
        /// </summary>
        public override Point3D PointAt(double u)
        {
            if (u == 0)
                return _StartPoint;
            else if (u == 1)
                return _EndPoint;
            else
                return _StartPoint + (u * (_EndPoint - _StartPoint));
        }

        protected override Point3D EvalPoint(double param)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Get the start 3D point of this line
        /// </summary>
        /// <returns>The start 3D point</returns>
        public override Point3D GetStartPoint()
        {
            return _StartPoint;
        }

        /// <summary>
        /// Get the end 3D point of this line
        /// </summary>
        /// <returns>The end 3D point</returns>
        public override Point3D GetEndPoint()
        {
            return _EndPoint;
        }

        /// <summary>
        /// Transforms this line solely by the given transformation.
        /// </summary>
        /// <param name="transform">Transform to be applied to this line.</param>
        public override void TransformBy(CmTransform transform)
        {
            // The cached bounding box is cleared here, so GetBoundingBox recomputes it after the
            // transform.
            _StartPoint = transform * _StartPoint;
            _EndPoint = transform * _EndPoint;
            _BoundingBox = null;
        }

        /// <summary>
        /// Gets the bounding box of this line.
        /// </summary>
        /// <param name="pBbox">Receives the calculated boundary box of the line.</param>
        /// <returns>Returns true if the bounding box is successfully determined, otherwise returns false.</returns>
        public override bool GetBoundingBox(out CmBbox3d pBbox)
        {
            // The cached box is copied, so callers can change the result without altering the
            // cache.
            if (_BoundingBox != null)
            {
                pBbox = new CmBbox3d(_BoundingBox);
                return true;
            }

            Point3D[] pts = new Point3D[2];
            pts[0] = _StartPoint;
            pts[1] = _EndPoint;

            pBbox = new CmBbox3d();
            pBbox.Set(pts);
            // A copy of the box handed back is stored as the cache, so a caller that changes it on
            // this first call does not change the cache.
            _BoundingBox = new CmBbox3d(pBbox);
            return true;
        }

        public override bool GetSignedDistanceToSurface(ref Point3D rPoint, out double rDistance, double distSqrCutoff)
        {
            // The result is an unsigned distance, and distSqrCutoff is ignored.
            rDistance = CmGeomUtils.GetDistFromPointToLineSegment(ref rPoint, ref _StartPoint, ref _EndPoint);
            return true;
        }

        /// <summary>
        /// This function returns the point on the infinite line which is closest to p.
        /// </summary>
        /// <param name="p">The point.</param>
        /// <returns>The point on line closest to p.</returns>
        public Point3D ClosestPointToLine(Point3D p)
        {
            Vector3D line = _EndPoint - _StartPoint;
            // lambda is not clamped, so the result can lie beyond either endpoint. For example,
            // with start (0,0,0), end (2,0,0) and p (4,1,0), lambda is 2 and the result is
            // (4,0,0).
            double lambda = line.Dot(p - _StartPoint) / line.Dot(line);
            return (_StartPoint + (lambda * (_EndPoint - _StartPoint)));
        }

    }
}
