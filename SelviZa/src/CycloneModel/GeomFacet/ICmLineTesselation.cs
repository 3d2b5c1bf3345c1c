using System.Collections.Generic;
using System.Reflection;
using SelviZa.CycloneModel.Core;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface ICmLineTesselation : ICmPointTesselation
    {
        int LineCount { get; }
        /// <summary>
        /// The LineCount property and GetLines describe the same segments in two forms.
        /// </summary>
        IEnumerable<CmLineSegment> GetLines();

        IList<CmLineSegment> LineSegments { get; }// provides an unmodifiable view into the lines

        IList<CmLineStrip> LineStrips { get; } // provides an unmodifiable view into the line strips

        /// <summary>
        /// Takes two screen-space corners. Within tests full containment, while Crossing below
        /// tests any overlap with the rectangle.
        /// </summary>
        bool Within(CmCamera camera, double sx1, double sy1, double sx2, double sy2);

        bool Crossing(CmCamera camera, double sx1, double sy1, double sx2, double sy2);
    }
}
