/*
 * Declares a fixed-layout callback record and a delegate type that native code can call.
 */
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
    [Guid("61A55705-0E6B-48b0-A3B5-EDE7FCA140AD")]
    [ComVisibleAttribute(true)]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct DCB_Data
    {
        public int cbType;
        /// <summary>
        /// Pads after the int cbType so that arg starts at offset 8; without it, 4-byte packing
        /// would put arg at offset 4.
        /// </summary>
        public int reserve4;
        public long arg;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public double[] dlist;
    }

    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    public delegate int DocumentCallback(int cbType, ref DCB_Data pDcbData);
}
