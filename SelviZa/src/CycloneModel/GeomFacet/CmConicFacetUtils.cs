using System;

namespace SelviZa.CycloneModel.GeomFacet
{
    /// <summary>
    /// Cosine and sine of the 64 equal steps of a full turn, as the conic facets walk them.
    /// </summary>
    internal static class CmConicFacetUtils
    {
        private const int Steps = 64;
        private static readonly double[] _Cos = new double[Steps];
        private static readonly double[] _Sin = new double[Steps];

        static CmConicFacetUtils()
        {
            for (int i = 0; i < Steps; i++)
            {
                double angle = 2.0 * Math.PI * i / Steps;
                _Cos[i] = Math.Cos(angle);
                _Sin[i] = Math.Sin(angle);
            }
        }

        /// <summary>
        /// Cosine of step index; indices wrap around the turn.
        /// </summary>
        public static double Cos(int index)
        {
            return _Cos[((index % Steps) + Steps) % Steps];
        }

        public static double Sin(int index)
        {
            return _Sin[((index % Steps) + Steps) % Steps];
        }
    }
}
