using System;
using System.Diagnostics;
using System.Linq;
using SelviZa.Exceptions;
using CloudWorx.Net;


namespace SelviZa.LinearAlgebra
{
   /// <summary>
   /// This is a class representing a mathematical matrix.
   /// </summary>
   public class Matrix : ICloneable, IEquatable<Matrix>, IComparable, IComparable<Matrix>
   {
      #region Constructors

      ///<summary>
      ///Create a matrix filled with random values within a given magnitude.
      ///</summary>
      ///<param name="rows">Number of Rows</param>
      ///<param name="columns">Number of Columns</param>
      ///<param name="seed">Random seed</param>
      ///<param name="magnitude">Magnitude of the random values</param>
      ///<returns>Random Matrix</returns>
      public static Matrix Random( int rows, int columns, int seed, double magnitude)
      {
         // The same seed always yields the same values on the same runtime.
         Matrix result = new Matrix(rows, columns);
         System.Random r = new System.Random( seed );
         MathUtilities.RandomWithinRange( result._ValueArray, r, magnitude );
         return result;
      }

      ///<summary>
      ///Create Identity Matrix
      ///</summary>
      ///<param name="rowCount">Number of Rows</param>
      ///<returns>Identity Matrix</returns>
      public static Matrix IdentityMatrix(int rowCount)
      {
         // A rowCount of 0 gives an empty 0x0 matrix.
         Matrix result = new Matrix(rowCount, rowCount, 0.0);

         for (int index = 0; index < rowCount; index++)
            result[index, index] = 1.0;

         return result;
      }

      ///<summary>
      ///Create matrix from row and column counts only.
      ///</summary>
      ///<param name="rows">row count</param>
      ///<param name="columns">column count</param>
      public Matrix(int rows, int columns)
      {
         // A negative product of rows and columns makes the array allocation throw
         // OverflowException.
         SetRowColumnCounts(rows, columns);

         _ValueArray = new double[Size];
      }

      ///<summary>
      ///Create matrix from row and column counts, and initialise all values to a given number.
      ///</summary>
      ///<param name="rows">row count</param>
      ///<param name="columns">column count</param>
      ///<param name="value">initial value</param>
      public Matrix(int rows, int columns, double value)
      {
         SetRowColumnCounts(rows, columns);

         _ValueArray = new double[Size];

         for (int index = 0; index < Size; index++)
            _ValueArray[index] = value;
      }

      ///<summary>
      ///Create matrix from row and column counts.
      ///</summary>
      ///<exception cref="NullArgumentException"> array was null
      ///</exception>
      ///<exception cref="IllegalArgumentException"> size of array and number of rows and 
      /// columns are different
      ///</exception>
      ///<param name="rows">row count</param>
      ///<param name="columns">column count</param>
      ///<param name="values">array of values</param>
      public Matrix(int rows, int columns, double[] values)
      {
         if (values == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         // The length is checked before the counts are stored, so a failed construction never
         // leaves a partly set object.
         if (values.Length != rows * columns)
            throw LGExceptionFactory<IllegalArgumentException>.ConstructFromResource(StringTable.MatrixUnmatchedArraySize);

         SetRowColumnCounts(rows, columns);
         // The values are cloned, so later changes to the caller's array do not affect this
         // matrix.
         _ValueArray = (double[])values.Clone();
      }
      ///<summary>
      ///Create matrix a copy of another matrix.
      ///</summary>
      ///<exception cref="NullArgumentException"> matrix was null
      ///</exception>
      ///<param name="matrix">other matrix</param>
      public Matrix(Matrix matrix)
      {
         if (matrix == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         SetRowColumnCounts(matrix.RowCount, matrix.ColumnCount);
         // Deep copy of the values; the two matrices share no storage.
         _ValueArray = (double[])matrix._ValueArray.Clone();
      }
      #endregion
      

      #region Public Methods
      ///<summary>
      ///Get and set matrix value at the given index.
      ///</summary>
      ///<param name="index">Value index</param>
      public double this[int index]
      {
         // Flat index into the row-major storage, from 0 to Size - 1.
         get { return _ValueArray[index]; }
         
         set { _ValueArray[index] = value; }
      }

      ///<summary>
      ///Get and set matrix value at the given row and column index.
      ///</summary>
      ///<param name="rowIndex">Row index</param>
      ///<param name="columnIndex">Column index</param>
      public double this[int rowIndex, int columnIndex]
      {
         // Only the flat index is bounds-checked, by the array. A column index past the row end
         // reaches into the next row, so [0, 3] of a 3x3 reads [1, 0].
         get { return _ValueArray[rowIndex * ColumnCount + columnIndex]; }

         set { _ValueArray[rowIndex * ColumnCount + columnIndex] = value; }
      }

      ///<summary>
      ///Get a copy of the values array.
      ///</summary>
      ///<returns>Copy of the values array</returns>
      public double[] Array()
      {
         // Returns a copy, so changes to the result never reach this matrix.
         return (double[])_ValueArray.Clone();
      }
      
      ///<summary>
      ///Get row count.
      ///</summary>
      public int RowCount
      {
         get { return _RowCount; }
      }
      

      ///<summary>
      ///Get column count.
      ///</summary>
      public int ColumnCount
      {
         get { return _ColumnCount; }
      }
      
      ///<summary>
      ///Get size of values array.
      ///</summary>
      public int Size
      {
         get { return _Size; }
      }
      
      ///<summary>
      ///Get the smallest row or column count.
      ///</summary>
      public int MinDimension
      {
         get { return Math.Min(RowCount, ColumnCount); }
      }
      

      ///<summary>
      ///Get the largest row or column count.
      ///</summary>
      public int MaxDimension
      {
         get { return Math.Max(RowCount, ColumnCount); }
      }

      ///<summary>
      ///True if matrix is square.
      ///</summary>
      public bool IsSquare
      {
         get { return RowCount == ColumnCount; }
      }

      ///<summary>
      /// Assign this matrix the values of the matrix passed in.
      ///</summary>
      ///<exception cref="NullArgumentException"> matrix was null
      ///</exception>
      ///<exception cref="IllegalArgumentException"> This and other matrix don't have the
      /// same number of rows and columns. 
      ///</exception>
      ///<param name="other">The other matrix</param>
      public void Assign(Matrix other)
      {
         if (other == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         if (other.RowCount != RowCount || other.ColumnCount != ColumnCount)
            throw LGExceptionFactory<IllegalArgumentException>.ConstructFromResource(StringTable.MatrixUnmatchedSize);

         // Copies into the existing array, so every reference to this matrix sees the new values.
         for (int index = 0; index < _ValueArray.Length; index++)
            _ValueArray[index] = other._ValueArray[index];
      }      

      ///<summary>
      ///Test two matrices for equality, whatever are their orientations.
      ///</summary>
      ///<param name="matrix1">First matrix.</param>
      ///<param name="matrix2">Second matrix.</param>
      ///<returns>True if matrix1 equals matrix2.</returns>
      public static bool operator ==(Matrix matrix1, Matrix matrix2)
      {
         // The casts to object avoid calling this operator recursively.
         if ((object)matrix1 == null)
            return (object)matrix2 == null;

         if ((object)matrix2 == null)
            return false;

         // Shapes must match exactly. A 2x3 and a 3x2 with the same stored values are unequal.
         if (matrix1.RowCount != matrix2.RowCount || matrix1.ColumnCount != matrix2.ColumnCount)
            return false;

         // The values are compared with MathUtilities.Compare, not with a tolerance; use the
         // EqualsWithin methods for tolerant comparison.
         return MathUtilities.Compare(matrix1._ValueArray, matrix2._ValueArray) == 0;
      }

      ///<summary>
      ///Test two matrices for inequality, whatever are their orientations.
      ///</summary>
      ///<param name="matrix1">First matrix.</param>
      ///<param name="matrix2">Second matrix.</param>
      ///<returns>True if matrix1 does not equal matrix2.</returns>
      public static bool operator !=(Matrix matrix1, Matrix matrix2)
      {
         return !(matrix1 == matrix2);
      }

      ///<summary>
      /// This matrix is less than the one passed in.
      ///</summary>
      ///<param name="matrix1">First matrix.</param>
      ///<param name="matrix2">Second matrix.</param>
      ///<returns>True if matrix1 is less than matrix2.</returns>
      public static bool operator <(Matrix matrix1, Matrix matrix2)
      {
         // Null sorts before any matrix, and two nulls are not less than each other.
         if (null == matrix1)
         {
            if (null == matrix2)
               return false;

            return true;
         }

         if (null == matrix2)
            return false;

         // True only when CompareTo returns exactly -1.
         return matrix1.CompareTo(matrix2) == -1;
      }

      ///<summary>
      /// This matrix is greater than the one passed in.
      ///</summary>
      ///<param name="matrix1">First matrix.</param>
      ///<param name="matrix2">Second matrix.</param>
      ///<returns>True if matrix1 is greater than matrix2.</returns>
      public static bool operator >(Matrix matrix1, Matrix matrix2)
      {
         // Null is never greater. A non-null matrix is greater than null.
         if (null == matrix1)
         {
            if (null == matrix2)
               return false;

            return false;
         }

         if (null == matrix2)
            return true;

         return matrix1.CompareTo(matrix2) == 1;
      }

      ///<summary>
      /// This matrix equals another within a given tolerance. 
      ///</summary>
      ///<exception cref="NullArgumentException"> matrix was null
      ///</exception>
      ///<param name="other">The other matrix</param>
      ///<param name="tolerance">Absolute tolerance</param>
      ///<returns>True If this matrix equals another within a given tolerance.</returns>
      public bool EqualsWithinAbsoluteTolerance(Matrix other, double tolerance)
      {
         if (null == other)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         return MathUtilities.EqualsWithinAbsoluteTolerance(_ValueArray, other._ValueArray, tolerance);
      }

      ///<summary>
      /// This matrix equals another within the absolute tolerance defined in Tolerances.Length.
      ///</summary>
      ///<exception cref="NullArgumentException"> matrix was null
      ///</exception>
      ///<param name="other">The other matrix</param>
      ///<returns>True If this matrix equals another within a given tolerance.</returns>
      public bool EqualsWithinAbsoluteTolerance(Matrix other)
      {
         return EqualsWithinAbsoluteTolerance(other, Tolerances.Length);
      }

      /// <summary>
      /// This matrix equals another within a percentage ( epsilon )
      /// </summary>
      /// <param name="other">The other matrix</param>
      /// <param name="epsilon">Relative tolerance</param>
      /// <returns>True If this matrix equals another within the relative tolerance.</returns>
      public bool EqualsWithinRelativeTolerance(Matrix other, double epsilon)
      {
         if (null == other)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         return MathUtilities.EqualsWithinRelativeTolerance(_ValueArray, other._ValueArray, epsilon);
      }


      ///<summary>
      /// This matrix equals another within a given tolerance.
      ///</summary>
      ///<exception cref="NullArgumentException"> matrix was null
      ///</exception>
      ///<param name="other">The other matrix</param>
      ///<returns>True If this matrix equals another within a given tolerance.</returns>
      public bool EqualsWithinRelativeTolerance(Matrix other)
      {
         return EqualsWithinRelativeTolerance(other, Tolerances.Epsilon);
      }

      ///<summary>
      ///Returns a string representation of the matrix.
      ///</summary>
      ///<returns>A string representation of the matrix.</returns>
      ///<seealso cref="CloudWorxNet::StringTable::MatrixFormat"/>
      public override string ToString()
      {
         // Only the row and column counts are passed to the format; the values are not included.
         return StringTable.MatrixFormat(RowCount, ColumnCount);
      }
      #endregion

      #region Redefined methods from base class.

      //Compiler warning mask
      #pragma warning disable 658, 659, 660, 661
      /// <summary>
      /// Test if this object is of the same type and same value with the one that is passed in. 
      /// </summary>
      /// <param name="obj">Object to be tested.</param>
      /// <returns>Test result.</returns>
      public override bool Equals(Object obj)
      {
         // Anything that is not a Matrix becomes null, and this non-null instance is never equal
         // to null.
         Matrix matrix = obj as Matrix;
         return Equals(matrix);
      }
      #pragma warning restore 658, 659, 660, 661

      ///<summary>
      /// Return the hashcode of this object. 
      ///</summary>
      ///<returns>hash code</returns>
      public override int GetHashCode()
      {
         // An empty matrix has no values to hash.
         if (Size == 0)
            return 0;

         // Combines element hashes with XOR, which does not depend on the order of the values.
         int hashCode = _ValueArray[0].GetHashCode();
         int size = Size;
         for (int i = 1; i < size - 1; i++)
            hashCode ^= _ValueArray[i].GetHashCode();

         return hashCode;
      }
      #endregion

      #region ICloneable Members
      /// <summary>
      /// Clone a Matrix.
      /// </summary>
      /// <returns>Clone of a matrix</returns>
      public Object Clone()
      {
         // Deep copy through the copy constructor.
         Matrix clonedMatrix = new Matrix(this);
         return clonedMatrix;
      }
      #endregion
      #region IEquatable<Matrix> Members

      /// <summary>
      /// Test if two matrices are equal
      /// </summary>
      /// <param name="other">The other matrix</param>
      /// <returns>Return true if the two are equal</returns>
      public bool Equals(Matrix other)
      {
         return this == other;
      }

      #endregion

      #region IComparable<Matrix> Members

      ///<summary>
      ///Compares this matrix with the given matrix.
      ///</summary>
      ///<exception cref="NullArgumentException"> other matrix was null
      ///</exception>
      ///<param name="obj">Matrix with which to be compared.</param>
      ///<returns>Returns a signed integer that indicates whether this matrix is less 
      ///than (-1), equal to (0), or greater than (1) the given matrix.
      ///</returns>
      public int CompareTo(Object obj)
      {
         // A non-Matrix argument becomes null here, so it throws NullArgumentException rather than
         // returning a result.
         Matrix matrix = obj as Matrix;
         return CompareTo(matrix);
      }
      
      ///<summary>
      ///Compares this matrix with the one that is passed in (unboxing).
      ///</summary>
      ///<exception cref="NullArgumentException"> other matrix was null
      ///</exception>
      ///<param name="other">Matrix that is to be compared with.</param>
      ///<returns>Returns a signed integer that indicates whether this matrix is less 
      ///than (-1), equal to (0), or greater than (1) the given matrix.
      ///</returns>
      public int CompareTo(Matrix other)
      {
         if (null == other)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

          // Ordering goes by row count first, then column count, then values, so a 2x5 sorts
          // before a 3x1.
          if (RowCount < other.RowCount) return -1;
          else if (RowCount > other.RowCount) return 1;
          else if (ColumnCount < other.ColumnCount) return -1;
          else if (ColumnCount > other.ColumnCount) return 1;

         return MathUtilities.Compare(_ValueArray, other._ValueArray);
      }
      #endregion

      #region Static Operators

      ///<summary>
      ///Negate matrix.
      ///</summary>
      ///<exception cref="NullArgumentException"> matrix was null
      ///</exception>
      ///<param name="matrix">Matrix to be negated</param>
      ///<returns>Negated matrix</returns>
      public static Matrix operator -(Matrix matrix)
      {
         if (null == matrix)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         int rowCount = matrix.RowCount;
         int columnCount = matrix.ColumnCount;
         Matrix result = new Matrix(rowCount, columnCount);

         for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
         {
            for (int colIndex = 0; colIndex < columnCount; colIndex++)
            {
               result[rowIndex, colIndex] = -matrix[rowIndex, colIndex];
            }
         }
         return result;
      }

      ///<summary>
      ///Negate the matrix passed in.
      ///</summary>
      ///<exception cref="NullArgumentException"> matrix was null
      ///</exception>
      ///<param name="matrix">The matrix that is to be negated.</param>
      ///<returns>The negated matrix.</returns>
      public static Matrix Negate(Matrix matrix)
      {
         return -matrix;
      }


      ///<summary>
      ///Get the row at the given index.
      ///</summary>
      ///<param name="rowIndex">Row index.</param>
      ///<returns>Row vector.</returns>
      public Vector Row(int rowIndex)
      {
         Vector vector = new Vector(ColumnCount);
         // rowIndex is not checked separately. Any index outside 0..RowCount-1 gives a flat index
         // outside the array and throws IndexOutOfRangeException.
         for (int i = ColumnCount * rowIndex, j = 0; j < ColumnCount; ++j, ++i)
            vector[j] = _ValueArray[i];

         return vector;
      }

      ///<summary>
      ///Set the row at the given index to the one that is passed in.
      ///</summary>
      ///<exception cref="IllegalArgumentException"> vector is not of the same lengh as other rows 
      ///</exception>
      ///<exception cref="NullArgumentException"> vector was null
      ///</exception>
      ///<param name="rowIndex">Row index.</param>
      ///<param name="vector">Vector to set.</param>
      public void SetRow(int rowIndex, Vector vector)
      {
         if (vector == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         if (vector.Size != ColumnCount)
            throw LGExceptionFactory<IllegalArgumentException>.ConstructFromResource(StringTable.VectorUnmatchedSize);

         // Rows are contiguous, so the new values are written to one run of ColumnCount entries.
         int resultIndex = ColumnCount * rowIndex;

         for (int i = 0; i < ColumnCount; i++, resultIndex++)
            _ValueArray[resultIndex] = vector[i];
      }

      ///<summary>
      ///Get the column at the given index.
      ///</summary>
      ///<param name="columnIndex">column index</param>
      ///<returns>Column vector</returns>
      public Vector Column(int columnIndex)
      {
         Vector vector = new Vector(RowCount);
         // Steps down a column by ColumnCount. A columnIndex outside 0..ColumnCount-1 always ends
         // outside the array and throws IndexOutOfRangeException.
         for (int i = columnIndex, j = 0; j < RowCount; ++j, i += ColumnCount)
            vector[j] = _ValueArray[i];

         return vector;
      }

      ///<summary>
      /// Set the column at the given index to the one that was 
      /// passed in. 
      ///</summary>
      ///<exception cref="IllegalArgumentException"> size of the column differs from size of mathematical vector 
      ///</exception>
      ///<exception cref="NullArgumentException"> vector is null
      ///</exception>
      ///<param name="columnIndex">column index</param>
      ///<param name="vector">vector of new column values</param>
      public void SetColumn(int columnIndex, Vector vector)
      {
         if (vector == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         if (vector.Size != RowCount)
            throw LGExceptionFactory<IllegalArgumentException>.ConstructFromResource(StringTable.VectorUnmatchedSize);

         int index = columnIndex;

         // Entries of a column are ColumnCount apart in storage.
         for (int i = 0; i < RowCount; i++, index += ColumnCount)
            _ValueArray[index] = vector[i];
      }

      /// <summary>
      /// Adds two matrices.
      /// </summary>
      /// <exception cref="NullArgumentException"> matrix1 or matrix2 were null </exception>
      /// <exception cref="IllegalArgumentException"> matrix1 and matrix2 are not of the same size </exception>
      /// <param name="matrix1">First matrix.</param>
      /// <param name="matrix2">Second matrix.</param>
      /// <returns>Matrix sum.</returns>
      public static Matrix operator +(Matrix matrix1, Matrix matrix2)
      {
         if (matrix1 == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         if (matrix2 == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         // Only the element counts are compared. The values are combined in storage order and the
         // result takes matrix1's shape.
         if (matrix1.Size != matrix2.Size)
            throw LGExceptionFactory<IllegalArgumentException>.ConstructFromResource(StringTable.MatrixUnmatchedSize);

         int size = matrix1.Size;
         Matrix result = new Matrix(matrix1.RowCount, matrix1.ColumnCount);

         for(int i = 0; i < size; ++i)
            result._ValueArray[i] = matrix1._ValueArray[i] + matrix2._ValueArray[i];

         return result;
      }

      /// <summary>
      /// Adds two matrices - duplicative of +.
      /// </summary>
      /// <exception cref="NullArgumentException"> matrix1 or matrix2 were null </exception>
      /// <exception cref="IllegalArgumentException"> matrix1 and matrix2 are not of the same size </exception>
      /// <param name="matrix1">First matrix.</param>
      /// <param name="matrix2">Second matrix.</param>
      /// <returns>Matrix sum.</returns>
      public static Matrix Add(Matrix matrix1, Matrix matrix2)
      {
         return matrix1 + matrix2;
      }

      /// <summary>
      /// Adds matrix and value.
      /// </summary>
      /// <exception cref="NullArgumentException"> matrix was null </exception>
      /// <param name="matrix">Matrix</param>
      /// <param name="value">Value</param>
      /// <returns>Matrix + value</returns>
      public static Matrix operator +(Matrix matrix, double value)
      {
         if (matrix == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         int size = matrix.Size;
         Matrix result = new Matrix(matrix.RowCount, matrix.ColumnCount);

         // The value is added to every entry, not only to the diagonal.
         for (int index = 0; index < size; index++)
            result._ValueArray[index] = matrix._ValueArray[index] + value;

         return result;
      }

      /// <summary>
      /// Adds matrix and value.
      /// </summary>
      /// <exception cref="NullArgumentException"> matrix was null </exception>
      /// <param name="matrix">Matrix</param>
      /// <param name="value">Value</param>
      /// <returns>Matrix + value</returns>
      public static Matrix Add(Matrix matrix, double value)
      {
         return matrix + value;
      }

      /// <summary>
      /// Subtracts matrix2 from matrix1.
      /// </summary>
      /// <exception cref="NullArgumentException"> matrix1 or matrix2 were null </exception>
      /// <exception cref="IllegalArgumentException"> matrix1 and matrix2 are not of the same size </exception>
      /// <param name="matrix1">First matrix.</param>
      /// <param name="matrix2">Second matrix.</param>
      /// <returns>Matrix subtraction.</returns>
      public static Matrix operator -(Matrix matrix1, Matrix matrix2)
      {
         if (matrix1 == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         if (matrix2 == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         if (matrix1.Size != matrix2.Size)
            throw LGExceptionFactory<IllegalArgumentException>.ConstructFromResource(StringTable.MatrixUnmatchedSize);

         int size = matrix1.Size;
         Matrix result = new Matrix(matrix1.RowCount, matrix1.ColumnCount);

         for (int i = 0; i < size; ++i)
            result._ValueArray[i] = matrix1._ValueArray[i] - matrix2._ValueArray[i];

         return result;
      }

      /// <summary>
      /// Subtracts two matrices - duplicative of -.
      /// </summary>
      /// <exception cref="NullArgumentException"> matrix1 or matrix2 were null </exception>
      /// <exception cref="IllegalArgumentException"> matrix1 and matrix2 are not of the same size </exception>
      /// <param name="matrix1">First matrix.</param>
      /// <param name="matrix2">Second matrix.</param>
      /// <returns>Matrix subtraction.</returns>
      public static Matrix Subtract(Matrix matrix1, Matrix matrix2)
      {
         return matrix1 - matrix2;
      }

      /// <summary>
      /// Subtracts matrix and a value.
      /// </summary>
      /// <exception cref="NullArgumentException"> matrix was null </exception>
      /// <param name="matrix">Matrix</param>
      /// <param name="value">Value</param>
      /// <returns>Matrix - value</returns>
      public static Matrix operator -(Matrix matrix, double value)
      {
         if (matrix == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         int size = matrix.Size;
         Matrix result = new Matrix(matrix.RowCount, matrix.ColumnCount);

         for (int index = 0; index < size; index++)
            result._ValueArray[index] = matrix._ValueArray[index] - value;

         return result;
      }

      /// <summary>
      /// Subtracts matrix and a value
      /// </summary>
      /// <exception cref="NullArgumentException"> matrix was null </exception>
      /// <param name="matrix">Matrix</param>
      /// <param name="value">Value</param>
      /// <returns>Matrix - value</returns>
      public static Matrix Subtract(Matrix matrix, double value)
      {
         return matrix - value;
      }

      ///<summary>
      /// Multiplies matrix by a scale.
      ///</summary>
      ///<exception cref="NullArgumentException"> matrix was null </exception>
      ///<param name="matrix">Matrix</param>
      ///<param name="scale">Scaling factor</param>
      ///<returns>Scaled matrix</returns>
      public static Matrix operator *(Matrix matrix, double scale)
      {
         if (matrix == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         int size = matrix.Size;
         Matrix result = new Matrix(matrix.RowCount, matrix.ColumnCount);

         for (int index = 0; index < size; index++)
            result._ValueArray[index] = matrix._ValueArray[index] * scale;

         return result;
      }

      /// <summary>
      /// Multiplies matrix by a scale.
      /// </summary>
      /// <exception cref="NullArgumentException"> matrix was null </exception>
      /// <param name="matrix">Matrix</param>
      /// <param name="scale">Scaling factor</param>
      /// <returns>Scaled matrix</returns>
      public static Matrix Multiply(Matrix matrix, double scale)
      {
         return matrix * scale;
      }

      /// <summary>
      /// Scales the matrix by a given value.
      /// </summary>
      /// <exception cref="NullArgumentException"> matrix was null </exception>
      /// <param name="scale">Scaling factor</param>
      /// <param name="matrix">Matrix</param>
      /// <returns>Scaled matrix</returns>
      public static Matrix operator *(double scale, Matrix matrix)
      {
         return matrix * scale;
      }

      /// <summary>
      /// Scales the matrix by a given value.
      /// </summary>
      /// <exception cref="NullArgumentException"> matrix was null </exception>
      /// <param name="scale">Scaling factor</param>
      /// <param name="matrix">Matrix</param>
      /// <returns>Scaled matrix</returns>
      public static Matrix Multiply(double scale, Matrix matrix)
      {
         return matrix * scale;
      }

      /// <summary>
      /// Divide Matrix by divisor.
      /// </summary>
      /// <exception cref="NullArgumentException"> matrix was null </exception>
      /// <param name="matrix">Matrix</param>
      /// <param name="divisor">Divisor</param>
      /// <returns>Matrix divided by divisor</returns>
      public static Matrix operator /(Matrix matrix, Double divisor)
      {
         // Multiplies by the reciprocal, so the last bit can differ from dividing each entry. A
         // zero divisor throws nothing: the reciprocal is infinity, non-zero entries become
         // ±infinity and zero entries become NaN.
         return matrix * (1.0 / divisor);
      }

      /// <summary>
      /// Divide Matrix by divisor
      /// </summary>
      /// <exception cref="NullArgumentException"> matrix was null </exception>
      /// <param name="matrix">Matrix</param>
      /// <param name="divisor">Divisor</param>
      /// <returns>Matrix divided by divisor</returns>
      public static Matrix Divide(Matrix matrix, double divisor)
      {
         return matrix / divisor;
      }

      /// <summary>
      /// Multiplies this matrix with a vector 
      /// </summary>
      /// <exception cref="NullArgumentException"> vector is null </exception>
      /// <exception cref="IllegalArgumentException"> matrix and vector are not of the same length </exception>
      /// <param name="vector">vector</param>
      public Vector Multiply(Vector vector)
      {
         return this * vector;
      }

      /// <summary>
      /// Multiplies the matrix with a vector.
      /// </summary>
      /// <exception cref="NullArgumentException"> matrix or vector are null </exception>
      /// <exception cref="IllegalArgumentException"> matrix and vector are not of the same length </exception>
      /// <param name="matrix">Matrix</param>
      /// <param name="vector">vecor</param>
      public static Vector operator *(Matrix matrix, Vector vector)
      {
         if (matrix == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullMatrixArgument);

         if (vector == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullVectorArgument);

         if ( matrix.ColumnCount != vector.Size )
            throw LGExceptionFactory<IllegalArgumentException>.ConstructFromResource(StringTable.VectorUnmatchedSize);

         Vector result = new Vector(matrix.RowCount);

         // index is not reset per row. Row-major storage puts row i's entries directly after row
         // i-1's, so it simply keeps counting.
         int index = 0;
         for (int i = 0; i < matrix.RowCount; i++)
         {
            double value = 0.0;
            for (int j = 0; j < matrix.ColumnCount; j++, index++)
            {
               value += matrix._ValueArray[index] * vector[j];
            }

            result[i] = value;
         }

         return result;
      }

      /// <summary>
      /// Multiplies the matrix with a vector.
      /// </summary>
      /// <exception cref="NullArgumentException"> matrix or vector are null </exception>
      /// <exception cref="IllegalArgumentException"> matrix and vector are not of the same length </exception>
      /// <param name="matrix">Matrix</param>
      /// <param name="vector">vector</param>
      public static Vector Multiply(Matrix matrix, Vector vector)
      {
         return matrix * vector;
      }

      /// <summary>
      /// Inverses this matrix.
      /// </summary>
      /// <exception cref="SingularityException"> one or more of the diagonal values in the L matrix is zero</exception>
      /// <returns>Inverted matrix</returns>
      public Matrix Inverse
      {
         get
         {
            // Solves this * X = I. A square matrix yields the inverse. A matrix with more rows
            // than columns goes through QR and yields the ColumnCount x RowCount least-squares
            // solution. Every read runs a full decomposition, so cache the result if it is used
            // repeatedly.
            return Solve( IdentityMatrix( RowCount ) );
         }
      }

      /// <summary>
      /// Multiplies matrix1 with matrix2 
      /// </summary>
      /// <exception cref="NullArgumentException"> matrix1 or/and matrix2 are null </exception>
      /// <exception cref="IllegalArgumentException"> column count of matrix1 differs from row count of matrix2 </exception>
      /// <param name = "matrix1">first matrix</param>
      /// <param name = "matrix2">second matrix</param>
      public static Matrix operator *(Matrix matrix1, Matrix matrix2)
      {
         if (matrix1 == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         if (matrix2 == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         // This is the shared inner dimension: matrix1's column count, which must equal matrix2's
         // row count. A 2x3 times a 3x4 gives a 2x4.
         int column1RowCount = matrix1.ColumnCount;

         if (column1RowCount != matrix2.RowCount)
            throw LGExceptionFactory<IllegalArgumentException>.ConstructFromResource(StringTable.MatrixColumnRowUnmatched);

         int firstRowCount = matrix1.RowCount;
         int lastColumnCount = matrix2.ColumnCount;

         Matrix X = new Matrix(firstRowCount, lastColumnCount, 0.0);

         // Column j of matrix2 is copied once per j, so the inner loop reads it contiguously
         // instead of striding through matrix2.
         Vector rightVector = new Vector(column1RowCount);

         for (int j = 0; j < lastColumnCount; j++)
         {
            // Load right-hand column vector.
            for (int k = 0; k < column1RowCount; k++) rightVector[k] = matrix2[k, j];

            for (int i = 0; i < firstRowCount; i++)
            {
               // Start of row i of matrix1 in the row-major storage.
               int index = i * column1RowCount;
               double value = 0.0;
               for (int k = 0; k < column1RowCount; k++)
                  value += matrix1[index + k] * rightVector[k];

               X[i, j] = value;
            }
         }
         return X;
      }

      /// <summary>
      /// Multiplies matrix1 with matrix2 
      /// </summary>
      /// <exception cref="NullArgumentException"> matrix1 or/and matrix2 are null </exception>
      /// <exception cref="IllegalArgumentException"> column count of matrix1 differs from row count of matrix2 </exception>
      /// <param name = "matrix1">first matrix</param>
      /// <param name = "matrix2">second matrix</param>
      public static Matrix Multiply(Matrix matrix1, Matrix matrix2)
      {
         return matrix1 * matrix2;
      }

      /// <summary>
      /// Matrix transpose.
      /// </summary>
      /// <returns>Transposed matrix</returns>
      public Matrix Transpose()
      {
         Matrix result = new Matrix(ColumnCount, RowCount);

         // Reads the source in storage order, with index tracking the flat position, and writes
         // element [i, j] to [j, i] of the ColumnCount x RowCount result.
         int index = 0;
         for (int i = 0; i < RowCount; i++)
         {
            for (int j = 0; j < ColumnCount; ++j, ++index)
               result[j, i] = _ValueArray[index];
         }
         return result;
      }

      /// <summary>
      /// Matrix trace.
      /// </summary>
      /// <returns>Trace of the matrix</returns>
      public double Trace
      {
         get
         {
            double result = 0.0;

            // For a non-square matrix it sums only the first MinDimension diagonal entries: for a
            // 2x3 that is [0,0] + [1,1]. An empty matrix gives 0.0.
            for (int index = 0, size = MinDimension; index < size; index++)
               result += this[index, index];

            return result;
         }
      }

      ///<summary>
      /// Solves matrix * vector = rightHandSideVector.
      ///</summary>
      ///<exception cref="NullArgumentException"> the right hand side vector was null </exception>
      ///<exception cref="IllegalArgumentException"> matrix row count and rigth hand vector size were not the same</exception>
      ///<exception cref="SingularityException"> if one or more of the diagonal values in the L matrix is zero</exception>
      ///<param name="rightHandSideVector">Vector.</param>
      ///<returns>The sought value.</returns>
      public Vector Solve(Vector rightHandSideVector)
      {
         if (rightHandSideVector == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         // Wraps the vector so that both overloads share one solve path.
         Vector[] tmp = { rightHandSideVector };

         tmp = Solve(tmp);
         return tmp[0];
      }

      ///<summary>
      /// Solves matrix * vector = right hand side vector for all right hand side vectors.
      /// The row count of the vectors must equal the row count of the matrix.
      ///</summary>
      ///<exception cref="NullArgumentException"> the right hand side vectors were null </exception>
      ///<exception cref="IllegalArgumentException"> matrix row count and rigth hand vector size were not the same</exception>
      ///<exception cref="SingularityException"> if one or more of the diagonal values in the L matrix is zero</exception>
      ///<param name="rightHandSideVectors">Array of vectors.</param>
      ///<returns>The vector array of the sought values.</returns>
      public Vector[] Solve(Vector[] rightHandSideVectors)
      {
         if (rightHandSideVectors == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         // Only the first right hand side is checked against RowCount. Every other vector in the
         // array must have the same size.
         int rightHandSideCount = rightHandSideVectors.Length;

         // An empty right hand array cannot be solved.
         if (rightHandSideCount == 0)
            throw LGExceptionFactory<IllegalArgumentException>.ConstructFromResource(StringTable.SolveEmpty);

         // Check if the right hand side vectors are empty
         if (rightHandSideVectors[0].Size == 0)
            throw LGExceptionFactory<IllegalArgumentException>.ConstructFromResource(StringTable.SolveEmptyRows);

         // Check the right hand side matches the row count.
         if (rightHandSideVectors[0].Size != RowCount)
            throw LGExceptionFactory<IllegalArgumentException>.ConstructFromResource(StringTable.SolveUnmatchedRows);

         Vector[] solutionVectors = null;

         // If the matrix is square use LU methods.
         if (IsSquare)
         {
            int[] pivotIndexes;
            int pivotSign;
            // The decomposition is computed once and shared by all right hand sides.
            Matrix luDecomposition = LowerUpperDecompose(out pivotIndexes, out pivotSign);
            solutionVectors = luDecomposition.SolveLowerUpperDecomposition(rightHandSideVectors, pivotIndexes);
         }
         // If we have more equations than unkowns then we use QR methods.
         else
         {
            Vector diagonalVector;
            // Least squares: for more rows than columns, the result minimises the norm of matrix *
            // x - b.
            Matrix qrDecomposition = QrDecomposition(out diagonalVector);
            solutionVectors = qrDecomposition.SolveQrDecomposition(rightHandSideVectors, diagonalVector);
         }

         return solutionVectors;
      }

      ///<summary>
      /// Solves matrix * results =  rightHandSide for the results.
      /// The row count of the rightHandSide matrix must equal the row count of the matrix.
      ///</summary>
      ///<exception cref="NullArgumentException"> the right hand side matrix was null </exception>
      ///<exception cref="SingularityException"> if one or more of the diagonal values in the L matrix is zero</exception>
      ///<param name="rightHandSideMatrix">rightHandSideMatrix.</param>
      ///<returns>The sought value.</returns>
      public Matrix Solve(Matrix rightHandSideMatrix)
      {
         if (rightHandSideMatrix == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         int columnCount = rightHandSideMatrix.ColumnCount;

         // Each column of the right hand side matrix is solved as a separate system.
         Vector[] rightHandSide = new Vector[columnCount];
         
         for (int i = 0; i < columnCount; i++)
            rightHandSide[i] = rightHandSideMatrix.Column(i);

         rightHandSide = Solve( rightHandSide );

         // One row per unknown and one column per right hand side. A 4x3 matrix with a 4x2 right
         // hand side gives a 3x2 result.
         Matrix result = new Matrix( ColumnCount, rightHandSideMatrix.ColumnCount );
         for (int i = 0; i < columnCount; i++)
            result.SetColumn( i, rightHandSide[i] );

         return result;
      }

      #endregion //Operators
     #region Private Methods

      ///<summary>
      /// Set the row and column counts.
      ///</summary>
      ///<param name="rows">row count</param>
      ///<param name="columns">column count</param>
      private void SetRowColumnCounts(int rows, int columns)
      {
         _RowCount = rows;
         _ColumnCount = columns;
         // Size is cached here and must equal _ValueArray.Length. The product is computed in C#'s
         // default unchecked context, so a product above int.MaxValue wraps.
         _Size = rows * columns;
      }

      ///<summary>
      /// Perform Lower-Upper Decomposition. The matrix must be square. This function will
      /// not throw a SigularityException, but can leave a 0.0 value on the the diagonal 
      /// part of the returned matrix i.e. [ i , i ].
      ///</summary>
      Matrix LowerUpperDecompose(out int[] pivotIndexes, out int pivotSign)
      {
         // Works on a copy, so this matrix is left unchanged. The result packs both factors into
         // one matrix: L lies strictly below the diagonal, with its unit diagonal implied and not
         // stored, and U lies on and above the diagonal.
         Matrix matrix = new Matrix(this);

         int rows = RowCount;
         int columns = ColumnCount;

         pivotSign = 1;
         // pivotIndexes[i] is the original row that now sits at row i. For example, after rows 0
         // and 2 of a 3x3 are swapped it holds {2, 1, 0}.
         pivotIndexes = new int[rows];

         for (int index = 0; index < rows; index++)
            pivotIndexes[index] = index;

         // Scratch column reused for every column, so only one vector is allocated for the whole
         // decomposition.
         Vector vector = new Vector(rows);

         for (int columnIndex  = 0; columnIndex < columns; ++columnIndex)
         {
            // Copy column into vector. Get vector from the matrix to avoid swapping columns.
            for (int i = 0; i < rows; i++)
               vector[i] = matrix[i, columnIndex];

            // Prepare apply transformation to get U.
            for (int i = 0; i < rows; i++)
            {
               // Row i can only use the L entries left of both the diagonal and the current
               // column. Rows at or above the diagonal become U entries, and rows below become
               // values still to be divided by the pivot.
               int size = Math.Min(i, columnIndex);

               double result = 0.0;
               for (int j = 0; j < size; j++)
                  result += matrix[i, j] * vector[j];

               // Writes the reduced value to both vector and matrix. A later row i in this same
               // pass reads vector[j] for j < i and needs the already reduced value, not the
               // original one.
               matrix[i, columnIndex] = vector[i] -= result;
            }

            // Find pivot by comparing absolute values. 
            int pivotIndex = columnIndex;
            // Partial pivoting picks the largest magnitude at or below the diagonal. Dividing by
            // the largest available value limits the growth of rounding error.
            for (int index = columnIndex + 1; index < rows; index++)
            {
               if (Math.Abs(vector[index]) > Math.Abs(vector[pivotIndex]))
                  pivotIndex = index;
            }

            // Swap the rows if the pivot index is different to the column index.
            if (pivotIndex != columnIndex)
            {
               // Swap row values in matrix
               for (int index = 0; index < columns; index++)
               {
                  // Whole rows are swapped, including the L multipliers already stored to the
                  // left, so L stays consistent with the row order in pivotIndexes.
                  double tempValue = matrix[pivotIndex, index];
                  matrix[pivotIndex, index] = matrix[columnIndex, index];
                  matrix[columnIndex, index] = tempValue;
               }

               // Swap pivot index values
               int tempInt = pivotIndexes[pivotIndex];
               pivotIndexes[pivotIndex] = pivotIndexes[columnIndex];
               pivotIndexes[columnIndex] = tempInt;

               // Flips on every swap, so it ends as the sign of the row permutation: +1 for an
               // even number of swaps, -1 for an odd number.
               pivotSign = -pivotSign;
            }

            // Compute multipliers.
            if (columnIndex < rows)
            {
               // A zero pivot is left in place without an exception. The solve step checks the
               // diagonal and raises SingularityException there.
               if (matrix[columnIndex, columnIndex] != 0.0)
               {
                  // Multiplying by one reciprocal replaces a division per row.
                  double divisor = 1.0 / matrix[columnIndex, columnIndex];

                  // Apply divisor for all rows below the diagonal.
                  for (int index = columnIndex + 1; index < rows; index++)
                     matrix[index, columnIndex] *= divisor;
               }
            }
         }
         return matrix;
      }

     ///<summary>
     /// Solves matrix * vector = bVectorArray.
     ///</summary>
     ///<exception cref="NullArgumentException"> the right hand side vector was null </exception>
     ///<exception cref="SingularityException"> if one or more of the diagonal values in the LU matrix is zero</exception>
     ///<param name="bVectorArray">Array of vectors.</param>
     ///<param name="pivotIndexes">Array of pivot indexes.</param>
     ///<returns>The sought value vector array.</returns>
      private Vector[] SolveLowerUpperDecomposition(Vector[] bVectorArray, int[] pivotIndexes)
      {
         if (bVectorArray == null || pivotIndexes == null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         // Only an exact 0.0 on the U diagonal is rejected, and this happens before any work. A
         // very small pivot passes and can yield very large values.
         for (int index = 0; index < ColumnCount; index++)
         {
            if (this[index, index] == 0.0)
               throw LGExceptionFactory<SingularityException>.ConstructFromResource(StringTable.SingularMatrix);
         }

         int rowCount = RowCount;
         int columnCount = ColumnCount;
         Vector[] solution = new Vector[bVectorArray.Length];

         // Copy vectors in proper order according to pivot indexes
         for (int index = 0; index < bVectorArray.Length; index++)
         {
            // The caller's vectors are only read. The solutions are built in new vectors.
            Vector tempVector = bVectorArray[ index ];
            solution[index] = new Vector(rowCount);
            Vector vector = solution[index];
            // Applies the row permutation from the decomposition: entry i takes
            // b[pivotIndexes[i]]. With {2, 1, 0}, b = (7, 8, 9) becomes (9, 8, 7).
            for (int i = 0; i < rowCount; i++)
            {
               int  pivotIndex = pivotIndexes[i];
               vector[i] = tempVector[pivotIndex];
            }
         }

         // Solve L*Y = B(piv,:) for all right hand side vectors.
         for (int column = 0; column < bVectorArray.Length; column++)
         {
            Vector vector = solution[column];
            // Forward substitution with the implied unit diagonal of L, so no division is needed.
            // Each finished entry i is eliminated from all entries below it.
            for (int i = 0; i < columnCount; i++)
            {
               for (int j = i + 1; j < columnCount; j++)
               {
                  vector[j] -= vector[i] * this[j, i];
               }
            }
         }

         // Solve U*X = Y for all right hand vectors.
         for (int i = columnCount - 1; i >= 0; i--)
         {
            // Back substitution runs from the last row upwards, because row i needs the final
            // values of all rows below it. The diagonal read here is U's.
            double temp = 1.0 / this[i, i];

            for (int col = 0; col < bVectorArray.Length; col++)
            {
               solution[col][i] *= temp;
            }

            for (int col = 0; col < bVectorArray.Length; col++)
            {
               Vector vector = solution[col];
               double value = vector[i];
               
               // Removes the finished unknown i from every row above it before those rows are
               // divided.
               for (int k = 0; k < i; k++)
               {
                  vector[k] -= value * this[k, i];
               }
            }
         }
         return solution;
      }

      /// <summary>
      /// Perform a QR decomposition on this matrix. The matrix must have at least as many rows as 
      /// columns.
      /// </summary>
      /// <returns>QR matrix</returns>
      /// <seealso cref="Matrix::JAMA::QRDecomposition::get_QRDecomposition()"/>
      Matrix QrDecomposition(out Vector diagonalVector)
      {
         // Householder QR on a copy. After the loop, each column holds its Householder vector from
         // the diagonal down, the strict upper triangle holds R, and R's diagonal is returned
         // separately in diagonalVector.
         Matrix matrix = (Matrix)Clone();

         int rows = RowCount;
         int columns = ColumnCount;

         // Must create new vector so we don't wipe out the results for use with other vectors.
         diagonalVector = new Vector(columns);

         for (int columnIndex = 0; columnIndex < columns; columnIndex++)
         {
            // Compute the Q' matrix and put it in the columnIndexth column.
            double diagonalValue = 0.0;

            // Builds the 2-norm of the column from the diagonal down in running form. For entries
            // 3 and 4 it goes sqrt(0+9) = 3, then sqrt(9+16) = 5.
            for (int rowIndex = columnIndex; rowIndex < rows; ++rowIndex)
               diagonalValue = Math.Sqrt(diagonalValue * diagonalValue + matrix[rowIndex, columnIndex] * matrix[rowIndex, columnIndex]);

            // A column that is all zero from the diagonal down gets no reflection. Its stored
            // diagonal is then 0, which makes SolveQrDecomposition throw SingularityException.
            if (diagonalValue != 0.0)
            {
               // Gives the norm the sign of the diagonal entry. After scaling, the diagonal is
               // then non-negative, so adding 1.0 cannot cancel.
               if (matrix[columnIndex, columnIndex] < 0)
                  diagonalValue = -diagonalValue;

               double invDiagonal = 1.0 / diagonalValue;

               for (int rowIndex = columnIndex; rowIndex < rows; rowIndex++)
                  matrix[rowIndex, columnIndex] *= invDiagonal;

               // The diagonal now lies in [1, 2], so the division by it below never divides by
               // zero.
               matrix[columnIndex, columnIndex] += 1.0;

               // apply that transformation to the rest of the columns of A.
               for (int index = columnIndex + 1; index < columns; index++)
               {
                  double value = 0.0;
                  for (int rowIndex = columnIndex; rowIndex < rows; rowIndex++)
                     value += matrix[rowIndex, columnIndex] * matrix[rowIndex, index];

                  // With v the Householder vector, this applies the reflection a -= v (v·a) / v[0]
                  // to the later column a.
                  value = -value / matrix[columnIndex, columnIndex];

                  for (int rowIndex = columnIndex; rowIndex < rows; rowIndex++)
                     matrix[rowIndex, index] += value * matrix[rowIndex, columnIndex];
               }
            }

            // Store negated diagonal vector.
            diagonalVector[columnIndex] = -diagonalValue;
         }
         return matrix;
      }

      /// <summary>
      /// Solve a vector with a singula matrix by using the QR decomposition, or
      /// solve an overdetermined system.
      /// </summary>
      /// <returns>Sought value</returns>
      private Vector[] SolveQrDecomposition(Vector[] bVectorArray, Vector diagonalVector)
      {
         if (bVectorArray == null || diagonalVector == (Vector)null)
            throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);

         // Copy right hand side vector so we don't wipe out the results.
         int bVectorCount = bVectorArray.Length;
         int rowCount = RowCount;
         int columnCount = ColumnCount;

         // Debug.Assert is compiled only into debug builds, so release builds do not check these
         // sizes here.
         Debug.Assert(bVectorArray[0].Size == rowCount);
         Debug.Assert(diagonalVector.Size == columnCount);

         // compute Y = transpose(Q)*B
         for ( int columnIndex = 0; columnIndex < columnCount; columnIndex++ )
         {
            // Only an exact zero diagonal of R is treated as singular.
            if (diagonalVector[columnIndex] == 0)
               throw LGExceptionFactory<SingularityException>.ConstructFromResource(StringTable.SingularMatrix);

            // The reciprocals overwrite diagonalVector in place. A vector returned by
            // QrDecomposition can therefore serve only one solve; Solve makes a fresh one each
            // call.
            diagonalVector[columnIndex] = 1.0 / diagonalVector[columnIndex];
         }

         // Prepare results so we don't wipe up the right-hand sides.
         Vector[] results = new Vector[bVectorCount];
         // Works on clones, so the caller's right hand sides are not modified.
         for (int i = 0; i < bVectorCount; i++)
            results[i] = (Vector)bVectorArray[i].Clone();

        // Applies the stored reflections in the same order as the decomposition, which turns each
        // right hand side into transpose(Q) * b.
        for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
         {
            for (int k = 0; k < bVectorCount; k++)
            {
               double value = 0.0;

               for (int rowIndex = columnIndex; rowIndex < rowCount; rowIndex++)
                  value += this[rowIndex, columnIndex] * results[k][rowIndex];

               value = -value / this[columnIndex, columnIndex];

               for (int rowIndex = columnIndex; rowIndex < rowCount; rowIndex++)
                  results[k][rowIndex] += value * this[rowIndex, columnIndex];
            }
         }

         // solve R * X = transpose(Q) * B
         for ( int rowIndex = columnCount - 1; rowIndex >= 0; rowIndex-- )
         {
            // Multiplies by the reciprocal of R's diagonal computed above. Rows are handled from
            // the last one up, as back substitution requires.
            for ( int i = 0; i < bVectorCount; i++ )
               results[i][rowIndex] *= diagonalVector[rowIndex];

            for ( int j = 0; j < rowIndex; j++ )
               for ( int k = 0; k < bVectorCount; k++ )
                  results[k][j] -= results[k][rowIndex] * this[j,rowIndex];
         }

         // return first N rows.
         Vector[] result = new Vector[bVectorCount];

         // Keeps the first ColumnCount entries as the solution. The remaining RowCount -
         // ColumnCount entries of transpose(Q) * b are the parts R cannot reach, and their norm
         // equals the norm of the least-squares residual.
         for (int i = 0; i < bVectorCount; i++)
         {
            result[i] = new Vector( columnCount );
            for (int j = 0; j < columnCount; j++ )
               result[i][j] = results[i][j];
         }

         return result;
      }
      #endregion

      #region Private Data

      /// <summary>
      /// Row-major storage: element [r, c] is at r * ColumnCount + c. In a 3x4 matrix, [1, 2] is at
      /// 1 * 4 + 2 = 6.
      /// </summary>
      private double[] _ValueArray;
      private int _RowCount;
      private int _ColumnCount;

      /// <summary>
      /// Always _RowCount * _ColumnCount, because SetRowColumnCounts sets all three counts
      /// together.
      /// </summary>
      private int _Size;
      #endregion
   }
}
