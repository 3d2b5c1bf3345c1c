/*
 * Fixed scale, translation and rotation, with their combined 4x4 matrix and 3x3 rotation matrix
 * computed once in the constructor. Points go through the full matrix; vectors get only the
 * rotation and scale.
 */
using CloudWorx.Net;

namespace SelviZa.LinearAlgebra
{
	public class Transform : ITransform
	{
		private double _Scale;

		private bool _IsIdentity;
		private Matrix4x4 _Matrix;
		private Matrix3x3 _RotationMatrix;
		/// <summary>
		/// Passing null keeps the identity quaternion from the field initializer, which runs before
		/// the constructor body.
		/// </summary>
		private static Transform _IdentityTransform = new Transform(null, default(Vector3D), 1.0);

		public static Transform Identity
		{
			get { return _IdentityTransform; }
		}
		/// <summary>
		/// Built from the identity matrix, which goes through the trace branch and gives (0, 0, 0,
		/// 1).
		/// </summary>
		private Quaternion _Quaternion = new Quaternion(Matrix3x3.IdentityMatrix);
		private Vector3D _Translation = default(Vector3D);

        public Transform(Quaternion quaternion, Vector3D translation, double scale)
        {
			// Starts true and is cleared by any part that is not neutral; each test is exact, so a
			// scale of 1.0000001 clears it.
			_IsIdentity = true;
			if(null != quaternion)
			{
				_Quaternion = quaternion;
				if (!_Quaternion.IsIdentity) _IsIdentity = false;
			}
			_Scale = scale;
			if(1.0 != _Scale) _IsIdentity = false;
			_Translation = translation;
			if(!_Translation.IsZeroLength) _IsIdentity = false;

			_RotationMatrix = _Quaternion.RotationMatrix;

            // Product of the matrices built from the scale, the translation and the rotation, in
            // that order; ApplyTo(Point3D) uses only this matrix.
            _Matrix = new Matrix4x4(scale)*new Matrix4x4(translation)*new Matrix4x4(_RotationMatrix);
        }
				
        public Point3D ApplyTo(Point3D point)
		{
			return _Matrix * point;
		}

		public Vector3D ApplyTo(Vector3D vector)
		{
			// Vectors are not translated, only rotated and scaled.
			return _Scale * Rotate(vector);
		}

		public double ApplyTo(double scalar)
		{
			return  _Scale * scalar;
		}
		public Vector3D Rotate(Vector3D vector)
		{
			return _RotationMatrix * vector;
		}

		public Vector3DFloat Rotate(Vector3DFloat vector)
		{
			return (Vector3DFloat)Rotate((Vector3D)vector);
		}

		public double Scale {get {return _Scale;}}

		public Quaternion Quaternion {get {return _Quaternion;}}

		public Vector3D Translation {get {return _Translation;}}

        public Matrix4x4 Matrix
        {
            get { return _Matrix; }
        }

        public Matrix3x3 Rotation
        {
            get { return _RotationMatrix; }
        }

        public Point3D ApplyInverseTo(Point3D pt)
		{
			// Undoes the forward steps in reverse order: divide by the scale, subtract the
			// translation, then rotate by the conjugate.
			Point3D tmpPt = pt/_Scale - _Translation;
			tmpPt = _Quaternion.Inverse * tmpPt;
			return tmpPt;
		}

        public Transform Inverse
		{
			get
			{
				Quaternion quaternion = _Quaternion.Inverse;
				// Inverse rotation, with the negated translation scaled and then rotated by it,
				// and reciprocal scale.
				return new Transform(quaternion, quaternion*(-_Translation*_Scale), 1.0/_Scale);
			}
		}

		public bool IsIdentity
		{
			get
			{
				return _IsIdentity;
			}
		}
	}
}
