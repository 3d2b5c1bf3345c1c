/*
 * Geometry helpers on Revit types: reading an element's location line and its midpoint, measuring
 * directions against axes, and projecting points and line arrays onto a plane. Both GetAngle
 * overloads return the sine of an angle rather than the angle, so small results mean
 * near-parallel. Projection of a line array drops segments shorter than the application's
 * short-curve tolerance.
 */
using System;
using Autodesk.Revit.DB;
using XYZ = Autodesk.Revit.DB.XYZ;
using SelviZa.LinearAlgebra;

namespace CloudWorx.Utils.Extensions
{
    internal static class GeometryExtensions
    {
        /// <summary>
        /// Compares a sine with the limit converted to radians; the default of 1 gives about
        /// 0.01745, and a direction pointing the opposite way also passes because the sine of 180
        /// degrees is near 0.
        /// </summary>
        public static bool IsParallelToAxis(this XYZ startPoint, XYZ endPoint, XYZ basisAxis, double degrees = 1)
        {
            return (endPoint - startPoint).GetAngle(basisAxis) <= MathUtilities.DegreesToRadians(degrees);
        }

        public static Line GetLine(this Element geometryElement)
        {
            // Returns null when the location curve is not a Line; the location itself must be a
            // LocationCurve.
            return ((geometryElement.Location as LocationCurve).Curve as Line);
        }

        public static XYZ GetCenterPoint(this Line line)
        {
            return ((line.GetEndPoint(0) + line.GetEndPoint(1)) / 2);
        }

        public static double GetAngle(this Element geometryElement, XYZ basisAxis, XYZ planeNormal)
        {
            // AngleOnPlaneTo gives 0 to 2PI, so the sine is negative for angles past PI and near 0
            // for both directions along the axis.
            return Math.Sin(basisAxis.AngleOnPlaneTo(geometryElement.GetLine().Direction.Normalize(), planeNormal));
        }

        public static double GetAngle(this XYZ vector, XYZ basisAxis)
        {
            return Math.Sin(basisAxis.AngleTo(vector.Normalize()));
        }

        public static bool AppendLineToProfile(this CurveArray profile, Document document, XYZ firstPoint, XYZ secondPoint)
        {
            if (firstPoint.DistanceTo(secondPoint) > document.Application.ShortCurveTolerance)
            {
                profile.Append(Line.CreateBound(firstPoint, secondPoint));
                return true;
            }

            return false;
        }

        /// <summary>
        /// The plane passes through the first line's start point, so the array must hold at least
        /// one item and every item must be a Line; a segment along the normal collapses below
        /// tolerance and is dropped.
        /// </summary>
        public static CurveArray ProjectLineArrayOnPlane(this CurveArray lineArray, Document document, XYZ planeNormal)
        {
            var resultLines = new CurveArray();
            var originPoint = lineArray[0].GetEndPoint(0);
            for (var index = 0; index < lineArray.Size; index++)
            {
                var line = (Line)lineArray[index];
                AppendLineToProfile(resultLines, document,
                    line.GetEndPoint(0).ProjectPoint(originPoint, planeNormal),
                    line.GetEndPoint(1).ProjectPoint(originPoint, planeNormal));
            }

            return resultLines;
        }

        public static XYZ ProjectPoint(this XYZ pointToProject, XYZ planeOrigin, XYZ planeNormal)
        {
            // PlaneNormal must be unit length for the result to lie on the plane; point (1,2,5)
            // with origin (0,0,0) and normal Z gives (1,2,0).
            return pointToProject - (planeNormal.DotProduct(pointToProject - planeOrigin) * planeNormal);
        }
    }
}
