/*
 * Stores a polyline as 2-D vertices plus a pose (origin and rotation) and produces world points on
 * demand by rotating (x, y, 0) and adding the origin. Evaluation, end points and the bounding box
 * all go through Vertex, so they follow the current pose. TransformBy moves the pose and scales
 * the 2-D vertices instead of storing world points. A third constructor builds a closed
 * steel-section outline from CmStdShapeExtrusion.
 */
using System;
using System.Collections.Generic;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// Polyline in the local XY plane of a pose: 2-D vertices, placed at Origin + Rotation * (x,
    /// y, 0).
    /// </summary>
    public class CmPlanarPolyline : CmCurve3d
    {
        private Point3D _Origin;
        private Quaternion _Rotation;
        private Point2D[] _Vertices;

        public Point3D Origin { get { return _Origin; } }
        public Quaternion Rotation { get { return _Rotation; } }
        public Vector3D XAxis { get { return _Rotation * Vector3D.XAxis; } }
        public Vector3D ZAxis { get { return _Rotation * Vector3D.ZAxis; } }

        public int VertexCount { get { return _Vertices.Length; } }

        public Point2D this[int index] { get { return _Vertices[index]; } }

        /// <summary>
        /// Returns the stored array itself, so writes through it change this polyline.
        /// </summary>
        public Point2D[] Point2DList { get { return _Vertices; } }

        /// <summary>
        /// Recomputed on every enumeration and never cached, so it reflects the current pose.
        /// </summary>
        public IEnumerable<Point3D> Point3DList
        {
            get
            {
                for (int i = 0; i < VertexCount; i++)
                    yield return Vertex(i);
            }
        }

        public Point3D Vertex(int index)
        {
            return _Origin + _Rotation * new Vector3D(_Vertices[index].X, _Vertices[index].Y, 0.0);
        }

        public CmPlanarPolyline(CmPlanarPolyline other)
            : base(other)
        {
            _Origin = other._Origin;
            _Rotation = new Quaternion(other._Rotation);
            // The vertex array is cloned so that the copy and the source can be transformed
            // independently.
            _Vertices = (Point2D[])other._Vertices.Clone();
        }

        public CmPlanarPolyline(IList<Point2D> vertices, Point3D origin, Quaternion rotation)
        {
            _Origin = origin;
            _Rotation = rotation;
            _Vertices = new Point2D[vertices.Count];
            // Copying into a fresh array keeps later edits to the caller's list from reaching this
            // polyline.
            vertices.CopyTo(_Vertices, 0);
        }

        /// <summary>
        /// The closed outline of a steel section (see CmStdShapeExtrusion.SectionOutline).
        /// </summary>
        public CmPlanarPolyline(Point3D origin, Quaternion rotation, string sectionType,
                                double depth, double width, double flangeThickness, double webThickness)
        {
            _Origin = origin;
            _Rotation = rotation;
            List<Point2D> outline = CmStdShapeExtrusion.SectionOutline(CmStdShapeExtrusion.SteelShapeFromName(sectionType),
                depth, width, flangeThickness, webThickness);
            // Repeating the first vertex closes the loop, which is exactly what IsClosed tests;
            // for example, a four-corner rectangle becomes five vertices with the last equal to
            // the first.
            outline.Add(outline[0]);
            _Vertices = outline.ToArray();
        }

        public override bool IsClosed
        {
            get { return _Vertices.Length > 2 && _Vertices[0] == _Vertices[_Vertices.Length - 1]; }
        }

        public override Point3D PointAt(double u)
        {
            return EvalPoint(u);
        }

        protected override Point3D EvalPoint(double param)
        {
            // Builds the world-space vertex list on each call, and PolylineAt gives every segment
            // an equal share of the parameter.
            return CmPolyline3d.PolylineAt(new List<Point3D>(Point3DList), param);
        }

        public override Point3D GetStartPoint()
        {
            return Vertex(0);
        }

        public override Point3D GetEndPoint()
        {
            return Vertex(VertexCount - 1);
        }

        /// <summary>
        /// Moves the pose and scales the 2-D vertices.
        /// </summary>
        public override void TransformBy(CmTransform transform)
        {
            _Origin = transform * _Origin;
            _Rotation = transform.Rotation * _Rotation;
            // Only the scale reaches the 2-D vertices, because translation and rotation are taken
            // up by the origin and rotation above.
            double scale = transform.Scale;
            for (int i = 0; i < _Vertices.Length; i++)
                _Vertices[i] = _Vertices[i] * scale;
            _BoundingBox = null;
        }

        public override bool GetBoundingBox(out CmBbox3d pBox)
        {
            pBox = new CmBbox3d();
            foreach (Point3D point in Point3DList)
                pBox.Add(point);
            return true;
        }
    }
}
