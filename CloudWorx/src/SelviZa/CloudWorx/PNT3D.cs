using System;
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
    /// <summary>
    /// 3D vector or point passed to and from the engine: three sequential doubles (24 bytes),
    /// blittable, so native buffers can be read as PNT3D*. The 3D twin of PNT2D.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PNT3D
    {
        public double x, y, z;

        public PNT3D( double X, double Y, double Z = 0.0 )
        {
            x = X; y = Y; z = Z;
        }

        public static PNT3D Zero
        {
            get { return new PNT3D( 0.0, 0.0, 0.0 ); }
        }

        public static PNT3D ZAxis
        {
            get { return new PNT3D( 0.0, 0.0, 1.0 ); }
        }

        public double Length
        {
            get { return Math.Sqrt( x * x + y * y + z * z ); }
        }

        /// <summary>
        /// A zero-length vector is returned unchanged, as PNT2D does.
        /// </summary>
        public PNT3D UnitVector()
        {
            PNT3D pData = this;
            double dLen = Length;
            if( dLen > 0.0 )
            {
                pData = pData / dLen;
            }
            return pData;
        }

        public double Dot( PNT3D other )
        {
            return other.x * x + other.y * y + other.z * z;
        }

        /// <summary>
        /// Foot of the perpendicular from p onto the plane through planePoint with the given
        /// normal (the normal need not be unit length).
        /// </summary>
        public static PNT3D ProjectPointOnPlane( PNT3D p, PNT3D planePoint, PNT3D planeNormal )
        {
            PNT3D n = planeNormal.UnitVector();
            return p - ( p - planePoint ).Dot( n ) * n;
        }

        public override string ToString()
        {
            return String.Format( "{0:g6},{1:g6},{2:g6}", x, y, z );
        }

        public static PNT3D operator *( PNT3D vector, double scale )
        {
            return new PNT3D( vector.x * scale, vector.y * scale, vector.z * scale );
        }

        public static PNT3D operator *( double scale, PNT3D vector )
        {
            return new PNT3D( vector.x * scale, vector.y * scale, vector.z * scale );
        }

        public static PNT3D operator /( PNT3D vector, double scale )
        {
            return new PNT3D( vector.x / scale, vector.y / scale, vector.z / scale );
        }

        public static PNT3D operator -( PNT3D a )
        {
            return new PNT3D( -a.x, -a.y, -a.z );
        }

        public static PNT3D operator -( PNT3D a, PNT3D b )
        {
            return new PNT3D( a.x - b.x, a.y - b.y, a.z - b.z );
        }

        public static PNT3D operator +( PNT3D a, PNT3D b )
        {
            return new PNT3D( a.x + b.x, a.y + b.y, a.z + b.z );
        }
    }

    /// <summary>
    /// Axis-aligned box: two corners (48 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CYBBOX
    {
        public PNT3D minCorner;
        public PNT3D maxCorner;
    }

    /// <summary>
    /// Quaternion: vector part x, y, z and scalar w.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct QUA4D
    {
        public double x, y, z, w;
    }
}
