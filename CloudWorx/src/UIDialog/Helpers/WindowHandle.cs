using System;
using System.Windows.Forms;

namespace CloudWorx.UIDialog.Helpers;

/// <summary>
/// Simple IntPtr wrapper for IWin32Window
/// </summary>
internal class WindowHandle : IWin32Window
{
    /// <summary>
    /// Lets a raw native handle be used as a WinForms owner window.
    /// </summary>
    internal WindowHandle(IntPtr handle)
    {
        Handle = handle;
    }
    public IntPtr Handle { get; }
}
