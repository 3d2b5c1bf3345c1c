using System;
using System.Collections.Generic;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomAlgUtils
{
    /// <summary>
    /// Oriented box around a point set. Minimize tries the world axes and the principal axes of
    /// the points and keeps the frame whose box has the smaller volume; GetFrame places the box
    /// centre, Width, Height and Depth are its extents along the frame's X, Y and Z.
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

            Matrix3x3 world = Matrix3x3.IdentityMatrix;
            double volume = Fit(points, world, out Point3D center, out Vector3D size);
            _Rotation = new Quaternion();
            _Center = center;
            _Size = size;

            Matrix3x3 principal = PrincipalAxes(points);
            if (principal != null && Fit(points, principal, out center, out size) < volume)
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
        /// Extents of the points along the rows of axes (a right-handed orthonormal frame);
        /// returns the box volume.
        /// </summary>
        private static double Fit(IList<Point3D> points, Matrix3x3 axes, out Point3D center, out Vector3D size)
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
            return size.X * size.Y * size.Z;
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
