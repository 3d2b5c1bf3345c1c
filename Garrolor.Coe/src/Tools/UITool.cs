using System.Windows.Forms;
using Autodesk.Revit.UI;
using Garrolor.Coe.API;

namespace Garrolor.Coe.Tools
{
    /// <summary>
    /// Owner window of the dialogs: the host's main window.
    /// </summary>
    internal static class UITool
    {
        public static IWin32Window GetRevitWindowHandle(UIDocument uiDoc)
        {
            return new WindowHandle(uiDoc.Application.MainWindowHandle);
        }
    }
}
