/*
 * Models a flat annular disk lying on a stored plane, with a frame derived from that plane, and
 * measures distances from points to it. The radius range held by the polar-surface base bounds the
 * ring. Points inside the start radius or outside the end radius measure to the nearer rim circle,
 * and the others measure to the plane. TransformBy keeps the stored plane in step with Origin and
 * Rotation.
 */
using System;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    internal class CmDisk : CmPolarSurface
    {
        #region instance fields
        CmPlaneWBasis _PlaneWBasis;
        #endregion

        #region public properties
        public CmPlaneWBasis PlaneWBasis
        {
            // Both getter and setter copy, so callers never hold the stored plane itself.
            get { return new CmPlaneWBasis(_PlaneWBasis); }
            set { _PlaneWBasis = new CmPlaneWBasis(value); }
        }
        #endregion

        #region constructors
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public CmDisk(CmDisk other)
          : base(other)
        {
            _PlaneWBasis = other._PlaneWBasis;
        }

        public CmDisk(CmPlaneWBasis planeWBasis)
        {
            _PlaneWBasis = planeWBasis;
        }

        public CmDisk(CmPlaneWBasis planeWBasis, double startRad, double endRad)
        {
            _PlaneWBasis = planeWBasis;
            // The disk's frame comes from its plane, as the elliptic cap's does.
            Origin = planeWBasis.PlaneOrigin;
            // z is the plane normal, x a vector perpendicular to it, and y = normal × x; the angle
            // range is then set to the full turn, 0 to 2π.
            Vector3D x = planeWBasis.Normal.PerpendicularVectorAligned();
            Rotation = new Quaternion(new Matrix3x3(x, planeWBasis.Normal.Cross(x), planeWBasis.Normal).Transpose());
            SetRadiusRange(startRad, endRad);
            SetAngleRange(0.0, 2.0 * Math.PI);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Disk transform; the stored plane moves with the disk.
        /// </summary>
        public override void TransformBy(CmTransform transform)
        {
            base.TransformBy(transform);
            _PlaneWBasis = _PlaneWBasis.TransformedBy(transform);
        }

        public override bool GetSignedDistanceToSurface(ref Point3D rPoint, out double rDistance, double distSqrCutoff)
        {
            Vector3D vec = rPoint - Origin;
            double distAlongAxis = vec.Dot(ZAxis);

            // Only points above the plane along ZAxis whose squared height exceeds distSqrCutoff
            // exit early, returning false with that height; points below the plane continue.
            if ((distAlongAxis > 0.0) && (distAlongAxis * distAlongAxis > distSqrCutoff))
            {
                rDistance = distAlongAxis;
                return false;
            }

            Vector3D vecZAxis = vec - distAlongAxis * ZAxis;
            double distRadSqr = vecZAxis.LengthSquared;
            if (distRadSqr < _StartRadius * _StartRadius)
            {
                double currRad = _StartRadius - Math.Sqrt(distRadSqr);
                // Inside the hole the nearest point is on the inner rim; e.g. start radius 1, a
                // point at radial 0.4 and height 0.8 give sqrt(0.36 + 0.64) = 1.
                rDistance = Math.Sqrt(currRad * currRad + distAlongAxis * distAlongAxis);
                return true;
            }
            else if (distRadSqr < _EndRadius * _EndRadius)
            {
                // Over the ring the signed height is the distance, negative below the plane.
                rDistance = distAlongAxis;
                return true;
            }
            else
            {
                // Beyond the outer rim; e.g. end radius 3, radial 4 and height 3 give sqrt(1 + 9)
                // ≈ 3.16.
                double currRad = Math.Sqrt(distRadSqr) - _EndRadius;
                rDistance = Math.Sqrt(currRad * currRad + distAlongAxis * distAlongAxis);
                return true;
            }
        }
        #endregion
    }
}
