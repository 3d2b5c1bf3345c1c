using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet
{
    /// <summary>
    /// Tesselates an arc as the sampled polyline of CmFacetCurve3d.
    /// </summary>
    internal class CmFacetArc3d
    {
        private readonly CmTesselationSet _Tesselations;
        public CmTesselationSet Tesselations { get { return _Tesselations; } }

        public CmFacetArc3d(CmArc3d entity, Vector3D offset)
        {
            _Tesselations = new CmFacetCurve3d(entity, offset).Tesselations;
        }
    }
}
