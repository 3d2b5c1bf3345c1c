using Autodesk.Revit.DB;
using SelviZa.LinearAlgebra;

namespace CloudWorx
{
    /// <summary>
    /// Walks the solids of an element's geometry, nested instances included, and hands every face
    /// triangle to a mesh sink in document coordinates.
    /// </summary>
    internal static class GeometryVisitor
    {
        public static void Travel(Document doc, GeometryElement geometryElement, IMeshDump sink)
        {
            // A null geometry is not an error. It adds no triangles, and it also ends the
            // recursion for an instance that gives back no geometry.
            if (geometryElement == null)
            {
                return;
            }

            foreach (GeometryObject geomObj in geometryElement)
            {
                if (geomObj is Solid solid)
                {
                    foreach (Face face in solid.Faces)
                    {
                        // Faces are triangulated one by one, so a point on an edge shared by two
                        // faces reaches the sink once for each face.
                        Dump(doc, face.Triangulate(), sink);
                    }
                }
                else if (geomObj is Mesh mesh)
                {
                    Dump(doc, mesh, sink);
                }
                else if (geomObj is GeometryInstance instance)
                {
                    // Instance geometry comes already transformed into the model.
                    Travel(doc, instance.GetInstanceGeometry(), sink);
                }
            }
        }

        private static void Dump(Document doc, Mesh mesh, IMeshDump sink)
        {
            // Vertices go out in Revit's order 0, 1, 2, so each triangle's winding reaches the
            // sink unchanged.
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                MeshTriangle triangle = mesh.get_Triangle(i);
                sink.Triangle(ToDocument(doc, triangle.get_Vertex(0)),
                              ToDocument(doc, triangle.get_Vertex(1)),
                              ToDocument(doc, triangle.get_Vertex(2)));
            }
        }

        private static Point3D ToDocument(Document doc, XYZ point)
        {
            // Each vertex takes two steps: it is converted from XYZ to Point3D, then moved into
            // the document basis.
            return ConvertToDocumentBasis.FromRevit(doc, ConvertPoint.XYZToPoint3D(point));
        }
    }
}
