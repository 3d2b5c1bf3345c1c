using CloudWorx.Net;

namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// A 3-D position in single precision, as mesh vertices are stored.
    /// </summary>
    public struct Point3DFloat
    {
        public float X;
        public float Y;
        public float Z;

        public Point3DFloat(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public override string ToString()
        {
            return StringTable.Point3DFloatFormat(X, Y, Z);
        }

        public static explicit operator Point3D(Point3DFloat p)
        {
            return new Point3D(p.X, p.Y, p.Z);
        }
    }
}
