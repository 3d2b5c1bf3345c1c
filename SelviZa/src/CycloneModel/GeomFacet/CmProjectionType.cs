using SelviZa.CycloneModel.Geometry;

namespace SelviZa.CycloneModel.GeomFacet
{
    /// <summary>
    /// The facets test caps against CmProjectionType.None: the cap type of no cap.
    /// </summary>
    internal static class CmProjectionType
    {
        public const CmCappableSurface.CapType None = CmCappableSurface.CapType.None;
    }
}
