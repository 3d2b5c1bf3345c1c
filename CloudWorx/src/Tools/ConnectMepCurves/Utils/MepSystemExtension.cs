/*
 * Extension helpers for Revit MEP curves. They set size parameters, each inside its own
 * transaction, and read the location curve or line. They also test endpoint matches,
 * perpendicularity, parallelism and horizontality, sharing one 1e-7 tolerance. The angle tests
 * compare the sine of the angle between the two line directions, so they cannot tell a direction
 * from its opposite.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using SelviZa.LinearAlgebra;
using System;

namespace CloudWorx.Tools.ConnectMepCurves.Utils
{
    internal static class MepSystemExtension
    {
        /// <summary>
        /// The tolerance shared by the endpoint, perpendicular, exact-parallel and horizontal
        /// checks.
        /// </summary>
        private const double _epsilon = 1e-7;

        /// <summary>
        /// Writes the height parameter inside a transaction run by Util.DoTransaction;
        /// Parameter.Set takes the value in Revit internal units.
        /// </summary>
        public static void SetDuctHeight(this MEPCurve curve, Document document, double height)
        {
            Util.DoTransaction(document, "Change height", () =>
            {
                curve.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM).Set(height);
            });
        }

        public static void SetDuctWidth(this MEPCurve curve, Document document, double width)
        {
            Util.DoTransaction(document, "Change width", () =>
            {
                curve.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM).Set(width);
            });
        }

        public static void SetDuctDiameter(this MEPCurve curve, Document document, double diameter)
        {
            Util.DoTransaction(document, "Change diameter", () =>
            {
                curve.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).Set(diameter);
            });
        }

        public static void SetPipeDiameter(this MEPCurve curve, Document document, double diameter)
        {
            Util.DoTransaction(document, "Change diameter", () =>
            {
                curve.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(diameter);
            });
        }

        public static void SetConduitDiameter(this MEPCurve curve, Document document, double diameter)
        {
            Util.DoTransaction(document, "Change diameter", () =>
            {
                curve.get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM).Set(diameter);
            });
        }

        /// <summary>
        /// True when the point matches either endpoint within the 1e-7 tolerance.
        /// </summary>
        public static bool IsEndPoint(this Curve curve, XYZ pointToAnalyze)
        {
            return curve.GetEndPoint(0).IsAlmostEqualTo(pointToAnalyze, _epsilon) || curve.GetEndPoint(1).IsAlmostEqualTo(pointToAnalyze, _epsilon);
        }

        /// <summary>
        /// Casts the location to LocationCurve and its curve to Line, so an arc or a point-located
        /// element throws InvalidCastException.
        /// </summary>
        public static Line GetLine(this MEPCurve mepCurve)
        {
            return (Line)((LocationCurve)mepCurve.Location).Curve;
        }

        public static Line GetLine(this Curve Curve)
        {
            return (Line)Curve;
        }

        public static Curve GetCurve(this Element element)
        {
            return ((LocationCurve)element.Location).Curve;
        }

        public static bool IsMepCurvePerpendicular(this Curve firstCurve, Curve secondCurve)
        {
            return IsMepCurvePerpendicular(firstCurve.GetLine(), secondCurve.GetLine());
        }

        /// <summary>
        /// The sine reaches 1 only at 90 degrees, so the band 1±1e-7 is very tight. Example: at
        /// 89.9 degrees the sine is about 0.9999985, which falls outside the band, so the lines are
        /// not perpendicular.
        /// </summary>
        public static bool IsMepCurvePerpendicular(this Line firstLine, Line secondLine)
        {
            var rotationAngle = Math.Sin(firstLine.Direction.AngleTo(secondLine.Direction));
            return rotationAngle > (1 - _epsilon) && rotationAngle < (1 + _epsilon);
        }

        /// <summary>
        /// The degree value is converted to radians and used directly as a limit on the sine.
        /// Example: the default 10 degrees becomes about 0.1745, and sin stays below that up to
        /// roughly 10.05 degrees.
        /// </summary>
        public static bool ArePipeParallelWithTolerance(this MEPCurve firstCurve, MEPCurve secondCurve, double degrees = 10)
        {
            return firstCurve.GetLine().ArePipeParallel(secondCurve.GetLine(), MathUtilities.DegreesToRadians(degrees));
        }

        public static bool ArePipeParallel(this Curve firstCurve, Curve secondCurve)
        {
            return firstCurve.GetLine().ArePipeParallel(secondCurve.GetLine(), _epsilon);
        }

        public static bool ArePipeParallel(this MEPCurve firstCurve, MEPCurve secondCurve)
        {
            return firstCurve.GetLine().ArePipeParallel(secondCurve.GetLine(), _epsilon);
        }

        /// <summary>
        /// Opposite directions have a sine of zero, so antiparallel lines also count as parallel.
        /// </summary>
        public static bool ArePipeParallel(this Line firstLine, Line secondLine, double tolerance)
        {
            var rotationAngle = Math.Sin(firstLine.Direction.AngleTo(secondLine.Direction));
            return rotationAngle < tolerance;
        }

        /// <summary>
        /// Unit vector pointing from the location curve's start to its end.
        /// </summary>
        public static XYZ GetDirection(this MEPCurve mepCurve)
        {
            var curve = mepCurve.GetCurve();
            return (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
        }

        /// <summary>
        /// A round profile gives its radius; any other profile gives half of its larger side.
        /// Example: a 400 x 200 duct gives 200, in the curve's units.
        /// </summary>
        public static double GetCurveSize(this MEPCurve mepCurve, ConnectorProfileType shape)
        {
            if (shape == ConnectorProfileType.Round)
            {
                return mepCurve.Diameter / 2;
            }

            return Math.Max(mepCurve.Width / 2, mepCurve.Height / 2);
        }

        /// <summary>
        /// Horizontal means the Z component of the line direction is within 1e-7 of zero.
        /// </summary>
        public static bool IsHorizontal(this MEPCurve mepCurve)
        {
            return IsZero(mepCurve.GetLine().Direction.Z, _epsilon);
        }

        // Check it the value we getting through mathematical calculation is zero
        // Use epsilon for comparison
        public static bool IsZero(double value, double tolerance = 1e-7)
        {
            // The comparison is strict, so a value exactly equal to the tolerance is not treated
            // as zero.
            return tolerance > Math.Abs(value);
        }
    }
}
