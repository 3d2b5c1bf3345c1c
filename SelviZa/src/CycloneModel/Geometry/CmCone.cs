/*
 * Models a cone whose two end circles may differ in size. The bottom circle of Radius1 sits at
 * Origin, and the top circle of Radius2 lies Height along ZAxis. The constructors set Height and
 * the frame either from two end points or from an axis vector, and TransformBy scales the stored
 * sizes after the base call. Per-cap radius and plane hooks (index 0 bottom, 1 top) feed the base
 * class's cap helpers, which the bounding box and distance queries use. GetBoundingBox keeps its
 * result in _BoundingBox and hands out copies.
 */
using System;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    public class CmCone : CmCappableSurface
    {
        #region instance fields
        /// <summary>
        /// Radius of the bottom circle at Origin; cap 0 uses it.
        /// </summary>
        private double _Radius1;
        /// <summary>
        /// Radius of the top circle, Height along ZAxis; cap 1 uses it.
        /// </summary>
        private double _Radius2;
        private double _Height;
        #endregion

        #region public properties
        public double Radius1
        {
            get { return _Radius1; }
        }

        public double Radius2
        {
            get { return _Radius2; }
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

        public double MinRadius
        {
            get { return (Radius1 <= Radius2) ? Radius1 : Radius2; }
        }

        public double MaxRadius
        {
            get { return (Radius1 >= Radius2) ? Radius1 : Radius2; }
        }
        #endregion

        #region constructors
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public CmCone(CmCone other)
          : base(other)
        {
            _Radius1 = other._Radius1;
            _Radius2 = other._Radius2;
            _Height = other._Height;
        }

        /// <summary>
        /// Setup a cone from two points.
        /// </summary>
        public CmCone(Point3D p1, Point3D p2, double radius1, double radius2)
        {
            _Radius1 = radius1;
            _Radius2 = radius2;

            // Height is the distance between the end points; only exactly coincident points are
            // rejected, so any tiny nonzero gap passes.
            _Height = (p2 - p1).Length;
            if (_Height == 0) throw new ArgumentException("Cannot create cone of zero height.");

            Vector3D zAxis, xAxis, yAxis;
            // Builds a right-handed frame: z runs from p1 to p2, x is a vector perpendicular to
            // it, and y = z × x completes it; the transposed matrix of the three axes becomes
            // Rotation.
            zAxis = (p2 - p1).UnitVector();
            xAxis = zAxis.PerpendicularVectorAligned();
            yAxis = zAxis.Cross(xAxis);

            Origin = p1;

            Rotation = new Quaternion(new Matrix3x3(xAxis, yAxis, zAxis).Transpose());
        }

        public CmCone(double radius1, double radius2, double height,
                   Point3D rOrigin, Vector3D rAxis, CapType capFlag)
        {
            // Here the height comes in directly, both caps share one CapType, and rAxis is
            // normalised below so only its direction matters.
            if (height == 0) throw new ArgumentException("Cannot create cone of zero height.");
            _Radius1 = radius1;
            _Radius2 = radius2;
            _Height = height;
            Cap0 = Cap1 = capFlag;

            Vector3D zAxis, xAxis, yAxis;
            zAxis = rAxis.UnitVector();
            xAxis = zAxis.PerpendicularVectorAligned();
            yAxis = zAxis.Cross(xAxis);

            Origin = rOrigin;

            Rotation = new Quaternion(new Matrix3x3(xAxis, yAxis, zAxis).Transpose());
        }
        #endregion

        #region public methods
        /// <summary>
        /// Transform the cone(scaling is also supported).
        /// </summary>
        public override void TransformBy(CmTransform transform)
        {
            base.TransformBy(transform);

            // The sizes are multiplied by the transform's scale after the base call; e.g. scale 2
            // turns radii 1 and 3 with height 5 into 2, 6 and 10.
            double scale = transform.Scale;
            _Height *= scale;
            _Radius1 *= scale;
            _Radius2 *= scale;
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Index 0 is the bottom cap and 1 the top; -1.0 marks any other index.
        /// </summary>
        protected override double GetCapRadius(int capInd)
        {
            if (capInd == 0)
                return Radius1;
            else if (capInd == 1)
                return Radius2;
            else
                return -1.0;
        }

        /// <summary>
        /// Cap 0 lies at Origin facing -ZAxis and cap 1 lies Height further on facing +ZAxis, so
        /// both normals point away from the body. XAxis is the first in-plane axis, and an unknown
        /// index yields false with a null plane.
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
        /// The range box is the oriented box around the cone: centred half way up the axis, turned
        /// by Rotation, Height long and as wide as the larger end circle. E.g. radii 2 and 1 with
        /// height 4 give a 4 × 4 × 4 box centred 2 along ZAxis.
        /// </summary>
        public override bool GetRangeBox(out CmRectangularBox range)
        {
            double maxRad = Math.Max(Radius1, Radius2);
            Vector3D rangeDims = new Vector3D(2.0 * maxRad, 2.0 * maxRad, Height);
            range = new CmRectangularBox(Origin + 0.5 * Height * ZAxis, Rotation, rangeDims);
            return true;
        }

        /// <summary>
        /// Get the bounding box of the cone.
        /// </summary>
        public override bool GetBoundingBox(out CmBbox3d pBbox)
        {
            // A cached box is returned as a copy, so callers cannot change the cache.
            if (_BoundingBox != null)
            {
                pBbox = new CmBbox3d(_BoundingBox);
                return true;
            }

            Point3D or = Origin;
            Vector3D bV = XAxis, nV = YAxis, aV = ZAxis;
            Point3D[] pts = new Point3D[4];

            double maxRad = Radius1;
            for (int i = 0; i < 3; i++)
            {
                // A circle of radius r spanned by unit axes bV and nV reaches r·sqrt(bV[i]² +
                // nV[i]²) from its centre along world axis i; e.g. radius 2 lying in the world XY
                // plane gives 2, 2 and 0.
                double dist = maxRad * Math.Sqrt(bV[i] * bV[i] + nV[i] * nV[i]);
                pts[0][i] = or[i] - dist;
                pts[1][i] = or[i] + dist;
            }

            Vector3D offset = Height * aV;
            or = or + offset;
            // The top circle's extent is computed from Radius2, and the bottom one's above from
            // Radius1.
            maxRad = Radius2;
            for (int i = 0; i < 3; i++)
            {
                double dist = maxRad * Math.Sqrt(bV[i] * bV[i] + nV[i] * nV[i]);
                pts[2][i] = or[i] - dist;
                pts[3][i] = or[i] + dist;
            }

            // The box spans the corner points of both end circles, then grows to include the caps
            // whenever the base helper reports a cap box.
            pBbox = new CmBbox3d(4, pts);
            if (GetBoundingBoxOfCaps(out CmBbox3d capsBbox))
                pBbox.Add(capsBbox);

            _BoundingBox = new CmBbox3d(pBbox);

            return true;
        }

        /// <summary>
        /// The point is projected onto the axis. Within the axial span the side distance is used;
        /// otherwise, or when an inside point is nearer an end plane than the side, the nearer cap
        /// decides.
        /// </summary>
        public override bool GetSignedDistanceToSurface(ref Point3D rPoint, out double rDistance, double distSqrCutoff)
        {
            // rDistance starts at the larger of distSqrCutoff and 1.0, which serves as the far
            // value in the comparisons below.
            rDistance = distSqrCutoff > 1.0 ? distSqrCutoff : 1.0;

            Vector3D vec = rPoint - Origin;
            double dxVal = vec.Dot(ZAxis);

            if (dxVal <= Height && dxVal >= 0)
            {
                Vector3D perp = vec - ZAxis * dxVal;
                double dR = Radius1 - Radius2;

                double currRad = perp.Length - RadiusAt(dxVal / Height);
                // The radial gap is scaled by Height / sqrt(Height² + dR²), which gives the
                // perpendicular distance to the slanted side. E.g. height 4, radii 3 and 0, point
                // 2 up at radial 3: RadiusAt(0.5) = 1.5, gap 1.5, factor 0.8, distance 1.2.
                rDistance = (Height / Math.Sqrt(Height * Height + dR * dR)) * currRad;
                if (rDistance >= 0) return true;

                // An inside point stays on the side only while its depth is below the distance to
                // the nearer end plane; deeper points fall through to a cap.
                if (-rDistance < Math.Min(Height - dxVal, dxVal)) return true;
            }

            rDistance = distSqrCutoff > 1.0 ? distSqrCutoff : 1.0; // reset to max
            // Points in the lower half of the span, and all points below it, go to cap 0; the
            // others go to cap 1.
            int capInd = dxVal <= (Height / 2) ? 0 : 1;
            double distToCap;
            // The cap wins only if the base helper succeeds and its absolute distance beats the
            // reset value. Either way rDistance ends as the cap distance, and false reports that
            // no cap qualified.
            if (GetSignedDistanceToCap(capInd, ref rPoint, out distToCap, distSqrCutoff) && Math.Abs(distToCap) < Math.Abs(rDistance))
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

        #region private methods
        /// <summary>
        /// Linear interpolation along the axis: ratio 0 gives Radius1, 1 gives Radius2, and 0.5
        /// their mean.
        /// </summary>
        private double RadiusAt(double ratio)
        {
            return (1.0 - ratio) * Radius1 + ratio * Radius2;
        }
        #endregion
    }
}
