/*
 * Copies X, Y and Z one to one into a new PNT3D from either source type, with no scaling or change
 * of axes.
 */
using SelviZa.CloudWorx.Interface;
using SelviZa.LinearAlgebra;

namespace SelviZa.CloudWorx
{
    /// <summary>
    /// Conversions into the engine's PNT3D.
    /// </summary>
    public static class CrCvt
    {
        public static PNT3D ToPNT3D(CwDouble3D v)
        {
            return new PNT3D(v.X, v.Y, v.Z);
        }

        public static PNT3D ToPNT3D(Point3D p)
        {
            return new PNT3D(p.X, p.Y, p.Z);
        }
    }
}
