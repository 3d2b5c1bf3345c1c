/*
 * Turns a triangle mesh into one shaded and one wireframe tessellation, placed at Origin minus
 * Offset. The mesh is read as separate faces when TriStripLens is null, and otherwise as
 * consecutive strips laid out in TriStripIndexes. Both tessellations follow the same choice.
 */
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet
{
	internal class CmFacetTriangularMesh
	{
		readonly CmTriangularMesh Element;
		readonly Vector3D  Offset;

		readonly CmTesselationSet _Tesselations;
		public CmTesselationSet Tesselations { get { return _Tesselations; } }

		public CmFacetTriangularMesh(CmTriangularMesh entity, Vector3D offset)
		{
			Element = entity;
			Offset  = offset;

			_Tesselations = new CmTesselationSet();

			AddSurfaceLod();
		}

		void AddSurfaceLod()
		{
			// The error is a fixed value rather than derived from the geometry, since the mesh
			// triangles are passed through as given.
			const double maxError = 1E-5;

			var tri = new CmTriTesselation(Element.Origin - Offset, Element.Vertices, Element.Colors, Element.Normals, Element.Appearance.DiffusionColor);
			tri.EntityId = Element.GetHashCode();
			tri.ApproximationError = maxError;

			if (Element.TriStripLens == null)
			{
				foreach (var face in Element.TriFaces)
					tri.AddFace(face.v1, face.v2, face.v3);
			}
			else
			{
				int i0 = 0;
				for (int j = 0; j < Element.TriStripLens.Length; j++)
				{
					// Strip lengths split TriStripIndexes in order: lengths 4 and 3 give strips
					// over entries 0–3 and 4–6.
					int i1 = i0 + Element.TriStripLens[j];

					var strip = new CmTriStrip(false, i1 - i0);

					for (int k = i0; k < i1; k++)
						strip.AddVertex(Element.TriStripIndexes[k]);

					tri.AddTriStrip(strip);

					i0 = i1;
				}
			}

			Tesselations.Add(tri);

			var line = new CmLineTesselation(Element.Origin - Offset, Element.Vertices);
			line.EntityId = Element.GetHashCode();
			line.ApproximationError = maxError;

			if (Element.TriStripLens == null)
			{
				foreach (var face in Element.TriFaces)
				{
					// An edge shared by two faces is added once for each face.
					line.AddSegment(face.v1, face.v2);
					line.AddSegment(face.v2, face.v3);
					line.AddSegment(face.v3, face.v1);
				}
			}
			else
			{
				int i0 = 0;
				for (int j = 0; j < Element.TriStripLens.Length; j++)
				{
					int i1 = i0 + Element.TriStripLens[j];

					// A strip's triangles have edges between entries two apart and between
					// neighbouring entries. The two stride-2 runs cover the first kind and the
					// stride-1 run covers the second.
					line.AddLineStrip(CmLineStrip.CreateLineStrip(Element.TriStripIndexes, i0,     i1, 2));
					line.AddLineStrip(CmLineStrip.CreateLineStrip(Element.TriStripIndexes, i0 + 1, i1, 2));
					line.AddLineStrip(CmLineStrip.CreateLineStrip(Element.TriStripIndexes, i0,     i1, 1));

					i0 = i1;
				}
			}

			Tesselations.Add(line);
		}
	}
}
