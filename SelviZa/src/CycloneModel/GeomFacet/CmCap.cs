using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet
{
    /// <summary>
    /// The end cap of a pipe-like surface: its kind, the centre of the pipe end, the outward
    /// normal, the in-plane X axis and the pipe radius there.
    /// </summary>
    internal class CmCap
    {
        public CmCappableSurface.CapType Type { get; }
        public Point3D Origin { get; }
        public Vector3D Normal { get; }
        public Vector3D XAxis { get; }
        public Vector3D YAxis { get { return Normal.Cross(XAxis); } }
        public double Radius { get; }

        /// <summary>
        /// Height of a semi-elliptic cap as a share of its radius (as CmEllipticCap).
        /// </summary>
        public const double EllipticHeightRatio = 0.5;

        public CmCap(CmCappableSurface.CapType type, Point3D origin, Vector3D outwardNormal, Vector3D xAxis, double radius)
        {
            Type = type;
            Origin = origin;
            Normal = outwardNormal.UnitVector();
            Vector3D inPlane = xAxis - xAxis.Dot(Normal) * Normal;
            XAxis = inPlane.IsZeroLength ? Normal.PerpendicularVectorAligned() : inPlane.UnitVector();
            Radius = radius;
        }

        /// <summary>
        /// How far the cap bulges out along the normal.
        /// </summary>
        public double Height
        {
            get
            {
                switch (Type)
                {
                    case CmCappableSurface.CapType.Hemispheric: return Radius;
                    case CmCappableSurface.CapType.SemiElliptic: return EllipticHeightRatio * Radius;
                    default: return 0.0;
                }
            }
        }
    }
}
