using System.Collections.Generic;
using System.Reflection;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.GeomFacet
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface ICmTesselationSet
    {
        CmBbox3d BBox { get; }	// tesselation set has it's own bounding box, which encloses the individual tesselation bboxes

        IEnumerable<ICmTesselation> Tesselations { get; }

        /// <summary>
        /// Selects levels of detail for the given flags and screen-space pixel error.
        /// </summary>
        IEnumerable<ICmTesselation> GetLodsMatching(CmTessellationType flags, double pixelError);
    }
}
