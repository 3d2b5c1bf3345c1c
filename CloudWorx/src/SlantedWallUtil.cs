/*
 * Builds a face-based wall on a possibly slanted polygon. CreateFaceWall has CreateMassExtrusion
 * extrude the polygon along the normal in a new mass family, saves that family to a temporary .rfa
 * file and loads it into the target document. It then places one instance on the level and builds
 * the wall on a non-horizontal planar face crossed by the polygon's diagonal. Afterwards it closes
 * the mass document and deletes the temporary file.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.IO;
using System.Linq;

namespace CloudWorx
{
    public static class SlantedWallUtil
    {
        const string PathToMassTemplate = "Family Templates\\English\\Conceptual Mass\\Metric Mass.rft";
        public static FaceWall CreateFaceWall(this Document doc, Level level, XYZ[] polygonPoints, XYZ normal, WallType wallType)
        {
            var app = doc.Application;
            // Create a new mass document using a template
            var path = app.GetLibraryPaths()["Imperial Library"];

            // For a library path A\B\C\D, this yields A, to which the mass template path is then
            // appended.
            var rootLoc = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(path)));
            string template = Path.Combine(rootLoc, PathToMassTemplate);
            Document massDoc = app.NewFamilyDocument(template);

            CreateMassExtrusion(massDoc, polygonPoints, normal);


            // The family is saved under a random .rfa name in the user's temp directory, and its
            // name without extension becomes the family name looked up after loading.
            string temp_path = Path.Combine(Path.GetTempPath(), Path.ChangeExtension(Path.GetRandomFileName(), ".rfa"));
            string _family_name = Path.GetFileNameWithoutExtension(temp_path);
            var _temp_rfa_path = temp_path;
            if (File.Exists(_temp_rfa_path))
                File.Delete(_temp_rfa_path);
            SaveAsOptions options = new SaveAsOptions();
            options.OverwriteExistingFile = true;

            massDoc.SaveAs(_temp_rfa_path, options);

            FaceWall result = null;
            using (Transaction tran = new Transaction(doc))
            {
                tran.Start("Create FaceWall");
                // Load the saved mass file into the target doc.
                bool successful = doc.LoadFamily(_temp_rfa_path);
                // A failed load throws while the transaction is still open, and the disposed,
                // uncommitted transaction rolls back.
                if (!successful)
                    throw new Exception("DID NOT LOAD FAMILY");
                Family familyClass = new FilteredElementCollector(doc).OfClass(typeof(Family)).Where(x => x.Name.Equals(_family_name)).Cast<Family>().FirstOrDefault();

                var familySymbol = doc.GetElement(familyClass.GetFamilySymbolIds().First()) as FamilySymbol;
                // A family symbol must be activated before an instance of it can be placed.
                familySymbol.Activate();
                // The instance is placed at the origin because the extrusion was drawn at the
                // polygon's own coordinates.
                var instance = doc.Create.NewFamilyInstance(XYZ.Zero, familySymbol, level, StructuralType.NonStructural);
                doc.Regenerate();
                var op = app.Create.NewGeometryOptions();
                // References are required because FaceWall.Create takes face.Reference.
                op.ComputeReferences = true;
                var solids = instance.get_Geometry(op);

                // For a four-point polygon, points 0 and 2 are opposite corners, so this diagonal
                // lies in the profile plane; the polygon needs at least three points.
                var line = Line.CreateBound(polygonPoints[0], polygonPoints[2]);
                foreach (var geomObj in solids)
                {
                    Solid solid = geomObj as Solid;
                    if (null != solid)
                    {
                        foreach (Face face in solid.Faces)
                        {
                            if (face is PlanarFace pFace) {
                                var normalVector = pFace.FaceNormal;
                                // Keeps planar faces that the diagonal overlaps and whose normal
                                // is not straight up or down; each match tries FaceWall.Create, a
                                // throwing attempt is ignored, and result holds the last wall
                                // made.
                                if (pFace.Intersect(line) == SetComparisonResult.Overlap && (!normalVector.IsAlmostEqualTo(XYZ.BasisZ) && !normalVector.IsAlmostEqualTo(-XYZ.BasisZ)))
                                {
                                    try
                                    {
                                        result = FaceWall.Create(doc, wallType.Id, WallLocationLine.CoreCenterline, face.Reference);
                                    }
                                    catch (Exception ex) { ex.ToString(); }

                                }
                            }
                        }
                    }


                }




                tran.Commit();
            }
            massDoc.Close();
            massDoc.Dispose();

            if (File.Exists(_temp_rfa_path))
                File.Delete(_temp_rfa_path);
            // Null when no face qualified or every FaceWall.Create attempt threw.
            return result;
        }
        /// <summary>
        /// Draws a closed model-line profile through pts in the family document and extrudes it as
        /// a solid form along normal, all in one transaction.
        /// </summary>
        private static void CreateMassExtrusion(Document doc, XYZ[] pts, XYZ normal)
        {
            using (Transaction trans = new Transaction(doc))
            {
                trans.Start("Create Mass");

                // Build the profile for the mass using the cordinates given.  
                ReferenceArray ra = new ReferenceArray();
                var corners_count = pts.Length;
                for (int i = 0; i < corners_count; i++)
                {
                    // The modulo closes the loop: with four points, i = 3 joins pts[3] back to
                    // pts[0].
                    int last = (i + 1) % corners_count;
                    var curveEle = MakeLine(doc, pts[i], pts[last]);
                    ra.Append(curveEle.GeometryCurve.Reference);
                }
                // Create the initial solid
                XYZ Origin = normal * 10;
                // The form is extruded by normal * 10 and then moved back by that vector, so it
                // spans from ten normals behind the profile up to the profile plane.
                var solid = doc.FamilyCreate.NewExtrusionForm(true, ra, Origin);
                // Moves the solid to a more appropriate location.
                solid.Location.Move(-Origin);

                trans.Commit();
            }
        }

        /// <summary>
        /// Makes a model line in a family document on a sketch plane built to contain both
        /// endpoints.
        /// </summary>
        static ModelCurve MakeLine(
          this Document document,
          XYZ p1, XYZ p2)
        {
            Line line = Line.CreateBound(p1, p2);
            // Taken as position vectors, p1 × p2 is perpendicular to both, so a plane with that
            // normal through p2 holds the origin, p1 and p2; for example, p1 (1,0,0) and p2
            // (0,1,0) give normal (0,0,1).
            XYZ caPoint = p1.CrossProduct(p2);
            if (caPoint.IsAlmostEqualTo(XYZ.Zero))
            {
                // fall back to a horizontal plane through p2
                caPoint = XYZ.BasisZ;
            }
            var geomPlane = Plane.CreateByNormalAndOrigin(caPoint, p2);
            //  create sketch plane from geometry plane
            var plane = SketchPlane.Create(document, geomPlane);
            //  return new ModelCurve object
            return document.FamilyCreate.NewModelCurve(line, plane);
        }
    }
}
