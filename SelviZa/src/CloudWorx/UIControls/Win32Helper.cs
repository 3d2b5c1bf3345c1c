/*
 * Declares user32 imports for a Win32 message loop (PeekMessage, TranslateMessage, DispatchMessage
 * with MSG and POINTAPI layouts) and for editing a window's system menu, plus one helper built on
 * the menu calls. DisableCloseButton takes a window handle as an int, fetches that window's system
 * menu, removes its last two entries by position, then redraws the menu bar.
 */
using System;
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx.UIControls
{
    public class Win32Helper
    {
        /// <summary>
        /// SetLastError = true lets callers read the Win32 error code through
        /// Marshal.GetLastWin32Error after a false return.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool PeekMessage(ref MSG lpMsg, int hwnd, int wMsgFilterMin, int wMsgFilterMax, PeekMessageOption wRemoveMsg);
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool TranslateMessage(ref MSG lpMsg);
        [DllImport("user32.dll", SetLastError = true)]
        public static extern int DispatchMessage(ref MSG lpMsg);

        /// <summary>
        /// Values for the wRemoveMsg argument: PM_REMOVE takes the message off the queue, while
        /// PM_NOREMOVE leaves it there.
        /// </summary>
        public enum PeekMessageOption
        {
            PM_NOREMOVE = 0,
            PM_REMOVE = 1,
        }

        public struct MSG
        {
            public int hwmd;
            public int message;
            public int wParam;
            public int lParam;
            public int time;
            public POINTAPI pt;
        }

        public struct POINTAPI
        {
            public int x;
            public int y;
        }

        public static int WM_QUIT = 0x0012;

        [DllImport("user32.Dll")]
        public static extern IntPtr RemoveMenu(int hMenu, int nPosition, long wFlags);

        [DllImport("user32.Dll", EntryPoint = "RemoveMenu")]
        private static extern IntPtr RemoveMenuItem(int hMenu, int nPosition, int wFlags);

        [DllImport("User32.Dll")]
        public static extern IntPtr GetSystemMenu(int hWnd, bool bRevert);

        [DllImport("User32.Dll")]
        public static extern IntPtr GetMenuItemCount(int hMenu);

        [DllImport("User32.Dll")]
        public static extern IntPtr DrawMenuBar(int hwnd);

        public const int MF_BYPOSITION = 0x0400;
        public const int MF_REMOVE = 0x1000;
        public const int MF_DISABLED = 0x2;

        public static void DisableCloseButton(int hWnd)
        {
            IntPtr hMenu = GetSystemMenu(hWnd, false);
            IntPtr menucount = GetMenuItemCount(hMenu.ToInt32());
            // The last position goes first so that menucount - 2 still names the intended entry
            // afterwards; with 7 items, positions 6 and then 5 are removed.
            RemoveMenuItem(hMenu.ToInt32(), menucount.ToInt32() - 1, MF_BYPOSITION | MF_DISABLED);
            RemoveMenuItem(hMenu.ToInt32(), menucount.ToInt32() - 2, MF_BYPOSITION | MF_DISABLED);
            DrawMenuBar(hWnd);
        }
    }
}
