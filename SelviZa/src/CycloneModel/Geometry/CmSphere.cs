/*
 * Models a sphere as a centre and radius, with scaling applied to the radius and distance computed
 * directly from the centre.
 */
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// Sphere around Origin.
    /// </summary>
    public class CmSphere : CmSurface
    {
        private double _Radius;

        public double Radius { get { return _Radius; } }

        public CmSphere(CmSphere other)
            : base(other)
        {
            _Radius = other._Radius;
        }

        public CmSphere(Point3D center, double radius)
            : base(center, new Quaternion())
        {
            _Radius = radius;
        }

        public override void TransformBy(CmTransform transform)
        {
            base.TransformBy(transform);
            _Radius *= transform.Scale;
        }

        public override bool GetBoundingBox(out CmBbox3d pBox)
        {
            pBox = new CmBbox3d();
            pBox.Set(Origin - new Vector3D(_Radius), Origin + new Vector3D(_Radius));
            return true;
        }

        /// <summary>
        /// Distance to the sphere, negative inside.
        /// </summary>
        public override bool GetSignedDistanceToSurface(ref Point3D point, out double distance, double distSqrCutOff)
        {
            // Distance from the centre minus the radius: with radius 2, a point 5 away gives 3 and
            // a point 1 away gives -1.
            distance = (point - Origin).Length - _Radius;
            return true;
        }
    }
}
