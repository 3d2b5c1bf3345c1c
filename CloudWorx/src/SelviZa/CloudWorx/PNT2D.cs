/*
 * A two-dimensional point or vector value with length, normalization, dot and cross products,
 * arithmetic operators and tolerance-based equality. Equals and != both use the same 1e-07
 * per-coordinate tolerance as ==.
 */
using System;

namespace SelviZa.CloudWorx
{
    public struct PNT2D
    {
        public double x, y;

        public double Length
        {
            get { return Math.Sqrt( x * x + y * y ); }
        }

        public PNT2D( double X, double Y )
        {
            x = X; y = Y;
        }

        /// <summary>
        /// Returns a copy scaled to length 1. A zero-length vector comes back unchanged as (0,0)
        /// rather than being divided by zero, so the result does not always have length 1.
        /// </summary>
        public PNT2D UnitVector()
        {
            PNT2D pData = this;
            double dLen = Length;
            if( dLen > 0.0 )
            {
                pData = pData / dLen;
            }
            return pData;
        }

        public double Dot( PNT2D other )
        {
            return other.x * x + other.y * y;
        }

        /// <summary>
        /// Gives the z component of the 3D cross product: (1,0) cross (0,1) is 1 and the reverse is
        /// -1, so the sign tells the turning direction.
        /// </summary>
        public double Cross( PNT2D other )
        {
            return x * other.y - y * other.x;
        }

        public override bool Equals( object obj )
        {
            return obj is PNT2D && this == (PNT2D)obj;
        }
        public override int GetHashCode()
        {
            return x.GetHashCode() ^ y.GetHashCode();
        }
        public override string ToString()
        {
            // Each coordinate prints with up to six significant digits under the current culture;
            // for example, (1.23456789, 2) gives 1.23457,2.
            return String.Format( "{0:g6},{1:g6}", x, y );
        }

        public static PNT2D operator *( PNT2D vector, double scale )
        {
            return new PNT2D(
                vector.x * scale,
                vector.y * scale );
        }

        public static PNT2D operator *( double scale, PNT2D vector )
        {
            return new PNT2D(
                vector.x * scale,
                vector.y * scale );
        }

        public static PNT2D operator /( PNT2D vector, double scale )
        {
            return new PNT2D(
                vector.x / scale,
                vector.y / scale );
        }

        public static PNT2D operator -( PNT2D a )
        {
            return new PNT2D( -a.x, -a.y );
        }

        public static PNT2D operator -( PNT2D a, PNT2D b )
        {
            return new PNT2D( a.x - b.x, a.y - b.y );
        }

        public static PNT2D operator +( PNT2D a, PNT2D b )
        {
            return new PNT2D( a.x + b.x, a.y + b.y );
        }

        public static bool operator ==( PNT2D a, PNT2D b )
        {
            // Two points are equal when each coordinate differs by less than 1e-07, so (0,0)
            // equals (5e-08,0) but not (1e-07,0).
            const double lgDEF_TOLER = 1e-07;
            return Math.Abs( a.x - b.x ) < lgDEF_TOLER && Math.Abs( a.y - b.y ) < lgDEF_TOLER;
        }

        public static bool operator !=( PNT2D a, PNT2D b )
        {
            const double lgDEF_TOLER = 1e-07;
            return Math.Abs( a.x - b.x ) >= lgDEF_TOLER || Math.Abs( a.y - b.y ) >= lgDEF_TOLER;
        }
    }
}
