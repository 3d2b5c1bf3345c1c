using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using SelviZa.CloudWorx;

namespace CloudWorx
{
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class ClashManager : CwExternalCommand
    {
        public override Result Execute (ExternalCommandData commandData)
        {
            // Opens the SDK clash dialog; the model side runs in the ClashUtils callbacks, which
            // open their own transactions.
            CwApi.LaunchClashManagerDialog ();
            return Result.Succeeded;
        }
    }
}
