/*
 * Builds a FenceTool on the active UI document and calls its OrthoImage method, but only after
 * VerifyRecap has been checked.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UIDialog.Helpers;
using CloudWorx.UI;
using SelviZa.CloudWorx;

namespace CloudWorx
{
    [Transaction(TransactionMode.Manual)]
    public class OrthoImageCommand : CwExternalCommandProjectless
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            // When VerifyRecap returns true, the tool is never created, yet the result is still
            // Succeeded.
            if (this.VerifyRecap())
                return Result.Succeeded;
            FenceTool tool = new FenceTool(commandData.Application.ActiveUIDocument);
            tool.OrthoImage();// generate orhto image
            return Result.Succeeded;
        }
    }
}
