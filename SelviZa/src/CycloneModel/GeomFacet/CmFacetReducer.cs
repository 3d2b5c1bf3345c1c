/*
 * Tessellates a cone frustum into several levels of detail; the frustum runs along the element's Z
 * axis from Origin (Radius1) to Top (Radius2). Prepare samples 64 directions once into shared base
 * and top rings with one normal per direction. Each surface level picks every n-th sample to build
 * a shaded strip and a wireframe, then an axis-only level and optional end caps are added. Offset
 * is subtracted from every position before any tessellation is built.
 */
using System;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet
{
	#region CmFacetReducer

	internal class CmFacetReducer
	{
		readonly CmReducer Element;
		readonly Vector3D  Offset;
        readonly int       StepCount;

		Point3D[]          _Vertexs;
		Vector3DFloat[]    _Normals;
		Point3D[]          _Centers;

		readonly CmTesselationSet _Tesselations;
		public CmTesselationSet Tesselations { get { return _Tesselations; } }

		public CmFacetReducer(CmReducer entity, Vector3D offset)
		{
			Element = entity;
			Offset  = offset;

            StepCount = 64;

			Prepare();

			_Tesselations = new CmTesselationSet();

			// step halves both here and in the increment, so levels are built at 64, 16 and 4
			// segments. step then drops to 2 and the loop stops.
			for (int step = StepCount; step >= 4; step /= 2)
			{
				AddSurfaceLod(step);

				if (step > 4)
					step /= 2;
			}

			AddCenterlineLod();

			if (Element.Cap0 != CmCappableSurface.CapType.None)
			{
				// The cap centres already have Offset subtracted, so the cap facet is given a zero
				// offset.
				var cap = new CmCap(Element.Cap0, Element.Origin - Offset, -Element.ZAxis, Element.XAxis, Element.Radius1);
				var fcap = new CmFacetCap(cap, Vector3D.ZeroVector);
				Tesselations.Add(fcap.Tesselations);
			}
			if (Element.Cap1 != CmCappableSurface.CapType.None)
			{
				var cap = new CmCap(Element.Cap1, Element.Top - Offset, Element.ZAxis, Element.XAxis, Element.Radius2);
				var fcap = new CmFacetCap(cap, Vector3D.ZeroVector);
				Tesselations.Add(fcap.Tesselations);
			}
		}

		void Prepare()
		{
			var org = Element.Origin;
			var top = Element.Top;
			var r0 = Element.Radius1;
			var r1 = Element.Radius2;

            var stepAngle = 64 / StepCount;

			_Vertexs = new Point3D[2 * StepCount];
            _Normals = new Vector3DFloat[StepCount];
			_Centers = new Point3D[2];

			var ax = Element.XAxis;
			var ay = Element.YAxis;

			var org1 = org - Offset;
			var top1 = top - Offset;

			// A nearly flat frustum, with height under 0.1% of the summed radii, is treated as an
			// annulus. Every normal then lies along the axis: +Z when Radius1 is larger, otherwise
			// -Z.
			var degenerate = Math.Abs(Element.Height/(Element.Radius1 + Element.Radius2)) < 0.001;
			var dir        = Element.Radius1 > Element.Radius2 ? Element.ZAxis : -Element.ZAxis;

			for (int i = 0, j = 0; i < StepCount; i++, j += stepAngle)
			{
				var d = CmConicFacetUtils.Cos(j) * ax + CmConicFacetUtils.Sin(j) * ay;

				_Vertexs[i] = org1 + r0 * d;
				_Vertexs[i + StepCount] = top1 + r1 * d;

				if (degenerate)
					_Normals[i] = (Vector3DFloat)dir;
				else {
					var d1 = (_Vertexs[i + StepCount] - _Vertexs[i]).UnitVector();
					// Removing the slant component from the radial direction leaves the surface
					// normal. For a cylinder the slant is the axis itself, so the normal is just
					// the radial direction.
					_Normals[i] = (Vector3DFloat)(d - d.Dot(d1) * d1).UnitVector();
				}
			}

			_Centers[0] = org1;
			_Centers[1] = top1;
		}

		void AddSurfaceLod(int real_step)
		{
			// This is the sagitta of one segment's chord at the larger radius. With 4 segments and
			// radius 10 it is 10*(1-cos 45°), about 2.93.
			var maxError = Math.Max(Element.Radius1, Element.Radius2)*(1 - Math.Cos(Math.PI/real_step));

			int skipCount = StepCount/real_step;
			skipCount = Math.Max(1, skipCount);

			int numVertex = 2*(real_step + 1) + 2;

			var points = new Point3D[numVertex];
			var normals = new Vector3DFloat[numVertex];

			for (int i=0, j=0, k=0; i<=real_step; i++)
			{
				points[j] = _Vertexs[k + StepCount];
				points[j+1]  = _Vertexs[k];
				normals[j]   = _Normals[k];
				normals[j+1] = _Normals[k];
				j += 2;
				k += skipCount;

				// Wrapping k back to 0 makes the final pair repeat the first, which closes the
				// ring. With real_step 4, k runs 0, 16, 32, 48, then 0.
				if (k >= StepCount) k = 0;
			}

			points[numVertex - 2] = _Centers[0];
			points[numVertex - 1] = _Centers[1];

			var tri = new CmTriTesselation(points, normals);
			tri.EntityId = Element.GetHashCode();
			tri.ApproximationError = maxError;
			tri.AddTriStrip(CmTriStrip.CreateLineStrip(0, numVertex - 2));
			tri.AddSegment(numVertex - 2, numVertex - 1);

			Tesselations.Add(tri);

			var line = new CmLineTesselation(points);
			line.EntityId = Element.GetHashCode();
			line.ApproximationError = maxError;
			line.AddLineStrip(CmLineStrip.CreateLineStrip(0, real_step + 1, 2));
			line.AddLineStrip(CmLineStrip.CreateLineStrip(1, real_step + 1, 2));
			// Spacing by real_step/4 yields four generator lines at every level; for 64 the pairs
			// start at 0, 32, 64 and 96. real_step must be at least 4, or the stride would be
			// zero.
			var reducedStep = real_step/4;
			for (int i = 0; i < 2*real_step; i += 2*reducedStep)
				line.AddSegment(i, i+1);
			line.AddSegment(numVertex - 2, numVertex - 1);

			Tesselations.Add(line);
		}

		void AddCenterlineLod()
		{
			var points = new[] { _Centers[0], _Centers[1] };
			// The axis-only level has no surface, so the first ring normal fills in for both
			// points.
			var normals = new[] { _Normals[0], _Normals[0] };

			var tri = new CmTriTesselation(points, normals);
			tri.EntityId = Element.GetHashCode();
			tri.ApproximationError = Math.Max(Element.Radius1, Element.Radius2);
			tri.AddSegment(0, 1);

			Tesselations.Add(tri);
		}
	}

	#endregion
}
