using System;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.Core
{
    /// <summary>
    /// The volume a pick selects: a cone with its apex at PickOrigin opening along PickRay
    /// (perspective views), or a cylinder of a given radius around the ray (IsCone false,
    /// orthographic views).
    /// </summary>
    public class CmPickCone
    {
        private readonly Point3D _PickOrigin;
        private readonly Vector3D _PickRay;
        private readonly bool _IsCone;
        private readonly double _CosineAlf;
        private readonly double _RadiusSquared;

        public Point3D PickOrigin { get { return _PickOrigin; } }

        /// <summary>
        /// Unit direction of the pick.
        /// </summary>
        public Vector3D PickRay { get { return _PickRay; } }

        public bool IsCone { get { return _IsCone; } }

        /// <summary>
        /// Cosine of the cone's half opening angle.
        /// </summary>
        public double CosineAlf { get { return _CosineAlf; } }

        /// <summary>
        /// Squared radius of the cylinder.
        /// </summary>
        public double RadiusSquared { get { return _RadiusSquared; } }

        /// <summary>
        /// A cone with the given half opening angle (radians).
        /// </summary>
        public CmPickCone(Point3D pickOrigin, Vector3D pickRay, double halfAngle)
        {
            _PickOrigin = pickOrigin;
            _PickRay = pickRay.UnitVector();
            _IsCone = true;
            _CosineAlf = Math.Cos(halfAngle);
        }

        /// <summary>
        /// A cylinder of the given radius around the ray.
        /// </summary>
        public static CmPickCone Cylinder(Point3D pickOrigin, Vector3D pickRay, double radius)
        {
            return new CmPickCone(pickOrigin, pickRay, radius * radius, false);
        }

        private CmPickCone(Point3D pickOrigin, Vector3D pickRay, double radiusSquared, bool isCone)
        {
            _PickOrigin = pickOrigin;
            _PickRay = pickRay.UnitVector();
            _IsCone = isCone;
            _RadiusSquared = radiusSquared;
            _CosineAlf = 1.0;
        }

        /// <summary>
        /// True for points inside the volume; the cone holds only points in front of its apex.
        /// </summary>
        public bool Contains(Point3D point)
        {
            Vector3D v = point - _PickOrigin;
            double along = v.Dot(_PickRay);
            if (_IsCone)
                return along >= 0.0 && along * along >= _CosineAlf * _CosineAlf * v.LengthSquared;
            return (v - along * _PickRay).LengthSquared <= _RadiusSquared;
        }
    }
}
