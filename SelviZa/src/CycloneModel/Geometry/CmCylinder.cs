/*
 * Models a capped circular cylinder of one radius, with the bottom circle at Origin and the top
 * Height along ZAxis. The frame comes either from two end points or from an axis vector, and
 * TransformBy scales radius and height after the base call. Per-cap radius and plane hooks let the
 * base class bound and measure both end caps. GetBoundingBox caches its box in _BoundingBox, and
 * GetSignedDistanceToSurface picks between the side wall and the nearer cap.
 */
using System;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    public class CmCylinder : CmCappableSurface
    {
        #region instance fields
        private double _Radius;
        private double _Height;
        #endregion

        #region public properties
        public double Radius
        {
            get { return _Radius; }
        }

        public double Height
        {
            get { return _Height; }
        }

        public Point3D Bottom
        {
            get { return Origin; }
        }

        public Point3D Top
        {
            get { return Origin + Height * ZAxis; }
        }
        #endregion

        #region constructors
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public CmCylinder(CmCylinder other)
          : base(other)
        {
            _Radius = other._Radius;
            _Height = other._Height;
        }

        /// <summary>
        /// Setup a cylinder from two points.
        /// </summary>
        public CmCylinder(Point3D bottom, Point3D top, double radius)
        {
            _Radius = radius;

            _Height = (top - bottom).Length;
            // Coincident end points do not throw: the height becomes 1.0E-5 and a
            // default-constructed Quaternion is used, so the axis is whatever that rotation gives.
            if (_Height == 0.0)
            {
                _Height = 1.0E-5;
                Origin = bottom;
                Rotation = new Quaternion();
                return;
            }

            // Frame: z runs from bottom to top, x is perpendicular to it, and y = z × x; the
            // transposed axis matrix becomes Rotation.
            Vector3D zAxis, xAxis, yAxis;
            zAxis = (top - bottom).UnitVector();
            xAxis = zAxis.PerpendicularVectorAligned();
            yAxis = zAxis.Cross(xAxis);

            Origin = bottom;

            Rotation = new Quaternion(new Matrix3x3(xAxis, yAxis, zAxis).Transpose());
        }

        /// <summary>
        /// Height is taken as given, one CapType serves both caps, and rAxis is normalised so only
        /// its direction matters.
        /// </summary>
        public CmCylinder(double radius, double height, Point3D rOrigin, Vector3D rAxis, CapType capFlag)
        {
            _Radius = radius;
            _Height = height;
            Cap0 = Cap1 = capFlag;

            Origin = rOrigin;

            Vector3D zAxis, xAxis, yAxis;
            zAxis = rAxis.UnitVector();
            xAxis = zAxis.PerpendicularVectorAligned();
            yAxis = zAxis.Cross(xAxis);

            Rotation = new Quaternion(new Matrix3x3(xAxis, yAxis, zAxis).Transpose());
        }
        #endregion

        #region public methods
        /// <summary>
        /// Transform the cylinder(scaling is also supported).
        /// </summary>
        public override void TransformBy(CmTransform transform)
        {
            base.TransformBy(transform);

            // Radius and height are multiplied by the transform scale after the base call; e.g.
            // scale 0.5 turns radius 4 and height 10 into 2 and 5.
            double scale = transform.Scale;
            _Height *= scale;
            _Radius *= scale;
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Both caps share the radius, so the index is not checked here; GetCapPlane is where a bad
        /// index is turned away.
        /// </summary>
        protected override double GetCapRadius(int capInd)
        {
            return Radius;
        }

        /// <summary>
        /// Cap 0 at Origin faces -ZAxis and cap 1 at the top faces +ZAxis, both outward; an index
        /// other than 0 or 1 gives false and null.
        /// </summary>
        protected override bool GetCapPlane(int capInd, out CmPlaneWBasis rPlane)
        {
            Point3D origin = Origin;
            Vector3D normal = ZAxis, basis = XAxis;

            if (capInd == 0)
                normal = -normal;
            else if (capInd == 1)
                origin += Height * normal;
            else
            {
                rPlane = null;
                return false;
            }

            rPlane = new CmPlaneWBasis();
            rPlane.Set(origin, normal);
            rPlane.SetFirstOrt(basis);

            return true;
        }

        /// <summary>
        /// Get the range box of the cylinder.
        /// </summary>
        public override bool GetRangeBox(out CmRectangularBox range)
        {
            // Oriented box centred half way up the axis: 2·Radius across both frame axes and
            // Height along ZAxis.
            Vector3D rangeDims = new Vector3D(2.0 * Radius, 2.0 * Radius, Height);
            range = new CmRectangularBox(Origin + 0.5 * Height * ZAxis, Rotation, rangeDims);
            return true;
        }

        /// <summary>
        /// Get the bounding box of the cylinder.
        /// </summary>
        public override bool GetBoundingBox(out CmBbox3d rBbox)
        {
            if (_BoundingBox != null)
            {
                rBbox = new CmBbox3d(_BoundingBox);
                return true;
            }

            Point3D or = Origin;
            Vector3D bV = XAxis, nV = YAxis, aV = ZAxis;
            Point3D[] pts = new Point3D[4];

            for (int i = 0; i < 3; i++)
            {
                // The bottom circle reaches Radius·sqrt(bV[i]² + nV[i]²) along world axis i; e.g.
                // an axis along world Z with radius 3 gives ±3 in x and y and 0 in z.
                double dist = Radius * Math.Sqrt(bV[i] * bV[i] + nV[i] * nV[i]);
                pts[0][i] = or[i] - dist;
                pts[1][i] = or[i] + dist;
            }

            Vector3D offset = Height * aV;
            // The top circle has the same radius, so its box corners are the bottom ones shifted
            // by Height along the axis.
            pts[2] = pts[0] + offset;
            pts[3] = pts[1] + offset;

            rBbox = new CmBbox3d(4, pts);
            if (GetBoundingBoxOfCaps(out CmBbox3d capsBbox))
                rBbox.Add(capsBbox);

            // The cache keeps its own copy, and later calls return copies of it.
            _BoundingBox = new CmBbox3d(rBbox);

            return true;
        }

        public override bool GetSignedDistanceToSurface(ref Point3D point, out double rDistance, double distSqrCutoff)
        {
            rDistance = distSqrCutoff > 1.0 ? distSqrCutoff : 1.0;

            Vector3D vec = point - Origin;
            double dxVal = vec.Dot(ZAxis);
            if (dxVal <= Height && dxVal >= 0) // in the zAxis range
            {
                Vector3D vecZAxis = vec - ZAxis * dxVal;

                // Outside the wall the radial gap is the distance; e.g. radius 2 and a point 5
                // from the axis give 3.
                rDistance = vecZAxis.Length - Radius;
                if (rDistance >= 0) return true;

                if (-rDistance < Math.Min(Height - dxVal, dxVal)) return true; // inside the cylinder, check the side cliff
            }

            // Cap 0 serves the lower half of the span and all points below it; cap 1 serves the
            // upper half and points above.
            int capInd = dxVal <= (Height / 2) ? 0 : 1;

            rDistance = distSqrCutoff > 1.0 ? distSqrCutoff : 1.0; // reset to max
            double distToCap;
            // rDistance was just reset to the larger of the cutoff and 1.0. A cap distance
            // replaces it only when the base helper succeeds and is smaller in magnitude;
            // otherwise the cap value is still returned, together with false.
            if (GetSignedDistanceToCap(capInd, ref point, out distToCap, distSqrCutoff) && Math.Abs(distToCap) < Math.Abs(rDistance))
            {
                rDistance = distToCap;
                return true;
            }
            else
            {
                rDistance = distToCap;
                return false;
            }
        }
        #endregion
    }
}
