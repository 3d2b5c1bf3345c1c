/*
 * An ear-clipping triangulator and a convexity test for polygons given as point lists plus a
 * reference normal. Triangulate keeps a working list of the remaining vertex indices and tests
 * consecutive triples. TriangleArea classifies each triple and stores its edges, normal and
 * squared area in fields; IsAnyPointInside and IsPointInside then read those fields, so
 * TriangleArea must run first for every triple. Clipped ears are appended as index triples to a
 * list that Triangulate never clears.
 */
#pragma warning disable 1591
#region Using directives
using System.Collections.Generic;
using SelviZa.CycloneModel.Core;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;
#endregion

namespace SelviZa.CycloneModel.GeomFacet {
    // Variables ===============================================
    internal class CmFacetPolygonTool {
        /// <summary>
        /// Results of TriangleArea: Convex when the triple turns the same way as the reference
        /// normal, Concave when it turns the opposite way, and Degenerate when its area is near
        /// zero.
        /// </summary>
        const int Convex = 1;
        const int Degenerate = 0;
        const int Concave = -1;

        /// <summary>
        /// Original point indices that are still in the polygon; entries are removed as ears are
        /// clipped or degenerate vertices are dropped.
        /// </summary>
        readonly List<int> _Indices   = new List<int>();
        readonly List<int> _Triangles = new List<int>();

        Vector3D mE0;
        Vector3D mE1;
        Vector3D mNormal;
        /// <summary>
        /// Squared length of the current triple's cross product, which is four times its area
        /// squared.
        /// </summary>
        double mAera2;

        public IList<int> Triangles => _Triangles;

        /// <summary>
        /// Returns the number of triangles added. Passes repeat while the last pass removed a
        /// vertex and at least three vertices remain; within a pass the (prev, next, curr) window
        /// slides forward without wrapping. For example, a convex square 0,1,2,3 clips 0,1,2 and
        /// drops 1, then clips 0,2,3 and drops 2, leaving two vertices and a result of 2.
        /// </summary>
        public int Triangulate(IList<Point3D> points, Vector3D normal, int nCount) {
            var result  = 0;
            var nPoints = nCount;
            AllocIndex(nCount);
            
            var Failed = true;
            while (nPoints >= 3 & Failed) {
                Failed      = false;
                var nPrev   = 0;
                var nNext   = 1;
                var nCurr   = 2;

                while (nCurr < nPoints) {
                    switch (TriangleArea(points, _Indices[nPrev], _Indices[nNext], _Indices[nCurr], normal)) {
                        case Convex:
                            if (IsAnyPointInside(points, nPrev, nNext, nCurr, nPoints)) {
                                nPrev = nNext;
                                nNext = nCurr;
                                nCurr++;
                            } else {
                                result++;
                                AddFace(points, _Indices[nPrev], _Indices[nNext], _Indices[nCurr]);
                                // Removing the middle vertex shifts the list, so the same
                                // positions now name the next triple and the window is not
                                // advanced.
                                nPoints = RemoveVertex(nNext, nPoints);
                                Failed  = true;
                            }
                            break;
                        // A reflex corner cannot be an ear, so the window simply moves on.
                        case Concave:
                            nPrev = nNext;
                            nNext = nCurr;
                            nCurr++;
                            break;
                        case Degenerate:
                            // A collinear or coincident middle vertex is dropped without emitting
                            // a triangle.
                            nPoints = RemoveVertex(nNext, nPoints);
                            Failed  = true;
                            break;
                    }
                }
            }
            return result;
        }

        int RemoveVertex(int j, int nVertex) {
            _Indices.RemoveAt(j);
            return (nVertex - 1);
        }

        bool IsAnyPointInside(IList<Point3D> points, int i, int j, int k, int nVertex) {
            var q2 = _Indices[k];
            for ( var n = 0; n < nVertex; n++) {
                // Positions prev through curr are the triangle's own corners and are skipped;
                // every other remaining vertex is tested.
                if ((n < i || n > k) && IsPointInside(points[_Indices[n]], points[q2])) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the fields set by TriangleArea, with corner k as the origin. Each dot product is
        /// twice a sub-triangle's area scaled by the normal's length, and the three together sum to
        /// mAera2. The point is therefore strictly inside only when both computed dots and the
        /// remainder are positive; points on an edge count as outside.
        /// </summary>
        bool IsPointInside(Point3D point, Point3D q2) {
            var v0 = point - q2;
            var cx = v0.Cross(mE1);
            var dt = mNormal.Dot(cx);
            if (dt <= 0)
                return false;
            cx = mE0.Cross(v0);
            var dt2 = mNormal.Dot(cx);
            if (dt2 <= 0)
                return false;
            return ((mAera2 - dt - dt2) > 0)? true : false;
        }

        int TriangleArea(IList<Point3D> points, int i, int j, int k, Vector3D normal) {
            mE0 = points[i] - points[k];
            mE1 = points[j] - points[k];
            mNormal = mE0.Cross(mE1);
            mAera2 = mNormal.LengthSquared;
            // A squared area within Epsilon of zero marks the triple as degenerate.
            if (-Tolerances.Epsilon < mAera2 && mAera2 < Tolerances.Epsilon)
                return Degenerate;
            // The sign of the dot product with the reference normal gives the turn direction.
            return ((mNormal.Dot(normal)) < 0)? Concave : Convex;
        }

        void AddFace(IList<Point3D> points, int i, int j, int k) {
            _Triangles.Add(i);
            _Triangles.Add(j);
            _Triangles.Add(k);
        }

        void AllocIndex(int nCount) {
            _Indices.Capacity = nCount;
            _Indices.Clear();
            for (var i = 0; i < nCount; i++)
                _Indices.Add(i);
        }

        /// <summary>
        /// Picks the vertex whose offset from point 0 has the largest dot product with the first
        /// edge. It then returns the unit normal of the triangle that vertex forms with its two
        /// neighbours, with the next index wrapping to 0 at the end.
        /// </summary>
        static public Vector3D ComputeNormal(IList<Point3D> points, int nPoints) {
            var v1 = points[1] - points[0];
            var maxSqrMag = v1.Dot(v1);
            var index = 1;
            for (var i = 2; i < nPoints; i++) {
                var v2 = points[i] - points[0];
                var dot = v2.Dot(v1);

                if (dot > maxSqrMag) {
                    maxSqrMag = dot;
                    index = i;
                }
            }
            var prev = (index - 1) % nPoints;
            var next = (index + 1) % nPoints;
            var cross = points[index] - points[prev];
            cross = cross.Cross(points[next] - points[prev]);
            return cross.UnitVector();
        }
        /// <summary>
        /// Walks consecutive edge pairs and returns false at the first turn whose cross product
        /// points against the normal by more than Epsilon, so collinear turns pass. Through the
        /// modulo, the last pair uses the closing edge back to point 0.
        /// </summary>
        static public bool IsConvex(IList<Point3D> points, int nPoints, Vector3D normal) {
            var v2 = points[1] - points[0];
            for (var i = 1; i < nPoints; i++) {
                var j = (i + 1) % nPoints;
                var v1 = points[j] - points[i];
                var cx = v2.Cross(v1);
                var dt = cx.Dot(normal);
                if (dt < -Tolerances.Epsilon)
                    return false;
                v2 = v1;
            }
            return true;
        }

    } // class CmFacetPolygonTool
} // namespace SelviZa.CycloneModel.GeomFacet
