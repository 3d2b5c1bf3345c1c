using System;
using System.Collections.Generic;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomAlgUtils
{
    /// <summary>
    /// Oriented box around a point set. Minimize tries the world axes and the principal axes of
    /// the points and keeps the frame whose box is smaller (volume, then surface, then edge
    /// length, so flat and straight point sets still choose); GetFrame places the box centre,
    /// Width, Height and Depth are its extents along the frame's X, Y and Z.
    /// </summary>
    public class CmExclusionVolume
    {
        private Quaternion _Rotation = new Quaternion();
        private Point3D _Center;
        private Vector3D _Size;

        public double Width { get { return _Size.X; } }
        public double Height { get { return _Size.Y; } }
        public double Depth { get { return _Size.Z; } }

        public void Minimize(IList<Point3D> points)
        {
            if (points.Count == 0)
            {
                _Center = Point3D.Origin;
                _Size = Vector3D.ZeroVector;
                return;
            }

            Vector3D measure = Fit(points, Matrix3x3.IdentityMatrix, out Point3D center, out Vector3D size);
            _Rotation = new Quaternion();
            _Center = center;
            _Size = size;

            Matrix3x3 principal = PrincipalAxes(points);
            if (principal != null && Smaller(Fit(points, principal, out center, out size), measure))
            {
                _Rotation = new Quaternion(principal.Transpose());
                _Center = center;
                _Size = size;
            }
        }

        /// <summary>
        /// Rotation and translation (the box centre) of the box frame.
        /// </summary>
        public ITransform GetFrame()
        {
            return new Transform(_Rotation, (Vector3D)_Center, 1.0);
        }

        /// <summary>
        /// Volume, then surface, then edge length decide, each within a rounding tolerance
        /// scaled to the box.
        /// </summary>
        private static bool Smaller(Vector3D a, Vector3D b)
        {
            double length = Math.Max(a.Z, b.Z);
            for (int i = 0; i < 3; i++)
            {
                double tolerance = 1e-9 * Math.Pow(length, 3 - i);
                if (a[i] < b[i] - tolerance) return true;
                if (a[i] > b[i] + tolerance) return false;
            }
            return false;
        }

        /// <summary>
        /// Extents of the points along the rows of axes (a right-handed orthonormal frame);
        /// returns the box's volume, surface and edge length, compared in that order.
        /// </summary>
        private static Vector3D Fit(IList<Point3D> points, Matrix3x3 axes, out Point3D center, out Vector3D size)
        {
            Vector3D min = new Vector3D(double.MaxValue), max = new Vector3D(-double.MaxValue);
            foreach (Point3D point in points)
            {
                Vector3D local = axes * (Vector3D)point;
                for (int i = 0; i < 3; i++)
                {
                    min[i] = Math.Min(min[i], local[i]);
                    max[i] = Math.Max(max[i], local[i]);
                }
            }
            size = max - min;
            center = (Point3D)(axes.Transpose() * (0.5 * (min + max)));
            return new Vector3D(size.X * size.Y * size.Z,
                                size.X * size.Y + size.Y * size.Z + size.Z * size.X,
                                size.X + size.Y + size.Z);
        }

        /// <summary>
        /// Eigenvectors of the covariance as the rows of a right-handed frame, largest spread
        /// first; null when the points do not span a direction.
        /// </summary>
        private static Matrix3x3 PrincipalAxes(IList<Point3D> points)
        {
            Point3D centroid = Point3D.Origin;
            foreach (Point3D point in points)
                centroid += point;
            centroid /= points.Count;

            Matrix3x3 covariance = new Matrix3x3();
            foreach (Point3D point in points)
            {
                Vector3D d = point - centroid;
                for (int i = 0; i < 3; i++)
                    for (int j = 0; j < 3; j++)
                        covariance[i, j] += d[i] * d[j];
            }

            Vector3D[] eigen = covariance.EigenvaluesAndEigenvectors();
            Vector3D x = eigen[3], y = eigen[2];
            if (x.IsZeroLength || y.IsZeroLength)
                return null;
            return new Matrix3x3(x, y, x.Cross(y).UnitVector());
        }
    }
}
