/*
 * Turns a stairs element into planar patches, one for each face of its solids, taken at the export
 * detail level, that PlanarPatchModel accepts.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using SelviZa.LinearAlgebra;
using Garrolor.Coe.API;

namespace Garrolor.Coe.Models
{
    public class StairsModel : GeometryModel
    {
        #region Properties

        public Stairs Stairs { get; set; }

        #endregion

        #region Constructors

        public StairsModel()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns false only when the element is not Stairs, and otherwise true, even if no face
        /// yields a patch. Each accepted patch is marked with DoNotAddToModelSpace before it is
        /// added to Patches.
        /// </summary>
        public override bool SetEntity(Element entity, ViewDetailLevel detailLevel)
        {
            Stairs = entity as Stairs;

            if (Stairs != null)
            {
                Options geomOption = Utilities.GetGeometryExportOptions(detailLevel);
                List<Solid> solids = Stairs.GetSolids(geomOption);

                foreach (Solid solid in solids)
                {
                    foreach (Face face in solid.Faces)
                    {
                        var planarPatch = new PlanarPatchModel();
                        if (planarPatch.SetEntity(face, entity.Document))
                        {
                            planarPatch.DoNotAddToModelSpace();
                            Patches.Add(planarPatch);
                        }
                    }
                }

                return true;
            }

            return false;
        }

        #endregion
    }
}
