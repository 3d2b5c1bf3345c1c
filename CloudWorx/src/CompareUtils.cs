using System;
using SelviZa.LinearAlgebra;
using SelviZa.CloudWorx.Interface;

using Autodesk.Revit.DB;

namespace CloudWorx
{
    public static class CompareUtils
    {
        /// <summary>
        /// These thresholds compare cosines. Parallel means within 10 degrees, with cos ≈ 0.985.
        /// Parallel to a plane means more than 80 degrees from its normal, with cos ≈ 0.174.
        /// </summary>
        private static double _VectorsParallelTolerance = Math.Cos(MathUtilities.DegreesToRadians(10.0));
        private static double _VectorPlaneParallelTolerance = Math.Cos(MathUtilities.DegreesToRadians(80.0));

        /// <summary>
        /// Above this separation, the relative comparison switches to the absolute tolerance.
        /// </summary>
        private static double _PointRelativeErrorSwitchBase = 1000;
        private static double _DistanceRelativeErrorSwitchBase = 1000;
        private static double _PointRelativeError = 1.0E-7;
        private static double _PointAbsoluteError = 1.0E-4;
        private static double _DistanceRelativeError = 1.0E-7;
        private static double _DistanceAbsoluteError = 1.0E-4;

        /// <summary>
        /// Checks if given points are equal within given tolerance.
        /// </summary>
        /// <param name="p1">First point.</param>
        /// <param name="p2">Second point.</param>
        /// <param name="tolerance">Tolerance.</param>
        /// <returns>Returns true if given points are equal otherwise returns false.</returns>
        private static bool EqualsWithinAbsoluteTolerance(CwDouble3D p1, CwDouble3D p2, double tolerance)
        {
            // Each axis is checked separately, so the allowed region is a cube with half-side
            // tolerance rather than a sphere.
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(p1[i] - p2[i]) > tolerance)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks if given points are equal within given tolerance.
        /// </summary>
        /// <param name="p1">First point.</param>
        /// <param name="p2">Second point.</param>
        /// <param name="tolerance">Tolerance.</param>
        /// <returns>Returns true if given points are equal otherwise returns false.</returns>
        public static bool EqualsWithinAbsoluteTolerance(XYZ p1, XYZ p2, double tolerance)
        {
            var p1p = ConvertPoint.XYZToPoint3D(p1);
            var p2p = ConvertPoint.XYZToPoint3D(p2);
            // This overload uses Euclidean distance with a strict less-than, unlike the per-axis
            // comparison with CwDouble3D.
            var diff = p1p - p2p;
            //Lenght of two points in virtual space
            return diff.Length < tolerance;
        }

        /// <summary>
        /// Checks if given points are equal within given tolerance.
        /// </summary>
        /// <param name="p1">First point.</param>
        /// <param name="p2">Second point.</param>
        /// <param name="epsilon"></param>
        /// <returns>
        /// 	<c>true</c> if the specified p1 is equals within relative tolerance; otherwise, <c>false</c>.
        /// </returns>
        private static bool EqualsWithinRelativeTolerance(CwDouble3D p1, CwDouble3D p2, double epsilon)
        {
            CwDouble3D diff = p1 - p2;
            double length = diff.Length;
            if (length > _PointRelativeErrorSwitchBase)
            {
                return EqualsWithinAbsoluteTolerance(p1, p2);
            }

            // The tolerance scales with the magnitude of the two points, not with their
            // separation.
            double tolerance = Math.Max(p1.Length, p2.Length) * epsilon;
            return EqualsWithinAbsoluteTolerance(p1, p2, tolerance);
        }

        /// <summary>
        /// Checks if given points are equal within tolerance that was set.
        /// </summary>
        /// <param name="p1">First point.</param>
        /// <param name="p2">Second point.</param>
        /// <returns>Returns true if given points are equal otherwise returns false.</returns>
        private static bool EqualsWithinAbsoluteTolerance(CwDouble3D p1, CwDouble3D p2)
        {
            return EqualsWithinAbsoluteTolerance(p1, p2, _PointAbsoluteError);
        }

        /// <summary>
        /// Checks if given points are equal within tolerance that was set.
        /// </summary>
        /// <param name="p1">First point.</param>
        /// <param name="p2">Second point.</param>
        /// <returns>Returns true if given points are equal otherwise returns false.</returns>
        private static bool EqualsWithinRelativeTolerance(CwDouble3D p1, CwDouble3D p2)
        {
            return EqualsWithinRelativeTolerance(p1, p2, _PointRelativeError);
        }

        /// <summary>
        /// Checks if given values are equal within tolerance that was set.
        /// </summary>
        /// <param name="p1">First point.</param>
        /// <param name="p2">Second point.</param>
        /// <returns>Returns true if given points are equal otherwise returns false.</returns>
        private static bool EqualsWithinAbsoluteTolerance(double p1, double p2)
        {
            return EqualsWithinAbsoluteTolerance(p1, p2, _DistanceAbsoluteError);
        }

        /// <summary>
        /// Checks if given values are equal within given tolerance.
        /// </summary>
        /// <param name="p1">First point.</param>
        /// <param name="p2">Second point.</param>
        /// <param name="epsilon">Epsilon.</param>
        /// <returns>Returns true if given points are equal otherwise returns false.</returns>
        public static bool EqualsWithinAbsoluteTolerance(double p1, double p2, double epsilon)
        {
            // The bound is inclusive, so a difference exactly equal to epsilon counts as equal.
            return Math.Abs(p1 - p2) <= epsilon;
        }

        /// <summary>
        /// Checks if given values are equal within tolerance that was set.
        /// </summary>
        /// <param name="p1">First point.</param>
        /// <param name="p2">Second point.</param>
        /// <returns>Returns true if given points are equal otherwise returns false.</returns>
        private static bool EqualsWithinRelativeTolerance(double p1, double p2, double epsilon)
        {
            double diff = Math.Abs(p1 - p2);
            if (diff > _DistanceRelativeErrorSwitchBase)
            {
                return EqualsWithinAbsoluteTolerance(p1, p2);
            }
            else
            {
                return EqualsWithinAbsoluteTolerance(p1, p2, Math.Max(Math.Abs(p1), Math.Abs(p2)) * epsilon);
            }
        }

        public static bool AreSameValue(double p1, double p2)
        {
            return EqualsWithinRelativeTolerance(p1, p2, _DistanceRelativeError);
        }

        public static bool AreSamePoint(CwDouble3D p1, CwDouble3D p2)
        {
            return EqualsWithinRelativeTolerance(p1, p2);
        }

        public static bool AreSamePoint(XYZ p1, XYZ p2)
        {
            return EqualsWithinRelativeTolerance(ConvertPoint.XYZToCwDouble3D(p1), ConvertPoint.XYZToCwDouble3D(p2));
        }

        public static bool AreSamePoint(ICwViewCamera cwViewCamera, CwDouble3D p1, CwDouble3D p2)
        {
            // The points also match when their screen projections are within 5 pixels on both
            // axes.
            int maxDiff = 5;
            if (EqualsWithinRelativeTolerance(p1, p2))
            {
                return true;
            }

            int u1, v1, u2, v2;
            bool corr1 = cwViewCamera.ProjectPoint(p1, out u1, out v1);
            bool corr2 = cwViewCamera.ProjectPoint(p2, out u2, out v2);
            CrLog.WriteLine("AreSamePoint ({0},{1},{2}) - ({3},{4},{5})", corr1, u1, v1, corr2, u2, v2);
            if (Math.Abs(u1 - u2) <= maxDiff && Math.Abs(v1 - v2) <= maxDiff)
                return true;

            return false;
        }

        public static bool AreVectorsParallelWithTolerance(Vector3D v1, Vector3D v2)
        {
            return AreVectorsParallelWithTolerance(v1, v2, _VectorsParallelTolerance);
        }
        
        public static bool AreVectorsParallelWithTolerance(Vector3D v1, Vector3D v2, double tolerance)
        {
            Vector3D aUnitV = v1.UnitVector();
            Vector3D bUnitV = v2.UnitVector();            
            // The absolute value makes opposite directions count as parallel. For example, (1,0,0)
            // and (-1,0,0) give |−1| > 0.985.
            return Math.Abs(aUnitV.Dot(bUnitV)) > tolerance;
        }

        /// <summary>
        /// The outputs are i for the smallest absolute component, j for the middle one and k for
        /// the largest. Since the indices 0, 1 and 2 sum to 3, k = 3 − i − j. For (1,3,2), i=0, j=2
        /// and k=1.
        /// </summary>
        private static void SortIndexesByAbsValue(XYZ vector, out int i, out int j, out int k)
        {
            double x = Math.Abs(vector.X);
            double y = Math.Abs(vector.Y);
            double z = Math.Abs(vector.Z);

            if (x <= y)
            {
                if (x <= z)
                {
                    i = 0;
                    j = (y <= z) ? 1 : 2;
                }
                else
                {
                    i = 2;
                    j = 0;
                }
            }
            else
            {
                if (y <= z)
                {
                    i = 1;
                    j = (x <= z) ? 0 : 2;
                }
                else
                {
                    i = 2;
                    j = 1;
                }
            }

            k = 3 - i - j;
        }
        public static XYZ PerpendicularVector(this XYZ vector)
        {
            int i, j, k;
            SortIndexesByAbsValue(vector, out i, out j, out k);
            Vector3D v = new Vector3D(vector.X, vector.Y, vector.Z);
            Vector3D res = new Vector3D(0.0);
            // Swapping the smallest and largest components and negating one makes the dot product
            // v[k]·v[i] − v[i]·v[k] = 0. For (1,3,2), the result is (-3,1,0).
            res[k] = v[i];
            res[i] = -v[k];
            // A zero input vector gives a zero result, so a unit vector on axis i is returned
            // instead.
            if (res.IsZeroLength)
            {
                res[i] = 1.0;
            }

            return new XYZ(res[0], res[1], res[2]);
        }

        /// <summary>
        /// Calculates perpendicular array of two other arrays.
        /// </summary>
        /// <param name="direction1">Array 1.</param>
        /// <param name="direction2">Array 2.</param>
        /// <returns>Perpendicular array.</returns>
        public static XYZ GetPerpendicular(XYZ direction1, XYZ direction2)
        {
            XYZ res = (direction1.Normalize().CrossProduct(direction2.Normalize()));
            // A cross product shorter than 1e-4 means the directions are nearly parallel, since
            // its length is the sine of the angle between them. In that case any vector
            // perpendicular to direction1 is returned.
            if (res.GetLength() < 1.0E-4)
            {
                return PerpendicularVector(direction1.Normalize());
            }

            return res.Normalize();
        }

        /// <summary>
        /// Calculates perpendicular array of two other arrays.
        /// </summary>
        /// <param name="direction1">Array 1.</param>
        /// <param name="direction2">Array 2.</param>
        /// <returns>Perpendicular array.</returns>
        public static CwDouble3D GetPerpendicular(CwDouble3D direction1, CwDouble3D direction2)
        {
            return ConvertPoint.XYZToCwDouble3D(GetPerpendicular(
                ConvertPoint.CwDouble3DToXYZ(direction1),
                ConvertPoint.CwDouble3DToXYZ(direction2)));
        }

        public static bool AreVectorParallelToPlaneWithTolerance(Vector3D v1, Vector3D normal)
        {
            return AreVectorParallelToPlaneWithTolerance(v1, normal, _VectorPlaneParallelTolerance);
        }

        /// <summary>
        /// The test is true when v1 is nearly perpendicular to the plane normal, meaning it lies
        /// close to the plane.
        /// </summary>
        public static bool AreVectorParallelToPlaneWithTolerance(Vector3D v1, Vector3D normal, double tolerance)
        {
            Vector3D aUnitV = v1.UnitVector();
            Vector3D bUnitV = normal.UnitVector();
            return Math.Abs(aUnitV.Dot(bUnitV)) < tolerance;
        }
    }
}
