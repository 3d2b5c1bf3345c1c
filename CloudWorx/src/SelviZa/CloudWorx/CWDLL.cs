/*
 * Holds the native library name, the Unicode character set, wide-string marshalling and the Winapi
 * calling convention used by interop declarations.
 */
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace SelviZa.CloudWorx
{
    internal class CWDLL
    {
        public const string DLLName = "CwControls.2022.dll";
        public const CharSet TCHAR = CharSet.Unicode;
        public const UnmanagedType LPTCHAR = UnmanagedType.LPWStr;
        public const CallingConvention CCvt = CallingConvention.Winapi;
    }
}
