// Stand-in for the value types of the point-cloud engine's COM type library
// (SelviZa.CloudWorx.Interface): only the members the add-in and its libraries use.
// CwDouble3D (three doubles) and CwRGBA (four bytes) have the layout of the engine's native
// buffers, which the add-in casts to them.
using System;
using System.Runtime.InteropServices;
using SelviZa.LinearAlgebra;

namespace SelviZa.CloudWorx.Interface
{
    [StructLayout(LayoutKind.Sequential)]
    public struct CwDouble3D : IEquatable<CwDouble3D>
    {
        public double X;
        public double Y;
        public double Z;

        public CwDouble3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static CwDouble3D Zero => new CwDouble3D(0, 0, 0);
        public static CwDouble3D XAxis => new CwDouble3D(1, 0, 0);
        public static CwDouble3D YAxis => new CwDouble3D(0, 1, 0);
        public static CwDouble3D ZAxis => new CwDouble3D(0, 0, 1);

        public double this[int i]
        {
            get
            {
                switch (i)
                {
                    case 0: return X;
                    case 1: return Y;
                    case 2: return Z;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public bool IsZeroLength => Length < 1e-12;

        public double Dot(CwDouble3D v) => X * v.X + Y * v.Y + Z * v.Z;

        public CwDouble3D Cross(CwDouble3D v) => new CwDouble3D(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        /// <summary>The vector scaled to length 1; a zero vector stays zero.</summary>
        public CwDouble3D UnitVector()
        {
            double l = Length;
            return l > 0 ? this / l : this;
        }

        public Point3D ToPoint3D() => new Point3D(X, Y, Z);

        public static implicit operator CwDouble3D(Vector3D v) => new CwDouble3D(v.X, v.Y, v.Z);

        public static CwDouble3D operator +(CwDouble3D a, CwDouble3D b) => new CwDouble3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static CwDouble3D operator -(CwDouble3D a, CwDouble3D b) => new CwDouble3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static CwDouble3D operator -(CwDouble3D a) => new CwDouble3D(-a.X, -a.Y, -a.Z);
        public static CwDouble3D operator *(double s, CwDouble3D a) => new CwDouble3D(s * a.X, s * a.Y, s * a.Z);
        public static CwDouble3D operator *(CwDouble3D a, double s) => new CwDouble3D(s * a.X, s * a.Y, s * a.Z);
        public static CwDouble3D operator /(CwDouble3D a, double s) => new CwDouble3D(a.X / s, a.Y / s, a.Z / s);
        public static bool operator ==(CwDouble3D a, CwDouble3D b) => a.Equals(b);
        public static bool operator !=(CwDouble3D a, CwDouble3D b) => !a.Equals(b);

        public bool Equals(CwDouble3D v) => X == v.X && Y == v.Y && Z == v.Z;
        public override bool Equals(object obj) => obj is CwDouble3D v && Equals(v);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => $"{X}, {Y}, {Z}";
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CwDouble2D
    {
        public double X;
        public double Y;

        public CwDouble2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public override string ToString() => $"{X}, {Y}";
    }

    /// <summary>
    /// Rotation quaternion: vector part U, V, W and scalar S.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CwQuat4D : IEquatable<CwQuat4D>
    {
        public double U;
        public double V;
        public double W;
        public double S;

        public CwQuat4D(double u, double v, double w, double s)
        {
            U = u;
            V = v;
            W = w;
            S = s;
        }

        internal static CwQuat4D Identity => new CwQuat4D(0, 0, 0, 1);

        /// <summary>The inverse rotation (conjugate over the squared norm).</summary>
        public CwQuat4D Inverse
        {
            get
            {
                double n = U * U + V * V + W * W + S * S;
                return n > 0 ? new CwQuat4D(-U / n, -V / n, -W / n, S / n) : this;
            }
        }

        /// <summary>v rotated by the (normalised) quaternion: q v q*.</summary>
        public CwDouble3D Rotate(CwDouble3D v)
        {
            double n = Math.Sqrt(U * U + V * V + W * W + S * S);
            if (n == 0)
                return v;
            var q = new CwDouble3D(U / n, V / n, W / n);
            double s = S / n;
            CwDouble3D c = q.Cross(v);
            return v + 2 * s * c + 2 * q.Cross(c);
        }

        public static CwDouble3D operator *(CwQuat4D q, CwDouble3D v) => q.Rotate(v);
        public static bool operator ==(CwQuat4D a, CwQuat4D b) => a.Equals(b);
        public static bool operator !=(CwQuat4D a, CwQuat4D b) => !a.Equals(b);

        public Quaternion ToQuaternion() => new Quaternion(U, V, W, S);

        /// <summary>The rotation taking the X, Y and Z axes to the given orthonormal right-handed axes.</summary>
        internal static CwQuat4D FromAxes(CwDouble3D x, CwDouble3D y, CwDouble3D z)
        {
            double m00 = x.X, m10 = x.Y, m20 = x.Z, m01 = y.X, m11 = y.Y, m21 = y.Z, m02 = z.X, m12 = z.Y, m22 = z.Z;
            double tr = m00 + m11 + m22;
            if (tr > 0)
            {
                double s = Math.Sqrt(tr + 1.0) * 2;
                return new CwQuat4D((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25 * s);
            }
            if (m00 > m11 && m00 > m22)
            {
                double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2;
                return new CwQuat4D(0.25 * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            if (m11 > m22)
            {
                double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2;
                return new CwQuat4D((m01 + m10) / s, 0.25 * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            double t = Math.Sqrt(1.0 + m22 - m00 - m11) * 2;
            return new CwQuat4D((m02 + m20) / t, (m12 + m21) / t, 0.25 * t, (m10 - m01) / t);
        }

        public bool Equals(CwQuat4D q) => U == q.U && V == q.V && W == q.W && S == q.S;
        public override bool Equals(object obj) => obj is CwQuat4D q && Equals(q);
        public override int GetHashCode() => U.GetHashCode() ^ (V.GetHashCode() * 397) ^ (W.GetHashCode() * 7919) ^ (S.GetHashCode() * 104729);
        public override string ToString() => $"{U}, {V}, {W}, {S}";
    }

    /// <summary>
    /// Rigid transform: p -> Rotation p + Translation.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CwRigidTxf
    {
        public CwDouble3D Translation;
        public CwQuat4D Rotation;

        public CwRigidTxf(CwDouble3D translation, CwQuat4D rotation)
        {
            Translation = translation;
            Rotation = rotation;
        }

        public static CwRigidTxf Identity => new CwRigidTxf(CwDouble3D.Zero, CwQuat4D.Identity);

        public CwRigidTxf Inverse()
        {
            CwQuat4D inv = Rotation.Inverse;
            return new CwRigidTxf(-inv.Rotate(Translation), inv);
        }

        public CwDouble3D Transform(CwDouble3D p) => Rotation.Rotate(p) + Translation;

        public CwDouble3D Rotate(CwDouble3D v) => Rotation.Rotate(v);

        public override string ToString() => $"[{Translation}] [{Rotation}]";
    }

    /// <summary>
    /// Axis-aligned box; the default value is the empty box.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CwBox3D
    {
        private CwDouble3D _min;
        private CwDouble3D _max;
        private bool _set;

        public CwBox3D(CwDouble3D min, CwDouble3D max)
        {
            _min = min;
            _max = max;
            _set = true;
        }

        public CwDouble3D Min => _min;
        public CwDouble3D Max => _max;
        public CwDouble3D Center => 0.5 * (_min + _max);
        public bool IsEmpty => !_set || _min.X > _max.X || _min.Y > _max.Y || _min.Z > _max.Z;
    }

    /// <summary>
    /// A colour of four bytes, R first; as an int R is the low byte: r | g &lt;&lt; 8 | b &lt;&lt; 16 | a &lt;&lt; 24.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CwRGBA
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public CwRGBA(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public CwRGBA(int value)
        {
            R = (byte)(value & 0xFF);
            G = (byte)((value >> 8) & 0xFF);
            B = (byte)((value >> 16) & 0xFF);
            A = (byte)((value >> 24) & 0xFF);
        }

        public int AsInt32() => R | (G << 8) | (B << 16) | (A << 24);
    }
}
