/*
 * Platform-invoke declarations for the .NET Framework strong-name functions exported by
 * mscoree.dll.
 */
using System;
using System.Runtime.InteropServices;

namespace SelviZa.Licensing
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Returns the error code from the last strong-name call that returned false.
        /// </summary>
        [DllImport("mscoree.dll")]
        public static extern int StrongNameErrorInfo();

        [DllImport("mscoree.dll")]
        public static extern void StrongNameFreeBuffer(IntPtr pbMemory);

        /// <summary>
        /// Returns buffers allocated by the runtime through out IntPtr, and StrongNameFreeBuffer
        /// releases them; SizeParamIndex ties each byte array's length to its count parameter.
        /// </summary>
        [DllImport("mscoree.dll")]
        public static extern bool StrongNameGetPublicKey([MarshalAs(UnmanagedType.LPWStr)] string wszKeyContainer, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] pbKeyBlob, [MarshalAs(UnmanagedType.U4)] int cbKeyBlob, out IntPtr ppbPublicKeyBlob, [MarshalAs(UnmanagedType.U4)] out int pcbPublicKeyBlob);

        [DllImport("mscoree.dll")]
        public static extern bool StrongNameKeyDelete([MarshalAs(UnmanagedType.LPWStr)] string wszKeyContainer);

        /// <summary>
        /// Reads the token and public key of an assembly file at the given path; both out buffers
        /// are later freed with StrongNameFreeBuffer.
        /// </summary>
        [DllImport("mscoree.dll")]
        public static extern bool StrongNameTokenFromAssemblyEx([MarshalAs(UnmanagedType.LPWStr)] string wszFilePath, out IntPtr ppbStrongNameToken,
            [MarshalAs(UnmanagedType.U4)] out int pcbStrongNameToken, out IntPtr ppbPublicKeyBlob, [MarshalAs(UnmanagedType.U4)] out int pcbPublicKeyBlob);

        [DllImport("mscoree.dll")]
        public static extern bool StrongNameTokenFromPublicKey([In][MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] pbPublicKeyBlob, int cbPublicKeyBlob, out IntPtr ppbStrongNameToken, [MarshalAs(UnmanagedType.U4)] out int pcbStrongNameToken);
    }
}
