using System;

using System.Collections.Generic;

using SelviZa.CycloneModel.Core;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// Planar patch in 3D
    /// </summary>
    public class CmPlanarPatch : CmSurface
    {
        #region private fields
        private Point2D[] _Vertices;

        private Point3D[] _Vertices3D;

        private double[] _KnotVectors;

        #endregion

        #region properties

        /// <summary>
        /// The vertex count
        /// </summary>
        public int VertexCount
        {
            get { return _Vertices.Length; }
        }

        /// <summary>
        /// The indexer
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Point2D this[int index]
        {
            get
            {
                return this._Vertices[index];
            }
        }
       
        /// <summary>
        /// The vertex in 3D, lazy initialized.
        /// </summary>
        public Point3D Vertex(int index)
        {
            if (_Vertices3D == null)
            {
                // The 3D vertices are cached on first use. TransformBy clears this cache; setting
                // Origin or Rotation directly does not.
                _Vertices3D = new Point3D[_Vertices.Length];

                for (int i = 0; i < _Vertices.Length; i++)
                {
                    _Vertices3D[i] = this.Origin +
                        this.Rotation * new Vector3D(_Vertices[i].X, _Vertices[i].Y, 0);
                }
            }

            return _Vertices3D[index];
        }
        
        /// <summary>
        /// The point 2d list
        /// </summary>
        public Point2D[] Point2DList
        {
            get { return _Vertices; }
        }

        /// <summary>
        /// The point 3d list, lazy initialized.
        /// </summary>
        public IEnumerable<Point3D> Point3DList
        {
            get
            {
                for (int i = 0; i < VertexCount; i++)
                {
                    yield return this.Vertex(i);
                }
            }
        }

        /// <summary>
        /// Is the point closed, that is, the first one is the same as the last one.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                // Uses exact equality between the first and last vertices. Throws if there are no
                // vertices.
                return _Vertices[0] == _Vertices[VertexCount - 1];
            }
        }

        /// <summary>
        /// Closing the loop by repeating the first vertex at the end lets the winding and
        /// closest-point code treat every consecutive pair as an edge.
        /// </summary>
        private void GuaranteeClosed()
        {
            if (!IsClosed)
            {
                Point2D[] vertices = new Point2D[_Vertices.Length + 1];
                Array.Copy(_Vertices, vertices, _Vertices.Length);
                vertices[_Vertices.Length] = _Vertices[0];
                _Vertices = vertices;
            }
        }

        /// <summary>
        /// The knot vectors
        /// true value of arc-length parameterization should be normalized.
        /// Please caller to do so.
        /// </summary>
        private double[] KnotVectors
        {
            get
            {
                if (_KnotVectors == null)
                {
                    // Entry i is the cumulative edge length up to vertex i and is not normalized.
                    // For example, vertices (0,0), (3,0), (3,4) give knots 0, 3, 7.
                    int vertexNumber = _Vertices.Length;
                    this._KnotVectors = new double[vertexNumber];
                    _KnotVectors[0] = 0.0;
                    for (int i = 1; i < vertexNumber; i++)
                        _KnotVectors[i] = _KnotVectors[i - 1] + _Vertices[i].DistanceTo(_Vertices[i - 1]);
                }
                return this._KnotVectors;
            }
        }

        /// <summary>
        /// The inverse of the patch.
        /// </summary>
        public CmPlanarPatch Inverse()
        {
            // The 3D vertex order is reversed and the plane normal is flipped, so the patch still
            // runs counter-clockwise when seen from its new normal.
            Point3D[] points = new Point3D[this.VertexCount];
            for (int i = 0; i < this.VertexCount; i++)
                points[this.VertexCount - 1 - i] = this.Vertex(i);
            CmPlaneWBasis plane = new CmPlaneWBasis(Origin, -ZAxis, XAxis);
            Point2D[] ps2 = new Point2D[this.VertexCount];
            for (int i = 0; i < this.VertexCount; i++)
                ps2[i] = plane.Project(points[i]);
            return new CmPlanarPatch(ps2, plane);
        }

        /// <summary>
        /// Make the patch guaranteed counter clock wise
        /// </summary>
        private void GuaranteeCCW()
        {
            // Reversing the whole array keeps the patch closed, because the first and last
            // vertices are equal.
            if (!this.IsCCW())
            {
                Point2D[] copy = new Point2D[this.VertexCount];
                for (int i = 0; i < this.VertexCount; i++)
                    copy[this.VertexCount - 1 - i] = _Vertices[i];
                for (int i = 0; i < this.VertexCount; i++)
                    _Vertices[i] = copy[i];
            }
        }

        /// <summary>
        /// Determine whether this patch is CCW (Counter Clock Wise).
        /// </summary>
        private bool IsCCW()
        {
            double area = 0;

            for (int i = 0; i < this.VertexCount; i++)
            {
                int j = (i + 1) % this.VertexCount;
                // This is the trapezoid form of the shoelace sum. A negative total means the
                // vertices run counter-clockwise in the patch's own 2D frame.
                area += (this._Vertices[j].X - this._Vertices[i].X) *
                    (this._Vertices[j].Y + this._Vertices[i].Y);
            }

            return area < 0;
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="other">The other patch to copy</param>
        /// <returns>A CmPlanarPatch</returns>
        public CmPlanarPatch(CmPlanarPatch other)
            : base(other)
        {
            // The vertex array is cloned so that the two patches never share vertex storage.
            this._Vertices = (Point2D[])other._Vertices.Clone();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="points">The points to form the patch.</param>
        /// <param name="origin">The origin of the patch.</param>
        /// <param name="rotation">The rotation of the patch.</param>
        public CmPlanarPatch(IList<Point2D> points, Point3D origin, Quaternion rotation)
            : base(origin, rotation)
        {
            int pointLen = points.Count;
            _Vertices = new Point2D[pointLen];
            for (int i = 0; i < pointLen; i++)
                _Vertices[i] = points[i];
            // The patch must be closed before the orientation check, because the area sum wraps
            // from the last vertex back to the first.
            this.GuaranteeClosed();
            this.GuaranteeCCW();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="points">The points to form the patch.</param>
        /// <param name="plane">the plane define the patch</param>
        public CmPlanarPatch(IList<Point2D> points, CmPlane plane)
        {
            this.Origin = plane.PlaneOrigin;
            this.Rotation = new Quaternion(plane.GetRotationMatrix());
            int pointLen = points.Count;
            _Vertices = new Point2D[pointLen];
            for (int i = 0; i < pointLen; i++)
                _Vertices[i] = points[i];
            this.GuaranteeClosed();
            this.GuaranteeCCW();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="points">The 3d points to form this patch</param>
        public CmPlanarPatch(IList<Point3D> points)
        {
            int length = points.Count;
            this._Vertices = new Point2D[length];

            #region Calculate a best fit plane

            Point3D centroid = Point3D.Origin;

            for (int i = 0; i < length; i++)
                centroid += points[i];

            // Averaging gives the centroid. An empty list divides by zero here.
            centroid /= length;

            Vector3D b1 = new Vector3D(0.0, 0.0, 0.0);
            Vector3D b2 = new Vector3D(0.0, 0.0, 0.0);
            Vector3D b3 = new Vector3D(0.0, 0.0, 0.0);
            foreach (Point3D p in points)
            {
                double dx = p.X - centroid.X;
                double dy = p.Y - centroid.Y;
                double dz = p.Z - centroid.Z;

                b1[0] += dx * dx;
                b1[1] += dx * dy;
                b1[2] += dx * dz;

                b2[1] += dy * dy;
                b2[2] += dy * dz;

                b3[2] += dz * dz;
            }
            // The covariance matrix is symmetric, so only the upper triangle is accumulated and
            // then mirrored into the lower part.
            b2[0] = b1[1];
            b3[0] = b1[2];
            b3[1] = b2[2];

            Matrix3x3 CovariantMatrix = new Matrix3x3(b1, b2, b3);
            Vector3D[] eigenPairs = CovariantMatrix.EigenvaluesAndEigenvectors();

            Vector3D eigenValues = eigenPairs[0];
            // If the first two eigenvalues are nearly equal, the normal direction is ambiguous,
            // for example when the points are collinear. Such input is rejected.
            if (MathUtilities.EqualsWithinRelativeTolerance(eigenValues[0], eigenValues[1]))
                throw new ArgumentException("Exception constructing PlanarPatch: degenerated points, fail to get normal.");

            // The normal is taken to be the second entry of the eigen result. The plane's X axis
            // runs from the first point toward the second.
            Vector3D normal = eigenPairs[1];

            // The first two points must differ, or this axis has zero length.
            Vector3D AxisX = points[1] - points[0];
            AxisX = normal.Cross(AxisX).Cross(normal).UnitVector();

            Vector3D AxisYTemp = normal.Cross(AxisX);

            Matrix3x3 Matrix = new Matrix3x3(AxisX, AxisYTemp, normal);
            this.Rotation = new Quaternion(Matrix.Transpose());
            this.Origin = centroid;

            #endregion
            #region Project points to 2D
            CmPlaneWBasis plane = new CmPlaneWBasis(centroid, normal, AxisX);
            for (int i = 0; i < length; i++)
                _Vertices[i] = plane.Project(points[i]);
            #endregion
            #region Guarantee CCW
            // This orientation test looks only at the local corner at the highest vertex, which is
            // always convex. A negative cross product there means the vertices run clockwise.
            int indexMax = 0;
            double yMax = _Vertices[indexMax].Y;
            for (int i = 1; i < length; i++)
            {
                if (_Vertices[i].Y > yMax)
                {
                    indexMax = i;
                    yMax = _Vertices[i].Y;
                }
            }
            int indexBefore = (indexMax + length - 1) % length;
            // Skips neighbours that share the top Y value so the incoming edge has a real
            // direction. This loops forever if every vertex has the same Y.
            while (_Vertices[indexBefore].Y == yMax)
                indexBefore = (indexBefore + length - 1) % length;
            int indexAfter = (indexMax + 1) % length;
            // Skips duplicates of the top vertex. That handles a closing point equal to the first,
            // but the loop never ends if every vertex is identical.
            while (_Vertices[indexAfter] == _Vertices[indexMax])
                indexAfter = (indexAfter + 1) % length;
            Vector2D vBefore = _Vertices[indexMax] - _Vertices[indexBefore];
            Vector2D vAfter = _Vertices[indexAfter] - _Vertices[indexMax];
            if (vBefore.Cross(vAfter) < 0)
            {
                for (int i = 0; i < length / 2; i++)
                {
                    Point2D temp = _Vertices[i];
                    _Vertices[i] = _Vertices[length - i - 1];
                    _Vertices[length - i - 1] = temp;
                }
            }
            // The patch is closed only after the orientation test, unlike the other constructors,
            // which close it first.
            GuaranteeClosed();
            #endregion
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="planarPolyline"></param>
        public CmPlanarPatch(CmPlanarPolyline planarPolyline)
        {
            this.Origin = planarPolyline.Origin;
            this.Rotation = new Quaternion(planarPolyline.Rotation);
            int pointLen = planarPolyline.VertexCount;
            _Vertices = new Point2D[pointLen];
            for (int i = 0; i < pointLen; i++)
                _Vertices[i] = planarPolyline[i];
            this.GuaranteeClosed();
            this.GuaranteeCCW();
        }

        #endregion
        #region Transform
        /// <summary>
        /// TransformBy
        /// </summary>
        /// <param name="transform">transform</param>
        public override void TransformBy(CmTransform transform)
        {
            base.TransformBy(transform);
            // The 2D vertices are scaled by the transform's uniform scale, while the base class
            // handles Origin and Rotation. The cached 3D vertices, knot vectors and bounding box
            // are cleared so they are rebuilt on next use.
            double scale = transform.Scale;
            for (int i = 0; i < _Vertices.Length; i++)
                _Vertices[i] *= scale;
            _Vertices3D = null;
            _KnotVectors = null;
            _BoundingBox = null;
        }
        #endregion
        #region Geometry
        /// <summary>
        /// GetBoundingBox
        /// </summary>
        /// <param name="pBbox">bounding box</param>
        /// <returns>sucd</returns>
        public override bool GetBoundingBox(out CmBbox3d pBbox)
        {
            // Returns a copy of the cached box; the base TransformBy drops the cache.
            if (_BoundingBox != null)
            {
                pBbox = new CmBbox3d(_BoundingBox);
                return true;
            }
            pBbox = new CmBbox3d();

            int length = _Vertices.Length;
            Point3D[] points3d = new Point3D[length];
            for (int i = 0; i < length; i++)
            {
                points3d[i] = Vertex(i);
            }
            pBbox.Set(points3d);

            _BoundingBox = new CmBbox3d(pBbox);
            return true;
        }

        public override bool GetSignedDistanceToSurface(ref Point3D rPoint, out double rDistance, double distSqrCutoff)
        {
            // The query point is dropped onto the patch plane first. Its distance to the plane
            // counts only when that projection lies inside the polygon.
            CmPlaneWBasis plane = new CmPlaneWBasis(Origin, ZAxis, XAxis);
            Point3D closestPnt = plane.ClosestPointTo(rPoint);

            if (IsInside(ref closestPnt))
            {
                // Can't calculate answer until after determining IsInside()
                // because calculation disturbs the closestPnt position slightly.
                rDistance = (closestPnt - rPoint).Length;
            }
            else
            {
                // This is only really necessary if per-triangle inside/outside 
                // testing is used to create a voxel database.  The Distance sign
                // When computing triangle edge distances is inaccurate because
                // the answer is on the boundary of the triangle.

                int iLim = _Vertices.Length;

                // Outside the polygon, the distance is the minimum over all boundary edges,
                // including the closing edge back to the first vertex. It is unsigned, and
                // distSqrCutoff is unused.
                double dist = Double.MaxValue;
                Point3D start = this.Vertex(0);

                for (int iVert = 1; iVert < iLim; iVert++)
                {
                    Point3D end = Vertex(iVert);

                    double tempDist = CmGeomUtils.GetDistFromPointToLineSegment(ref rPoint, ref start, ref end);
                    if (dist > tempDist)
                        dist = tempDist;

                    start = end;
                }

                rDistance = dist;
            }
            return true;
        }

        /// <summary>
        /// IsInside 3d point
        /// </summary>
        /// <param name="pnt">3d point</param>
        /// <returns>true if inside</returns>
        private bool IsInside(ref Point3D pnt)
        {
            CmPlaneWBasis plane = new CmPlaneWBasis(Origin, ZAxis, XAxis);
            // A point off the plane, within the tolerance of IsOn, is never inside.
            if (!plane.IsOn(pnt))
                return false;

            Point2D pnt2d = plane.Project(pnt);
            if (!this.IsInside(ref pnt2d))
                return false;
            return true;
        }

        /// <summary>
        /// IsInside 2d point
        /// </summary>
        /// <param name="pnt">2d point</param>
        /// <returns>true if inside</returns>
        private bool IsInside(ref Point2D pnt)
        {
            // This algorithm doesn't work for polygons which are not closed.
            if (!IsClosed)
            {
                return false;
            }

            double windingNumber;
            // Calculate the winding number
            if (!CmGeomUtils.WindingNumber(ref pnt, _Vertices, out windingNumber))
            {
                // The point coincides with a vertex, so it is treated as inside.
                return true;
            }

            // If Abs(windingNumber) >= 1/2 this point is assumed to be inside.
            //
            // Since WindingNumber actually calculates the winding number and not just
            // the absolute number of times the polygon is intersected, any values of
            // Abs(windingNumber) > 1/2 should NEVER occur if we are outside the polygon
            // plus this works for outter contours, inner contours, as well as odd shapes
            // such as donuts.
            if (Math.Abs(windingNumber) >= 0.5)
            {
                return true;
            }

            // Determine if the point is very close to the boundary.
            double dParam;
            // A point that fails the winding test is still inside when it lies within 1e-4 of the
            // boundary.
            double dist = this.ClosestPoint(ref pnt, out dParam);

            // If the point is extremely close to the polyline we return TRUE.
            if (Math.Abs(dist) < 0.0001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determine the closest 2D point.  Return also signed distance.
        /// </summary>
        /// <param name="pnt">the input 2D point</param>
        /// <param name="param">knot vectors</param>
        /// <returns>the signed distance</returns>
        private double ClosestPoint(ref Point2D pnt, out double param)
        {
            int i;
            // This is the index of the last vertex and also the number of edges, since the polygon
            // is closed.
            int numVertices = this._Vertices.Length - 1;
            double dist;
            double dist_sqr = pnt.DistanceSquaredTo(_Vertices[0]);
            double a_param = 0.0;
            int seg = 0;
            for (i = 0; i < numVertices; ++i)
            {

                // Get the vector between this line's start point and the sample point.
                Vector2D v0 = pnt - _Vertices[i];

                // Get the line bearing angle and length.
                Vector2D v1 = _Vertices[i + 1] - _Vertices[i];
                double sqrlen0 = v0.LengthSquared;
                double sqrlen1 = v1.LengthSquared;

                // Project this vector onto the line.
                double dTemp = v0.Dot(v1);

                double lam;
                if (v1.IsZeroLength)
                {
                    // Special case where both points in the line are (almost) at same location.
                    // Measure the distance from the sample point, to the line endpoint itself.
                    dist = pnt.DistanceSquaredTo(_Vertices[i+1]);
                    lam = 1.0;
                }
                else
                {
                    // Edges whose projection falls beyond the far end are skipped here. That end
                    // point is covered as the start of the next edge or by the final last-vertex
                    // check.
                    if (dTemp <= sqrlen1)
                    {
                        if (dTemp < 0.0)
                        {
                            dist = sqrlen0;
                            lam = 0.0;
                        }
                        else
                        {
                            // By Pythagoras, the squared distance to the line is |v0|² minus the
                            // squared projection length divided by |v1|². Round-off can make it
                            // slightly negative, which is clamped below.
                            dist = sqrlen0 - dTemp * dTemp / sqrlen1;
                            lam = dTemp / sqrlen1;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                
                if (dist < dist_sqr)
                {
                    a_param = lam;
                    dist_sqr = dist;
                    seg = i;
                }
            }

            // Compare with the last vertex
            dist = pnt.DistanceSquaredTo(_Vertices[numVertices]);
            if (dist < dist_sqr)
            {
                a_param = 1.0;
                dist_sqr = dist;
                seg = numVertices - 1;
            }

            if (dist_sqr < 0) {
          dist_sqr = 0.0;
            }

            Vector2D vDelta = _Vertices[seg + 1] - _Vertices[seg];
            Point2D ptClosest = _Vertices[seg] + (a_param * vDelta);
            Vector2D vDist = pnt - ptClosest;

            dist = Math.Sqrt(dist_sqr);
            // The sign comes from the side of the nearest edge the point lies on. The distance is
            // negative on the right-hand side of the edge's direction.
            if (vDelta.X * vDist.Y - vDelta.Y * vDist.X < 0.0) {
                dist = -dist;
            }

            // The parameter is interpolated between the edge's knots, so it is an arc length from
            // the first vertex.
            param = this.KnotVectors[seg] + (a_param * (this.KnotVectors[seg + 1] - this.KnotVectors[seg]));
            return dist;
        }
        #endregion
    }
}
