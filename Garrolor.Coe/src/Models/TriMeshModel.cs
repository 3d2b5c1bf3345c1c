/*
 * Turns an imported triangle mesh into a DirectShape element in the Generic Model category. Import
 * reads a position and three lists from the entity's parameters and rebuilds the mesh. It then
 * feeds each triangle to a TessellatedShapeBuilder as one face and stores the built element in
 * Entity. Any failure along the way is caught and recorded in Error instead of escaping.
 */
using Autodesk.Revit.DB;
using Garrolor.Coe.API;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;
using System;
using System.Collections.Generic;
using static Garrolor.Coe.API.API;

namespace Garrolor.Coe.Models
{
    public class TriMeshModel : GeometryModel
    {
        #region TriMesh to Revit

        public override void Import(Document doc, GeometricObj entity)
        {
            try
            {
                Point3D pos = entity._Parameters[0].ToPoint3D();
                // These casts need exactly these list types; any other type throws
                // InvalidCastException, which the catch turns into Error.
                List<Point3DFloat> verts = (List<Point3DFloat>)entity._Parameters[1];
                List<int> vertIndices = (List<int>)entity._Parameters[2];
                List<int> triIndices = (List<int>)entity._Parameters[3];

                CmTriangularMesh mesh = new(pos, verts, vertIndices, triIndices);

                TessellatedShapeBuilder builder = new();
                // All triangles go into one connected face set, opened with the solid flag set and
                // closed only after the loop.
                builder.OpenConnectedFaceSet(true);
                foreach (var face in mesh.TriFaces)
                {
                    List<XYZ> pts = new()
                {
                    mesh.Vertex(face.v1).ToXYZ(),
                    mesh.Vertex(face.v2).ToXYZ(),
                    mesh.Vertex(face.v3).ToXYZ()
                };
                    builder.AddFace(new TessellatedFace(pts, ElementId.InvalidElementId));
                }
                builder.CloseConnectedFaceSet();

                // A mesh target with a mesh fallback makes the result mesh geometry rather than a
                // solid, so the triangles need not close into a watertight shell.
                builder.Target = TessellatedShapeBuilderTarget.Mesh;
                builder.Fallback = TessellatedShapeBuilderFallback.Mesh;
                builder.Build();
                TessellatedShapeBuilderResult builderResult = builder.GetBuildResult();

                DirectShape ds = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));

                ds.ApplicationId = "GARROLOR COE";
                ds.ApplicationDataId = "COEImporter";
                ds.SetShape(builderResult.GetGeometricalObjects());
                // Entity is assigned only after SetShape succeeds, so after a failure it keeps its
                // earlier value.
                Entity = ds;
            }
            catch (Exception ex)
            {
                // The pattern is translated before formatting, so any translation must keep the
                // {0} placeholder.
                Error = string.Format("TriMesh: {0}".Translate(), ex.Message);
            }
        }

        #endregion
    }
}
