using SelviZa.LinearAlgebra;
using System;

namespace Garrolor.Coe.API
{
    /// <summary>
    /// A rigid transform: rotation by a quaternion, then translation; ApplyTo computes R*p + t.
    /// </summary>
    public class Transformation
    {
        private Point3D _Translation;

        private Quaternion _Quaternion;

        public Quaternion Quaternion
        {
            get => _Quaternion;
            // The incoming quaternion is copied so the caller cannot change this transform through
            // its own reference.
            set => _Quaternion = new Quaternion(value);
        }

        public Point3D Translation
        {
            get => _Translation;
            set => _Translation = value;
        }

        /// <summary>
        /// Construct a transformation from a origin and rotation to be copied
        /// </summary>
        public Transformation(Point3D origin, Quaternion rotation)
        {
            _Quaternion = new Quaternion(rotation);
            _Translation = origin;
        }

        /// <summary>
        /// Default construct producing a neutral/identity transformation
        /// </summary>
        public Transformation()
        {
            _Translation = new Point3D();
            _Quaternion = new Quaternion();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public Transformation(Transformation other)
        {
            _Translation = other._Translation;
            _Quaternion = new Quaternion(other.Quaternion);
        }

        public bool SameTransform(Transformation t)
        {
            // All three parts must match within 0.00001: the translation, the quaternion vector
            // part and the scalar part.
            if (((t._Translation-this._Translation).Length) < 0.00001)
                if ((t._Quaternion.Uvw - this._Quaternion.Uvw).Length < 0.00001)
                        return Math.Abs(t._Quaternion.Scalar - this._Quaternion.Scalar) < 0.00001;
            
            return false;
        }

        /// <summary>
        /// Apply the passed quaternion to the translation and quaternion rotation of this transformation
        /// </summary>
        public void Apply(Quaternion quaternion)
        {
            // Left-multiplying puts the new rotation after the existing one, and the translation
            // is rotated with it.
            _Quaternion = quaternion * _Quaternion;
            _Translation = quaternion * _Translation;
        }

        /// <summary>
        /// Translates this transformation by the passed offset
        /// </summary>
        public void Apply(Point3D translation)
        {
            _Translation += translation;
        }

        /// <summary>
        /// Applies the other transformation to this transformation
        /// </summary>
        public void Apply(Transformation transform)
        {
            // Rotation comes before translation, so the offset is added unrotated.
            Apply(transform._Quaternion);
            Apply(transform._Translation);
        }

        /// <summary>
        /// Apply the transformation to the passed point including translation and rotation
        /// </summary>
        public Point3D ApplyTo(Point3D point)
        {
            return _Quaternion.RotationMatrix*point + _Translation;
        }

        /// <summary>
        /// Return the inverse of the current transform
        /// </summary>
        public Transformation Inverse
        {
            get
            {
                var inverseQ = _Quaternion.Inverse;
                // The inverse maps p back as R⁻¹*(p - t), which gives translation R⁻¹*(-t).
                return new Transformation(inverseQ*(-_Translation), inverseQ);
            }
        }
    }
}
