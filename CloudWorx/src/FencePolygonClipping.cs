/*
 * Revit external command that hands the active UI document to a new FenceTool and runs it in
 * polygon mode under the name Fence_Polygon.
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
    public class FencePolygonClipping : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            FenceTool fenceTool = new FenceTool(commandData.Application.ActiveUIDocument);
            fenceTool.Execute(FenceToolState.Polygon,"Fence_Polygon");
            // Nothing from the tool is checked before the command reports Succeeded.
            return Result.Succeeded;
        }
    }
}
