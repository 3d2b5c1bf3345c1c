/*
 * Revit modeling command that picks its tool from the active view: a 3D view gets a three-point
 * LimitBox, and any other view gets a rectangular Fence_Box.
 */
using System.Windows.Forms;
using System.Windows.Controls;

using Autodesk.Revit.DB;
using View = Autodesk.Revit.DB.View;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Structure;
using SelviZa.CloudWorx;

namespace CloudWorx
{
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class LimitBox3PClipping : CwExternalCommandModeling
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            View activeView = uidoc.Document.ActiveView;                     
            if (activeView is View3D)
            {
                LimitBoxTool limitBoxTool = new LimitBoxTool(uidoc);
                // The static displayer needs the document before the tool runs, and the finally
                // block ends its display even if Execute throws.
                LimitBoxDynamicDisplayer.Doc = uidoc.Document;
                try
                {
                    limitBoxTool.Execute(LimitBoxToolType.ThreePoints, "LimitBox");
                }
                finally
                {
                    LimitBoxDynamicDisplayer.EndDynamicDisplayLimitbox();
                }
            }
            else
            {
                // Outside a 3D view the command falls back to the same rectangle fence that
                // FenceBoxClipping runs.
                FenceTool fenceTool = new FenceTool(uidoc);
                fenceTool.Execute(FenceToolState.Rectangle, "Fence_Box");
            }
            return Result.Succeeded;     
        }
    }
}
