/*
 * Base state shared by the model classes: the source or created Revit element, an error message, a
 * native-export flag and the lists of patches and extrusions that exports fill.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Garrolor.Coe.Models
{
    public partial class GeometryModel
    {
        public Element Entity;
        public int Level;
        public string Error;
                
        public List<PlanarPatchModel> Patches;
        public List<PlanarPolylineExtrusionModel> Extrusions;

        public bool IsNative;

        /// <summary>
        /// The lists are created here so derived models can add to them and read Count without null
        /// checks.
        /// </summary>
        public GeometryModel()
        {
            Level = 0;
            IsNative = false;
            Patches = new List<PlanarPatchModel>();
            Extrusions = new List<PlanarPolylineExtrusionModel>();
        }

        /// <summary>
        /// Turns each triangle of a mesh into its own patch, skipping null triangles and those the
        /// patch model rejects.
        /// </summary>
        void AddMesh(Mesh mesh)
        {
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                var triangle = mesh.get_Triangle(i);
                if (triangle != null)
                {
                    var model = new PlanarPatchModel();
                    if (model.SetEntity(triangle))
                    {
                        model.DoNotAddToModelSpace();
                        Patches.Add(model);
                    }
                }
            }
        }

        /// <summary>
        /// Base defaults: no entity is accepted and the model name is empty.
        /// </summary>
        public virtual bool SetEntity(Element entity, ViewDetailLevel detailLevel)
        {
            return false;
        }

        public virtual string GetModelName() { return ""; }
    }
}
