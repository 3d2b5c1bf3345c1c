using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.Core
{
    /// <summary>
    /// A plane with a chosen first in-plane axis.
    /// </summary>
    public class CmPlaneWBasis : CmPlane
    {
        /// <summary>
        /// The XY plane through the origin.
        /// </summary>
        public CmPlaneWBasis()
        {
        }

        public CmPlaneWBasis(CmPlaneWBasis other)
            : base(other._Origin, other._Normal)
        {
            _XAxis = other._XAxis;
        }

        public CmPlaneWBasis(Point3D origin, Vector3D normal, Vector3D xAxis)
            : base(origin, normal)
        {
            SetFirstOrt(xAxis);
        }

        /// <summary>
        /// Moves the plane; the first axis becomes the default one of the new normal.
        /// </summary>
        public void Set(Point3D origin, Vector3D normal)
        {
            _Origin = origin;
            _Normal = normal.UnitVector();
            _XAxis = _Normal.PerpendicularVectorAligned();
        }

        /// <summary>
        /// Sets the first axis to the in-plane part of axis; an axis along the normal leaves
        /// it unchanged.
        /// </summary>
        public void SetFirstOrt(Vector3D axis)
        {
            Vector3D inPlane = axis - axis.Dot(_Normal) * _Normal;
            if (!inPlane.IsZeroLength)
                _XAxis = inPlane.UnitVector();
        }

        /// <summary>
        /// The plane moved by the transform, its first axis turned with it.
        /// </summary>
        public CmPlaneWBasis TransformedBy(CmTransform transform)
        {
            return new CmPlaneWBasis(transform * _Origin, transform * _Normal, transform * _XAxis);
        }

        public void GetBasis(out Vector3D u, out Vector3D v)
        {
            u = _XAxis;
            v = YAxis;
        }

        public Point3D ClosestPointTo(Point3D point)
        {
            return point - (point - _Origin).Dot(_Normal) * _Normal;
        }

        /// <summary>
        /// True within Tolerances.Length of the plane.
        /// </summary>
        public bool IsOn(Point3D point)
        {
            return System.Math.Abs((point - _Origin).Dot(_Normal)) <= Tolerances.Length;
        }
    }
}
