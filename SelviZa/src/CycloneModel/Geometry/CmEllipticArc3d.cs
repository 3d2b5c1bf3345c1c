using System;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;
using SelviZa.CycloneModel.GeomAlgUtils;
using SelviZa.CycloneModel.GeomFacet;


namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// An elliptic arc.
    /// </summary>
    public class CmEllipticArc3d : CmCurve3d
    {
        // ********************************
        // Data members
        // ********************************

        private Point3D _Center;

        /// <summary>
        /// Defines the x, y and normal directions of the ellipse. A new Quaternion is made on copy
        /// and construction, so a caller that still holds the argument cannot change this arc's
        /// frame through it.
        /// </summary>
        private Quaternion _Rotation;

        private double _RadiusX;

        private double _RadiusY;

        /// <summary>
        /// Start and sweep are readonly and stay in the arc's own frame. TransformBy changes only
        /// the frame, so the 3D start and end points move with the frame and these angles never
        /// need updating.
        /// </summary>
        private readonly double _StartAngle;

        private readonly double _SweepAngle;

        // ********************************
        // Properties
        // ********************************

        /// <summary>
        /// Center point of the ellipse
        /// </summary>
        public Point3D Center { get { return _Center; } }

        /// <summary>
        /// The coordinate frame of the ellipse.
        /// </summary>
        public Quaternion Rotation { get { return _Rotation; } }

        /// <summary>
        /// Semi-major axis of the ellipse. This is the radius in the direction of the x-axis in the coordinate frame defined by the rotation quaternion.
        /// </summary>
        public double RadiusX { get { return _RadiusX; } }

        /// <summary>
        /// Semi-minor axis of the ellipse. This is the radius in the direction of the y-axis in the coordinate frame defined by the rotation quaternion.
        /// </summary>
        public double RadiusY { get { return _RadiusY; } }

        /// <summary>
        /// Start angle of the elliptic arc.
        /// </summary>
        public double StartAngle { get { return _StartAngle; } }

        /// <summary>
        /// Sweep angle of the elliptic arc
        /// </summary>
        public double SweepAngle { get { return _SweepAngle; } }

        /// <summary>
        /// End angle of elliptic arc
        /// </summary>
        public double EndAngle { get { return _StartAngle + _SweepAngle; } }

        /// <summary>
        /// X axis direction of the ellipse
        /// <para>NOTE: This does not indicate the major axis of the ellipse, merely the x direction of the ellipse.</para>
        /// </summary>
        public Vector3D XAxis { get { return _Rotation * Vector3D.XAxis; } }

        /// <summary>
        /// Y axis direction of the ellipse
        /// <para>NOTE: This does not indicate the minor axis of the ellipse, merely the y direction of the ellipse.</para>
        /// </summary>
        public Vector3D YAxis { get { return _Rotation * Vector3D.YAxis; } }

        /// <summary>
        /// Normal axis direction of the arc
        /// </summary>
        public Vector3D Normal { get { return _Rotation * Vector3D.ZAxis; } }

        #region Constructors

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other">The other arc to copy</param>
        public CmEllipticArc3d(CmEllipticArc3d other) : base(other)
        {
            // Center is assigned directly while the rotation is rebuilt with new Quaternion. Keep
            // that copy so the two arcs do not end up sharing one frame object.
            _Center = other._Center;
            _Rotation = new Quaternion(other._Rotation);
            _RadiusX = other._RadiusX;
            _RadiusY = other._RadiusY;
            _StartAngle = other._StartAngle;
            _SweepAngle = other._SweepAngle;
        }

        /// <summary>
        /// Constructor. Takes in a center, rotation quaternion, two radii, startAngle and sweepAngle
        /// </summary>
        /// <param name="center">the center of the elliptic arc</param>
        /// <param name="rotation">the quaternion defining the arcs coordinate frame.</param>
        /// <param name="radiusx">the semi-major axis of the arc.</param>
        /// <param name="radiusy">the semi-minor axis of the arc.</param>
        /// <param name="startAngle">the starting angle of the arc. This is relative to, and defined by, the coordinate frame, rotation, of the elliptic arc.
        /// Changing the rotation will change the start angle without changing the resultant 3 dimensional position.</param>
        /// <param name="sweep">the sweep angle of the arc. This is relative to, and defined by, the coordinate frame, rotation, of the elliptic arc.
        /// Changing the rotation will change the sweep angle without changing the resultant 3 dimensional position.</param>
        public CmEllipticArc3d(Point3D center, Quaternion rotation, double radiusx, double radiusy, double startAngle, double sweep)
        {
            _Center = center;
            _Rotation = new Quaternion(rotation);
            _RadiusX = radiusx;
            _RadiusY = radiusy;
            _StartAngle = startAngle;
            _SweepAngle = sweep;
        }

        #endregion

        #region CmCurve3d
        /// <summary>
        /// Returns true if arc is closed
        /// </summary>
        public override bool IsClosed
        {
            get
            {
                // The arc counts as closed only when the sweep is within Tolerances.Angle of +2π.
                // A sweep of -2π, or of 4π, is treated as open.
                return Math.Abs(_SweepAngle - (2d * Math.PI)) < Tolerances.Angle;
            }
        }

        /// <summary>
        /// Function for returning point on the elliptic arc at an angle defined by u.
        /// </summary>
        /// <param name="u">u is a double betwen (0.0, 1.0) inclusive. u is used to create the angle for the ellipse at the desired point.
        /// u = 0 corresponds to the start angle and u = 1 corresponds to the end angle.</param>
        /// <returns></returns>
        public override Point3D PointAt(double u)
        {
            //split in to local vars to make code readable
            var planeWBasis = new CmPlaneWBasis(_Center, _Rotation * Vector3D.ZAxis, _Rotation * Vector3D.XAxis);

            // u scales linearly over the sweep. For example, start 0 and sweep π with u = 0.5
            // gives angle π/2, which is the point Center + RadiusY * YAxis.
            double angle = _StartAngle + (u * _SweepAngle);
            var point = new Point2D(_RadiusX * Math.Cos(angle), _RadiusY * Math.Sin(angle));

            return planeWBasis.Point3d(point);
        }
        #endregion

        /// <summary>
        /// Returns the point in 3-space from an angle in the arc's coordinate frame along with a given direction
        /// </summary>
        /// <param name="param">The angle in the arc's coordinate frame where we want to evaluate a point on the arc</param>
        protected override Point3D EvalPoint(double param)
        {
            // Here param is the raw frame angle, not the 0..1 parameter used by PointAt. This is
            // the same parametric form as PointAt, but built directly from XAxis and YAxis instead
            // of through a plane.
            double cosTerm = RadiusX * Math.Cos(param);
            double sinTerm = RadiusY * Math.Sin(param);
            return Center + (cosTerm * XAxis) + (sinTerm * YAxis);
        }

        /// <summary>
        /// Returns the start point of the elliptic arc
        /// </summary>
        public override Point3D GetStartPoint()
        {
            return EvalPoint(_StartAngle);
        }

        /// <summary>
        /// Returns the end point of the elliptic arc
        /// </summary>
        public override Point3D GetEndPoint()
        {
            return EvalPoint(_StartAngle + _SweepAngle);
        }

        /// <summary>
        /// Transforms the arc by the given transform. 
        /// The arc will be translated by the transform's translation, have its rotation combined with the transforms rotation, 
        /// and scaled by the transform's scale.
        /// </summary>
        /// <param name="transform">The transform to apply.</param>
        public override void TransformBy(CmTransform transform)
        {
            // The order matters: the arc's local frame (first the rotation, then the center) is
            // composed first, and the incoming transform is applied last. This carries the center
            // and the orientation through the transform together.
            CmTransform t = transform * new CmTransform((Vector3D)_Center) * new CmTransform(_Rotation);

            //extract new center point, and rotation
            _Center = (Point3D)t.Translation;
            _Rotation = t.Rotation;

            // Only the radii take the scale. The angles stay valid because they are measured in
            // the rotated frame.
            double scale = transform.Scale;
            _RadiusX *= scale;
            _RadiusY *= scale;
            _BoundingBox = null;
        }

        /// <summary>
        /// Obtains the axis aligned bounding box of the arc. Returns false if the bounding box could not be created.
        /// </summary>
        /// <param name="pBbox">The box to return the bounding box in.</param>
        public override bool GetBoundingBox(out CmBbox3d pBbox)
        {
            // A box is cached here on the first call, and this method never clears it. Code that
            // changes the center, radii or frame, TransformBy included, must reset _BoundingBox,
            // or a stale box will be returned.
            if (_BoundingBox != null)
            {
                pBbox = new CmBbox3d(_BoundingBox);
                return true;
            }
            Vector3D axis = XAxis;
            Vector3D minor_axis = YAxis;
            Vector3D center = (Vector3D)Center;
            pBbox = new CmBbox3d();

            // Compute half-diagonal of bounding box .
            Vector3D s = new Vector3D();
            // Per axis, the full ellipse reaches ±sqrt((Rx*ax)² + (Ry*bx)²) from the center. For
            // example, Rx = 2, Ry = 1 with XAxis = (1,0,0) and YAxis = (0,1,0) gives s = (2, 1,
            // 0).
            for (int i = 0; i < 3; i++)
            {
                s[i] = Math.Sqrt(
                    (RadiusX * RadiusX * axis[i] * axis[i]) +
                    (RadiusY * RadiusY * minor_axis[i] * minor_axis[i]));
            }

            if (this.IsClosed)
            {
                pBbox.Set(new Point3D[]{ (Point3D)(center - s), (Point3D)(center + s) });
            }
            else
            {
                // Make bounding box a tight fit (only for open arcs)
                pBbox.Add(GetStartPoint());
                pBbox.Add(GetEndPoint());

                Point3D minCorner = pBbox.MinCorner;
                Point3D maxCorner = pBbox.MaxCorner;

                // These are six candidate extreme points: ±s along each world axis. An open arc
                // reaches one of these only if its angle falls inside the sweep.
                var extremes = new Vector3D[6];
                for (int i = 0; i < 3; i++)
                {
                    var v_hat = new Vector3D(0.0);
                    v_hat[i] = s[i];
                    extremes[i] = -v_hat;
                    extremes[i + 3] = v_hat;
                }

                for (int i = 0; i < 6; i++)
                {
                    // Ignore coincident center normals
                    if (extremes[i] != Vector3D.ZeroVector)
                    {
                        Vector3D v_hat = extremes[i];
                        // This maps the world direction back to the parametric angle where the
                        // ellipse is extreme along that direction.
                        double angle = Math.Atan2(RadiusY * minor_axis.Dot(v_hat),
                            RadiusX * axis.Dot(v_hat));
                        // Check if angle is in range of arc
                        if (CmGeomUtils.AngleInRange(angle, _StartAngle, _StartAngle + _SweepAngle, 100.0))
                        {


                            // The box is only ever widened here, never narrowed. It starts from
                            // the two endpoints and grows toward any extreme point that the sweep
                            // contains.
                            var p0 = (Point3D)(center + extremes[i]);
                            for (int j = 0; j < 3; j++)
                            {
                                if (v_hat[j] < 0.0)
                                {
                                    // Tighten bounding box
                                    if (p0[j] < minCorner[j]) minCorner[j] = p0[j];
                                }
                                else if (v_hat[j] > 0.0)
                                {
                                    // Tighten bounding box
                                    if (p0[j] > maxCorner[j]) maxCorner[j] = p0[j];
                                }
                            }

                        }
                    }
                }
                pBbox.Set(minCorner, maxCorner);
            }
            _BoundingBox = new CmBbox3d(pBbox);
            return true;
        }

        /// <summary>
        /// Returns the distance from a point in 3D space to the elliptic arc. 
        /// <para>A negative distance indicates the point is contained within the convex region defined by the elliptic arc's intersection with
        /// the line defined by the major axis of the arc. A positive distance indicates that the point is contained outside
        /// of the convex region defined by the elliptic arc's intersection with the line defined by the major axis of the arc.</para>
        /// </summary>
        /// <param name="rPoint">The point in 3 space to return the arc's distance from.</param>
        /// <param name="rDistance">The distance from the point to the arc. The distance determines if the point is contained within the circles convex region or not.
        /// Negative values indicate the point is contained within the convex region, positive values indicate the point is outside of the convex region.</param>
        /// <param name="distSqrCutoff">A square of the max distance we are interested in. If the point's distance is known to be greater than this then we need only return bound 
        /// that says that it's greater. This value is ignored if double.MaxValue.</param>
        public override bool GetSignedDistanceToSurface(ref Point3D rPoint, out double rDistance, double distSqrCutoff)
        {
            double radius = Math.Min(RadiusX, RadiusY);
            var vec = rPoint - Center; // Point from center to point of question

            // When the point sits exactly at the center, the result is the smaller radius, with no
            // direction or sign involved.
            if (vec.LengthSquared == 0.0)
            {
                rDistance = radius;
            }
            else
            {
                // Partial Ellipse Arc
                // 
                // For partial ellipses, we calculate the unrotated arc angle copressed in half the x axis diameter. This creates a 
                // circle that will branch to each quadrant edge at 90 degrees. (Points at 90 degree intervals are at the same distance
                // as the arc). We then test if the inverse point is within the quadrant region, if so, we have the distance. If not, 
                // we test if it is closer to one of the points at the end or the start of the ellipse arc.

                double d1 = vec.Dot(XAxis) / RadiusX;
                double d2 = vec.Dot(YAxis) / RadiusY;

                double d12 = d1 * d1 + d2 * d2;

                // d12 is zero when the point projects onto the center, that is, when it lies on
                // the normal through it. The result then combines the offset along the normal with
                // the smaller radius, as in Pythagoras.
                if (d12 == 0.0)
                {
                    rDistance = Math.Sqrt(vec.LengthSquared + (radius * radius));
                }
                else if (CmGeomUtils.AngleInRange(Math.Atan2(d2, d1), _StartAngle, _StartAngle + _SweepAngle))
                {
                    // This scales (d1, d2) back onto the ellipse at the same parametric angle. It
                    // gives the radial projection, which is not necessarily the closest point on
                    // the ellipse.
                    d12 = Math.Sqrt(d12);
                    d1 *= RadiusX / d12;
                    d2 *= RadiusY / d12;
                    var unRotatedPoint = (XAxis * d1) + (YAxis * d2);

                    // Our point to the surface is the difference between the point tested, and it's projection onto the plane.
                    double distSqr = (vec - unRotatedPoint).LengthSquared;

                    // If our inverse point is nearer than the distance cut off, we set to this distance, otherwise we can assume the nearest point
                    // is outside the distance cut-off, but the actual distance is unknown.
                    rDistance = distSqr < distSqrCutoff ? Math.Sqrt(distSqr) : Math.Sqrt(distSqrCutoff);

                }
                else
                {
                    // Outside the sweep, the nearer of the two endpoints is used as the distance.
                    var vecebdPt = rPoint - GetEndPoint();
                    var vecbgnPt = rPoint - GetStartPoint();

                    var result = Math.Min(vecebdPt.LengthSquared, vecbgnPt.LengthSquared);

                    // The nearest point is one of the arc's end points.
                    rDistance = result < distSqrCutoff ? Math.Sqrt(result) : Math.Sqrt(distSqrCutoff);

                }
            }
            return true;
        }
    }
}
