using System;

namespace SelviZa.CycloneModel.Infrastructure
{
    /// <summary>
    /// Angle constants of the COE reader.
    /// </summary>
    public static class MathUtils
    {
        public const double Pi = Math.PI;
        public const double TwoPi = 2.0 * Math.PI;
    }
}
