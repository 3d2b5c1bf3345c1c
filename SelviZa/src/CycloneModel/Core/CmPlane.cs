using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.Core
{
    /// <summary>
    /// A plane through PlaneOrigin with a unit Normal. 2-D plane coordinates are measured from
    /// PlaneOrigin along an in-plane basis (X, Y) with X × Y = Normal; without an explicit X
    /// axis it is Normal.PerpendicularVectorAligned().
    /// </summary>
    public class CmPlane
    {
        protected Point3D _Origin;
        protected Vector3D _Normal;
        protected Vector3D _XAxis;

        public Point3D PlaneOrigin { get { return _Origin; } }

        public Vector3D Normal { get { return _Normal; } }

        protected CmPlane()
            : this(Point3D.Origin, Vector3D.ZAxis)
        {
        }

        public CmPlane(Point3D origin, Vector3D normal)
        {
            _Origin = origin;
            _Normal = normal.UnitVector();
            _XAxis = _Normal.PerpendicularVectorAligned();
        }

        protected Vector3D YAxis { get { return _Normal.Cross(_XAxis); } }

        public Point2D Project(Point3D point)
        {
            Vector3D v = point - _Origin;
            return new Point2D(v.Dot(_XAxis), v.Dot(YAxis));
        }

        public Point3D Point3d(Point2D point)
        {
            return _Origin + point.X * _XAxis + point.Y * YAxis;
        }

        /// <summary>
        /// The rotation that takes local X, Y, Z to the plane's X, Y and Normal.
        /// </summary>
        public Matrix3x3 GetRotationMatrix()
        {
            return new Matrix3x3(_XAxis, YAxis, _Normal).Transpose();
        }
    }
}
