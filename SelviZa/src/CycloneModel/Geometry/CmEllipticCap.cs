using SelviZa.CycloneModel.Core;
using SelviZa.LinearAlgebra;
using System;

namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// This is a polar surface capped over a plane. The radius range and a full 0..2π angle range
    /// are inherited from the base class, and the height is derived from the end radius.
    /// </summary>
    internal class CmEllipticCap : CmPolarSurface
    {
        private CmPlaneWBasis _PlaneWBasis;
        /// <summary>
        /// plane and basis
        /// </summary>
        public CmPlaneWBasis PlaneWBasis
        {
            // Both the getter and the setter copy the plane, so outside code never shares the
            // instance stored here.
            get { return new CmPlaneWBasis(_PlaneWBasis); }
            set
            {
                _PlaneWBasis = new CmPlaneWBasis(value);
                Origin = _PlaneWBasis.PlaneOrigin;
                Vector3D normal = _PlaneWBasis.Normal;
                Vector3D x = normal.PerpendicularVectorAligned();
                Vector3D y = normal.Cross(x);
                Rotation = new Quaternion(new Matrix3x3(x, y, normal).Transpose());
                _BoundingBox = null;
            }
        }
        private double _Height;
        /// <summary>
        /// height
        /// </summary>
        public double Height
        {
            get { return _Height; }
            set { _Height = value; _BoundingBox = null; }
        }

        /// <summary>
        /// Ratio between the height and the max radius of the elliptic surface
        /// </summary>
        private const double HeightToRadiusRatio = 0.5;

        /// <summary>
        /// default constructor
        /// </summary>
        public CmEllipticCap()
        { }
        /// <summary>
        /// return a deep copy of this EllipticCap
        /// </summary>
        /// <param name="src">the source (this) elliptic surface</param>
        public CmEllipticCap(CmEllipticCap src) : base(src)
        {
            _PlaneWBasis = new CmPlaneWBasis(src._PlaneWBasis);
            _Height = src.Height;
        }
        ///<summary>
        ///constructor for a semi-ellipse given planeWBasis and two radii (startRad and endRad)
        /// NOTE: height from plane is half of larger radii (endRad)
        ///</summary>
        public CmEllipticCap(CmPlaneWBasis planeWBasis, double startRad, double endRad)
        {
            // Unlike the property setter, Set stores planeWBasis without copying it.
            Set(planeWBasis, startRad, endRad);
        }
        ///<summary>
        ///Gives values to the data members and sets up the coordinate frame from the plane
        ///</summary>
        private void Set(CmPlaneWBasis planeWBasis, double startRad, double endRad)
        {
            _PlaneWBasis = planeWBasis;
            SetRadiusRange(startRad, endRad);
            SetAngleRange(0, 2.0 * Math.PI);
            //convert rad ratio to elliptic arc height distance
            _Height = HeightToRadiusRatio * endRad;

            Origin = _PlaneWBasis.PlaneOrigin;
            Vector3D normal = _PlaneWBasis.Normal;
            Vector3D x = normal.PerpendicularVectorAligned();
            Vector3D y = normal.Cross(x);
            // The frame is built from the plane normal as z. The transpose of the matrix with x,
            // y, normal as rows is what the Quaternion constructor receives.
            Rotation = new Quaternion(new Matrix3x3(x, y, normal).Transpose());
        }


        /// <summary>
        /// Moves the stored plane with the cap and scales the height with the radii.
        /// </summary>
        public override void TransformBy(CmTransform transform)
        {
            base.TransformBy(transform);
            _PlaneWBasis = _PlaneWBasis.TransformedBy(transform);
            _Height *= transform.Scale;
        }

        ///<summary>
        /// Returns the signed distance between the cap and the point rPoint.
        ///</summary>
        public override bool GetSignedDistanceToSurface(ref Point3D rPoint, out double rDistance, double distSqrCutoff)
        {
            // This starting value is replaced on every path below, because each branch assigns
            // rDistance.
            rDistance = (distSqrCutoff > 1.0 ? distSqrCutoff : 1.0);

            double bulbDiameter = _EndRadius / 0.60961179405;
            double bulbRadius = _EndRadius * 0.5 * 0.60961179405;

            Vector3D axis = ZAxis;
            Point3D center = Origin - axis * (bulbDiameter - _EndRadius * 0.5);

            var vecfrmCenter = rPoint - center;// from center to p
            double l = vecfrmCenter.Length;
            double h = vecfrmCenter.Dot(axis);
            // This first test uses a sphere around a center placed below Origin along the axis. If
            // the point lies within that angular cone, its distance to the sphere is returned.
            // Otherwise the code falls through to the rim and torus-like tests below.
            if (h / l >= 0.853850938)
            {
                rDistance = (l - bulbDiameter);
                return true;
            }

            vecfrmCenter = rPoint - Origin;

            h = vecfrmCenter.Dot(axis);
            var vecfrmAxis = vecfrmCenter - h * axis;
            double r2 = vecfrmAxis.LengthSquared;
            // Below the base plane: inside the rim the distance is the negative height. Outside
            // the rim it is the Euclidean distance to the rim circle.
            if (h < 0.0)
            {
                if (r2 < (_EndRadius * _EndRadius))
                {
                    rDistance = h;
                }
                else
                {
                    double r = Math.Sqrt(r2) - _EndRadius;
                    rDistance = Math.Sqrt(r * r + h * h);
                }
            }
            else
            {
                // Above the plane, this uses the distance to a tube of radius bulbRadius whose
                // circle sits at radius _EndRadius - bulbRadius.
                double rc = (_EndRadius - bulbRadius);
                double r = Math.Sqrt(r2) - rc;
                rDistance = Math.Sqrt(r * r + h * h) - bulbRadius;
            }
            return true;
        }
        ///<summary>
        /// Returns the axis aligned bounding box of the cap.
        ///</summary>
        public override bool GetBoundingBox(out CmBbox3d pRBbox)
        {
            if (_BoundingBox != null)
            {
                pRBbox = new CmBbox3d(_BoundingBox);
                return true;
            }

            #region get the vertices
            Point3D pt0 = _PlaneWBasis.PlaneOrigin;
            Vector3D DirU;
            Vector3D DirV;
            Vector3D Normal = _PlaneWBasis.Normal;// aka DirW
            _PlaneWBasis.GetBasis(out DirU, out DirV);

            Point3D[] vertices = new Point3D[4];
            for (int i = 0; i < 3; i++)
            {
                // The extent of the base disc along world axis i is _EndRadius * sqrt(u_i² +
                // v_i²). The disc is then shifted by _Height along the normal to cover the top.
                double length = _EndRadius * Math.Sqrt(DirU[i] * DirU[i] + DirV[i] * DirV[i]);
                vertices[0][i] = pt0[i] - length;
                vertices[1][i] = pt0[i] + length;
            }

            Vector3D scaledNormal = _Height * Normal;

            vertices[2] = vertices[0] + scaledNormal;
            vertices[3] = vertices[1] + scaledNormal;

            #endregion

            pRBbox = new CmBbox3d(4, vertices);
            // This is cached on first use and reset when PlaneWBasis or Height is set. Changing
            // the radii afterwards leaves this box stale.
            _BoundingBox = new CmBbox3d(pRBbox);
            return true;
        }
    }
}
