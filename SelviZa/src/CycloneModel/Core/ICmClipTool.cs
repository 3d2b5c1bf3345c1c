/*
 * Contract for a clip region that tests whether a point lies inside it and whether a box
 * intersects it, with the box result as an int code.
 */
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.Core
{
    public interface ICmClipTool
    {
        bool Contains(Point3D point);

        int Intersects(CmBbox3d box);
    }
}
