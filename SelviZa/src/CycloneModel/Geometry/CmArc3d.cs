/*
 * Models a circular arc or full circle in 3D from a center, a rotation quaternion, a radius and a
 * sweep angle in radians. The arc starts at the center plus the radius along the rotated X axis
 * and turns about the rotated Z axis, which serves as the normal. Arcs are built either directly
 * or from three points. In the three-point case, ComputeCenterNormal projects the points into
 * their plane, solves for the circumcenter and measures the sweep from the first point to the
 * third. The bounding box is cached in the base class field _BoundingBox until TransformBy clears
 * it.
 */
using System;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    public class CmArc3d : CmCurve3d
    {
        private Point3D _Center;
        private Quaternion _Rotation;
        private double _Radius;
        /// <summary>
        /// Readonly, so TransformBy can rotate, move and scale the arc but never change how far it
        /// sweeps.
        /// </summary>
        private readonly double _SweepAngle;

        #region Methods & Props for GeomUtilsTest
        public Point3D Center { get { return _Center; } }
        public Quaternion Rotation { get { return _Rotation; } }
        public double Radius { get { return _Radius; } }
        public double SweepAngle { get { return _SweepAngle; } }
        /// <summary>
        /// The arc always starts at angle 0, so its end angle equals the sweep.
        /// </summary>
        public double EndAngle { get { return _SweepAngle; } }
        
        public Vector3D XAxis { get { return _Rotation * Vector3D.XAxis; } }
        public Vector3D YAxis { get { return _Rotation * Vector3D.YAxis; } }
        public Vector3D Normal { get { return _Rotation * Vector3D.ZAxis; } }
        #endregion

        #region Constructors/Destructor

        public CmArc3d(CmArc3d other)
            : base(other)
        {
            _Center = other._Center;
            _Rotation = new Quaternion(other._Rotation);
            _Radius = other._Radius;
            _SweepAngle = other._SweepAngle;
        }

        public CmArc3d(Point3D center, Quaternion rotation, double radius, double sweep)
        {
            _Center = center;
            _Rotation = new Quaternion( rotation);
            _Radius = radius;
            _SweepAngle = sweep;
        }


        /// <summary>
        /// With isCircle set, the X axis comes from normal.PerpendicularVectorAligned() instead of
        /// from p1, and the sweep is forced to 2π so that IsClosed holds.
        /// </summary>
        public CmArc3d(Point3D p1, Point3D p2, Point3D p3, bool isCircle)
        {
            Point3D center;
            Vector3D normal;
            double radius, sweep;
            ComputeCenterNormal(p1, p2, p3, out center, out normal, out radius, out sweep);
            if (isCircle)
            {
                Vector3D axis0 = normal.PerpendicularVectorAligned();
                Vector3D axis2 = normal;
                Vector3D axis1 = axis2.Cross(axis0).UnitVector();
                Matrix3x3 X = new Matrix3x3(axis0, axis1, axis2);
                Quaternion rot = new Quaternion( X.Transpose());

                _Center = center;
                _Rotation = new Quaternion( rot);
                _Radius = radius;
                _SweepAngle = 2 * Math.PI;
            }
            else
            {
                Vector3D axis0 = (p1 - center).UnitVector();
                Vector3D axis2 = normal;
                Vector3D axis1 = axis2.Cross(axis0).UnitVector();
                Matrix3x3 X = new Matrix3x3(axis0, axis1, axis2);
                Quaternion rot = new Quaternion( X.Transpose() );

                _Center = center;
                _Rotation = new Quaternion (rot);
                _Radius = radius;
                _SweepAngle = sweep;
            }
        }

        /// <summary>
        /// Builds the same arc as the isCircle=false path of the constructor above.
        /// </summary>
        public CmArc3d(Point3D p1, Point3D p2, Point3D p3)
        {
            Point3D center;
            Vector3D normal;
            double radius, sweep;
            ComputeCenterNormal(p1, p2, p3, out center, out normal, out radius, out sweep);

            Vector3D axis0 = (p1 - center).UnitVector();
            Vector3D axis2 = normal;
            Vector3D axis1 = axis2.Cross(axis0).UnitVector();
            Matrix3x3 X = new Matrix3x3(axis0, axis1, axis2);
            Quaternion rot = new Quaternion(X.Transpose());

            _Center = center;
            _Rotation = new Quaternion(rot);
            _Radius = radius;
            _SweepAngle = sweep;                    
        }
        /// <summary>
        /// Works in the plane through p1 with p1 at the 2D origin. A circle through the origin
        /// satisfies x·c = |x|²/2 for its center c, so two points give a 2x2 system solved by
        /// Cramer's rule. Example: p2=(2,0) and p3=(0,2) give b=2, c=2, d=4 and center (1,1). The
        /// radius is then |center| = √2, and the sweep is 3π/2.
        /// </summary>
        private static void ComputeCenterNormal(Point3D p1, Point3D p2, Point3D p3, out Point3D center, out Vector3D normal, out double radius, out double sweep)
        {
            normal = (p2 - p1).Cross(p3 - p2);
            // For nearly collinear input, p2 is moved by an offset scaled to 1e-4 of the summed
            // segment lengths and the normal is recomputed. The moved p2 is also the one projected
            // below.
            if (normal.LengthSquared < Tolerances.LengthSquared)
            {
                double l = (p2 - p1).Length + (p3 - p2).Length;
                p2 += new Vector3D(1.0e-4 * l);
                normal = (p2 - p1).Cross(p3 - p2);
            }
            if (normal.LengthSquared < Tolerances.LengthSquared)
                throw new ArgumentException("Exception construct arc: 3 Points are co-linear.");
            normal = normal.UnitVector();
            CmPlane plane = new CmPlane(p1, normal);
            Point2D  p2_2d = plane.Project(p2);
            Point2D  p3_2d = plane.Project(p3);

            double b = (p2_2d.X * p2_2d.X + p2_2d.Y * p2_2d.Y) / 2.0;
            double c = (p3_2d.X * p3_2d.X + p3_2d.Y * p3_2d.Y) / 2.0;
            double d = p2_2d.X * p3_2d.Y - p3_2d.X * p2_2d.Y; //CROSS OF 2 Vectors V2 = (X1,Y1), V3 = (X2,Y2)
            double x = (p3_2d.Y * b - p2_2d.Y * c) / d;
            double y = (p2_2d.X * c - p3_2d.X * b) / d;

            Point2D  center_2d = new Point2D (x, y);

            radius = ((Vector2D)center_2d).Length;                  

            // The clamp keeps rounding slightly outside [-1,1] from making Acos return NaN. The
            // dot product gives the angle between the center-to-p1 and center-to-p3 directions.
            // The cross-product sign test then replaces it with the reflex angle, as in the
            // example above, where π/2 becomes 3π/2.
            sweep = Math.Acos( Math.Max(-1.0, Math.Min(1.0, (center_2d - p3_2d).Dot((Vector2D)center_2d) / radius / radius)));
            if( center_2d.Y * p3_2d.X - center_2d.X * p3_2d.Y < 0 ) sweep = 2*Math.PI - sweep;
            
            center = plane.Point3d(center_2d);
            
        }

        #endregion Constructors/Destructor
        #region - CmCurve3d -        
        
        public override bool IsClosed
        {
            // A full circle is recognised when the sweep is within Tolerances.Angle of 2π.
            get { return Math.Abs(_SweepAngle - 2 * Math.PI) < Tolerances.Angle; }
        }

       

        /// <summary>
        /// u is a fraction of the sweep, 0 at the start and 1 at the end, unlike EvalPoint, which
        /// takes an angle. u==0 returns the start point without building a basis.
        /// </summary>
        public override Point3D PointAt(double u)
        {            
            if (u == 0)
                return _Center + _Radius * (_Rotation * Vector3D.XAxis);

            CmPlaneWBasis basis = new CmPlaneWBasis(_Center, _Rotation * Vector3D.ZAxis, _Rotation * Vector3D.XAxis);
            double angle = u * _SweepAngle;
            Point2D p = new Point2D(_Radius * Math.Cos(angle), _Radius * Math.Sin(angle));

            return basis.Point3d(p);
        }
        
        public override void TransformBy(CmTransform transform)
        {
            // Composes the given transform with the arc's own placement (translation, then
            // rotation), so the new center and rotation come from the combined transform. The
            // radius is scaled by transform.Scale, the sweep stays unchanged, and the cached box
            // is dropped because it is stale.
            CmTransform temp = transform * new CmTransform((Vector3D)_Center) * new CmTransform(_Rotation);
            _Center = (Point3D)temp.Translation;
            _Rotation = temp.Rotation;
            _Radius *= transform.Scale;
            _BoundingBox = null;
        }

        #endregion

        #region - CmDrawableObject -
        /// <summary>
        /// param is an angle in radians measured from the rotated X axis toward the rotated Y axis.
        /// </summary>
        protected override Point3D EvalPoint(double param)
        {
            double x = Radius * Math.Cos(param);
            double y = Radius * Math.Sin(param);
            return Center + x * XAxis + y * YAxis;
        }
        #endregion
        public override Point3D GetStartPoint()
        {
            return EvalPoint(0.0);
        }

        public override Point3D GetEndPoint()
        {
            return EvalPoint(_SweepAngle);
        }

        #region - CmRenderable -

        /// <summary>
        /// The result is cached after the first call. A later transform clears the cached box.
        /// </summary>
        public override bool GetBoundingBox(out CmBbox3d pBbox)
        {
            // Returns a copy of the cache, so callers cannot change the stored box.
            if (_BoundingBox != null)
            {
                pBbox = new CmBbox3d(_BoundingBox); 
                return true;
            }
            pBbox = new CmBbox3d();
            Vector3D x = XAxis;
            Vector3D y = YAxis;
            Vector3D center = (Vector3D)Center;
            Vector3D delta = new Vector3D();
            for (int i = 0; i < 3; i++)              //NO-SONAR
            {
                // The circle's half-extent along world axis i is r·sqrt(x_i²+y_i²). For example,
                // radius 2 in the XY plane gives delta (2,2,0).
                delta[i] = _Radius * System.Math.Sqrt(x[i] * x[i] + y[i] * y[i]);
            }

            if (IsClosed)   // full circle, ignore start/end angle
            {
                pBbox.Set(new Point3D[2] {(Point3D)(center - delta), (Point3D)(center + delta)});
            }
            else
            {
                // An open arc starts from its two endpoints; the box then grows to any axis
                // extreme that lies inside the sweep.
                pBbox.Add(GetStartPoint());
                pBbox.Add(GetEndPoint());

                // check for min/max values at the quadrant transition points
                Point3D min = pBbox.MinCorner;
                Point3D max = pBbox.MaxCorner;

                // Each candidate moves a single coordinate to the circle's extreme value along one
                // world axis. Its in-plane angle, Atan2 of the axis direction on the arc's axes,
                // tells whether the arc actually reaches that extreme.
                Vector3D[] tryVec = new Vector3D[6];
                for (int i = 0; i < 3; i++)         //NO-SONAR
                {
                    Vector3D v = new Vector3D(0.0);
                    v[i] = delta[i];
                    tryVec[i] = -v;
                    tryVec[i + 3] = v;
                }
            
                for (int i=0; i<6; i++)                 //NO-SONAR
                {
                    // A zero candidate means the circle has no extent along that axis, because the
                    // axis is parallel to the normal.
                    if (tryVec[i] == Vector3D.ZeroVector)
                        continue;
                    Vector3D v = tryVec[i];
                    double angle = Math.Atan2(y.Dot(v), x.Dot(v));
                    if ( CmGeomUtils.AngleInRange(angle, 0, SweepAngle, 100.0))
                    {
                        Point3D pPt = (Point3D)(center + tryVec[i]);
                        for (int j = 0; j < 3; j++)        //NO-SONAR
                        {
                            if (v[j] == 0.0) continue;
                            if (v[j] < 0.0)
                            {
                                if (pPt[j] < min[j]) min[j] = pPt[j];
                            }
                            else if (v[j] > 0.0)
                            {
                                if (pPt[j] > max[j]) max[j] = pPt[j];
                            }
                        }
                    }
                }
                pBbox.Set(min, max);
            }
            // The cache stores its own copy, so later edits to pBbox do not reach it.
            _BoundingBox = new CmBbox3d(pBbox);
            return true;
        }

        /// <summary>
        /// Returns the unsigned distance from rPoint to the arc, capped at the square root of
        /// distSqrCutoff, and always returns true. A point at the center is exactly one radius from
        /// every arc point.
        /// </summary>
        public override bool GetSignedDistanceToSurface(ref Point3D rPoint, out double rDistance, double distSqrCutoff)
        {
            Vector3D w = rPoint - Center;
            
            if (w.LengthSquared == 0.0)
            {
                rDistance = Radius;
            }
            else
            {
                double cX = XAxis.Dot(w);
                double cY = YAxis.Dot(w);

                // && binds before ||, so this branch runs when the point lies on the normal axis
                // through the center or its in-plane angle falls within the sweep.
                if (cX == 0 && cY == 0 || CmGeomUtils.AngleInRange(Math.Atan2(cY, cX), 0.0, _SweepAngle))
                {
                    Vector3D vec = XAxis * cX + YAxis * cY;
                    if (vec.LengthSquared == 0)
                    {
                        // On the normal axis every circle point is equally far away, namely
                        // sqrt(height² + r²).
                        rDistance = Math.Sqrt(w.LengthSquared + Radius * Radius);
                    }
                    else
                    {
                        // The nearest point is the rim point in the direction of the projection.
                        // For radius 2 and a local point (3,0,4), w becomes (1,0,4), giving √17
                        // when 17 is below the cutoff.
                        vec = vec.UnitVector();
                        vec = vec * Radius;
                        w -= vec;
                        double D2 = w.LengthSquared;
                        if (D2 < distSqrCutoff)
                        {
                            rDistance = Math.Sqrt(D2);
                        }
                        else
                        {
                            rDistance = Math.Sqrt(distSqrCutoff);
                        }
                    }
                }

                else
                {
                    // Outside the sweep, the nearer of the two endpoints is the closest point.
                    Vector3D vec1 = rPoint - GetEndPoint();
                    Vector3D vec2 = rPoint - GetStartPoint();
                    double D2 = Math.Min(vec1.LengthSquared, vec2.LengthSquared);
                    if (D2 < distSqrCutoff)
                    {
                        rDistance = Math.Sqrt(D2);
                    }
                    else
                    {
                        rDistance = Math.Sqrt(distSqrCutoff);
                    }
                }
            }
            return true;
        }

        #endregion
    }
}
