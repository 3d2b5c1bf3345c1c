using CloudWorx.Net;
using System;
using SelviZa.Exceptions;
using SelviZa.Utilities;

namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// A collection of mathematical utility methods
    /// </summary>
    public static class MathUtilities
    {
        #region Methods

        #region Angle

        /// <summary>
        /// This method converts an input value from radians to degrees.
        /// </summary>
        /// <param name="angle">The value to convert in Radians</param>
        /// <returns>The input value in Degrees</returns>
        public static double RadiansToDegrees(double angle)
        {
            return angle * 180.0 / Math.PI;
        }

        /// <summary>
        /// This method converts an input value from degrees to radians.
        /// </summary>
        /// <param name="angle">The value to convert in Degrees</param>
        /// <returns>The input value in Radians</returns>
        public static double DegreesToRadians(double angle)
        {
            return angle * Math.PI / 180.0;
        }

        /// <summary>
        /// Bound the radians value so that -Pi &lt;= value &lt;= Pi
        /// </summary>
        /// <param name="inValue">This value will be shifted by multiplies of 2*PI so that it lies in
        /// the range -PI &lt;= value &lt;= PI</param>
        /// <returns>The shifted value.</returns>
        public static double BoundRadians(double inValue)
        {
            // Both ends are inclusive, so -PI and PI are each returned unchanged; for example 3*PI
            // is reduced to PI, not -PI, because only values strictly above the maximum are
            // shifted.
            return BoundRadians(inValue, -Math.PI, Math.PI);
        }

        /// <summary>
        /// Bound the radians value so that minValue &lt;= value &lt;= maxValue
        /// </summary>
        /// <param name="inValue">This value will be shifted by multiplies of 2*PI so that it lies in
        /// the range minValue &lt;= value &lt;= maxValue</param>
        /// <param name="minValue">The minimum value</param>
        /// <param name="maxValue">The maximum value</param>
        /// <returns>The shifted value.</returns>
        public static double BoundRadians(double inValue, double minValue, double maxValue)
        {
            // Each pass moves the value by one full turn, so the loop count grows with the
            // distance from the range; a value 10 turns below the range takes 10 passes. Infinity
            // or NaN never meets either bound test as intended: negative infinity stays below the
            // minimum, so this first loop never ends, and NaN fails both comparisons and comes
            // back unchanged.
            while (inValue < minValue)
            {
                inValue += 2 * Math.PI;
            }

            // This loop runs after the lower one, so if the range is narrower than 2*PI a value
            // can be pushed above the maximum here after being lifted over the minimum, and the
            // result may then lie below minValue. The caller must pass a range at least 2*PI wide
            // for the result to fall inside it.
            while (inValue > maxValue)
            {
                inValue -= 2 * Math.PI;
            }

            return inValue;
        }

        #endregion Angle

        #region Bounding and Searching

        /// <summary>
        /// This method tries to generically force a value to be within a given range.
        /// </summary>
        /// <typeparam name="T">The type of the value to be bound.</typeparam>
        /// <param name="inValue">The value to bound</param>
        /// <param name="minValue">The minimum value of the range</param>
        /// <param name="maxValue">The maximum value of the range</param>
        /// <returns>The bounded value</returns>
        public static T BoundValue<T>(T inValue, T minValue, T maxValue)
            where T : IComparable<T>
        {
            // The lower bound is tested first, so if minValue is greater than maxValue every input
            // comes back as minValue. Equal values are returned as the bound object itself rather
            // than the input, which only matters for types whose CompareTo treats distinct values
            // as equal.
            return inValue.CompareTo(minValue) <= 0 ? minValue : inValue.CompareTo(maxValue) >= 0 ? maxValue : inValue;
        }

        /// <summary>
        /// This method returns true if inValue is in the specified [inclusive] range.
        /// </summary>
        /// <typeparam name="T">The type of the value to be bound.</typeparam>
        /// <param name="inValue">The value to search for</param>
        /// <param name="minValue">The minimum value of the range</param>
        /// <param name="maxValue">The maximum value of the range</param>
        /// <returns>True if the value lies within the range, false otherwise</returns>
        public static bool InRange<T>(T inValue, T minValue, T maxValue)
            where T : IComparable<T>
        {
            // Both ends are inclusive. The negated comparisons accept any value whose CompareTo
            // reports zero against a bound.
            return !(inValue.CompareTo(minValue) < 0) && !(inValue.CompareTo(maxValue) > 0);
        }

        #endregion Bounding and Searching

        #region Random Range

        /// <summary>
        /// Calculate a random double within the range (-magnitude to +magnitude).
        /// </summary>
        /// <param name="randomNumber">A random number of type <see cref="Random"/>.</param>
        /// <param name="magnitude">The maximum number to randomly return.</param>
        /// <returns>A random double value with Magnitude range.</returns>
        public static double RandomWithinRange(Random randomNumber, double magnitude)
        {
            if (randomNumber == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            // NextDouble returns values in [0, 1), so this scales them to [-1, 1): for example
            // 0.25 becomes -0.5 and 0.75 becomes 0.5. The result for a magnitude of 2 therefore
            // lies in [-2, 2), never reaching +magnitude exactly.
            double doubleInRangeZeroOne = 2.0 * (randomNumber.NextDouble() - 0.5);
            // A negative magnitude mirrors the range to (-|magnitude|, |magnitude|], and zero
            // always gives zero.
            return magnitude * doubleInRangeZeroOne;
        }

        #endregion Random Range

        #region Bounding and Searching

        /// <summary>
        /// This method tries to generically force a value to be within a given range from zero.
        /// </summary>
        /// <param name="value">The value</param>
        /// <returns>The bounded value</returns>
        public static double BoundByZero(double value)
        {
            // Negative values and zero become zero. NaN fails the comparison, so it also returns
            // 0.0 here, unlike the float overload.
            return (value > 0.0) ? value : 0.0;
        }

        /// <summary>
        /// Determine the maximum absolute value of the values provided.
        /// </summary>
        /// <param name="value1">The first value.</param>
        /// <param name="value2">The second value.</param>
        /// <returns>The maximum absolute value of the values provided.</returns>
        public static double MaxAbsoluteValue(double value1, double value2)
        {
            double absoluteValue1 = Math.Abs(value1);
            double absoluteValue2 = Math.Abs(value2);

            return Math.Max(absoluteValue1, absoluteValue2);
        }

        /// <summary>
        /// Determine the minimum absolute value of the values provided.
        /// </summary>
        /// <param name="value1">The first value.</param>
        /// <param name="value2">The second value.</param>
        /// <returns>The minimum absolute value of the values provided.</returns>
        public static double MinAbsoluteValue(double value1, double value2)
        {
            double absoluteValue1 = Math.Abs(value1);
            double absoluteValue2 = Math.Abs(value2);

            return Math.Min(absoluteValue1, absoluteValue2);
        }

        /// <summary>
        /// This method returns true if inValue is in the specified [inclusive] range.
        /// </summary>
        /// <param name="inValue">The value to search for</param>
        /// <param name="minValue">The minimum value of the range</param>
        /// <param name="maxValue">The maximum value of the range</param>
        /// <returns>True if the value lies within the range, false otherwise</returns>
        public static bool InRange(double inValue, double minValue, double maxValue)
        {
            // Written as negated comparisons so that a NaN bound does not exclude the value: with
            // a NaN minimum only the maximum is checked. A NaN inValue passes both tests and
            // returns true.
            return !(inValue < minValue) && !(inValue > maxValue);
        }

        /// <summary>
        /// This method returns true if the two ranges overlap
        /// </summary>
        /// <param name="min1">The minimum value of the first range</param>
        /// <param name="max1">The maximum value of the first range</param>
        /// <param name="min2">The minimum value of the second range</param>
        /// <param name="max2">The maximum value of the second range</param>
        /// <returns>A boolean value indicating whether the ranges overlap</returns>
        public static bool RangeOverlaps(double min1, double max1, double min2, double max2)
        {
            // Ranges that only touch count as overlapping, for example [0, 1] and [1, 2]. Each
            // range must have min not greater than max; a reversed range can give a false result.
            return !((max1 < min2) || (max2 < min1));
        }

        #endregion Bounding and Searching

        #region Equality Comparisons

        /// <summary>
        /// Check if two values are within a certain absolute difference of each other.
        /// For most cases, <seealso cref="EqualsWithinAbsoluteTolerance(double[], double[], double)"/> should be used.
        /// </summary>
        /// <param name="value1">Arbitrary value of any reasonable magnitude.</param>
        /// <param name="value2">Arbitrary value of any reasonable magnitude.</param>
        /// <param name="length">Maximum difference between two values to be considered equal.</param>
        /// <returns>The possible outcomes are:
        /// <list type="bullet">
        ///   <item>
        ///     <description>Returns <c>True</c> if the two vectors are within a certain difference of each other.</description>
        ///   </item>
        ///   <item>
        ///     <description>Returns <c>False</c> if one of the objects <c>value1</c>, <c>value2</c>  are not the same; otherwise.</description>
        ///   </item>
        /// </list>
        /// </returns>
        public static bool EqualsWithinAbsoluteTolerance(double value1, double value2, double length)
        {
            // The exact-equality test lets two equal infinities match, since their difference
            // would be NaN and fail the tolerance comparison. The tolerance is inclusive, so a
            // difference equal to length counts as equal.
            return (value1 == value2) ||
                (Math.Abs(value1 - value2) <= length);
        }

        /// <summary>
        /// Test if the given values are equal within tolerance.
        /// </summary>
        /// <param name="value1">The first value</param>
        /// <param name="value2">The second value</param>
        /// <returns>True if the values are considered equal within tolerance, false if they are notif the values are considered equal within tolerance.</returns>
        public static bool EqualsWithinAbsoluteTolerance(double value1, double value2)
        {
            return EqualsWithinAbsoluteTolerance(value1, value2, Tolerances.Length);
        }

        /// <summary>
        /// Test for relative equality between two values.  This is roughly based on the python isclose() function.
        /// </summary>
        /// <param name="value1">An arbitrary value</param>
        /// <param name="value2">An arbitrary value</param>
        /// <param name="epsilon">The epsilon value to use as the relative tolerance.</param>
        /// <returns>
        /// True if the two values are equal within the given tolerance.
        /// False otherwise.
        /// </returns>
        public static bool EqualsWithinRelativeTolerance(double value1, double value2, double epsilon)
        {
            // First check for exact equality.
            if (value1 == value2)
            {
                return true;
            }

            // Determine the average of the absolute values of the two parameters.
            double average = (Math.Abs(value1) + Math.Abs(value2)) * 0.5;
            // A difference of a large positive and large negative value can overflow to infinity,
            // which then fails the check below.
            double difference = Math.Abs(value1 - value2);

            // The comparison is strict, so a zero epsilon accepts only exact equality, handled
            // above. When one value is zero, nothing except zero itself matches: comparing 0 and
            // 1e-20 gives difference 1e-20 against epsilon * 5e-21, which fails for any epsilon
            // below 2.
            return (difference < epsilon * average);
        }

        /// <summary>
        /// Test if the given values are generally equal within the relative tolerance (<see cref="Tolerances.Epsilon">Epsilon</see>)
        /// Relative tolerance represents allowed equality ratio (percent difference) to the magnitude of the values being compared.
        /// </summary>
        /// <param name="value1">The first value</param>
        /// <param name="value2">The second value</param>
        /// <returns>True if the values are considered equal within the tolerance, false otherwise</returns>
        public static bool EqualsWithinRelativeTolerance(double value1, double value2)
        {
            return EqualsWithinRelativeTolerance(value1, value2, Tolerances.Epsilon);
        }

        #endregion Equality Comparisons

        #endregion Methods

        #region Methods - Arrays

        #region Random Range (Arrays)

        ///<summary>Generates a random array of values.</summary>
        ///<param name="arraySize">Array size.</param>
        ///<param name="randomNumber">A random number generator of type <see cref="Random"/>.</param>
        ///<param name="magnitude">The +/- value for the random generated values.</param>
        ///<returns>An array of specified size with random values.</returns>
        public static double[] RandomWithinRange(int arraySize, Random randomNumber, double magnitude)
        {
            if (randomNumber == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            // A negative arraySize makes the array allocation throw; zero returns an empty array.
            double[] values = new double[arraySize];

            for (int i = 0; i < arraySize; i++)
            {
                // The generator is read once per element in order, so a seeded Random gives the
                // same sequence of values on every run.
                values[i] = RandomWithinRange(randomNumber, magnitude);
            }

            return values;
        }

        ///<summary>Generates a set of random values.</summary>
        ///<param name="values">Array of values to fill.</param>
        ///<param name="randomNumber">A random number of type <see cref="Random"/>.</param>
        ///<param name="magnitude">The +/- value for the random generated values.</param>
        public static void RandomWithinRange(double[] values, Random randomNumber, double magnitude)
        {
            if (values == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            if (randomNumber == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            for (int i = 0; i < values.Length; i++)
            {
                values[i] = RandomWithinRange(randomNumber, magnitude);
            }
        }

        #endregion Random Range (Arrays)

        #region Bounding (Arrays)

        /// <summary>
        /// Determine the maximum absolute value of the array.
        /// </summary>
        /// <param name="values">The array.</param>
        /// <returns>The maximum absolute value of the array.</returns>
        public static double MaxAbsoluteValue(double[] values)
        {
            if (values == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            double returnValue = 0.0;
            int arraySize = values.Length;

            for (int i = 0; i < arraySize; i++)
            {
                // Starting at zero means an empty array returns 0.0. Math.Max returns NaN if any
                // element is NaN, and the NaN then carries through every later step.
                returnValue = Math.Max(returnValue, Math.Abs(values[i]));
            }

            return returnValue;
        }

        /// <summary>
        /// Determine the minimum absolute value of the array.
        /// </summary>
        /// <param name="values">The array.</param>
        /// <returns>The minimum absolute value of the array.</returns>
        public static double MinAbsoluteValue(double[] values)
        {
            if (values == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            // Starting at double.MaxValue means an empty array returns double.MaxValue, not zero,
            // so callers must check for an empty input first.
            double smallest = double.MaxValue;
            int count = values.Length;

            for (int index = 0; index < count; index++)
            {
                smallest = Math.Min(smallest, Math.Abs(values[index]));
            }

            return smallest;
        }

        /// <summary>
        /// Compare one double array to another.
        /// </summary>
        /// <param name="values1">The first array</param>
        /// <param name="values2">The second array</param>
        /// <returns>An integer corresponding to the result of the comparison</returns>
        public static int Compare(double[] values1, double[] values2)
        {
            if (values1 == null)
            {
                // Null orders before any non-null array, and two nulls compare equal.
                return (values2 == null) ? 0 : -1;
            }
            else if (values2 == null)
            {
                return 1;
            }

            int aLength = values1.Length;
            // Length is compared before contents, so a shorter array always orders first
            // regardless of its values: {9} sorts before {0, 0}.
            if (aLength < values2.Length)
            {
                return -1;
            }

            if (aLength > values2.Length)
            {
                return 1;
            }

            for (int i = 0; i < aLength; i++)
            {
                // A NaN element fails both comparisons and is treated as equal to its partner, so
                // the scan moves on to the next element.
                if (values1[i] < values2[i])
                {
                    return -1;
                }

                if (values1[i] > values2[i])
                {
                    return 1;
                }
            }

            return 0;
        }

        #endregion Bounding (Arrays)

        #region Equality Comparisons (Arrays)

        /// <summary>
        /// Check if each of the values between two vectors are within a certain difference of each other.
        /// </summary>
        /// <param name="values1">A vector containing arbitrary values of any reasonable magnitude.</param>
        /// <param name="values2">A vector containing arbitrary values of any reasonable magnitude.</param>
        /// <param name="tolerance">Maximum difference between two values to be considered equal.</param>
        /// <returns>The possible outcomes are:
        /// <list type="bullet">
        ///   <item>
        ///     <description>Returns <c>True</c> if each of the values between two vectors argument are within a certain difference of each other.</description>
        ///   </item>
        ///   <item>
        ///     <description>Returns <c>False</c> if one of the objects <c>Values</c>,<c>i.e. Values.Length</c>  of  is null and another  is not null;
        ///     it also returns <c>False</c> if  <c>each</c> of the values between two vectors are not within a certain difference of each otherof;
        ///     otherwise.</description>
        ///   </item>
        /// </list>
        /// </returns>
        public static bool EqualsWithinAbsoluteTolerance(double[] values1, double[] values2, double tolerance)
        {
            if (values1 == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            if (values2 == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            int arraySize = values1.Length;
            if (arraySize != values2.Length)
            {
                // Arrays of different length are never equal, but two empty arrays are.
                return false;
            }

            for (int x = 0; x < arraySize; x++)
            {
                // Unlike the scalar overload there is no exact-equality shortcut, so two equal
                // infinities produce a NaN difference; NaN fails the greater-than test and the
                // pair is accepted as equal.
                double difference = Math.Abs(values1[x] - values2[x]);
                if (difference > tolerance)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Check if each of the values between two vectors are within a certain difference (<seealso cref="Tolerances.Length"/>) of each other.
        /// </summary>
        /// <param name="values1">A vector containing arbitrary values of any reasonable magnitude.</param>
        /// <param name="values2">A vector containing arbitrary values of any reasonable magnitude.</param>
        /// <returns>The possible outcomes are:
        /// <list type="bullet">
        ///   <item>
        ///     <description>Returns <c>True</c> if each of the values between two vectors argument are within a certain difference of each other.</description>
        ///   </item>
        ///   <item>
        ///     <description>Returns <c>False</c> if one of the objects <c>Values</c>,<c>i.e. Values.Length</c>  of  is null and another  is not null;
        ///     it also returns <c>False</c> if  <c>each</c> of the values between two vectors are not within a certain difference of each otherof;
        ///     otherwise.</description>
        ///   </item>
        /// </list>
        /// </returns>
        public static bool EqualsWithinAbsoluteTolerance(double[] values1, double[] values2)
        {
            return EqualsWithinAbsoluteTolerance(values1, values2, Tolerances.Length);
        }

        /// <summary>
        /// Test if the given values are equal within tolerance.
        /// </summary>
        /// <param name="values1">The first array</param>
        /// <param name="values2">The second array</param>
        /// <param name="epsilon">The epsilon value</param>
        /// <returns>True if the values are considered equal within tolerance, false if they are notif the values are considered equal within tolerance.</returns>
        public static bool EqualsWithinRelativeTolerance(double[] values1, double[] values2, double epsilon)
        {
            if (values1 == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            if (values2 == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            int arraySize = values1.Length;
            if (arraySize != values2.Length)
            {
                return false;
            }

            // One tolerance is derived from the largest magnitude across both arrays and applied
            // to every element, so small elements are compared with the scale of the largest one.
            // For example, with epsilon 1e-6 and a maximum of 1000, every pair may differ by up to
            // 0.001, even pairs near zero.
            double maxMagnitude = Math.Max(MaxAbsoluteValue(values1), MaxAbsoluteValue(values2));
            // If both arrays are all zeros the tolerance is zero, and the inclusive test in the
            // absolute comparison still accepts them as equal.
            double tolerance = maxMagnitude * epsilon;

            return EqualsWithinAbsoluteTolerance(values1, values2, tolerance);
        }

        /// <summary>
        /// Test if the given values are generally equal within the relative tolerance (<see cref="Tolerances.Epsilon">Epsilon</see>)
        /// Relative tolerance represents allowed equality ratio (percent difference) to the magnitude of the values being compared.
        /// </summary>
        /// <param name="values1">The first array</param>
        /// <param name="values2">The second array</param>
        /// <returns>True if the values are considered equal within the tolerance, false otherwise</returns>
        public static bool EqualsWithinRelativeTolerance(double[] values1, double[] values2)
        {
            return EqualsWithinRelativeTolerance(values1, values2, Tolerances.Epsilon);
        }

        #endregion Equality Comparisons (Arrays)

        #endregion Methods - Arrays

        #region Methods - Floats

        #region Bounding

        /// <summary>
        /// This method tries to generically force a value to be within a given range from zero.
        /// </summary>
        /// <param name="value">The value</param>
        /// <returns>The bounded value</returns>
        public static float BoundByZero(float value)
        {
            // Zero and negatives become zero; the float is widened to double for the comparison.
            // NaN fails the test and is returned as NaN, unlike the double overload.
            return (value <= 0.0) ? 0.0f : value;
        }

        /// <summary>
        /// Determine the maximum absolute value of the values provided.
        /// </summary>
        /// <param name="value1">The first value.</param>
        /// <param name="value2">The second value.</param>
        /// <returns>The maximum absolute value of the values provided.</returns>
        public static float MaxAbsoluteValue(float value1, float value2)
        {
            float absoluteValue1 = Math.Abs(value1);
            float absoluteValue2 = Math.Abs(value2);

            return Math.Max(absoluteValue1, absoluteValue2);
        }

        /// <summary>
        /// Determine the minimum absolute value of the values provided.
        /// </summary>
        /// <param name="value1">The first value.</param>
        /// <param name="value2">The second value.</param>
        /// <returns>The minimum absolute value of the values provided.</returns>
        public static float MinAbsoluteValue(float value1, float value2)
        {
            float absoluteValue1 = Math.Abs(value1);
            float absoluteValue2 = Math.Abs(value2);

            return Math.Min(absoluteValue1, absoluteValue2);
        }

        /// <summary>
        /// This method returns true if inValue is in the specified [inclusive] range.
        /// </summary>
        /// <param name="inValue">The value to search for</param>
        /// <param name="minValue">The minimum value of the range</param>
        /// <param name="maxValue">The maximum value of the range</param>
        /// <returns>True if the value lies within the range, false otherwise</returns>
        public static bool InRange(float inValue, float minValue, float maxValue)
        {
            // The same negated form as the double overload, so a NaN value or bound is not
            // rejected.
            return !(inValue < minValue) && !(inValue > maxValue);
        }

        #endregion Bounding

        #region Equality Comparisons

        /// <summary>
        /// Check if two values are within a certain absolute difference of each other.
        /// For most cases, <seealso cref="EqualsWithinAbsoluteTolerance(float[], float[], float)"/> should be used.
        /// </summary>
        /// <param name="value1">Arbitrary value of any reasonable magnitude.</param>
        /// <param name="value2">Arbitrary value of any reasonable magnitude.</param>
        /// <param name="length">Maximum difference between two values to be considered equal.</param>
        /// <returns>The possible outcomes are:
        /// <list type="bullet">
        ///   <item>
        ///     <description>Returns <c>True</c> if the two vectors are within a certain difference of each other.</description>
        ///   </item>
        ///   <item>
        ///     <description>Returns <c>False</c> if one of the objects <c>value1</c>, <c>value2</c>  are not the same; otherwise.</description>
        ///   </item>
        /// </list>
        /// </returns>
        public static bool EqualsWithinAbsoluteTolerance(float value1, float value2, float length)
        {
            return (value1 == value2) ||
                Math.Abs(value1 - value2) <= length;
        }

        /// <summary>
        /// Test if the given values are equal within tolerance.
        /// </summary>
        /// <param name="value1">The first value</param>
        /// <param name="value2">The second value</param>
        public static bool EqualsWithinAbsoluteTolerance(float value1, float value2)
        {
            // The double tolerance is narrowed to float, which can round it slightly.
            return EqualsWithinAbsoluteTolerance(value1, value2, (float)Tolerances.Length);
        }

        /// <summary>
        /// Test for relative equality between two values.  This is roughly based on the python isclose() function.
        /// </summary>
        /// <param name="value1">An arbitrary value</param>
        /// <param name="value2">An arbitrary value</param>
        /// <param name="epsilon">The epsilon value to use as the relative tolerance.</param>
        /// <returns>
        /// True if the two values are equal within the given tolerance.
        /// False otherwise.
        /// </returns>
        public static bool EqualsWithinRelativeTolerance(float value1, float value2, float epsilon)
        {
            // First check for exact equality.
            if (value1 == value2)
            {
                return true;
            }

            // Determine the average of the absolute values of the two parameters.
            float average = (Math.Abs(value1) + Math.Abs(value2)) * 0.5f;
            float difference = Math.Abs(value1 - value2);

            // The strict comparison means zero only matches exact zero, as in the double version.
            return difference < epsilon * average;
        }

        /// <summary>
        /// Test if the given values are generally equal within the relative tolerance (<see cref="Tolerances.Epsilon">Epsilon</see>)
        /// Relative tolerance represents allowed equality ratio (percent difference) to the magnitude of the values being compared.
        /// </summary>
        /// <param name="value1">The first value</param>
        /// <param name="value2">The second value</param>
        /// <returns>True if the values are considered equal within the tolerance, false otherwise</returns>
        public static bool EqualsWithinRelativeTolerance(float value1, float value2)
        {
            // Uses the float-specific epsilon rather than Tolerances.Epsilon, since float values
            // carry less precision.
            return EqualsWithinRelativeTolerance(value1, value2, Tolerances.EpsilonFloat);
        }

        #endregion Equality Comparisons

        #endregion Methods - Floats

        #region Methods - Arrays (Floats)

        #region Random Range

        #region Methods - Floats

        /// <summary>Generates a set of random values.</summary>
        /// <param name="arraySize">Array size.</param>
        /// <param name="randomNumber">A random number of type <see cref="Random"/>.</param>
        /// <param name="range">The +/- value for the random generated values.</param>
        /// <returns>An array of specified size with random values.</returns>
        public static float[] RandomWithinRange(int arraySize, Random randomNumber, float range)
        {
            if (randomNumber == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            float[] newValues = new float[arraySize];

            for (int i = 0; i < arraySize; i++)
            {
                // The value is produced in double and then narrowed, so a result just below +range
                // can round up to exactly range in float.
                newValues[i] = (float)RandomWithinRange(randomNumber, range);
            }

            return newValues;
        }

        /// <summary>Generates a set of random values.</summary>
        /// <param name="values">Array of values to fill.</param>
        /// <param name="randomNumber">A random number of type <see cref="Random"/>.</param>
        /// <param name="range">The +/- value for the random generated values.</param>
        public static void RandomWithinRange(float[] values, Random randomNumber, float range)
        {
            if (values == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            if (randomNumber == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            for (int i = 0; i < values.Length; i++)
            {
                values[i] = (float)RandomWithinRange(randomNumber, range);
            }
        }

        #endregion Methods - Floats

        #endregion Random Range

        #region Bounding

        #region Methods - Floats

        /// <summary>
        /// Determine the maximum absolute value of the array.
        /// </summary>
        /// <param name="values">The array of values.</param>
        /// <returns>The maximum absolute value of the array.</returns>
        public static float MaxAbsoluteValue(float[] values)
        {
            if (values == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            // An empty array returns 0.0f.
            float returnValue = 0.0f;
            int arraySize = values.Length;

            for (int i = 0; i < arraySize; i++)
            {
                returnValue = Math.Max(returnValue, Math.Abs(values[i]));
            }

            return returnValue;
        }

        /// <summary>
        /// Determine the minimum absolute value of the array.
        /// </summary>
        /// <param name="values">The array.</param>
        /// <returns>The minimum absolute value of the array.</returns>
        public static float MinAbsoluteValue(float[] values)
        {
            if (values == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            // An empty array returns float.MaxValue, so callers must handle an empty input
            // separately.
            float returnValue = float.MaxValue;
            int arraySize = values.Length;

            for (int i = 0; i < arraySize; i++)
            {
                returnValue = Math.Min(returnValue, Math.Abs(values[i]));
            }

            return returnValue;
        }

        /// <summary>
        /// Compare one float array to another.
        /// </summary>
        /// <param name="values1">The first array</param>
        /// <param name="values2">The second array</param>
        /// <returns>An integer corresponding to the result of the comparison</returns>
        public static int Compare(float[] values1, float[] values2)
        {
            if (values1 == null)
            {
                // Null orders before any non-null array, and two nulls compare equal.
                return (values2 == null) ? 0 : -1;
            }
            else if (values2 == null)
            {
                return 1;
            }

            int aLength = values1.Length;
            // Shorter arrays order first regardless of their contents.
            if (aLength < values2.Length)
            {
                return -1;
            }

            if (aLength > values2.Length)
            {
                return 1;
            }

            for (int i = 0; i < aLength; i++)
            {
                if (values1[i] < values2[i])
                {
                    return -1;
                }

                if (values1[i] > values2[i])
                {
                    return 1;
                }
            }

            return 0;
        }

        #endregion Methods - Floats

        #endregion Bounding

        #region Equality Comparisons

        #region Methods - Floats

        /// <summary>
        /// Check if each of the values between two vectors are within a certain difference of each other.
        /// </summary>
        /// <param name="values1">A vector containing arbitrary values of any reasonable magnitude.</param>
        /// <param name="values2">A vector containing arbitrary values of any reasonable magnitude.</param>
        /// <param name="tolerance">Maximum difference between two values to be considered equal.</param>
        /// <returns>The possible outcomes are:
        /// <list type="bullet">
        ///   <item>
        ///     <description>Returns <c>True</c> if each of the values between two vectors argument are within a certain difference of each other.</description>
        ///   </item>
        ///   <item>
        ///     <description>Returns <c>False</c> if one of the objects <c>Values</c>,<c>i.e. Values.Length</c>  of  is null and another  is not null;
        ///     it also returns <c>False</c> if  <c>each</c> of the values between two vectors are not within a certain difference of each otherof;
        ///     otherwise.</description>
        ///   </item>
        /// </list>
        /// </returns>
        public static bool EqualsWithinAbsoluteTolerance(float[] values1, float[] values2, float tolerance)
        {
            if (values1 == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            if (values2 == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            int arraySize = values1.Length;
            if (arraySize != values2.Length)
            {
                return false;
            }

            for (int x = 0; x < arraySize; x++)
            {
                // Two equal infinities give a NaN difference, which fails the greater-than test
                // and is accepted as equal.
                float difference = Math.Abs(values1[x] - values2[x]);
                if (difference > tolerance)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Check if each of the values between two vectors are within a certain difference (<seealso cref="Tolerances.Length"/>) of each other.
        /// </summary>
        /// <param name="values1">A vector containing arbitrary values of any reasonable magnitude.</param>
        /// <param name="values2">A vector containing arbitrary values of any reasonable magnitude.</param>
        /// <returns>The possible outcomes are:
        /// <list type="bullet">
        ///   <item>
        ///     <description>Returns <c>True</c> if each of the values between two vectors argument are within a certain difference of each other.</description>
        ///   </item>
        ///   <item>
        ///     <description>Returns <c>False</c> if one of the objects <c>Values</c>,<c>i.e. Values.Length</c>  of  is null and another  is not null;
        ///     it also returns <c>False</c> if  <c>each</c> of the values between two vectors are not within a certain difference of each otherof;
        ///     otherwise.</description>
        ///   </item>
        /// </list>
        /// </returns>
        public static bool EqualsWithinAbsoluteTolerance(float[] values1, float[] values2)
        {
            return EqualsWithinAbsoluteTolerance(values1, values2, (float)Tolerances.Length);
        }

        /// <summary>
        /// Test if the given values are equal within tolerance.
        /// </summary>
        /// <param name="values1">The first array</param>
        /// <param name="values2">The second array</param>
        /// <param name="epsilon">The epsilon</param>
        /// <returns>True if the values are considered equal within tolerance, false if they are notif the values are considered equal within tolerance.</returns>
        public static bool EqualsWithinRelativeTolerance(float[] values1, float[] values2, float epsilon)
        {
            if (values1 == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            if (values2 == null)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            int arraySize = values1.Length;
            if (arraySize != values2.Length)
            {
                return false;
            }

            float maxMagnitude = Math.Max(MaxAbsoluteValue(values1), MaxAbsoluteValue(values2));
            // A single tolerance scaled by the largest magnitude across both arrays applies to
            // every element.
            float tolerance = maxMagnitude * epsilon;

            return EqualsWithinAbsoluteTolerance(values1, values2, tolerance);
        }

        /// <summary>
        /// Test if the given values are generally equal within the relative tolerance (<see cref="Tolerances.Epsilon">Epsilon</see>)
        /// Relative tolerance represents allowed equality ratio (percent difference) to the magnitude of the values being compared.
        /// </summary>
        /// <param name="values1">The first array</param>
        /// <param name="values2">The second array</param>
        /// <returns>True if the values are considered equal within the tolerance, false otherwise</returns>
        public static bool EqualsWithinRelativeTolerance(float[] values1, float[] values2)
        {
            return EqualsWithinRelativeTolerance(values1, values2, Tolerances.EpsilonFloat);
        }

        #endregion Methods - Floats

        #endregion Equality Comparisons

        #endregion Methods - Arrays (Floats)

        #region Methods - Integers

        #region Bounding

        /// <summary>
        /// This method tries to generically force a value to be within a given range from zero.
        /// </summary>
        /// <param name="value">The value</param>
        /// <returns>The bounded value</returns>
        public static int BoundByZero(int value)
        {
            // Zero and negative values become zero.
            return (value <= 0) ? 0 : value;
        }

        /// <summary>
        /// Determine the maximum absolute value of the values provided.
        /// </summary>
        /// <param name="value1">The first value.</param>
        /// <param name="value2">The second value.</param>
        /// <returns>The maximum absolute value of the values provided.</returns>
        public static int MaxAbsoluteValue(int value1, int value2)
        {
            // Math.Abs throws OverflowException for int.MinValue, because its positive value
            // cannot be held in an int.
            int absoluteValue1 = Math.Abs(value1);
            int absoluteValue2 = Math.Abs(value2);

            return Math.Max(absoluteValue1, absoluteValue2);
        }

        /// <summary>
        /// Determine the minimum absolute value of the values provided.
        /// </summary>
        /// <param name="value1">The first value.</param>
        /// <param name="value2">The second value.</param>
        /// <returns>The minimum absolute value of the values provided.</returns>
        public static int MinAbsoluteValue(int value1, int value2)
        {
            // As above, int.MinValue makes Math.Abs throw rather than return a value.
            int absoluteValue1 = Math.Abs(value1);
            int absoluteValue2 = Math.Abs(value2);

            return Math.Min(absoluteValue1, absoluteValue2);
        }

        /// <summary>
        /// This method returns true if inValue is in the specified [inclusive] range.
        /// </summary>
        /// <param name="inValue">The value to search for</param>
        /// <param name="minValue">The minimum value of the range</param>
        /// <param name="maxValue">The maximum value of the range</param>
        /// <returns>True if the value lies within the range, false otherwise</returns>
        public static bool InRange(int inValue, int minValue, int maxValue)
        {
            // Both bounds are inclusive; if minValue is greater than maxValue no value is in
            // range.
            return !(inValue < minValue) && !(inValue > maxValue);
        }

        #endregion Bounding

        #endregion Methods - Integers
    }
}
