/*
 * Collects tesselations of geometric elements, together with a bounding box that grows as items
 * are added and, for each entity id, a sorted count of the approximation errors of its
 * tesselations. Create dispatches on the element's runtime type to a facet object and returns the
 * set that object exposes. Flanges, tees and valves are exploded and their parts merged, a torus
 * is built as a full-turn elbow, and any other element falls back to a box built from its range
 * box, or to null. GetLodsMatching then uses the per-entity error lists to choose one error level
 * per entity and yields the tesselations at that level whose kind matches the flags.
 */
using System;
using SelviZa.CycloneModel.Core;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;
using System.Collections.Generic;

namespace SelviZa.CycloneModel.GeomFacet
{
	public class CmTesselationSet : ICmTesselationSet
	{
		/// <summary>
		/// Union of the boxes of all added tesselations, extended by each Add.
		/// </summary>
		private CmBbox3d _BBox;
		private readonly List<ICmTesselation> _Tesselations;
		/// <summary>
		/// Maps an entity id to the approximation errors of its tesselations, sorted ascending,
		/// each with how many tesselations carry that error; filled only by Add, so every list
		/// holds at least one key.
		/// </summary>
		private readonly Dictionary<int, SortedList<double, int>> _EntityToErrorList;


		/// <summary>
		/// all tesselation items of this collection (line or tri)
		/// </summary>
		public IEnumerable<ICmTesselation> Tesselations
		{
			get
			{
				return _Tesselations;
			}
		}
		/// <summary>
		/// bounding box of this group
		/// </summary>
		public CmBbox3d BBox
		{
			get
			{
				return _BBox;
			}
		}

		/// <summary>
		/// finds for every entity the LOD matching <paramref name="flags"/> and <paramref name="pixelError"/>
		/// </summary>
		/// <param name="flags">only surfaces, only outlines, or both</param>
		/// <param name="pixelError">filters out tesselations that exceed this error value</param>
		/// <returns>enumerator of the best match for each <see cref="ICmTesselation.EntityId"/></returns>
		public IEnumerable<ICmTesselation> GetLodsMatching(CmTessellationType flags, double pixelError)
		{
			if (_Tesselations.Count > 0)
			{
				foreach (var pair in _EntityToErrorList)
				{
					int entityId = pair.Key;
					SortedList<double, int> lodErrors = pair.Value;
					// Starts at the smallest error and moves up while the next error stays below
					// pixelError, giving the largest error under pixelError, or the smallest if
					// none is under it. Example: errors 0.5, 2, 8 with pixelError 3 give 2; with
					// pixelError 0.1 they give 0.5.
					double error = lodErrors.Keys[0];
					for (int i = 1; i < lodErrors.Count; i++)
					{
						if (lodErrors.Keys[i] >= pixelError)
						{
							break;
						}
						error = lodErrors.Keys[i];
					}

					// Every tesselation is scanned once per entity, and all tesselations of the
					// entity whose error equals the chosen key exactly are yielded, not just the
					// first.
					foreach (var lod in _Tesselations)
					{
						if (lod.EntityId != entityId)
							continue;

						if (lod.ApproximationError != error)
							continue;

						// Anything that is not a CmTriTesselation counts as lines and is yielded
						// only when the Lines flag is set.
						if (lod is CmTriTesselation)
						{
							if ((flags & CmTessellationType.Surfaces) != 0)
								yield return lod;
						}
						else
						{
							if ((flags & CmTessellationType.Lines) != 0)
								yield return lod;
						}
					}
				}
			}
		}



		internal CmTesselationSet()
		{
			_BBox = new CmBbox3d();
			_Tesselations = new List<ICmTesselation>();
			_EntityToErrorList = new Dictionary<int, SortedList<double, int>>();
		}

		/// <summary>
		/// The error list is created the first time an entity id is seen; a repeated error value
		/// only raises its count, so each error appears once as a key.
		/// </summary>
		internal void Add(ICmTesselation lod)
		{
			_Tesselations.Add(lod);
			_BBox.Add(lod.BBox);

			SortedList<double, int> ErrorList;
			if (!_EntityToErrorList.TryGetValue(lod.EntityId, out ErrorList))
			{
				ErrorList = new SortedList<double, int>();
				_EntityToErrorList.Add(lod.EntityId, ErrorList);
			}
			if (ErrorList.ContainsKey(lod.ApproximationError))
				ErrorList[lod.ApproximationError]++;
			else
				ErrorList[lod.ApproximationError] = 1;
		}

		/// <summary>
		/// Goes through Add for each item, so the box and error counts are updated item by item.
		/// </summary>
		internal void Add(CmTesselationSet another)
		{
			foreach (var lod in another.Tesselations)
				Add(lod);
		}

		//Factory

		public static CmTesselationSet Create(CmGeometricObj element)
		{
			// Tests run top to bottom and the first matching type wins. CmReducingElbow is checked
			// before CmElbow and is cast to CmElbow, so it is built by the elbow builder.
			if (element is CmArc3d)
				return CmTesselationSet.CreateArc((CmArc3d)element);
			else if (element is CmEllipticArc3d)
				return CmTesselationSet.CreateEllipse((CmEllipticArc3d)element);
			else if (element is CmLine3d)
				return CmTesselationSet.CreateLine3d((CmLine3d)element);
			else if (element is CmPlanarPolyline)
				return CmTesselationSet.CreatePlanarPolyline((CmPlanarPolyline)element);
			else if (element is CmPolyline3d)
				return CmTesselationSet.CreatePolyline3d((CmPolyline3d)element);
			else if (element is CmVertex)
				return CmTesselationSet.CreateVertex3d((CmVertex)element);
			else if (element is CmCone)
				return CmTesselationSet.CreateCone((CmCone)element);
			else if (element is CmCylinder)
				return CmTesselationSet.CreateCylinder((CmCylinder)element);
			else if (element is CmReducingElbow)
				return CmTesselationSet.CreateElbow((CmElbow)element);
			else if (element is CmElbow)
				return CmTesselationSet.CreateElbow((CmElbow)element);
			else if (element is CmFlange)
				return CmTesselationSet.CreateDecomposed(element);
			else if (element is CmReducer)
				return CmTesselationSet.CreateReducer((CmReducer)element);
			else if (element is CmTee)
				return CmTesselationSet.CreateDecomposed(element);
			else if (element is CmValve)
				return CmTesselationSet.CreateDecomposed(element);

			//assume a tesselation available for these objects
			else if (element is CmPlanarPolylineExtrusion)
				return CmTesselationSet.CreatePlanarPolylineExtrusion((CmPlanarPolylineExtrusion)element);
			else if (element is CmPlanarPatch)
				return CmTesselationSet.CreatePlanarPatch((CmPlanarPatch)element);
			else if (element is CmRectangularBox)
				return CmTesselationSet.CreateRectangularBox((CmRectangularBox)element);
			else if (element is CmSphere)
				return CmTesselationSet.CreateSphere((CmSphere)element);
			else if (element is CmStdShapeExtrusion)
				return CmTesselationSet.CreateStdShapeExtrusion((CmStdShapeExtrusion)element);
			else if (element is CmTorus)
				return CmTesselationSet.CreateTorus((CmTorus)element);
			else if (element is CmTriangularMesh)
				return CmTesselationSet.CreateTriMesh((CmTriangularMesh)element);

			// assume only a bouding box tesselation available:
			// CmColoredBSplineCurve3d, 
			// CmColoredBSplineExtrusion, CmColoredBSplineSweep, 
			// CmColoredBSplineSurface, CmColoredBSplineSweep, 
			// CmGeometricText3d, 
			// CmGrid, CmGridStrip, 
			// CmNurbsCurve3d, CmNurbsExtrusion, CmNurbsSurface,
			// CmPolyLineSweep, 
			// CmSpring, 
			// CmTorusKnot
			return CmTesselationSet.CreateUnknownElement(element);
		}
		/// <summary>
		/// Each part is tesselated through Create, so a part can itself be decomposed again, and
		/// its set is merged into this one.
		/// </summary>
		private static CmTesselationSet CreateDecomposed(CmGeometricObj element)
		{
			CmTesselationSet tessList = new CmTesselationSet();
			foreach (var subItem in element.Explode())
				tessList.Add(CmTesselationSet.Create(subItem));
			return tessList;
		}
		private static CmTesselationSet CreateArc(CmArc3d element)
		{
			// Every builder below receives a zero offset vector, and the set it exposes through
			// Tesselations is returned as is.
			CmFacetArc3d tess = new CmFacetArc3d(element, Vector3D.ZeroVector);
			return tess.Tesselations;
		}
		private static CmTesselationSet CreateEllipse(CmEllipticArc3d element)
		{
			CmFacetCurve3d tess = new CmFacetCurve3d(element, Vector3D.ZeroVector);
			return tess.Tesselations;
		}
		private static CmTesselationSet CreateLine3d(CmLine3d element)
		{
			CmFacetLine3d tess = new CmFacetLine3d(element, Vector3D.ZeroVector);
			return tess.Tesselations;
		}
		private static CmTesselationSet CreatePlanarPolyline(CmPlanarPolyline element)
		{
			CmFacetPlanarPolyline tess = new CmFacetPlanarPolyline(element, Vector3D.ZeroVector);
			return tess.Tesselations;
		}
		private static CmTesselationSet CreatePolyline3d(CmPolyline3d element)
		{
			CmFacetPolyline3d tess = new CmFacetPolyline3d(element, Vector3D.ZeroVector);
			return tess.Tesselations;
		}
		private static CmTesselationSet CreateVertex3d(CmVertex element)
		{
			CmFacetVertex tess = new CmFacetVertex(element, Vector3D.ZeroVector);
			return tess.Tesselations;
		}
		private static CmTesselationSet CreateCone(CmCone element)
		{
			CmFacetCone tess = new CmFacetCone(element, Vector3D.ZeroVector);
			return tess.Tesselations;
		}
		private static CmTesselationSet CreateCylinder(CmCylinder element)
		{
			CmFacetCylinder tess = new CmFacetCylinder(element, Vector3D.ZeroVector);
			return tess.Tesselations;
		}
		private static CmTesselationSet CreateElbow(CmElbow element)
		{
			CmFacetElbow tess = new CmFacetElbow(element, Vector3D.ZeroVector);
			return tess.Tesselations;
		}
		private static CmTesselationSet CreateReducer(CmReducer element)
		{
			CmFacetReducer tess = new CmFacetReducer(element, Vector3D.ZeroVector);
			return tess.Tesselations;
		}
		private static CmTesselationSet CreatePlanarPolylineExtrusion(CmPlanarPolylineExtrusion element)
		{
			CmFacetPlanarPolylineExtrusion tess = new CmFacetPlanarPolylineExtrusion(element, Vector3D.ZeroVector);
			return tess.Tesselations;
		}
		private static CmTesselationSet CreatePlanarPatch(CmPlanarPatch element)
		{
			CmFacetPlanarPatch tess = new CmFacetPlanarPatch(element, Vector3D.ZeroVector);
			return tess.Tesselations;
		}
		private static CmTesselationSet CreateStdShapeExtrusion(CmStdShapeExtrusion element)
		{
			CmFacetStdShapeExtrusion tess = new CmFacetStdShapeExtrusion(element, Vector3D.ZeroVector);
			return tess.Tesselations;
		}
		private static CmTesselationSet CreateRectangularBox(CmRectangularBox element)
		{
			CmFacetRectangularBox tess = new CmFacetRectangularBox(element, Vector3D.ZeroVector);
			return tess.Tesselations;
		}
		private static CmTesselationSet CreateSphere(CmSphere element)
		{
			CmFacetSphere tess = new CmFacetSphere(element, Vector3D.ZeroVector);
			return tess.Tesselations;
		}
		private static CmTesselationSet CreateTorus(CmTorus element)
		{
			//represent the torus with an 360 elbow
			var elbow = new CmElbow(element.Origin, element.Rotation, element.MinorRadius, element.MajorRadius, 2.0 * Math.PI, element.MiterCount);
			// The result is whatever CreateElbow builds from the torus origin, rotation, radii and
			// miter count.
			return CmTesselationSet.CreateElbow(elbow);
		}
		private static CmTesselationSet CreateTriMesh(CmTriangularMesh element)
		{
			CmFacetTriangularMesh tess = new CmFacetTriangularMesh(element, Vector3D.ZeroVector);
			return tess.Tesselations;
		}
		private static CmTesselationSet CreateUnknownElement(CmGeometricObj element)
		{
			CmRectangularBox bbox;
			// When no range box can be obtained, the element gets no set, and Create passes the
			// null on to its caller.
			if (element.GetRangeBox(out bbox))
			{
				// The range box is rebuilt as a new CmRectangularBox from its origin, rotation and
				// size, then tesselated like any other box.
				return CreateRectangularBox(new CmRectangularBox(bbox.Origin, bbox.Rotation, bbox.Size));
			}
			return null;
		}
	}
}
