using System;
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
    /// <summary>
    /// Rigid-body transform of the engine: unit quaternion (vector part mU, mV, mW and scalar mS)
    /// followed by the translation mDx, mDy, mDz. 56 bytes, sequential.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SCyRgdBdyTxf
    {
        public double mU, mV, mW, mS;
        public double mDx, mDy, mDz;

        /// <summary>
        /// Only 0 is accepted, as for the other structs of this interop; it gives the identity.
        /// </summary>
        public SCyRgdBdyTxf(int nullInt)
        {
            if (nullInt != 0) throw new ArgumentException("Value must be 0 for struct initialization.");
            mU = mV = mW = 0.0;
            mS = 1.0;
            mDx = mDy = mDz = 0.0;
        }

        /// <summary>
        /// A = A * B, see CwTxf.Multiply.
        /// </summary>
        public static int Multiply(ref SCyRgdBdyTxf A, ref SCyRgdBdyTxf B)
        {
            return CwTxf.Multiply(ref A, ref B);
        }
    }
}
