/*
 * Tessellates a sphere as two hemispheric caps that share the centre, one facing -Z and one +Z,
 * both with the full radius. Offset is subtracted from the centre once, so each cap facet is built
 * with a zero offset. The two cap tessellations are merged into one set.
 */
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet
{
	#region CmFacetSphere

	internal class CmFacetSphere
	{
		readonly CmSphere Element;
		readonly Vector3D  Offset;

		readonly CmTesselationSet _Tesselations;
		public CmTesselationSet Tesselations { get { return _Tesselations; } }

		public CmFacetSphere(CmSphere entity, Vector3D offset)
		{
			Element         = entity;
			Offset          = offset;
			_Tesselations   = new CmTesselationSet();

			var org = Element.Origin - Offset;

			var cap = new CmCap(CmCappableSurface.CapType.Hemispheric, org, -Element.ZAxis, Element.XAxis, Element.Radius);
			var fcap = new CmFacetCap(cap, Vector3D.ZeroVector);
			Tesselations.Add(fcap.Tesselations);

			cap = new CmCap(CmCappableSurface.CapType.Hemispheric, org, Element.ZAxis, Element.XAxis, Element.Radius);
			fcap = new CmFacetCap(cap, Vector3D.ZeroVector);
			Tesselations.Add(fcap.Tesselations);
		}
	}

	#endregion
}
