/*
 * Launches the smart view through CwApi.LaunchSmartView without any VerifyRecap check or use of
 * commandData, then reports Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog.Helpers;
using SelviZa.CloudWorx;

namespace CloudWorx
{
    [Transaction(TransactionMode.Manual)]
    public class SmartViewportCommand : CwExternalCommand
    {

        public override Result Execute(ExternalCommandData commandData)
        {
            CwApi.LaunchSmartView();
            return Result.Succeeded;
        }
    }
}
