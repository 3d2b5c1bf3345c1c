/*
 * Tessellates a straight extrusion of a steel-section profile. Prepare stores each profile vertex
 * twice, interleaved: the bottom copy at an even index and the top copy, raised by Height along Z,
 * at the next odd index, each with a cap normal. AddSurfaceLod builds shaded end caps from the
 * per-shape quad lists plus flat-shaded side walls. AddProfile builds the outline wireframe from
 * the same interleaved list.
 */
using System.Collections.Generic;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet
{
	internal class CmFacetStdShapeExtrusion
	{
		readonly CmStdShapeExtrusion Element;
		readonly Vector3D  Offset;

		List<Point3D>       _Vertexs;
		List<Vector3DFloat> _Normals;

		readonly CmTesselationSet _Tesselations;
		public CmTesselationSet Tesselations { get { return _Tesselations; } }

		public CmFacetStdShapeExtrusion(CmStdShapeExtrusion entity, Vector3D offset)
		{
			Element = entity;
			Offset  = offset;

			_Tesselations = new CmTesselationSet();

			Prepare();

			AddSurfaceLod();
			AddProfile();
		}

		void Prepare()
		{
			_Vertexs = new List<Point3D>(Element.VertexCount*2);
			_Normals = new List<Vector3DFloat>(Element.VertexCount*2);

			var h = Element.Height*Element.ZAxis;
			var down = (Vector3DFloat)Element.ZAxis;

			for (int i=0; i<Element.VertexCount; i++)
			{
				var v = Element.Vertex(i) + Offset;

				_Vertexs.Add(v);
				_Normals.Add(-down);

				_Vertexs.Add(v + h);
				_Normals.Add(down);
			}
		}

		int[] GetQuads()
		{
			// Each group of four entries lists the profile vertex indices of one quadrilateral of
			// the section, so every list length must be a multiple of four. The default treats the
			// profile as a single quad on its first four vertices.
			switch (Element.SectionType)
			{
				case CmStdShapeExtrusion.SteelShape.WideFlange:
					return new []
					{
						0,1, 2,11,
						3, 4, 9,10,
						5, 6, 7, 8
					};
				case CmStdShapeExtrusion.SteelShape.Tee:
					return new []
					{
						0,1,2,
						7,
						3, 4, 5,6
					};
				case CmStdShapeExtrusion.SteelShape.Channel:
					return new []
					{
						 0,1,2,3,
						 0,3,4,7,
						 4,5,6,7
					};
				case CmStdShapeExtrusion.SteelShape.RectangularTube:
					return new []
					{
						0,1, 8,5,
						1,2, 7,8,
						2,3, 6,7,
						3,0, 5,6
					};
				case CmStdShapeExtrusion.SteelShape.Angle:
					return new[]
					{
						0,1,2,5,
						2,3,4,5
					};
				default:
					return new []
					{
						0,1,2,3
					};
			}
		}

		void AddQuadFace(ICollection<Point3D> points, ICollection<Vector3DFloat> normals, Vector3DFloat normal, int a, int b, int c, int d)
		{
			points.Add(_Vertexs[a]);
			points.Add(_Vertexs[b]);
			points.Add(_Vertexs[c]);
			points.Add(_Vertexs[d]);

			normals.Add(normal);
			normals.Add(normal);
			normals.Add(normal);
			normals.Add(normal);
		}

		void AddSurfaceLod()
		{
			// Each profile vertex contributes six points: two cap copies plus four side points for
			// the edge that starts at it.
			int numVertexs = Element.VertexCount*6;

			var points  = new List<Point3D>(numVertexs);
			var normals = new List<Vector3DFloat>(numVertexs);

			for (int i=0, m = 0; i<Element.VertexCount; i++, m += 2)
			{
				points.Add(_Vertexs[m]);
				points.Add(_Vertexs[m+1]);

				normals.Add(_Normals[m]);
				normals.Add(_Normals[m+1]);
			}

			for (int i=0; i<Element.VertexCount; i++)
			{
				int j1 = 2*i;
				int j2 = j1 + 1;
				// The last edge wraps back to vertex 0 so the side walls close around the profile.
				int j3 = i == Element.VertexCount - 1 ? 0 : j2 + 1;
				int j4 = j3 + 1;

				// The edge along the profile crossed with the height edge gives the wall's face
				// normal. Each wall gets its own four points, so its flat normal does not blend
				// with neighbouring walls or with the caps.
				var n = ((_Vertexs[j3] - _Vertexs[j1]).Cross(_Vertexs[j2] - _Vertexs[j1])).UnitVector();
				AddQuadFace(points, normals, (Vector3DFloat)n, j1, j3, j4, j2);
			}

			var tri = new CmTriTesselation(points, normals);
			tri.EntityId = Element.GetHashCode();
			tri.ApproximationError = 0;

			var quads = GetQuads();

			for (int i=0; i<quads.Length; i+=4)
			{
				var triStrip = new CmTriStrip(true, 4);
				// Odd indices select the top copy of each profile vertex.
				triStrip.AddVertex(2*quads[i]   + 1);
				triStrip.AddVertex(2*quads[i+1] + 1);
				triStrip.AddVertex(2*quads[i+2] + 1);
				triStrip.AddVertex(2*quads[i+3] + 1);
				tri.AddTriStrip(triStrip);
			}
			for (int i=0; i<quads.Length; i+=4)
			{
				var triStrip = new CmTriStrip(true, 4);
				// The bottom cap uses the even copies in reversed order, so it faces the opposite
				// way from the top cap.
				triStrip.AddVertex(2*quads[i+3]);
				triStrip.AddVertex(2*quads[i+2]);
				triStrip.AddVertex(2*quads[i+1]);
				triStrip.AddVertex(2*quads[i]);
				tri.AddTriStrip(triStrip);
			}

			int startId = 2*Element.VertexCount;
			int endId = numVertexs - 4;

			// Side walls start after the 2*VertexCount cap points. Each wall takes four
			// consecutive points, added in the order bottom, next bottom, next top, top.
			for (int i=startId; i <= endId; i += 4)
				tri.AddTriStrip(CmTriStrip.CreateFanStrip(i, i+1, 3));

			Tesselations.Add(tri);
		}

		void AddProfile()
		{
			var line = new CmLineTesselation(_Vertexs);
			line.EntityId = Element.GetHashCode();
			line.ApproximationError = 0;

			// Stride 2 from index 0 traces the bottom outline, and from index 1 the top outline.
			// The segments below join each bottom vertex to its top copy.
			line.AddLineStrip(CmLineStrip.CreateLineStrip(0, Element.VertexCount, 2));
			line.AddLineStrip(CmLineStrip.CreateLineStrip(1, Element.VertexCount, 2));

			for (int i=0; i < Element.VertexCount; i++)
				line.AddSegment(new CmLineSegment(2*i, 2*i+1));

			Tesselations.Add(line);
		}
	}
}
