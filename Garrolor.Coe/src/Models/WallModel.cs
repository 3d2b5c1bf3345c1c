/*
 * Collects export geometry for a single wall. On the native path, SetEntity builds one extrusion
 * from the wall's largest exterior side face, thickened by the wall type's width. When native
 * export is off or the width is unknown, it instead turns every face of the wall's solids into
 * planar patches. GetWidth supplies that width from the wall type, and GetStartPoint reads the
 * start of the wall's location curve.
 */
using Autodesk.Revit.DB;
using Garrolor.Coe.API;
using SelviZa.LinearAlgebra;

namespace Garrolor.Coe.Models
{
    public class WallModel : GeometryModel
    {
        public Wall Wall { get; set; }

        #region Export

        public WallModel()
        {
        }

        public bool SetEntity(Element elem, ViewDetailLevel detailLevel, bool exportNative)
        {
            // Entity is set even when elem is not a wall; such elements return false with no
            // geometry collected.
            Wall = elem as Wall;
            Entity = elem;
            if (Wall != null)
            {
                double width = GetWidth(Wall);
                // A width of 0 covers both an absent parameter and a zero value, so such walls
                // take the patch path even when exportNative is true.
                if (exportNative && width > 0.0)
                {
                    var references = HostObjectUtils.GetSideFaces(Wall, ShellLayerType.Exterior);
                    Face face = null;
                    double maxArea = 0.0;
                    // Keeps the exterior face with the strictly largest area. On equal areas the
                    // first face wins, and a face with zero area is never chosen.
                    foreach (var reference in references)
                    {
                        var candidateFace = elem.Document.GetElement(reference).GetGeometryObjectFromReference(reference) as Face;
                        if (candidateFace.Area > maxArea)
                        {
                            maxArea = candidateFace.Area;
                            face = candidateFace;
                        }
                    }

                    if (face != null)
                    {
                        var extrusion = new PlanarPolylineExtrusionModel();
                        // The extrusion is added only if it accepts the face. If no face was
                        // found, or the face is rejected, nothing is added but the method still
                        // returns true.
                        if (extrusion.SetEntity(Entity.Document, face, width))
                        {
                            Extrusions.Add(extrusion);
                        }
                    }
                }
                else
                {
                    // The detail level is used only on this path; the native path ignores it.
                    var options = Utilities.GetGeometryExportOptions(detailLevel);
                    var solids = elem.GetSolids(options);
                    foreach (Solid solid in solids)
                    {
                        foreach (Face face in solid.Faces)
                        {
                            var patch = new PlanarPatchModel();
                            if (patch.SetEntity(face, elem.Document))
                            {
                                patch.DoNotAddToModelSpace();
                                Patches.Add(patch);
                            }
                        }
                    }
                }
                return true;
            }
            return false;
        }

        private double GetWidth(Wall wall)
        {
            if (wall != null && wall.WallType != null)
            {
                Parameter parameter = wall.WallType.get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM);
                if (parameter != null)
                {
                    // AsDouble returns Revit internal units, so the extrusion thickness is in
                    // those units too.
                    return parameter.AsDouble();
                }
            }
            return 0.0;
        }

        public XYZ GetStartPoint()
        {
            // XYZ.Zero is returned when there is no wall or no location curve, which looks the
            // same as a wall that really starts at the origin.
            XYZ StartPoint = XYZ.Zero;
            if (Wall != null)
            {
                LocationCurve wallLine = Wall.Location as LocationCurve;
                if (wallLine != null)
                {
                    StartPoint = wallLine.Curve.GetStartPoint();
                }
            }

            return StartPoint;
        }

        #endregion
    }
}
