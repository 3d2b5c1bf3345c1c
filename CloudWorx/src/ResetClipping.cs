/*
 * Revit command that resets clipping: it turns off an active section box when the view is 3D, then
 * asks CwApi to clear its clipping and refreshes point cloud instances.
 */
using System.Windows.Forms;
using System.Windows.Controls;

using Autodesk.Revit.DB;
using View = Autodesk.Revit.DB.View;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using SelviZa.CloudWorx;

namespace CloudWorx
{
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class ResetClipping : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            View activeView = uidoc.ActiveView;

            if (activeView is View3D view3D && view3D.IsSectionBoxActive) {

                Util.DoTransaction(doc, "Disabling SectionBox", () =>
                  view3D.IsSectionBoxActive = false);
            }

            int deleted;
            // Instances are refreshed only when the clear call returns 0 and its deleted count is
            // nonzero, so a reset with nothing to clear leaves them alone.
            if (CwApi.ClearClippingEx (0, out deleted) == 0 && deleted != 0) {
              PointCloudInstanceMaintain.UpdatePointCloudInstance (uidoc.Document);
            }
            return Result.Succeeded; 
        }
    }
}
