using System.Reflection;
using SelviZa.CycloneModel.Core;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface ICmTesselation
    {
        int EntityId { get; }
        double ApproximationError { get; }
        CmBbox3d BBox { get; }
        int VertexCount { get; }
        /// <summary>
        /// Index range is 0 to VertexCount - 1.
        /// </summary>
        Point3D GetVertex(int index);

        bool HitTest(CmPickCone pickCone, out Point3D hitPoint); // returns true if this object generated a hit-test 'hit'

        /// <summary>
        /// Pass in the best hit found so far; the call replaces it only with a better one.
        /// </summary>
        bool HitTest(CmPickCone pickCone, ref ICmHitInfo hit);   // line and face hit-tests are always approximate, and depend
        // on the LoD of the source tesselation. If 'hit' is updated
        // with a better hit, it is replace... returns true if this call
        // resulted in 'hit' being replaced
    }
}
