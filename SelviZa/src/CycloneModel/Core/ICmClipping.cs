using System.Collections.Generic;

namespace SelviZa.CycloneModel.Core
{
    public interface ICmClipping : ICmClipTool
    {
        bool IsPlanar { get; }
        string Name { get; }
        /// <summary>
        /// Planes are exposed even though IsPlanar reports whether the clipping is planar.
        /// </summary>
        ICollection<CmPlane> GetPlanes(); // allows clients to see the actual planes
    }
}
