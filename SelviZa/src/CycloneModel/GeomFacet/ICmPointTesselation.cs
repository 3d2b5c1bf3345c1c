using System.Collections.Generic;
using System.Reflection;

namespace SelviZa.CycloneModel.GeomFacet
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface ICmPointTesselation : ICmTesselation
    {
        int PointCount { get; }

        /// <summary>
        /// Yields vertex indices, not coordinates; resolve them through GetVertex on the base
        /// tessellation.
        /// </summary>
        IEnumerable<int> GetPoints();

        IList<int> Points { get; }// provides an unmodifiable view into the vertex indices of this tesselation
    }
}
