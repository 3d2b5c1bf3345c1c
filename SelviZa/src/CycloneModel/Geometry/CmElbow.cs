/*
 * Models a pipe elbow as a torus segment: a tube of MinorRadius swept around a circle of
 * MajorRadius centred at Origin in the frame's x–y plane. The sweep starts along XAxis at angle 0
 * and turns towards YAxis by SweepAngle. One constructor derives centre, frame and sweep from two
 * end points, a bend normal and a bend ratio. The cap planes sit at angles 0 and SweepAngle.
 * GetBoundingBox combines arc ends, end-cap circles and axis extremes reached inside the sweep,
 * then caches the box; the distance query uses the torus formula inside the sweep and the caps
 * outside it.
 */
using System;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    public class CmElbow : CmCappableSurface
    {
        #region instance fields
        double _MinorRadius;
        double _MajorRadius;
        readonly double _SweepAngle;
        readonly int _MiterCount;
        #endregion

        #region public properties
        public double MinorRadius
        {
            get { return _MinorRadius; }
        }

        public double MajorRadius
        {
            get { return _MajorRadius; }
        }

        public double SweepAngle
        {
            get { return _SweepAngle; }
        }

        public int MiterCount
        {
            get { return _MiterCount; }
        }

        /// <summary>
        /// Angle 0 of the sweep lies along this axis.
        /// </summary>
        public Vector3D RefXAxis
        {
            get { return XAxis; }
        }

        /// <summary>
        /// Positive sweep angles turn towards this axis.
        /// </summary>
        public Vector3D RefYAxis
        {
            get { return YAxis; }
        }

        /// <summary>
        /// A sweep within GeomParamTol of 2π counts as a full torus, which switches GetBoundingBox
        /// to its simpler branch.
        /// </summary>
        protected bool IsClosed
        {
            get { return (Math.Abs(_SweepAngle - 2 * Math.PI) < GeomParamTol); }
        }
        #endregion

        #region constructors
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public CmElbow(CmElbow other)
          : base(other)
        {
            _MinorRadius = other._MinorRadius;
            _MajorRadius = other._MajorRadius;
            _SweepAngle = other._SweepAngle;
            _MiterCount = other._MiterCount;
        }

        /// <summary>
        /// Origin and rotation go to the base; endAngle is stored as the sweep, measured from the
        /// frame's x axis.
        /// </summary>
        public CmElbow(Point3D origin, Quaternion rotation, double minorRadius, double majorRadius,
                    double endAngle, int miterCount)
          : base(origin, rotation)
        {
            _MinorRadius = minorRadius;
            _MajorRadius = majorRadius;
            _SweepAngle = endAngle;
            _MiterCount = miterCount;
        }

        /// <summary>
        /// This function should generate a well-defined elbow.
        /// start-end is not necessarily on the torus surface.
        /// normal is normal to the plane of bending.
        /// normal and start-end are perpendicular.
        /// to avoid ambiguity, we put the minorRadius, and bend ratio.
        /// </summary>
        public CmElbow(Point3D start, Point3D end, Vector3D normal, double minorRadius, double bendRatio)
        {
            _MinorRadius = minorRadius;
            // The major radius is the tube radius times the bend ratio; e.g. minor 2 and ratio 1.5
            // give 3.
            _MajorRadius = minorRadius * bendRatio;

            Vector3D vec = end - start;
            // offset is the distance from the chord's midpoint to the bend centre: major radius 5
            // and chord length 8 give sqrt(25 − 16) = 3. A chord longer than twice the major
            // radius makes Math.Sqrt return NaN.
            double offset = Math.Sqrt(_MajorRadius * _MajorRadius - vec.LengthSquared / 4.0);

            Vector3D nor = normal.UnitVector();

            // center of elbow
            Vector3D cVec = nor.Cross(vec);
            Vector3D cVecN = cVec.UnitVector();
            // The centre lies on the side of the chord given by normal × chord.
            Point3D cntr = (start + end) / 2.0 + offset * cVecN;

            // setup system
            vec = start - cntr;
            // Angle 0 points from the centre to start, and refY = normal × refX keeps the frame
            // right-handed with the normal as z.
            Vector3D refXaxis = vec.UnitVector();
            Vector3D refYaxis = nor.Cross(refXaxis);

            Origin = cntr;
            Rotation = new Quaternion(new Matrix3x3(refXaxis, refYaxis, nor).Transpose());

            // setup end angle
            vec = end - cntr;
            vec = vec.UnitVector();

            // The dot product is clamped to [-1, 1] so rounding cannot push Acos outside its
            // domain; the result is the unsigned angle between the two radii, from 0 to π.
            double angle = Math.Acos(Math.Max(-1.0, Math.Min(1.0, vec.Dot((start - cntr).UnitVector()))));
            vec = start - cntr;
            vec = vec.Cross(end - start);
            vec = vec.UnitVector();
            // When (start − centre) × (end − start) opposes the normal, the end lies the long way
            // round and the sweep becomes 2π minus the angle; e.g. 90° becomes 270°.
            _SweepAngle = (vec.Dot(nor) < 0.0) ? Math.PI * 2.0 - angle : angle;

            _MiterCount = 0;
        }
        #endregion

        #region public methods
        /// <summary>
        /// CmElbow transform.
        /// </summary>
        public override void TransformBy(CmTransform transform)
        {
            base.TransformBy(transform);

            // Only the radii scale; sweep angle and miter count are readonly and stay as they are.
            double scale = transform.Scale;
            _MinorRadius *= scale;
            _MajorRadius *= scale;
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Both caps are circles of the tube radius.
        /// </summary>
        protected override double GetCapRadius(int capInd)
        {
            return _MinorRadius;
        }

        protected override bool GetCapPlane(int capInd, out CmPlaneWBasis rPlane)
        {
            Vector3D xAxis = XAxis;
            Vector3D yAxis = YAxis;

            rPlane = null;

            double angle;
            switch (capInd)
            {
                case 0:
                    angle = 0.0;
                    break;
                case 1:
                    angle = _SweepAngle;
                    break;
                default:
                    return false;
            }

            // Each cap sits on the centre circle, cap 0 at angle 0 and cap 1 at the sweep angle.
            // Its normal is the circle tangent cos·y − sin·x, flipped at cap 0 so both caps face
            // away from the tube, and the radial direction is its first in-plane axis.
            double cosVal = Math.Cos(angle);
            double sinVal = Math.Sin(angle);

            Vector3D tmpDir = cosVal * xAxis + sinVal * yAxis;
            Point3D origin = Origin + tmpDir * _MajorRadius;

            Vector3D normal = cosVal * yAxis - sinVal * xAxis; // cross
            if (capInd == 0) normal = -normal;

            rPlane = new CmPlaneWBasis();
            rPlane.Set(origin, normal);
            rPlane.SetFirstOrt(tmpDir);
            return true;
        }

        public override bool GetBoundingBox(out CmBbox3d rBbox)
        {
            if (_BoundingBox != null)
            {
                rBbox = new CmBbox3d(_BoundingBox);
                return true;
            }

            Vector3D refXaxis = RefXAxis;
            Vector3D refYaxis = RefYAxis;
            Point3D origin = Origin;

            // compute the max ranges along xyz directions
            Vector3D majorRangeDir = new Vector3D();
            Vector3D wholeRangeDir = new Vector3D();

            rBbox = new CmBbox3d();

            int i;
            // Per world axis, the centre circle reaches MajorRadius·sqrt(x[i]² + y[i]²) from
            // Origin and the tube adds MinorRadius; e.g. a bend in the XY plane with radii 5 and 1
            // gives 5 and 6 in x and y, and 0 and 1 in z.
            for (i = 0; i < 3; i++)
            {
                // find the bounding box of the major arc
                majorRangeDir[i] = _MajorRadius * Math.Sqrt(refXaxis[i] * refXaxis[i] + refYaxis[i] * refYaxis[i]);
                wholeRangeDir[i] = majorRangeDir[i] + _MinorRadius;
            }

            // A full torus simply takes Origin ± the whole extent per axis.
            if (IsClosed)
            {
                // closed torus
                Point3D[] pts = new Point3D[2];
                pts[0] = origin - wholeRangeDir;
                pts[1] = origin + wholeRangeDir;
                rBbox.Set(pts);
            }
            else
            {
                Point3D[] swpPoints = new Point3D[2];
                // The open case starts from the box of the two arc end points.
                GetEndSweepPoints(ref swpPoints[0], ref swpPoints[1]);

                Vector3D[] swpNorms = new Vector3D[2];
                Vector3D[] swpRefXs = new Vector3D[2];
                Vector3D[] swpRefYs = new Vector3D[2];

                GetEndSweepNormalAndRefXs(ref swpNorms[0], ref swpNorms[1], ref swpRefXs[0], ref swpRefXs[1]);
                // Each end-cap circle lies in the plane of its radial axis and normal × radial, so
                // these pairs span the cap circles used below.
                swpRefYs[0] = swpNorms[0].Cross(swpRefXs[0]);
                swpRefYs[1] = swpNorms[1].Cross(swpRefXs[1]);

                // extreme directions
                Vector3D[] extDirs = new Vector3D[6];
                Vector3D[] extLocs = new Vector3D[6];

                // possible extreme points locations
                Vector3D tmpVec = new Vector3D(0.0);
                // extDirs holds ± world-axis directions scaled by the arc extent, and is zero for
                // an axis normal to the bend plane. extLocs holds the matching offsets of the
                // outermost tube point, with one nonzero component whose sign marks min or max.
                for (i = 0; i < 3; i++)
                {
                    Vector3D ext = new Vector3D(0.0);
                    tmpVec = new Vector3D(0.0);
                    ext[i] = majorRangeDir[i];
                    tmpVec[i] = wholeRangeDir[i];

                    extDirs[i] = -ext;
                    extDirs[i + 3] = ext;
                    extLocs[i] = -tmpVec;
                    extLocs[i + 3] = tmpVec;
                }

                // get the start, end angles
                GetSweepAngles(out double startAngle, out double endAngle);

                // compute extremes of the sweeping arc ends
                rBbox.Set(swpPoints);

                // The corners are widened locally and written back by Set once every candidate is
                // in.
                Point3D minCorner = rBbox.MinCorner;
                Point3D maxCorner = rBbox.MaxCorner;

                // compute extremes of arc at ends of sweeping arc
                for (int j = 0; j < 2; j++)
                {
                    Point3D cntr = swpPoints[j];
                    Vector3D refX = swpRefXs[j];
                    Vector3D refY = swpRefYs[j];

                    for (int k = 0; k < 3; k++)
                    {
                        // Each end-cap circle extends from its arc point by
                        // MinorRadius·sqrt(refX[k]² + refY[k]²) along world axis k.
                        double dist = _MinorRadius * Math.Sqrt((refX[k] * refX[k]) + (refY[k] * refY[k]));
                        double min = cntr[k] - dist;
                        double max = cntr[k] + dist;

                        if (min < minCorner[k])
                            minCorner[k] = min;
                        if (max > maxCorner[k])
                            maxCorner[k] = max;
                    }
                }

                // compute extreme points of major arc and update bounding box
                for (int j = 0; j < 6; j++)
                {
                    if (extDirs[j] != Vector3D.ZeroVector)
                    {
                        // project this axis if onto circle to see idf this 
                        // is an extreme (we only need to investigate the
                        // 3 possible positive directions of the axes)
                        Vector3D dir = extDirs[j];
                        // theta is the angle in the bend plane at which the centre circle goes
                        // furthest along this world direction; that extreme belongs to the elbow
                        // only when theta lies inside the sweep.
                        double theta = Math.Atan2(dir.Dot(refYaxis), dir.Dot(refXaxis));

                        if (CmGeomUtils.AngleInRange(theta, startAngle, endAngle, 100.0))
                        {
                            // correct bbox direction to be updated
                            Point3D ext = origin + extLocs[j];
                            Vector3D extLoc = extLocs[j];

                            for (int k = 0; k < 3; k++)
                            {
                                // Zero components belong to other axes and are skipped; a negative
                                // one can only lower the min corner, and a positive one can only
                                // raise the max.
                                if (extLoc[k] == 0.0)
                                    continue;

                                if (extLoc[k] < 0.0)
                                {
                                    if (ext[k] < minCorner[k])
                                        minCorner[k] = ext[k];
                                }
                                else
                                {
                                    if (ext[k] > maxCorner[k])
                                        maxCorner[k] = ext[k];
                                }
                            }
                        }
                    }
                }

                rBbox.Set(minCorner, maxCorner);
            }

            // Open and closed boxes are both cached here, and the cached box is copied on return.
            _BoundingBox = new CmBbox3d(rBbox);

            return true;
        }

        /// <summary>
        /// The point's angle in the bend plane decides between the tube and the caps.
        /// </summary>
        public override bool GetSignedDistanceToSurface(ref Point3D rPoint, out double rDistance, double distSqrCutoff)
        {
            GetSweepAngles(out double startAngle, out double endAngle);

            Vector3D vec = rPoint - Origin;

            double xVal = RefXAxis.Dot(vec);
            double yVal = RefYAxis.Dot(vec);

            // Atan2 gives theta in −π..π, which CmGeomUtils.AngleInRange checks against
            // 0..SweepAngle.
            double theta = Math.Atan2(yVal, xVal);
            rDistance = distSqrCutoff > 1.0 ? distSqrCutoff : 1.0; // reset to max

            if (CmGeomUtils.AngleInRange(theta, startAngle, endAngle) == true)
            {
                return GetSignedDistanceToSurface_Torus(ref rPoint, out rDistance, distSqrCutoff);
            }
            else
            {
                bool inside = false;
                // Outside the sweep both caps are tried. Each one replaces rDistance only when the
                // base helper succeeds and it is smaller in magnitude than the current value, and
                // the result reports whether any cap did.
                for (int i = 0; i < 2; i++)
                {
                    double capDist;
                    if (GetSignedDistanceToCap(i, ref rPoint, out capDist, distSqrCutoff) && Math.Abs(capDist) < Math.Abs(rDistance))
                    {
                        rDistance = capDist;
                        inside = true;
                    }
                }

                return inside;
            }
        }
        #endregion

        #region protected helpers
        /// <summary>
        /// Get the end sweep points.
        /// </summary>
        protected void GetEndSweepPoints(ref Point3D stPnt, ref Point3D enPnt)
        {
            GetSweepAngles(out double startAngle, out double endAngle);

            double cosVal = Math.Cos(startAngle);
            double sinVal = Math.Sin(startAngle);
            Vector3D refXAxis = XAxis;
            Vector3D refYAxis = YAxis;
            Point3D origin = Origin;

            int i;
            for (i = 0; i < 3; i++)
            {
                // A point at angle a on the centre circle is Origin + MajorRadius·(cos a·x + sin
                // a·y); with start angle 0 the start point is Origin + MajorRadius·x.
                stPnt[i] = origin[i] + _MajorRadius * (refXAxis[i] * cosVal + refYAxis[i] * sinVal);
            }

            cosVal = Math.Cos(endAngle);
            sinVal = Math.Sin(endAngle);
            for (i = 0; i < 3; i++)
            {
                enPnt[i] = origin[i] + _MajorRadius * (refXAxis[i] * cosVal + refYAxis[i] * sinVal);
            }
        }

        /// <summary>
        /// Get the sweep local cs, normal and xrefaxis.
        /// </summary>
        protected void GetEndSweepNormalAndRefXs(ref Vector3D stNor, ref Vector3D enNor, ref Vector3D stX, ref Vector3D enX)
        {
            GetSweepAngles(out double startAngle, out double endAngle);

            Vector3D refXAxis = XAxis;
            Vector3D refYAxis = YAxis;

            double cosVal = Math.Cos(startAngle);
            double sinVal = Math.Sin(startAngle);
            // Tangent and radial directions at each end; the start pair is negated so the start
            // frame faces back out of the tube, matching cap 0's flipped normal.
            stNor = cosVal * refYAxis - sinVal * refXAxis;
            stNor = -stNor;
            stX = cosVal * refXAxis + sinVal * refYAxis;
            stX = -stX;

            cosVal = Math.Cos(endAngle);
            sinVal = Math.Sin(endAngle);
            enNor = cosVal * refYAxis - sinVal * refXAxis;
            enX = cosVal * refXAxis + sinVal * refYAxis;
        }

        /// <summary>
        /// Call the elbow as torus.
        /// </summary>
        protected bool GetSignedDistanceToSurface_Torus(ref Point3D rPoint, out double rDistance, double distSqrCutoff)
        {
            Vector3D vec = rPoint - Origin;
            double distSqr = vec.LengthSquared;

            rDistance = (distSqrCutoff > 1.0) ? distSqrCutoff : 1.0; // reset to max

            // A point further from Origin than the far value plus both radii is reported with that
            // far value instead of a computed distance.
            double maxAllowed = rDistance + _MajorRadius + _MinorRadius;
            if (distSqr > maxAllowed * maxAllowed)
            {
                return true;
            }

            Vector3D normal = ZAxis;
            double temp = vec.Dot(normal);

            // temp is the height above the bend plane and ax the in-plane offset. The distance to
            // the centre circle is sqrt((|ax| − R)² + h²), and subtracting the tube radius makes
            // it signed, negative inside the tube. E.g. R 5, r 1, point in plane at radial 7: 2 −
            // 1 = 1.
            Vector3D ax = vec - temp * normal;
            double temp2 = ax.Length - _MajorRadius;

            rDistance = Math.Sqrt(temp2 * temp2 + temp * temp) - _MinorRadius;

            return true;
        }

        /// <summary>
        /// The sweep always starts at 0 here and ends at SweepAngle; the end points, end frames,
        /// bounding box and distance query all read the pair from this method.
        /// </summary>
        protected void GetSweepAngles(out double startAngle, out double endAngle)
        {
            startAngle = 0.0;
            endAngle = _SweepAngle;
        }
        #endregion
    }
}
