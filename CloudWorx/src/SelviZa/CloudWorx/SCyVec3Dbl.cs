/*
 * Mutable value type of three doubles, mDx, mDy and mDz, each defaulting to zero.
 */
namespace SelviZa.CloudWorx
{
    public struct SCyVec3Dbl
    {
        public double mDx;
        public double mDy;
        public double mDz;
    }
}
