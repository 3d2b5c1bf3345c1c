/*
 * Wraps a native window handle as an IWin32Window so that WinForms code can use it as an owner
 * window.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using Autodesk.Revit.UI;

namespace CloudWorx
{
  public class CwMainWindowHandle : IWin32Window
  {
    public CwMainWindowHandle(IntPtr h)
    {
      Handle = h;
    }

    /// <summary>
    /// Falls back to CloudWorxProj._uidoc, and then to the current process's main window handle.
    /// </summary>
    public CwMainWindowHandle(UIDocument uiDoc = null)
    {
      if (null == uiDoc)
        uiDoc = CloudWorxProj._uidoc;
      if (null != uiDoc)
      {
        Handle = uiDoc.Application.MainWindowHandle;
      }
      else
      {
        Process currentProcess = Process.GetCurrentProcess();
        Handle = currentProcess.MainWindowHandle;
      }
        
    }



    #region IWin32Window Members

    public IntPtr Handle { get; private set; }

    #endregion
  }
}
