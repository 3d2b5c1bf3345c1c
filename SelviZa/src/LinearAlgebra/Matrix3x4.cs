using System;

using CloudWorx.Net;
using SelviZa.Exceptions;

namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// Represents a 3x4 dimensional transformation matrix.
    /// </summary>
    public class Matrix3x4 : ICloneable, IEquatable<Matrix3x4>, IComparable, IComparable<Matrix3x4>
    {
        /*---------------------------------------------------------------------
         * Member Variables
         *-------------------------------------------------------------------*/
        private Matrix3x3 _Matrix;
        private Vector3D _TranslationVector;

        //---------------------------------------------------------------------
        //     Property
        //---------------------------------------------------------------------
        /// <summary>
        /// get or set the Matrix
        /// </summary>
        public Matrix3x3 Matrix
        {
            // Matrix3x3 is a reference type, so the getter hands out this matrix's own instance.
            // Changes made through it change this matrix.
            get { return _Matrix; }
            // The setter stores the caller's instance as given, so this matrix and the caller
            // share it afterwards.
            set { _Matrix = value; }
        }

        /// <summary>
        /// get or set the Translation vector
        /// </summary>
        public Vector3D TranslationVector
        {
            get { return _TranslationVector; }
            set { _TranslationVector = value; }
        }

        /// <summary>
        /// Return the whole tranform as an array
        /// </summary>
        /// <returns>An array representing the whole transform</returns>
        public double[] Array()
        {
            // The flat layout is row by row, each row giving its three 3x3 values and then its
            // translation, so the translation sits at indices 3, 7 and 11. The array constructor
            // and this[int] use the same layout.
            double[] matrix = new double[12];

            int count = 0;
            for (int i = 0; 3 > i; ++i)
            {
                for (int j = 0; j < 3; ++j)
                    matrix[count++] = _Matrix[i, j];
                // Writing the translation inside the row loop is what puts it at every fourth
                // slot. Moving it out of the loop would change the layout that the array
                // constructor expects.
                matrix[count++] = _TranslationVector[i];
            }

            return matrix;
        }

        /// <summary>
        /// Get the identity matrix.
        /// </summary>
        public static Matrix3x4 IdentityMatrix
        {
            get { return new Matrix3x4(Matrix3x3.IdentityMatrix, Vector3D.ZeroVector); }
        }

        /// <summary>
        /// Initialize this object to zero
        /// </summary>
        public static Matrix3x4 ZeroMatrix
        {
            get { return new Matrix3x4(0.0); }
        }

        /// <summary>
        /// Random
        /// </summary>
        /// <param name="seed">the random seed</param>
        /// <returns>a matrix with random components</returns>
        public static Matrix3x4 Random(Int32 seed)
        {
            Matrix3x4 mat = new Matrix3x4();
            // One seed drives a generator whose next two values seed the 3x3 part and then the
            // translation. The same seed always gives the same matrix. Swapping these two calls
            // changes the matrix produced for a given seed.
            System.Random seedGenerator = new System.Random(seed);
            mat._Matrix = Matrix3x3.Random(seedGenerator.Next());
            mat._TranslationVector = Vector3D.Random(seedGenerator.Next());

            return mat;
        }

        /// <summary>
        /// Default Contructor
        /// </summary>
        public Matrix3x4()
        {
            _Matrix = new Matrix3x3();
        }

        /// <summary>
        /// Constructs matrix with specific values
        /// </summary>
        /// <param name="value">The value to initialize all elements</param>
        public Matrix3x4(double value)
        {
            _Matrix = new Matrix3x3(value);
            _TranslationVector = new Vector3D(value);
        }

        /// <summary>
        /// construct from a flat array
        /// </summary>
        /// <param name="values">the array</param>
        /// <exception cref="NullArgumentException">
        /// thrown if values is null
        /// </exception>
        /// <exception cref="IllegalArgumentException">
        /// thrown if the size of values is not 12
        /// </exception>
        public Matrix3x4(double[] values)
        {
            if (values == null) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            // Exactly 12 values are required, in the row layout described at Array(): row 0 is m00
            // m01 m02 tx, and so on.
            if (! (values.Length == 12)) throw LGExceptionFactory<IllegalArgumentException>.ConstructFromResource(StringTable.VectorUnmatchedSize);

            _Matrix = new Matrix3x3();
            _TranslationVector = new Vector3D();

            int count = 0;
            for (int x = 0; 3 > x; ++x)
            {
                for (int y = 0; 3 > y; ++y)
                    _Matrix[x, y] = values[count++];
                // Each row ends with its translation component, so values[3], values[7] and
                // values[11] become X, Y and Z of the translation.
                _TranslationVector[x] = values[count++];
            }
        }

        /// <summary>
        /// Construct from an existing matrix
        /// </summary>
        /// <param name="matrix">
        /// The matrix to use
        /// </param>
        /// <exception cref="NullArgumentException">
        /// thrown if the matrix is null
        /// </exception>
        public Matrix3x4(Matrix3x4 matrix)
        {
            if (null == matrix) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

            // The 3x3 part goes through Clone rather than sharing the other matrix's reference.
            _Matrix = (Matrix3x3)matrix._Matrix.Clone();
            _TranslationVector = matrix._TranslationVector;
        }

        /// <summary>
        /// Constructs a matrix from the Matrix3x3 and an affine translation vector.
        /// </summary>
        /// <param name="matrix">The Matrix3x3.</param>
        /// <param name="translationVector">An linear transformed vector to rotate around.</param>
        /// <exception cref="NullArgumentException">Thrown if the matrix is set to null.</exception>
        public Matrix3x4(Matrix3x3 matrix, Vector3D translationVector)
        {
            if (null == matrix) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

            _Matrix = new Matrix3x3(matrix);
            _TranslationVector = translationVector;
        }


        /// <summary>
        /// Assignment operator
        /// </summary>
        /// <param name="other">The matrix to assign from</param>
        /// <exception cref="NullArgumentException">
        /// thrown if other is null
        /// </exception>
        public void Assign(Matrix3x4 other)
        {
            if (null == other) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

            // This writes into the existing 3x3 instance instead of replacing it. Anyone who got
            // that instance from the Matrix property sees the new values.
            _Matrix.Assign(other._Matrix);
            _TranslationVector = other._TranslationVector;
        }

        /// <summary>
        /// Equality operator
        /// </summary>
        /// <param name="matrix1">first matrix</param>
        /// <param name="matrix2">second matrix</param>
        /// <returns>true if matrix1 is equal the matrix2; false if not</returns>
        public static bool operator==(Matrix3x4 matrix1, Matrix3x4 matrix2)
        {
            // The casts to object keep these null checks from calling this operator again. Two
            // nulls are equal, and null never equals a matrix.
            if (null == (object)matrix1) return (null == (object)matrix2);
            else if (null == (object)matrix2) return false;
            else return (matrix1._TranslationVector == matrix2._TranslationVector)
                && (matrix1._Matrix == matrix2._Matrix);
        }

        /// <summary>
        /// Non-equality operator
        /// </summary>
        /// <param name="matrix1">first matrix</param>
        /// <param name="matrix2">second matrix</param>
        /// <returns>true if matrix1 is not equal to the matrix2; false if it is</returns>
        public static bool operator!=(Matrix3x4 matrix1, Matrix3x4 matrix2)
        {
            return !(matrix1 == matrix2);
        }

        /// <summary>
        /// Less operator
        /// </summary>
        /// <param name="matrix1">first matrix</param>
        /// <param name="matrix2">second matrix</param>
        /// <returns>true if matrix1 is less than matrix2; false if not</returns>
        /// <exception cref="NullArgumentException">
        /// thrown if either matrix is null
        /// </exception>
        public static bool operator<(Matrix3x4 matrix1, Matrix3x4 matrix2)
        {
            // The ordering puts null before any matrix, and two nulls are not less than each
            // other. This check runs through the overloaded == above, which handles null.
            if (null == matrix1)
            {
                return (null == matrix2) ? false : true;
            }

            if (null == matrix2) return false;
            return (matrix1.CompareTo(matrix2) == -1);
        }

        /// <summary>
        /// Greater operator
        /// </summary>
        /// <param name="matrix1">first matrix</param>
        /// <param name="matrix2">second matrix</param>
        /// <returns>true if matrix1 is greater than matrix2; false if not</returns>
        /// <exception cref="NullArgumentException">
        /// thrown if either matrix is null
        /// </exception>
        public static bool operator>(Matrix3x4 matrix1, Matrix3x4 matrix2)
        {
            // This mirrors operator<: null is never greater, and any matrix is greater than null.
            if (null == matrix1)
            {
                return false;
            }
            else if (null == matrix2)
            {
                return true;
            }
            else
            {
                // The ordering follows CompareTo below: translation first, then the 3x3 part.
                return (matrix1.CompareTo(matrix2) == 1);
            }
        }

//---------------------------------------------------------------------
// Interface functions
//---------------------------------------------------------------------
        /// <summary>
        /// Test the absolute equality with another matrix
        /// </summary>
        /// <param name="other">The other matrix</param>
        /// <param name="tolerance">
        /// the tolerance used in comparing the components
        /// </param>
        /// <returns>
        /// true if the two matrices are equal within specified absolute tolerance;
        /// false if not
        /// </returns>
        /// <exception cref="NullArgumentException">
        /// thrown if other is null
        /// </exception>
        public bool EqualsWithinAbsoluteTolerance(Matrix3x4 other, double tolerance)
        {
            // The translation is tested first, and the 3x3 part is tested only when the
            // translations match.
            if (null == other) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            else if (!_TranslationVector.EqualsWithinAbsoluteTolerance(other._TranslationVector, tolerance)) return false;
            else if (!_Matrix.EqualsWithinAbsoluteTolerance(other._Matrix, tolerance)) return false;
            else return true;
        }

        /// <summary>
        /// Test the absolute equality with another matrix using default tolerance
        /// </summary>
        /// <param name="other">The other matrix</param>
        /// <returns>
        /// true if the two matrices are equal within the default tolerance;
        /// </returns>
        /// <exception cref="NullArgumentException">
        /// thrown if other is null
        /// </exception>
        public bool EqualsWithinAbsoluteTolerance(Matrix3x4 other)
        {
            // The absolute test defaults to Tolerances.Length, but the relative test below
            // defaults to Tolerances.Epsilon.
            return EqualsWithinAbsoluteTolerance(other, Tolerances.Length);
        }

        /// <summary>
        /// Test if the vector has proportional or almost zero components within tolerance
        /// </summary>
        /// <param name="other">The other matrix</param>
        /// <param name="epsilon">
        /// the tolerance used
        /// </param>
        /// <returns>
        /// true is the two matrixes are equal within the relative tolerance; false if not
        /// </returns>
        /// <exception cref="NullArgumentException">
        /// thrown if other is null
        /// </exception>
        public bool EqualsWithinRelativeTolerance(Matrix3x4 other, double epsilon)
        {
            if (null == other) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            else if (!_TranslationVector.EqualsWithinRelativeTolerance(other._TranslationVector, epsilon)) return false;
            else if (!_Matrix.EqualsWithinRelativeTolerance(other._Matrix, epsilon)) return false;
            else return true;
        }

        /// <summary>
        /// Test if the vector has proportional or almost zero components using default tolerance
        /// </summary>
        /// <param name="other">The other matrix</param>
        /// <returns>
        /// true if the two matrices are equal within the relative tolerance using the default
        /// tolerance
        /// </returns>
        /// <exception cref="NullArgumentException">
        /// thrown if other is null
        /// </exception>
        public bool EqualsWithinRelativeTolerance(Matrix3x4 other)
        {
            return EqualsWithinRelativeTolerance(other, Tolerances.Epsilon);
        }



        //---------------------------------------------------------------------
        // Member Data Access
        //---------------------------------------------------------------------
        /// <summary>
        /// Component access
        /// </summary>
        /// <param name="rowIndex">row index (0-2)</param>
        /// <param name="columnIndex">column index (0-3 column index 3 = translation)</param>
        /// <returns>The corresponding component</returns>
        /// <exception cref="IndexOutOfRangeException">
        /// thrown if either component index is out of range.
        /// </exception>
        public double this[int rowIndex, int columnIndex]
        {
            get
            {

                // Any column index of 3 or more reads the translation, and the row index is passed
                // through unchanged.
                if (columnIndex < 3)
                    return _Matrix[rowIndex, columnIndex];
                return _TranslationVector[rowIndex];
            }
            set
            {
                if (columnIndex < 3)
                    _Matrix[rowIndex, columnIndex] = value;
                else
                    _TranslationVector[rowIndex] = value;
            }
        }

        /// <summary>
        /// Component access
        /// </summary>
        /// <param name="index">index (0-11)</param>
        /// <returns>The corresponding component value</returns>
        /// <exception cref="IndexOutOfRangeException">
        /// thrown if the component index is out of range.
        /// </exception>
        public double this[int index]
        {
            get 
            {
                // The flat index follows the row layout of Array(). For example, index 7 gives row
                // 1, column 3, which is the Y of the translation.
                int i = index / 4;
                int j = index % 4;
                return (j < 3) ? _Matrix[i, j] : _TranslationVector[i];
            }
            set
            {
                int i = index / 4;
                int j = index % 4;
                if (j < 3)
                    _Matrix[i, j] = value;
                else
                    _TranslationVector[i] = value;
            }
        }

        //---------------------------------------------------------------------
        // Multiplication with vector
        //---------------------------------------------------------------------
        /// <summary>
        ///  Multiplication with vector
        /// </summary>
        /// <param name="matrix">The matrix</param>
        /// <param name="vector">The vector</param>
        /// <returns>The resulting vector V'=M*V</returns>
        /// <exception cref="NullArgumentException">
        /// thrown if matrix is null
        /// </exception>
        public static Vector3D operator*(Matrix3x4 matrix, Vector3D vector)
        {
            if (null == matrix) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            // A vector is a direction, so only the 3x3 part applies and the translation is never
            // added. Points go through the Point3D overload instead.
            return matrix.Matrix * vector;
        }

        /// <summary>
        ///  Multiplication with vector
        /// </summary>
        /// <param name="matrix">The matrix</param>
        /// <param name="vector">The vector</param>
        /// <returns>The resulting vector V'=M*V</returns>
        /// <exception cref="NullArgumentException">
        /// thrown if matrix is null
        /// </exception>
        public static Vector3D Multiply(Matrix3x4 matrix, Vector3D vector)
        {
            return matrix * vector;
        }

        /// <summary>
        /// Multiply two transforms
        /// Composition tA * tB = tS, such that the transform
        /// tS*c is equivalent to (tA*(tB*c))
        /// (applying tB and then tA to the vector c)
        /// </summary>
        /// <param name="A">The first transform.</param>
        /// <param name="B">The second transform.</param>
        public static Matrix3x4 operator *(Matrix3x4 A, Matrix3x4 B)
        {
            // The result's 3x3 part is A.M * B.M, and its translation is A.M * B.t + A.t. For
            // example, with A a pure translation (1,0,0) and B a pure translation (0,2,0), the
            // result translates by (1,2,0).
            Matrix3x4 result = new Matrix3x4();
            for (int r = 0; 3 > r; ++r) {
                for (int c = 0; 4 > c; ++c) {
                    double sum = 0.0;
                    for (int i = 0; 3 > i; ++i) {
                        // Note: A[0][3] or A[1][3] or A[2][3] is the translation,
                        //       B[i][3] doesn't exist
                        sum += A[r, i] * B[i, c];
                    }
                    // In column 3 the sum above uses B's translation. A's own translation is then
                    // added once, because B has no fourth row to carry it.
                    if (c == 3)
                        sum += A[r, 3];
                    result[r, c] = sum;
                }
            }
            return result;
        }

        //---------------------------------------------------------------------
        // Multiplication with point
        //---------------------------------------------------------------------
        /// <summary>
        ///  Multiplication with point
        /// </summary>
        /// <param name="matrix">The matrix</param>
        /// <param name="point">The point</param>
        /// <returns>The resulting point P'=M*P</returns>
        /// <exception cref="NullArgumentException">
        /// thrown if matrix is null
        /// </exception>
        public static Point3D operator*(Matrix3x4 matrix, Point3D point)
        {
            if (null == matrix) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            // Points get the translation added after the 3x3 part, unlike vectors.
            return matrix.Matrix * point + matrix.TranslationVector;
        }

        /// <summary>
        ///  Multiplication with point
        /// </summary>
        /// <param name="matrix">The matrix</param>
        /// <param name="point">The point</param>
        /// <returns>The resulting point P'=M*P</returns>
        /// <exception cref="NullArgumentException">
        /// thrown if matrix is null
        /// </exception>
        public static Point3D Multiply(Matrix3x4 matrix, Point3D point)
        {
            return matrix * point;
        }

        //---------------------------------------------------------------------
        // Scale
        //---------------------------------------------------------------------
        /// <summary>
        /// Scale the matrix with a constant
        /// </summary>
        /// <param name="scale">The scale constant</param>
        public void ScaleMatrix(double scale)
        {
            _Matrix.ScaleMatrix(scale);
            // The translation is scaled too, so the result equals scaling the output: (sM)p + st =
            // s(Mp + t).
            _TranslationVector *= scale;
        }

        //---------------------------------------------------------------------
        // String
        //---------------------------------------------------------------------
        /// <summary>
        /// ToString method for debugging purpose
        /// </summary>
        /// <returns>The matrix in a string format</returns>
        public override string ToString()
        {
            return StringTable.Matrix3x4Format(_Matrix.ToString(), _TranslationVector.ToString());
        }

        //---------------------------------------------------------------------
        // Equal and hash codes
        //---------------------------------------------------------------------
        /// <summary>
        /// Equal test
        /// </summary>
        /// <param name="obj">The other object of the matrix</param>
        /// <returns>true if the two matrix are the same; false if not</returns>
        public override bool Equals(object obj)
        {
            // Any object that is not a Matrix3x4 becomes null here, and the comparison with null
            // then returns false.
            Matrix3x4 matrix = obj as Matrix3x4;
            return Equals(matrix);
        }

        /// <summary>
        /// GetHashCode for hashing
        /// </summary>
        /// <returns>The hash values of components XORed together</returns>
        public override int GetHashCode()
        {
            // The hash combines the hashes of the 3x3 part and the translation.
            int hash = _Matrix.GetHashCode() ^ _TranslationVector.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Clone this matrix
        /// </summary>
        /// <returns>The clone of this matrix</returns>
        public object Clone()
        {
            return new Matrix3x4(this);
        }

        /// <summary>
        /// Tests this matrix against another one
        /// </summary>
        /// <param name="other">other matrix</param>
        /// <returns>the result</returns>
        public bool Equals(Matrix3x4 other)
        {
            return this == other;
        }

        /// <summary>
        /// Comparison method
        /// </summary>
        /// <param name="obj">The other matrix</param>
        /// <returns>0 if equal, -1 if less, 1 if larger</returns>
        public int CompareTo(object obj)
        {
            // A non-Matrix3x4 argument becomes null here, so the typed overload throws
            // NullArgumentException for it rather than returning a value.
            Matrix3x4 matrix = obj as Matrix3x4;
            return CompareTo(matrix);
        }

        /// <summary>
        /// Comparison method
        /// </summary>
        /// <param name="other">The other matrix</param>
        /// <returns>0 if equal, -1 if less, 1 if larger</returns>
        /// <exception cref="NullArgumentException">
        /// thrown if other is null
        /// </exception>
        public int CompareTo(Matrix3x4 other)
        {
            if (null == other) throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

            // The translation decides the order first, and the 3x3 part only breaks ties.
            int ret = _TranslationVector.CompareTo(other._TranslationVector);
            if (ret != 0)
                return ret;
            else
                return _Matrix.CompareTo(other._Matrix);
        }
    }
}
