/*
 * Gets the Revit main window handle from a UI document and wraps it as an IWin32Window, usable
 * wherever a form expects an owner window.
 */
using System;
using System.Windows.Forms;

using Autodesk.Revit.UI;

namespace CloudWorx.UIDialog.Helpers;

internal static class UITool
{
    public static IntPtr GetRevitWindowHandleIntPtr(UIDocument uiDoc)
    {
        return uiDoc.Application.MainWindowHandle;
    }

    public static WindowHandle GetRevitWindowHandle(this UIDocument uiDoc)
    {
        IntPtr revitHandle = GetRevitWindowHandleIntPtr(uiDoc);
        WindowHandle wrapper = new WindowHandle(revitHandle);
        return wrapper;
    }
}
