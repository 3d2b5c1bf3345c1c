/*
 * Holds nine doubles in row-major order and provides indexing, transpose, tolerance and exact
 * comparison, ordering, hashing and a Jacobi eigen-decomposition for symmetric matrices. Products
 * with a vector treat the vector as a column, so each result component is one row dotted with it.
 * Most methods throw a NullArgumentException, built from a string resource, on a null matrix. The
 * == operator is the exception: it treats two nulls as equal.
 */
using System;

using CloudWorx.Net;
using SelviZa.Exceptions;

namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// A 3x3 matrix, a reference type. The three-vector constructor takes rows, and the flat
    /// index is row-major: index k is row k / 3, column k % 3.
    /// </summary>
    public class Matrix3x3 : ICloneable, IEquatable<Matrix3x3>, IComparable<Matrix3x3>
    {
        /// <summary>
        /// The reference is readonly but the contents are not; the indexers, Assign and ScaleMatrix
        /// all write into this array.
        /// </summary>
        private readonly double[] _Components = new double[9];

        public static Matrix3x3 IdentityMatrix
        {
            // A new instance is built on each call, so a caller may change the result without
            // affecting later calls.
            get { return new Matrix3x3(Vector3D.XAxis, Vector3D.YAxis, Vector3D.ZAxis); }
        }

        /// <summary>
        /// Components in [-1, 1) from a generator seeded with seed.
        /// </summary>
        public static Matrix3x3 Random(int seed)
        {
            // The same seed always yields the same matrix.
            Random generator = new Random(seed);
            Matrix3x3 result = new Matrix3x3();
            for (int k = 0; k < 9; k++)
                result._Components[k] = MathUtilities.RandomWithinRange(generator, 1.0);
            return result;
        }

        /// <summary>
        /// The zero matrix.
        /// </summary>
        public Matrix3x3() { }

        /// <summary>
        /// Every component gets the same value, so passing 1 gives a matrix of all ones, not the
        /// identity.
        /// </summary>
        public Matrix3x3(double value)
        {
            for (int k = 0; k < 9; k++)
                _Components[k] = value;
        }

        public Matrix3x3(Matrix3x3 other)
        {
            if (null == other) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            Assign(other);
        }

        public Matrix3x3(Vector3D row0, Vector3D row1, Vector3D row2)
        {
            for (int j = 0; j < 3; j++)
            {
                _Components[j] = row0[j];
                _Components[3 + j] = row1[j];
                _Components[6 + j] = row2[j];
            }
        }

        public double this[int index]
        {
            // The flat index runs from 0 to 8; for example, 5 is row 1, column 2. Outside that
            // range the array itself throws.
            get { return _Components[index]; }
            set { _Components[index] = value; }
        }

        public double this[int rowIndex, int columnIndex]
        {
            get { return _Components[CheckedIndex(rowIndex, columnIndex)]; }
            set { _Components[CheckedIndex(rowIndex, columnIndex)] = value; }
        }

        private static int CheckedIndex(int rowIndex, int columnIndex)
        {
            // The check is explicit because the flat mapping would otherwise let (0, 3) silently
            // alias (1, 0).
            if (rowIndex < 0 || rowIndex > 2 || columnIndex < 0 || columnIndex > 2)
                throw new IndexOutOfRangeException();
            return rowIndex * 3 + columnIndex;
        }

        public double Trace
        {
            get { return _Components[0] + _Components[4] + _Components[8]; }
        }

        public Matrix3x3 Transpose()
        {
            Matrix3x3 result = new Matrix3x3();
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    result[j, i] = this[i, j];
            return result;
        }

        public void Assign(Matrix3x3 other)
        {
            if (null == other) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            // Values are copied, so later changes to the other matrix do not show here.
            Array.Copy(other._Components, _Components, 9);
        }

        /// <summary>
        /// Multiplies every component by scale, in place.
        /// </summary>
        public void ScaleMatrix(double scale)
        {
            for (int k = 0; k < 9; k++)
                _Components[k] *= scale;
        }

        /// <summary>
        /// For a symmetric matrix (Jacobi rotations): [0] holds the eigenvalues in ascending
        /// order, [1], [2] and [3] the unit eigenvectors that belong to them.
        /// </summary>
        public Vector3D[] EigenvaluesAndEigenvectors()
        {
            // The work is done on a copy so this matrix is left unchanged, and v gathers the
            // product of all rotations.
            Matrix3x3 a = new Matrix3x3(this);
            Matrix3x3 v = IdentityMatrix;

            // The loop runs at most 50 sweeps and stops early only when the upper off-diagonal
            // entries are exactly zero. Only the upper triangle is tested because a symmetric
            // input stays symmetric under these rotations.
            for (int sweep = 0; sweep < 50; sweep++)
            {
                double offDiagonal = Math.Abs(a[0, 1]) + Math.Abs(a[0, 2]) + Math.Abs(a[1, 2]);
                if (offDiagonal == 0.0)
                    break;

                for (int p = 0; p < 2; p++)
                {
                    for (int q = p + 1; q < 3; q++)
                    {
                        if (a[p, q] == 0.0)
                            continue;

                        // Rotation in the (p, q) plane that zeroes a[p, q].
                        double theta = (a[q, q] - a[p, p]) / (2.0 * a[p, q]);
                        // t is the tangent of the rotation angle, taken as the smaller root of t²
                        // + 2θt - 1 = 0. Math.Sign(0) is 0, so θ = 0 is reset to t = 1, a 45°
                        // turn. For the block [[2,1],[1,2]] this gives c = s = 1/√2, and after
                        // both passes the diagonal is 1 and 3 with 0 off it.
                        double t = Math.Sign(theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1.0));
                        if (theta == 0.0)
                            t = 1.0;
                        double c = 1.0 / Math.Sqrt(t * t + 1.0);
                        double s = t * c;

                        // The column pass forms A·J and the row pass below forms Jᵀ·(A·J).
                        // Together they are a similarity, so the eigenvalues are preserved.
                        for (int k = 0; k < 3; k++)
                        {
                            double akp = a[k, p];
                            double akq = a[k, q];
                            a[k, p] = c * akp - s * akq;
                            a[k, q] = s * akp + c * akq;
                        }
                        for (int k = 0; k < 3; k++)
                        {
                            double apk = a[p, k];
                            double aqk = a[q, k];
                            a[p, k] = c * apk - s * aqk;
                            a[q, k] = s * apk + c * aqk;
                        }
                        // Setting V = V·J keeps each column of v as the current eigenvector
                        // estimate of the original matrix.
                        for (int k = 0; k < 3; k++)
                        {
                            double vkp = v[k, p];
                            double vkq = v[k, q];
                            v[k, p] = c * vkp - s * vkq;
                            v[k, q] = s * vkp + c * vkq;
                        }
                    }
                }
            }

            // The eigenvectors are the columns of v; sort them by eigenvalue.
            int[] order = { 0, 1, 2 };
            // Array.Sort sorts a copy of the diagonal and permutes order alongside it; for
            // example, a diagonal of (3, 1, 2) gives order (1, 2, 0).
            Array.Sort(new double[] { a[0, 0], a[1, 1], a[2, 2] }, order);

            Vector3D[] result = new Vector3D[4];
            // The three eigenvalues are packed as the X, Y and Z of one vector.
            result[0] = new Vector3D(a[order[0], order[0]], a[order[1], order[1]], a[order[2], order[2]]);
            for (int i = 0; i < 3; i++)
                result[i + 1] = new Vector3D(v[0, order[i]], v[1, order[i]], v[2, order[i]]).UnitVector();
            return result;
        }

        public bool EqualsWithinAbsoluteTolerance(Matrix3x3 other, double tolerance)
        {
            if (null == other) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            return MathUtilities.EqualsWithinAbsoluteTolerance(_Components, other._Components, tolerance);
        }

        public bool EqualsWithinRelativeTolerance(Matrix3x3 other, double epsilon)
        {
            if (null == other) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            return MathUtilities.EqualsWithinRelativeTolerance(_Components, other._Components, epsilon);
        }

        /// <summary>
        /// Orders component by component in row-major order.
        /// </summary>
        public int CompareTo(Matrix3x3 other)
        {
            // Unlike ==, ordering rejects a null matrix.
            if (null == other) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            return MathUtilities.Compare(_Components, other._Components);
        }

        public object Clone()
        {
            // The copy constructor gives a separate component array.
            return new Matrix3x3(this);
        }

        public bool Equals(Matrix3x3 other)
        {
            // Equality is exact per component, with no tolerance.
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Matrix3x3);
        }

        public override int GetHashCode()
        {
            int hash = 0;
            for (int k = 0; k < 9; k++)
                hash = (hash * 31) ^ _Components[k].GetHashCode();
            return hash;
        }

        public override string ToString()
        {
            double[] c = _Components;
            return StringTable.Matrix3x3Format(c[0], c[1], c[2], c[3], c[4], c[5], c[6], c[7], c[8]);
        }

        public static bool operator ==(Matrix3x3 matrix1, Matrix3x3 matrix2)
        {
            // The casts to object keep these null tests from calling this operator again.
            if (null == (object)matrix1) return (null == (object)matrix2);
            if (null == (object)matrix2) return false;
            for (int k = 0; k < 9; k++)
                if (matrix1._Components[k] != matrix2._Components[k])
                    return false;
            return true;
        }

        public static bool operator !=(Matrix3x3 matrix1, Matrix3x3 matrix2)
        {
            return !(matrix1 == matrix2);
        }

        public static Vector3D operator *(Matrix3x3 matrix, Vector3D vector)
        {
            if (null == matrix) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            double[] c = matrix._Components;
            // For example, the identity times (1, 2, 3) gives (1, 2, 3).
            return new Vector3D(c[0] * vector.X + c[1] * vector.Y + c[2] * vector.Z,
                                c[3] * vector.X + c[4] * vector.Y + c[5] * vector.Z,
                                c[6] * vector.X + c[7] * vector.Y + c[8] * vector.Z);
        }

        public static Point3D operator *(Matrix3x3 matrix, Point3D point)
        {
            // The point is used as its position vector, so only the linear map applies and there
            // is no translation.
            return (Point3D)(matrix * (Vector3D)point);
        }

        public static Matrix3x3 operator -(Matrix3x3 matrix1, Matrix3x3 matrix2)
        {
            if (null == matrix1 || null == matrix2) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            Matrix3x3 result = new Matrix3x3();
            // The difference is taken component by component into a new matrix; neither operand is
            // changed.
            for (int k = 0; k < 9; k++)
                result._Components[k] = matrix1._Components[k] - matrix2._Components[k];
            return result;
        }
    }
}
