/*
 * Keeps a chain of world-space points and evaluates it by linear interpolation, with each segment
 * taking an equal share of the parameter regardless of its length. PolylineAt is shared with
 * CmPlanarPolyline.
 */
using System;
using System.Collections.Generic;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// Open polyline through 3-D vertices; PointAt spreads u evenly over the segments.
    /// </summary>
    public class CmPolyline3d : CmCurve3d
    {
        private readonly List<Point3D> _Vertices;

        public int VertexCount { get { return _Vertices.Count; } }

        /// <summary>
        /// Returns the stored list itself, so edits made through it change the polyline.
        /// </summary>
        public IList<Point3D> VertexList { get { return _Vertices; } }

        public CmPolyline3d(CmPolyline3d other)
            : base(other)
        {
            _Vertices = new List<Point3D>(other._Vertices);
        }

        public CmPolyline3d(IList<Point3D> vertices)
        {
            _Vertices = new List<Point3D>(vertices);
        }

        public override bool IsClosed
        {
            get { return _Vertices.Count > 2 && _Vertices[0] == _Vertices[_Vertices.Count - 1]; }
        }

        public override Point3D PointAt(double u)
        {
            return EvalPoint(u);
        }

        protected override Point3D EvalPoint(double param)
        {
            return PolylineAt(_Vertices, param);
        }

        /// <summary>
        /// u = 0 is the first vertex, u = 1 the last, and each segment takes an equal share.
        /// </summary>
        internal static Point3D PolylineAt(IList<Point3D> vertices, double u)
        {
            int segments = vertices.Count - 1;
            if (segments < 1)
                return vertices[0];
            // u is clamped to [0, 1] and scaled to segment units. For example, with 3 vertices (2
            // segments), u = 0.75 gives t = 1.5 and i = 1, which yields the midpoint of vertices 1
            // and 2.
            double t = Math.Max(0.0, Math.Min(1.0, u)) * segments;
            // The Min keeps u = 1 on the last segment: floor(t) = 2 would index past the end, but
            // i = 1 with t - i = 1 returns the last vertex.
            int i = Math.Min((int)Math.Floor(t), segments - 1);
            return vertices[i] + (t - i) * (vertices[i + 1] - vertices[i]);
        }

        public override Point3D GetStartPoint()
        {
            return _Vertices[0];
        }

        public override Point3D GetEndPoint()
        {
            return _Vertices[_Vertices.Count - 1];
        }

        public override void TransformBy(CmTransform transform)
        {
            for (int i = 0; i < _Vertices.Count; i++)
                _Vertices[i] = transform * _Vertices[i];
            // The vertices are world points, so the full transform applies to each one.
            _BoundingBox = null;
        }

        public override bool GetBoundingBox(out CmBbox3d pBox)
        {
            pBox = new CmBbox3d(_Vertices.Count, _Vertices);
            return true;
        }
    }
}
