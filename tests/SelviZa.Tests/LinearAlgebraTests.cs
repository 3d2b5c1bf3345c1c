/*
 * Unit tests for the SelviZa.LinearAlgebra types: 3D points and vectors, 3x3 matrices and
 * quaternions, a general matrix solver, text output, error handling and comparisons. Each test
 * builds small inputs whose results can be checked by hand.
 */
using System;
using SelviZa.Exceptions;
using SelviZa.LinearAlgebra;
using Xunit;

namespace SelviZa.Tests
{
    public class LinearAlgebraTests
    {
        [Fact]
        public void PointsAndVectorsCombine()
        {
            Point3D a = new Point3D(1, 2, 3), b = new Point3D(4, 6, 3);
            Vector3D d = b - a;
            // The difference d is (3, 4, 0), so the distance is 5, half of d lands at (2.5, 4, 3),
            // and the unit vector is (0.6, 0.8, 0).
            Assert.Equal(5.0, a.DistanceTo(b), 12);
            Assert.Equal(new Point3D(2.5, 4, 3), a + 0.5 * d);
            Assert.Equal(Vector3D.ZAxis, Vector3D.XAxis.Cross(Vector3D.YAxis));
            Assert.Equal(new Vector3D(0.6, 0.8, 0), d.UnitVector());
            Assert.Equal(Math.PI / 2, Vector3D.XAxis.AngleWith(Vector3D.YAxis), 12);
            // Native code receives Point3D arrays as packed x, y, z doubles.
            Assert.Equal(24, System.Runtime.InteropServices.Marshal.SizeOf(typeof(Point3D)));
        }

        [Fact]
        public void MatrixRowsGiveTheRotationOfTheirAxes()
        {
            // The callers' idiom: axes as rows, transposed, into a quaternion.
            Vector3D x = Vector3D.YAxis, y = -Vector3D.XAxis, z = Vector3D.ZAxis;
            // The rows are (0,1,0), (-1,0,0) and (0,0,1), so after transposing they become
            // columns. The rotation then takes X to Y, which is a quarter turn about Z.
            Quaternion q = new Quaternion(new Matrix3x3(x, y, z).Transpose());
            Assert.True((q * Vector3D.XAxis).EqualsWithinAbsoluteTolerance(x, 1e-12));
            Assert.Equal(Math.PI / 2, q.Angle, 12);
            Assert.True((q.RotationMatrix * Vector3D.YAxis).EqualsWithinAbsoluteTolerance(y, 1e-12));
            // A single index reads the matrix row by row: index 3 is row 1, column 0, which is -1.
            Assert.Equal(-1.0, new Matrix3x3(x, y, z)[3]);
        }

        [Fact]
        public void EigenvaluesComeAscendingWithTheirVectors()
        {
            Matrix3x3 m = new Matrix3x3(new Vector3D(2, 1, 0), new Vector3D(1, 2, 0), new Vector3D(0, 0, 5));
            // The matrix has eigenvalues 1, 3 and 5. Element 0 holds them in ascending order, and
            // elements 1 to 3 hold the matching eigenvectors, as the loop checks through m·v = λv.
            Vector3D[] eigen = m.EigenvaluesAndEigenvectors();
            Assert.True(eigen[0].EqualsWithinAbsoluteTolerance(new Vector3D(1, 3, 5), 1e-9));
            for (int i = 0; i < 3; i++)
                Assert.True((m * eigen[i + 1]).EqualsWithinAbsoluteTolerance(eigen[0][i] * eigen[i + 1], 1e-9));
        }

        [Fact]
        public void MatrixSolvesThroughVector()
        {
            Matrix a = new Matrix(2, 2, new double[] { 2, 1, 1, 3 });
            Vector b = new Vector(2);
            b[0] = 3;
            b[1] = 5;
            // Solves 2x + y = 3 and x + 3y = 5, giving x = 0.8 and y = 1.4.
            Vector x = a.Solve(b);
            Assert.Equal(0.8, x[0], 9);
            Assert.Equal(1.4, x[1], 9);
        }

        [Fact]
        public void TextsComeFromTheStringTable()
        {
            // The expected strings include their trailing spaces and semicolons, so any change to
            // the format text breaks these checks.
            Assert.Equal("Point (1, 2, 3) ", new Point3D(1, 2, 3).ToString());
            Assert.Equal("(x:1, y:0, z:0);", Vector3D.XAxis.ToString());
            Assert.Equal("[1, 0, 0; 0, 1, 0; 0, 0, 1] ", Matrix3x3.IdentityMatrix.ToString());
        }

        [Fact]
        public void NullAndRangeErrorsThrow()
        {
            var e = Assert.Throws<NullArgumentException>(() => new Matrix3x3((Matrix3x3)null));
            Assert.Equal("The argument has a value that is undefined or NULL.", e.Message);
            // Valid indices run from 0 to 2, so index 3 must throw.
            Assert.Throws<IndexOutOfRangeException>(() => new Point3D()[3]);
            Assert.Throws<IndexOutOfRangeException>(() => new Matrix3x3()[0, 3]);
            // A three-element array must be rejected.
            Assert.Throws<IllegalArgumentException>(() => new Matrix3x4(new double[3]));
        }

        [Fact]
        public void ComparisonsAndTolerances()
        {
            Vector3D v = new Vector3D(1, 2, 3);
            // The ordering compares x first, then y, then z. That is why (2, 0, 0) counts as
            // greater than (1, 2, 3).
            Assert.True(v < new Vector3D(1, 2, 4));
            Assert.True(new Vector3D(2, 0, 0) > v);
            // The default tolerance lies between the offsets 1e-6 and 1e-4.
            Assert.True(v.EqualsWithinAbsoluteTolerance(v + new Vector3D(1e-6)));
            Assert.False(v.EqualsWithinAbsoluteTolerance(v + new Vector3D(1e-4)));
            Assert.True(v.IsParallel(-2 * v));
            Assert.False(v.IsParallel(Vector3D.XAxis));
            Assert.Equal(0.0, v.PerpendicularVector().Dot(v));
            Assert.Equal(Vector3D.XAxis, Vector3D.ZAxis.PerpendicularVectorAligned());
            Assert.True(new Point3D(0).IsComponentWiseLessThan(new Point3D(1)));
            // Every component must be strictly smaller, and y = 2 is not smaller than 1.
            Assert.False(new Point3D(0, 2, 0).IsComponentWiseLessThan(new Point3D(1)));
        }
    }
}
