#pragma warning disable 1591

using System;
using System.Collections.Generic;

using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.Geometry
{
    // class to store small methods to avoid static methods in a small file.
    internal class CmGeomUtils
    {
        #region constants
        public const double DblEpsilon = 2.220446049250313E-16;
        public const double TwoPi = 2.0 * Math.PI;
        public const double PI_OVER_2 = Math.PI / 2;
        public const double PI_OVER_4 = Math.PI / 4;

        public const double RADS_PER_DEGREE = Math.PI / 180;
        public const double DEGREES_PER_RAD = 180 / Math.PI;
        public const double GONS_PER_RAD = 200 / Math.PI;

        public const double FORTY_DEGREES = 0.69813170079773178;
        #endregion

        /// <summary>
        /// Determine whether the input angle is within the specified angular range
        /// </summary>
        /// <param name="angle">the input angle</param>
        /// <param name="startAngle">the start of the angular range</param>
        /// <param name="endAngle">the end of the angular range</param>
        /// <returns></returns>
        public static bool AngleInRange(double angle, double startAngle, double endAngle)
        {
            // Uses ten machine epsilons of slack so an angle sitting exactly on a range boundary
            // still counts as inside despite round-off.
            return AngleInRange(angle, startAngle, endAngle, 10);
        }

        public static bool AngleInRange(double angle, double startAngle, double endAngle, double epsMultiplier)
        {
            // The range is widened on both ends by eps before the test, so the boundaries
            // themselves are inclusive.
            double eps = epsMultiplier * DblEpsilon;
            startAngle -= eps;
            endAngle += eps;

            // Shifts the start down by whole turns until start <= end, so a range that crosses the
            // 0/2π seam is still handled. For example, start 5.5 and end 0.5 becomes start about
            // -0.78 and end 0.5.
            while (startAngle > endAngle)
                startAngle -= TwoPi;

            // Steps the angle down by 2π while it is still at or above the start, checking each
            // copy against the end. This catches angles that are too large by whole turns.
            while (angle >= startAngle)
            {
                if (angle <= endAngle)
                    return true;
                angle -= TwoPi;
            }

            // Steps the angle up by 2π while it is still at or below the end, for angles that are
            // too small by whole turns. If neither loop finds a match, no copy of the angle lies
            // in the range.
            while (angle <= endAngle)
            {
                if (angle >= startAngle)
                    return true;
                angle += TwoPi;
            }
            return false;
        }

        /// <summary>
        /// vec, e0 and e1 are supposed to be unit vectors of view path.
        /// e0 is supposed to be the viewnormal, while e1 is supposed to be
        /// the forward direction.
        /// </summary>
        public static double GetAngle(ref Vector3D vec, ref Vector3D e0, ref Vector3D e1)
        {
            double cosTheta = vec.Dot(e0);
            double cosTheta2 = vec.Dot(e1);

            // if angle = 0 or 180, cancel out round off error
            double theta;
            // Within 1e-5 of ±1 the result snaps to 0 or π, because AngleWith is imprecise near
            // parallel vectors.
            if (Math.Abs(Math.Abs(cosTheta) - 1.0) < 0.00001)
            {
                theta = cosTheta < 0.0 ? Math.PI : 0.0;
            }
            else
            {
                theta = vec.AngleWith(e0);
            }

            // The sign comes from the side of e1 that vec lies on, so the result covers (-π, π]
            // instead of only [0, π].
            if (cosTheta2 < 0.0)
            {
                theta = -theta;
            }

            return theta;
        }

        /// <summary>
        /// Computes the value of the angle (in radians) between two 2D Vectors.
        /// </summary>
        /// <returns>
        /// The angle, in radians, between the two vectors v1 and v2. It will always be >= 0
        /// and <= Math.PI.
        /// </returns>
        public static double GetAngleWith(Vector2D v1, Vector2D v2)
        {
            // If v1 or v2 is a zero vector, then there is no angle between them,
            // so we return 0 degrees as expected.
            // We expect division by zero lengths to cause Math.Acos to return NaN,
            // so we handle that special case by returning 0 (rather than will return
            // NaN or throw an exception).
            double l1 = v1.Length;
            if (l1 == 0)
                return 0;

            double l2 = v2.Length;
            if (l2 == 0)
                return 0;

            // Two divisions are used rather than dividing by l1*l2. Round-off can still push the
            // argument slightly past ±1, so it is clamped before Math.Acos.
            double arg = (v1.Dot(v2) / l1) / l2;
            arg = Math.Max(-1.0, Math.Min(1.0, arg));
            return Math.Acos(arg);
        }

        /// <summary>
        /// Compute the distance from a point to a line segment.
        /// </summary>
        /// <param name="rPoint">point input</param>
        /// <param name="rStartPoint">start of line segment</param>
        /// <param name="rEndPoint">end of line segment</param>
        /// <returns>distance between StartPoint and Line segment</returns>
        public static double GetDistFromPointToLineSegment(
            ref Point3D rPoint,
            ref Point3D rStartPoint,
            ref Point3D rEndPoint)
        {
            Vector3D rvecLine = rEndPoint - rStartPoint;
            double length = rvecLine.Length;
            // A zero-length segment reduces to the distance from the point to the single start
            // point.
            if (length == 0)
                return (rPoint - rStartPoint).Length;

            rvecLine /= length;
            double dist = rvecLine.Dot(rPoint - rStartPoint);

            // Clamping the projection to [0, length] makes the nearest point an endpoint whenever
            // the projection falls outside the segment.
            if (dist < 0)
                dist = 0;
            else if (dist > length)
                dist = length;

            Point3D rOnLinePoint = rStartPoint + (rvecLine * dist);

            return (rPoint - rOnLinePoint).Length;
        }

        /// <summary>
        /// Compute the distance from a point to a line segment.
        /// </summary>
        /// <param name="rPoint">point input</param>
        /// <param name="rStartPoint">start of line segment</param>
        /// <param name="rDirection">line direction.  Caller must ensure this be unit vector</param>
        /// <param name="length">legnth of the line segment</param>
        /// <returns>distance between StartPoint and Line segment</returns>
        public static double GetDistFromPointToLineSegment(
            ref Point3D rPoint,
            ref Point3D rStartPoint,
            ref Vector3D rDirection,
            double length)
        {
            // This is only correct if rDirection is a unit vector, because the projection is
            // compared against length directly.
            double dist = rDirection.Dot(rPoint - rStartPoint);

            if (dist < 0)
                dist = 0;
            else if (dist > length)
                dist = length;

            Point3D rOnLinePoint = rStartPoint + (rDirection * dist);

            return (rPoint - rOnLinePoint).Length;
        }

        /// <summary>
        /// Compute winding number
        /// </summary>
        /// <param name="refPnt">the inquiry point</param>
        /// <param name="vertices"></param>
        /// <param name="windingNumber">return the result</param>
        /// <returns>succeed or not</returns>
        public static bool WindingNumber(ref Point2D refPnt, List<Point2D> vertices,
            out double windingNumber)
        {
            // Copies the list into an array on every call.
            return WindingNumber(ref refPnt, vertices.ToArray(), out windingNumber);
        }

        /// <summary>
        /// Compute winding number
        /// </summary>
        /// <param name="refPnt">the inquiry point</param>
        /// <param name="vertices"></param>
        /// <param name="windingNumber">return the result</param>
        /// <returns>succeed or not</returns>
        public static bool WindingNumber(ref Point2D refPnt, Point2D[] vertices,
            out double windingNumber)
        {
            // If the vertices are not closed, we return -1 to indicate that
            // the windingNumber will not be valid.
            if (!IsClosed(vertices))
            {
                // An open polygon sets the result to -1 and returns false.
                windingNumber = -1;
                return false;
            }

            Vector2D[] toAxises = new Vector2D[2];
            double[] toAxisLengths = new double[2];
            toAxises[0] = vertices[0] - refPnt;
            toAxisLengths[0] = toAxises[0].Length;
            // Tolerances.LengthSquared holds a squared length, so its root is the minimum distance
            // from the query point to any vertex.
            double effectiveLength = Math.Sqrt(Tolerances.LengthSquared);
            // A query point on top of a vertex has no defined angle, so the call fails here with
            // the result set to -1.
            if (toAxisLengths[0] < effectiveLength)
            {
                windingNumber = -1;
                return false;
            }

            int length = vertices.Length;
            windingNumber = 0;
            for (int i = 1; i < length; i++)
            {
                toAxises[1] = vertices[i] - refPnt;
                toAxisLengths[1] = toAxises[1].Length;
                if (toAxisLengths[1] < effectiveLength)
                {
                    // On this path windingNumber keeps its partial sum and is not set to -1.
                    // Callers must rely only on the returned false.
                    return false;
                }

                // The sign of the 2D cross product gives the turn direction. A cross product of
                // exactly 0 counts as counter-clockwise.
                double direction = toAxises[0].X * toAxises[1].Y - toAxises[0].Y * toAxises[1].X >= 0.0 ? 1 : -1;
                // The signed angle between consecutive vertex vectors is summed around the loop. A
                // full counter-clockwise loop around the point adds up to 2π.
                double angle = direction * GetAngleWith(toAxises[0], toAxises[1]);

                windingNumber += angle;

                // After this swap only toAxises[0] carries over to the next step, because
                // toAxises[1] is reassigned at the top of the loop.
                toAxises[0] = toAxises[1];
                toAxises[1] = toAxises[0];
                double temp = toAxisLengths[0];
                toAxisLengths[0] = toAxisLengths[1];
                toAxisLengths[1] = temp;
            }
            // Dividing by 2π turns the summed angle into a count of turns. Expect about ±1 for a
            // point inside a simple polygon and about 0 for a point outside.
            windingNumber /= CmGeomUtils.TwoPi;

            return true;
        }

        public static bool IsClosed(List<Point2D> vertices)
        {
            // Uses exact equality between the first and last points. Throws if the list is empty.
            return vertices[0] == vertices[vertices.Count - 1];
        }

        public static bool IsClosed(Point2D[] vertices)
        {
            return vertices[0] == vertices[vertices.Length - 1];
        }

        /// <summary>
        /// Computes the fully-transformed coordinate axes which result from
        /// the application of the 3 angle arguments in order.
        /// </summary>
        public static void GetAxis(
            double[] angles,
            out Vector3D rXAx,
            out Vector3D rYAx,
            out Vector3D rZAx)
        {
            // Exactly three angles are required, and they are applied in order.
            if (angles == null || angles.Length != 3)
                throw new ArgumentException();

            // The first angle rotates the X axis about the world Y axis.
            Quaternion q = new Quaternion(new Vector3D(0, 1, 0), angles[ 0 ]);
            Vector3D irotv2 = q * new Vector3D(1, 0, 0);
            irotv2 = irotv2.UnitVector();
            // The second angle tilts about the axis perpendicular to the rotated X and world Y.
            Vector3D kv = irotv2.Cross(new Vector3D(0.0, 1.0, 0.0));
            Quaternion q2 = new Quaternion(kv, angles[ 1 ]);
            rYAx = q2 * new Vector3D(0, 1, 0);
            rYAx = rYAx.UnitVector();
            rXAx = q2 * irotv2;
            rXAx = rXAx.UnitVector();
            rZAx = rXAx.Cross(rYAx);
            rZAx = rZAx.UnitVector();

            // The third angle spins X and Z about the new Y axis. Y itself is unchanged by this
            // last step.
            q = new Quaternion(rYAx, angles[ 2 ]);
            rXAx = q * rXAx;
            rXAx = rXAx.UnitVector();
            rZAx = q * rZAx;
            rZAx = rZAx.UnitVector();
        }
    }
}
