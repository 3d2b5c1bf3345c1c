/*
 * Shows a message box titled with the Error resource string and the NotImplemented resource text,
 * then returns Succeeded without reading the document.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog;
using CloudWorx.UIDialog.Helpers;

namespace CloudWorx
{
    [Transaction(TransactionMode.Manual)]
    public class PointsOnGridCommand : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            CrLog.MessageBox(ResManager.GetString(Resources.Error), ResManager.GetString(Resources.NotImplemented));
            return Result.Succeeded;
        }
    }
}
