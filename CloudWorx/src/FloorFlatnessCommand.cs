/*
 * Revit command that opens the floor flatness dialog through CwApi, unless VerifyRecap returns
 * true first.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using CloudWorx.UIDialog.Helpers;
using SelviZa.CloudWorx;

namespace CloudWorx
{
    [Transaction(TransactionMode.Manual)]
    public class FloorFlatnessCommand : CwExternalCommandProjectless
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            // Both paths report Succeeded, so Revit sees a stopped check as a normal finish.
            if (this.VerifyRecap())
                return Result.Succeeded;
            CwApi.LaunchFloorFlatnessDialog();
            return Result.Succeeded;
        }
    }
}
