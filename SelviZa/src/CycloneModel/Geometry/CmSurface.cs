using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// Geometry placed by a pose: Origin and Rotation map the local frame to world, so the local
    /// axes are Rotation * X, Y and Z.
    /// </summary>
    public abstract class CmSurface : CmGeometricObj
    {
        private Point3D _Origin;
        private Quaternion _Rotation;

        public Point3D Origin { get { return _Origin; } set { _Origin = value; } }

        public Quaternion Rotation { get { return _Rotation; } set { _Rotation = value; } }

        public Vector3D XAxis { get { return _Rotation * Vector3D.XAxis; } }
        public Vector3D YAxis { get { return _Rotation * Vector3D.YAxis; } }
        public Vector3D ZAxis { get { return _Rotation * Vector3D.ZAxis; } }

        protected CmSurface()
        {
            _Origin = Point3D.Origin;
            _Rotation = new Quaternion();
        }

        protected CmSurface(CmSurface other)
            : base(other)
        {
            _Origin = other._Origin;
            _Rotation = new Quaternion(other._Rotation);
        }

        protected CmSurface(Point3D origin, Quaternion rotation)
        {
            _Origin = origin;
            _Rotation = rotation;
        }

        /// <summary>
        /// Moves Origin and turns Rotation by the transform; subclasses scale their own sizes by
        /// transform.Scale afterwards. The cached bounding box is dropped.
        /// </summary>
        public override void TransformBy(CmTransform transform)
        {
            _Origin = transform * _Origin;
            _Rotation = transform.Rotation * _Rotation;
            _BoundingBox = null;
        }

        /// <summary>
        /// Box of a circle of the given radius around center in the local XY plane.
        /// </summary>
        protected void AddCircle(CmBbox3d box, Point3D center, double radius)
        {
            Vector3D x = XAxis, y = YAxis;
            Vector3D extent = new Vector3D(0.0);
            for (int i = 0; i < 3; i++)
                extent[i] = System.Math.Abs(radius) * System.Math.Sqrt(x[i] * x[i] + y[i] * y[i]);
            box.Add(center - extent);
            box.Add(center + extent);
        }
    }
}
