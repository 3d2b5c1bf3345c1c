/*
 * Exports a floor either as one extruded outline or as face patches. When native export is
 * requested and the floor has a positive core thickness, the largest top face goes to a
 * polyline-extrusion model with that thickness. Otherwise every face of the floor's solids becomes
 * a patch. Results go into the inherited Extrusions or Patches lists.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Garrolor.Coe.API;

namespace Garrolor.Coe.Models
{
	public class FloorModel : GeometryModel
	{
		public Floor Floor { get; set; }

		public FloorModel()
		{
		}

		/// <summary>
		/// Returns true for any Floor, even if nothing was added, and false for other elements;
		/// Entity is set to the element either way.
		/// </summary>
		public bool SetEntity(Element elem, ViewDetailLevel detailLevel, bool exportNative)
		{
			Floor = elem as Floor;
			Entity = elem;
			if (Floor != null)
			{
                var width = GetWidth(Floor);
                if (exportNative && width > 0)
                {
                    var topRefs = HostObjectUtils.GetTopFaces(Floor);
                    Face uvFace = null;
                    // Starting from zero means a zero-area face is never picked. If no top face
                    // qualifies, no extrusion is added and the patch branch does not run either.
                    var maxArea = 0.0;
                    foreach (var reference in topRefs)
                    {
                        var face = elem.Document.GetElement(reference).GetGeometryObjectFromReference(reference) as Face;
                        if (face.Area > maxArea)
                        {
                            maxArea = face.Area;
                            uvFace = face;
                        }
                    }
                    if (uvFace != null)
                    {
                        var polylineExtrusion = new PlanarPolylineExtrusionModel();
                        // The extrusion is kept only when its SetEntity accepts the face and
                        // width.
                        if (polylineExtrusion.SetEntity(Entity.Document, uvFace, width))
                        {
                            Extrusions.Add(polylineExtrusion);
                        }
                    }
                }
                else
                {
                    var opt = Utilities.GetGeometryExportOptions(detailLevel);
                    var solids = Floor.GetSolids(opt);
                    foreach (var solid in solids)
                    {
                        foreach (Face face in solid.Faces)
                        {
                            var model = new PlanarPatchModel();
                            if (model.SetEntity(face, elem.Document))
                            {
                                model.DoNotAddToModelSpace();
                                Patches.Add(model);
                            }
                        }
                    }
                }
				return true;
			}

			return false;
		}

        /// <summary>
        /// Returns the core thickness parameter, or 0 when the floor or the parameter is missing,
        /// which sends SetEntity down the patch branch.
        /// </summary>
        private double GetWidth(Floor floor)
        {
            if (floor != null)
            {
                var prWidth = floor.get_Parameter(BuiltInParameter.STRUCTURAL_FLOOR_CORE_THICKNESS);
                if (prWidth != null)
                {
                    return prWidth.AsDouble();
                }
            }
            return 0;
        }
    }
}
