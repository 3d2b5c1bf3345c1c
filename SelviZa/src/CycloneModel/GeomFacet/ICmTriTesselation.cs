using System.Collections.Generic;
using System.Reflection;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface ICmTriTesselation : ICmLineTesselation
    {
        /// <summary>
        /// Valid only when HasNormal is true.
        /// </summary>
        Vector3DFloat GetNormal(int index);
        bool HasNormal { get; }
        bool HasColor { get; }
        /// <summary>
        /// Valid only when HasColor is true.
        /// </summary>
        RGBA GetColor(int index);

        int FaceCount { get; }

        IEnumerable<CmTriFace> GetFaces();

        IList<CmTriFace> Faces { get; }// provides an unmodifiable view into the faces of this tesselation

        IList<CmTriStrip> TriStrips { get; }// provides an unmodifiable view into the triangle strips of this tesselation

        bool OneSided { get; }
    }
}
