/*
 * Accumulates rotations, translations and scales into one running state and turns it into a
 * Transform on request. The order of Apply calls matters, because a later rotation also rotates
 * the accumulated translation.
 */
using SelviZa.Exceptions;
using CloudWorx.Net;

namespace SelviZa.LinearAlgebra
{
	public class TransformBuilder
	{
		public TransformBuilder()
		{
		}

		private Quaternion _Quaternion = new Quaternion(Matrix3x3.IdentityMatrix);
		private Vector3D _Translation = new Vector3D(0);
		private double _Scale = 1.0;

		public Quaternion Quaternion
		{
			get
            {
                return _Quaternion;
            }
		}

		public Vector3D Translation
		{
            get
            {
                return _Translation;
            }
		}

		public double Scale
		{
			get
			{
				return _Scale;
			}
		}

		public void Apply(Quaternion quaternion)
		{
			// The new rotation is applied on the left, after the earlier ones, and also rotates
			// the translation gathered so far; a null quaternion throws from the product.
			_Quaternion = quaternion * _Quaternion;
			_Translation = quaternion * _Translation;
		}

		public void Apply(Vector3D translation)
		{
			// Stored divided by the current scale: with scale 2, adding (4, 0, 0) stores (2, 0,
			// 0).
			_Translation += translation/_Scale;
		}

		public void Apply(double scale)
		{
			// A zero scale would later make the translation division infinite, so it is rejected.
			if(0.0 == scale)
			{
				throw LGExceptionFactory<IllegalArgumentException>.ConstructFromResource(StringTable.IllegalArgument);
			}
			
			_Scale *= scale;
		}

		public void Apply(ITransform transform)
		{
			// Rotation, then translation, then scale; another order gives a different state.
			Apply(transform.Quaternion);
			Apply(transform.Translation);
			Apply(transform.Scale);
		}

		public void ApplyInverse(Quaternion quaternion)
		{
			// Applies the conjugate, the inverse rotation for a unit quaternion.
			Apply(-quaternion);
		}

		public void ApplyInverse(Vector3D translation)
		{
			Apply(-translation);
		}

		public void ApplyInverse(double scale)
		{
			// Must test before taking the reciprocal, because 1.0 / 0.0 is infinity, which Apply
			// would not reject.
			if(0.0 == scale)
			{
				throw LGExceptionFactory<IllegalArgumentException>.ConstructFromResource(StringTable.IllegalArgument);
			}
			
			Apply(1.0/scale);
		}

		public ITransform GetTransform()
		{
			// Builds a new Transform from the current state; later Apply calls do not change it.
			return new Transform(_Quaternion, _Translation, _Scale);
		}
	}
}
