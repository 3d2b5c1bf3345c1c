using Autodesk.Revit.DB;
using Garrolor.Coe.API;

namespace Garrolor.Coe.Models
{
    public partial class GeometryModel
    {
        /// <summary>
        /// Creates the model's element in the document from an entity read from a COE file; the
        /// shape models override it.
        /// </summary>
        public virtual void Import(Document doc, GeometricObj entity)
        {
        }

        /// <summary>
        /// Replaces the entity by its faces: each solid face becomes a planar patch and each mesh
        /// triangle too (AddMesh), all kept out of model space so the export writes them in the
        /// element's group. Instance geometry is read with its transform.
        /// </summary>
        public void SetFaces(ViewDetailLevel detailLevel)
        {
            if (Entity == null)
            {
                return;
            }
            AddFaces(Entity.get_Geometry(Utilities.GetGeometryExportOptions(detailLevel)));
        }

        private void AddFaces(GeometryElement geometry)
        {
            foreach (var geomObj in GeometryVisitor.GetGeometryEnumerable(geometry))
            {
                if (geomObj is Solid solid)
                {
                    foreach (Face face in solid.Faces)
                    {
                        var model = new PlanarPatchModel();
                        if (model.SetEntity(face, Entity.Document))
                        {
                            model.DoNotAddToModelSpace();
                            Patches.Add(model);
                        }
                    }
                }
                else if (geomObj is Mesh mesh)
                {
                    AddMesh(mesh);
                }
                else if (geomObj is GeometryInstance instance)
                {
                    AddFaces(instance.GetInstanceGeometry());
                }
            }
        }
    }
}
