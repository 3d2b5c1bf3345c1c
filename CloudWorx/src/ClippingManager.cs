/*
 * Revit external command that opens the CloudWorx clipping dialog through CwApi and then reports
 * Succeeded without checking any result.
 */
using System.Windows.Forms;
using System.Windows.Controls;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using SelviZa.CloudWorx;

namespace CloudWorx
{
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class ClippingManager : CwExternalCommand
    {
        public override Result Execute (ExternalCommandData commandData)
        {
            CwApi.LaunchClippingDialogEx (false, true);
            return Result.Succeeded; 
        }
    }
}
