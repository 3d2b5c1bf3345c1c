/*
 * Calls user32 SetForegroundWindow through P/Invoke to focus a window handle, such as the current
 * process's main window handle; the result is ignored.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CloudWorx.UI
{
    internal static class WindowUtilities
    {
        [DllImport("User32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        internal static IntPtr GetCurrentWindowHadler()
        {
            return Process.GetCurrentProcess().MainWindowHandle;
        }

        internal static void FocusWindow(IntPtr windowHandler)
        {
            SetForegroundWindow(windowHandler);
        }
    }
}
