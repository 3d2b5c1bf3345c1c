/*
 * Revit modeling command that runs LimitBoxTool in two-points-and-height mode under the name
 * LimitBox, returning Failed early when GuaranteeView3DNoException returns false.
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
    public class LimitBox2PLevelClipping : CwExternalCommandModeling
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            if (!GuaranteeView3DNoException())
            {
                return Result.Failed;
            }
            
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            // LimitBoxDynamicDisplayer is static, so it is given the document before the tool
            // starts.
            LimitBoxDynamicDisplayer.Doc = uidoc.Document;
            try
            {
            LimitBoxTool limitBoxTool = new LimitBoxTool(uidoc);
            limitBoxTool.Execute(LimitBoxToolType.TwoPointsAndHeight, "LimitBox");
            }
            finally
            {
                // Runs in finally so the dynamic limit-box display is ended even when the tool
                // throws.
                LimitBoxDynamicDisplayer.EndDynamicDisplayLimitbox();
            }

            return Result.Succeeded;
        }
    }
}
