/*
 * Wraps a single model vertex, shifted by Offset, as a one-point entry in both a shaded and a
 * wireframe tessellation, each with zero approximation error.
 */
using System.Collections.Generic;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet
{
	internal class CmFacetVertex
	{
		readonly CmVertex Element;
		readonly Vector3D  Offset;

		List<Point3D>    _Vertexs;
		List<Vector3DFloat> _Normals;

		readonly CmTesselationSet _Tesselations;
		public CmTesselationSet Tesselations { get { return _Tesselations; } }

		public CmFacetVertex(CmVertex entity, Vector3D offset)
		{
			Element = entity;
			Offset  = offset;

			_Tesselations   = new CmTesselationSet();

			Prepare();

			AddSurfaceLod();
			AddProfile();
		}

		void Prepare()
		{
            var v = Element.Vertex + Offset;

			_Vertexs = new List<Point3D>(1);
			_Vertexs.Add(v);

			// The normal list stays empty because a lone point has no surface to shade.
			_Normals = new List<Vector3DFloat>();
		}

		void AddSurfaceLod()
		{
			var point = new CmTriTesselation(_Vertexs, _Normals);
			point.EntityId = Element.GetHashCode();
			point.ApproximationError = 0;
			// Index 0 is the only entry in the vertex list that Prepare builds.
			point.AddPoint(0);

			Tesselations.Add(point);
		}

		void AddProfile()
		{
			var line = new CmLineTesselation(_Vertexs);
			line.EntityId = Element.GetHashCode();
			line.ApproximationError = 0;
			line.AddPoint(0);

			Tesselations.Add(line);
		}
	}
}
