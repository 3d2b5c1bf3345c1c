/*
 * Revit external command that hands the active UI document to a new FenceTool and runs it in
 * rectangle mode under the name Fence_Box.
 */
using System.Windows.Forms;
using System.Windows.Controls;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Structure;
using SelviZa.CloudWorx;

namespace CloudWorx
{
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class FenceBoxClipping : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            FenceTool fenceTool = new FenceTool(commandData.Application.ActiveUIDocument);
            fenceTool.Execute(FenceToolState.Rectangle, "Fence_Box");

          // Succeeded is returned without checking how the fence tool finished.
          return Result.Succeeded;
        }
    }
}
