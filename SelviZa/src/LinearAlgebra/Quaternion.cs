/*
 * Represents a rotation as a quaternion: a vector part and a scalar part, convertible to and from
 * an axis and angle and a 3x3 rotation matrix. The four-value constructor scales its input to unit
 * norm, but the product, conjugate and vector-rotation code assign the fields directly, so results
 * there are not renormalized. Unary minus gives the conjugate, which the angle comparison and
 * vector rotation use as the inverse rotation. Equality, the absolute-tolerance test and the hash
 * code all treat a quaternion and its full negation (both parts negated) as the same rotation.
 * Ordering compares the scalar first, then the vector.
 */
using System;
using System.Diagnostics;

using SelviZa.Exceptions;
using CloudWorx.Net;

namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// This class implements the Quaternion type.
    /// </summary>
    public class Quaternion : ICloneable, IEquatable<Quaternion>, IComparable, IComparable<Quaternion>
    {
        /// <summary>
        /// Vector part (u, v, w) and scalar part, kept private so that only this class decides when
        /// they are normalized.
        /// </summary>
        private Vector3D _UvwVector;
        private double _MemberScalar;

        //--------------------------------------------------------------------------------------
        public bool IsIdentity
        {
            // Exact comparison: a scalar of 0.9999999999 fails, and the full negation (scalar -1,
            // zero vector), which is the same rotation, is not counted as identity.
            get { return ((1.0 == _MemberScalar) && _UvwVector.IsZeroLength); }
        }

        public Vector3D Uvw
        {
            get { return _UvwVector; }
        }

        public double Scalar
        {
            get { return _MemberScalar; }
        }

        public Vector3D Axis
        {
            // A zero vector part has no direction, so the X axis is returned, the same fallback
            // SetAxisAndAngle uses.
            get { return (_UvwVector.IsZeroLength ? Vector3D.XAxis : _UvwVector.UnitVector()); }
        }

        public double Angle
        {
            // Inverts the half-angle encoding: scalar cos(a/2) gives a in [0, 2π]; a scalar
            // outside [-1, 1] gives NaN from Math.Acos.
            get { return ( Math.Acos( _MemberScalar ) * 2 ); }
        }

        public double Norm
        {
            // Euclidean length over all four components; 1 for anything made by the four-value
            // constructor.
            get { return Math.Sqrt( _UvwVector.Dot(_UvwVector) + (_MemberScalar*_MemberScalar) ); }
        }

        //--------------------------------------------------------------------------------------
        public Matrix3x3 RotationMatrix
        {
            get 
            {
                // The entries are the standard rotation formula only for a unit quaternion;
                // otherwise the matrix also scales by the squared norm.
                double s, u, v, w, s2, u2, v2, w2, su, sv, sw, uv, uw, vw;

                s = _MemberScalar;
                u = _UvwVector.X;
                v = _UvwVector.Y;
                w = _UvwVector.Z;

                s2 = s * s;
                u2 = u * u;
                v2 = v * v;
                w2 = w * w;

                su = s * u;
                sv = s * v;
                sw = s * w;
                uv = u * v;
                uw = u * w;
                vw = v * w;

                // For the identity quaternion (0, 0, 0, 1) only s2 is non-zero, so the diagonal
                // terms are 1 and every off-diagonal term is 0.
                Vector3D Column0 = new Vector3D( s2+u2-v2-w2,             2.0*(uv-sw),              2.0*(uw+sv) );
                Vector3D Column1 = new Vector3D(         2.0*(uv+sw),  s2-u2+v2-w2,              2.0*(vw-su) );
                Vector3D Column2 = new Vector3D(         2.0*(uw-sv),              2.0*(vw+su),  s2-u2-v2+w2 );

				Matrix3x3 result = new Matrix3x3( Column0, Column1, Column2 );
				return result;
            }
        }

        //--------------------------------------------------------------------------------------
        public static Quaternion Random( int seed )
        {
            // The axis seed is drawn from the same seeded generator as the angle, so one seed
            // fixes both draws.
            Random randomGenerator = new Random( seed );
            int axisSeed = randomGenerator.Next();
            Vector3D axis = Vector3D.Random(axisSeed);
            double angle = MathUtilities.RandomWithinRange(randomGenerator, Math.PI);

            Quaternion result = new Quaternion( axis, angle );
            return result;
        }

        //--------------------------------------------------------------------------------------
        // Identity Quaternion
		public Quaternion() : this(0.0, 0.0, 0.0, 1.0) {}
        /// <summary>
        /// Divides all four values by their joint length; for example (0, 0, 1, 1) has length √2
        /// and becomes (0, 0, 0.7071, 0.7071), a 90° turn about Z.
        /// </summary>
        public Quaternion( double u, double v, double w, double scalar )
        {
            _UvwVector = new Vector3D( u, v, w );
            // If all four inputs are zero this length is zero and the scalar becomes 0/0, which is
            // NaN.
            double normalization = Math.Sqrt( _UvwVector.LengthSquared + scalar*scalar );
            _MemberScalar = scalar / normalization;
            _UvwVector /= normalization;
        }

        public Quaternion( Quaternion quaternion )
        {
            if (null == quaternion)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            // Copies the fields as they are, without renormalizing, so an unnormalized source
            // stays unnormalized.
            _UvwVector = quaternion._UvwVector;
            _MemberScalar = quaternion._MemberScalar;
        }

        public Quaternion(Vector3D axis, double angle)
        {
            // Goes through SetAxisAndAngle, so a zero axis yields the identity rotation.
            SetAxisAndAngle(axis, angle);
        }

        public Quaternion( Matrix3x3 rotationMatrix )
        {            
            if (null == rotationMatrix)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            // Picks the largest of the trace and the three diagonal entries, then takes the square
            // root of the term built from it; that term is then the largest, so the divisions that
            // follow are by the largest available value.
            double Trace = rotationMatrix.Trace;
            double diagonalValue = Trace;
            int diagonalIndex = 3; // 0,1,2 = rotationMatrix diagonal, 3 = Trace

            // Strict comparison: on ties the trace wins, and among diagonal entries the lower
            // index wins.
            for (int i = 0; i < 3; ++i)
            {
                if (rotationMatrix[i, i] > diagonalValue)
                {
                    diagonalValue = rotationMatrix[i, i];
                    diagonalIndex = i;
                }
            }

            // Gives _UvwVector an instance before its components are written through the indexer
            // in either branch.
            _UvwVector = new Vector3D(0.0);
            _MemberScalar = 1.0;
            
            if (diagonalIndex == 3) // Trace is the largest value on the diagonal
            {
                // Here the value is 4 × scalar; the identity matrix has trace 3, so it is 4, the
                // vector entries are 0 and the scalar becomes 4 / 4 = 1.
                _MemberScalar = Math.Sqrt(Trace + 1.0) * 2.0;
                _UvwVector[0] = (rotationMatrix[2,1] - rotationMatrix[1,2]) / _MemberScalar;
                _UvwVector[1] = (rotationMatrix[0,2] - rotationMatrix[2,0]) / _MemberScalar;
                _UvwVector[2] = (rotationMatrix[1,0] - rotationMatrix[0,1]) / _MemberScalar;
                _MemberScalar /= 4.0;
            }
            else 
            {
                // j and k are the next two indices in cyclic order. For a 180° turn about X, the
                // diagonal is (1, -1, -1) and the trace -1, so i = 0, the first component is √4 ×
                // 2 / 4 = 1, and the rest are 0.
                int i = diagonalIndex;
                int j = (i+1)%3;
                int k = (i+2)%3;

                _UvwVector[i] = Math.Sqrt( rotationMatrix[i,i] - rotationMatrix[j,j] - rotationMatrix[k,k] + 1.0 ) * 2.0;
                _UvwVector[j] = ( rotationMatrix[i,j] + rotationMatrix[j,i] ) / _UvwVector[i];
                _UvwVector[k] = ( rotationMatrix[i,k] + rotationMatrix[k,i] ) / _UvwVector[i];
                _MemberScalar = ( rotationMatrix[k,j] - rotationMatrix[j,k] ) / _UvwVector[i];
                _UvwVector[i] /= 4.0;
            }
        }
        
        //--------------------------------------------------------------------------------------
        // Equality
        public static bool operator==(Quaternion quaternion1, Quaternion quaternion2)
        {
            // Casts to object so these null checks do not call this operator again; two nulls are
            // equal, and one null with one non-null is not.
            if ((object)quaternion1 == null)
            {
                return ((object)quaternion2 == null);
            }
            else if ((object)quaternion2 == null)
            {
                return false;
            }
            else
            {
                // Exact component equality; the second test accepts the full negation, since q and
                // -q give the same rotation.
                if( quaternion1._UvwVector == quaternion2._UvwVector )
                    return (quaternion1._MemberScalar == quaternion2._MemberScalar);

                if( quaternion1._UvwVector == -quaternion2._UvwVector )
                    return (quaternion1._MemberScalar == -quaternion2._MemberScalar);

                return false;
            }
        }

        //--------------------------------------------------------------------------------------
        // Inequality
        public static bool operator!=(Quaternion quaternion1, Quaternion quaternion2)
        {
            return !(quaternion1==quaternion2);
        }

        //--------------------------------------------------------------------------------------
        // Less-Than Comparisons
        public static bool operator< (Quaternion quaternion1, Quaternion quaternion2)
        {
            // Nulls sort before every non-null quaternion, and null is not less than null.
            if (null == quaternion1)
            {
                if (null == quaternion2)
                {
                    return false;
                }
                else
                {
                    return true;
                }								
            }

            if (null == quaternion2)
            {
                return false;
            }

            return ( quaternion1.CompareTo( quaternion2 ) == -1 );
        }

        //--------------------------------------------------------------------------------------
        // Greater-Than Comparisons
        public static bool operator> (Quaternion quaternion1, Quaternion quaternion2)
        {
            // Mirrors the less-than operator: a non-null quaternion is greater than null, and null
            // is never greater.
            if (null == quaternion1)
            {
                if (null == quaternion2)
                {
                    return false;
                }
                else
                {
                    return false;
                }								
            }

            if (null == quaternion2)
            {
                return true;
            }

            return ( quaternion1.CompareTo( quaternion2 ) == 1 );
        }

        //--------------------------------------------------------------------------------------
        public bool EqualsWithinAngle(Quaternion other, double angleTolerance)
        {
            if (null == other)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            // Multiplying by the conjugate of other gives the rotation that takes other to this;
            // its angle measures how far apart the two are.
            Quaternion difference = this * (-other);

            // The scalar is clamped to [-1, 1] so that rounding just past 1 does not make
            // Math.Acos return NaN.
            double angle = Math.Abs(Math.Acos(MathUtilities.BoundValue<double>(difference.Scalar, -1.0, 1.0)) * 2);

            if( angle <= angleTolerance )
                return true;

            // An angle near 2π is the same rotation as one near 0, as it is for q against -q, so
            // the distance from 2π is tested too.
            angle = Math.Abs( angle - (2.0 * Math.PI) );

            return angle <= angleTolerance;
        }

        //--------------------------------------------------------------------------------------
        public bool EqualsWithinAngle(Quaternion other)
        {           
            // Uses the shared default Tolerances.Angle.
            return this.EqualsWithinAngle(other, Tolerances.Angle);
        }

        //--------------------------------------------------------------------------------------
        public bool EqualsWithinAbsoluteTolerance(Quaternion other, double tolerance)
        {
            if (null == other)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            // Component-wise test within tolerance, first against other and then against its full
            // negation, matching the exact == operator.
            if (_UvwVector.EqualsWithinAbsoluteTolerance(other._UvwVector, tolerance))
            {
                return MathUtilities.EqualsWithinAbsoluteTolerance(_MemberScalar, other._MemberScalar, tolerance);
            }
            
            if (_UvwVector.EqualsWithinAbsoluteTolerance(-other._UvwVector, tolerance))
            {
                return MathUtilities.EqualsWithinAbsoluteTolerance(_MemberScalar, -other._MemberScalar, tolerance);
            }
            
            return false;
        }

        //--------------------------------------------------------------------------------------
        public bool EqualsWithinAbsoluteTolerance(Quaternion other)
        {
            return this.EqualsWithinAbsoluteTolerance(other, Tolerances.Length);
        }

        //--------------------------------------------------------------------------------------
        // Relative Tolerance - floating point variation
        public bool EqualsWithinRelativeTolerance(Quaternion other, double epsilon)
        {           
            if (null == other)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            // Compares the four components in the same order on both sides; unlike the other
            // equality tests, the negated form is not accepted here.
            double[] leftOperands = {_UvwVector.X ,_UvwVector.Y ,_UvwVector.Z,_MemberScalar};
            double[] rightOperands = {other._UvwVector.X,other._UvwVector.Y,other._UvwVector.Z,other._MemberScalar};

            return MathUtilities.EqualsWithinRelativeTolerance(leftOperands, rightOperands, epsilon);
        }

        //--------------------------------------------------------------------------------------
        public bool EqualsWithinRelativeTolerance(Quaternion other)
        {
            return this.EqualsWithinRelativeTolerance(other, Tolerances.Epsilon);
        }

        //--------------------------------------------------------------------------------------
        public override string ToString()
        {
            return StringTable.QuaternionFormat(_UvwVector.X, _UvwVector.Y, _UvwVector.Z, _MemberScalar);
        }

        //--------------------------------------------------------------------------------------
        public override bool Equals(object obj)
        {
            Quaternion castObj = obj as Quaternion;

            // A non-Quaternion argument casts to null, and null == this is false.
            return Equals(castObj);
        }
		
        //--------------------------------------------------------------------------------------
        public override int GetHashCode()
        {
            // Absolute values make q and its full negation, which == treats as equal, hash the
            // same.
            int hashCode = Math.Abs(_UvwVector.X).GetHashCode() ^ Math.Abs(_UvwVector.Y).GetHashCode()
                           ^ Math.Abs(_UvwVector.Z).GetHashCode() ^ Math.Abs(_MemberScalar).GetHashCode();
            return hashCode;
        }

        //--------------------------------------------------------------------------------------
        public object Clone()
        {
            // Uses the copy constructor, so the clone's fields match exactly and are not
            // renormalized.
            Quaternion clonedQuaternion = new Quaternion(this);

            return clonedQuaternion;
        }

        //--------------------------------------------------------------------------------------
        public bool Equals(Quaternion other)
        {
            // Same semantics as ==, including the full negation case.
            return (this == other);
        }

        //--------------------------------------------------------------------------------------
        public int CompareTo(object obj)
        {
            Quaternion castObj = obj as Quaternion;

            // A non-Quaternion argument becomes null and CompareTo then throws
            // NullArgumentException.
            return CompareTo( castObj );
        }

        //--------------------------------------------------------------------------------------
        public int CompareTo( Quaternion other )
        {
            if (null == other)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            // Ordered by scalar first, then by the vector's own ordering; 0 only when both parts
            // tie.
            if (_MemberScalar < other._MemberScalar)
            {
                return -1;
            }

            if (_MemberScalar > other._MemberScalar)
            {
                return 1;
            }

            if (_UvwVector < other._UvwVector)
            {
                return -1;
            }

            if (_UvwVector > other._UvwVector)
            {
                return 1;
            }

            return 0;
        }

        //--------------------------------------------------------------------------------------
        public static Point3D operator *(Quaternion quaternion, Point3D point)
        {
            // The point is treated as the vector from the origin, so only the rotation is applied.
            return (Point3D)(quaternion * (Vector3D)point);
        }

        //--------------------------------------------------------------------------------------
        public static Vector3D operator *(Quaternion quaternion, Vector3D vector)
        {
            if (null == quaternion)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            // The four-value constructor would scale this pure quaternion (v, 0) to unit norm and
            // lose the vector's length, so the fields are set directly.
            Quaternion rotation = new Quaternion();
            rotation._UvwVector = vector;
            rotation._MemberScalar = 0.0;

            // Computes q·v·conj(q); for a unit quaternion the result has zero scalar part and its
            // vector part is v rotated.
            Quaternion rotatedVector = quaternion * rotation * (-quaternion);

            Vector3D result = rotatedVector._UvwVector;
            return result;
        }

        //--------------------------------------------------------------------------------------
        // Unary Minus
        public static Quaternion operator-(Quaternion quaternion)
        {
            if (null == quaternion)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            // Negates only the vector part, which gives the conjugate: the inverse rotation for a
            // unit quaternion.
            Quaternion temp = new Quaternion(quaternion);
            temp._UvwVector = -temp._UvwVector;
            return temp;
        }

        //--------------------------------------------------------------------------------------
        public static Quaternion Negate( Quaternion quaternion )
        {
            return -quaternion;
        }

        //--------------------------------------------------------------------------------------
        public void SetAxisAndAngle(Vector3D axis, double angle)
        {
            // A zero axis has no direction, so the rotation falls back to the identity.
            if (axis.IsZeroLength)
			{
                axis = Vector3D.XAxis;
				angle = 0;
			}

            // The encoding uses the half angle: axis Z and angle π give vector (0, 0, 1) and
            // scalar cos(π/2), which is about 0.
            angle *= 0.5;
            _UvwVector = axis.UnitVector() * Math.Sin(angle);
            _MemberScalar = Math.Cos(angle);
        }

        //--------------------------------------------------------------------------------------
        public Quaternion UnitVector()
        {
            // Starts from an identity instance and then overwrites its fields, so the
            // constructor's normalization is not run again.
            Quaternion unit = new Quaternion();
            double length = Norm;
            // Only checked in debug builds; a zero norm otherwise makes the scale infinite.
            Debug.Assert(0 != length);

            double scale = 1.0 / length;
            Vector3D scaledUvwVector = _UvwVector*scale;
            double scaledScalar = _MemberScalar*scale;

            // Each scaled component is clamped to [-1, 1] to absorb rounding just past the bounds.
            unit._UvwVector = new Vector3D(MathUtilities.BoundValue<double>(scaledUvwVector.X, -1.0, 1.0),
                                           MathUtilities.BoundValue<double>(scaledUvwVector.Y, -1.0, 1.0),
                                           MathUtilities.BoundValue<double>(scaledUvwVector.Z, -1.0, 1.0));
            unit._MemberScalar = MathUtilities.BoundValue<double>(scaledScalar, -1.0, 1.0);

            return unit;
        }

        //--------------------------------------------------------------------------------------
        public static Quaternion operator*(Quaternion quaternion1, Quaternion quaternion2)
        {
            if (null == quaternion1)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            if (null == quaternion2)
            {
                throw LGExceptionFactory<NullArgumentException>.ConstructFromResource(StringTable.NullArgument);
            }

            // Hamilton product: vector = s1·v2 + s2·v1 + v1×v2 and scalar = s1·s2 - v1·v2; for
            // example (1,0,0,0) × (0,1,0,0) gives (0,0,1,0). The order matters because the cross
            // product makes the product non-commutative.
            Quaternion result = new Quaternion();
            result._UvwVector = quaternion1._MemberScalar * quaternion2._UvwVector 
                                + quaternion2._MemberScalar * quaternion1._UvwVector
                                + quaternion1._UvwVector.Cross(quaternion2._UvwVector);

            result._MemberScalar = quaternion1._MemberScalar * quaternion2._MemberScalar
                                   - quaternion1._UvwVector.Dot(quaternion2._UvwVector);
      
            return result;
        }

        //--------------------------------------------------------------------------------------
        public static Quaternion Multiply(Quaternion quaternion1, Quaternion quaternion2)
        {
            return quaternion1 * quaternion2;
        }

        //--------------------------------------------------------------------------------------
        public Quaternion Inverse
        {
            get
            {
                // The conjugate is passed through the normalizing constructor, so the result has
                // unit norm even if this quaternion does not.
                return new Quaternion(-_UvwVector.X, -_UvwVector.Y, -_UvwVector.Z, _MemberScalar);
            }
        }
    }
}
