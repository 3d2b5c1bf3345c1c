/*
 * Declares the native entry point CwPrivateApi_InitViewer in the CwControls library, called with
 * the Winapi convention and Unicode strings. InitViewer passes its int result straight through.
 */
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
    class CWCONTROLSDLL
    {
        public const string DLLName = "CwControls.2022.dll";
        public const CharSet TCHAR = CharSet.Unicode;
        public const UnmanagedType LPTCHAR = UnmanagedType.LPWStr;
        public const CallingConvention CCvt = CallingConvention.Winapi;
    }

    public class CwPrivateApi
    {
        [DllImport(CWCONTROLSDLL.DLLName, EntryPoint = "CwPrivateApi_InitViewer", CallingConvention = CWCONTROLSDLL.CCvt, CharSet = CWCONTROLSDLL.TCHAR)]
        public static extern int InitViewer();
    }
}
