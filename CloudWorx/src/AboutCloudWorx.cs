/*
 * Shows the product's about information by calling CloudWorxUtils.About, then reports Succeeded to
 * Revit whatever that call does.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UIDialog.Helpers;

namespace CloudWorx
{
    [Transaction(TransactionMode.Manual)]
    public class AboutCloudWorx : CwExternalCommandProjectlessAll
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            CloudWorxUtils.About();
            return Result.Succeeded;
        }
    }
}
