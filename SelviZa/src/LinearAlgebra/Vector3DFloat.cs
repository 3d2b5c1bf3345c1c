/*
 * Holds a direction in single precision, with public fields, a Z-axis constant, negation and text
 * formatting. Negation is its only arithmetic; the explicit cast to Vector3D gives access to the
 * full set of double operations.
 */
using CloudWorx.Net;

namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// A 3-D direction in single precision, as mesh normals are stored.
    /// </summary>
    public struct Vector3DFloat
    {
        public float X;
        public float Y;
        public float Z;

        public static Vector3DFloat ZAxis { get { return new Vector3DFloat(0.0f, 0.0f, 1.0f); } }

        public Vector3DFloat(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public override string ToString()
        {
            return StringTable.Vector3DFloatFormat(X, Y, Z);
        }

        public static Vector3DFloat operator -(Vector3DFloat v)
        {
            return new Vector3DFloat(-v.X, -v.Y, -v.Z);
        }

        public static explicit operator Vector3D(Vector3DFloat v)
        {
            // Widening float to double is exact, so each component keeps the value it had in
            // single precision.
            return new Vector3D(v.X, v.Y, v.Z);
        }
    }
}
