/*
 * Revit commands that drive SliceTool. Five of them build a fresh SliceTool on the active UI
 * document and define a named slice: along X, Y or Z aligned to the work plane, or along X or Y
 * aligned to the view. The sixth passes 1 to MoveActiveSlice on a fresh SliceTool to shift the
 * active slice.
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
    public class DefineSliceX : CwExternalCommandModeling
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            SliceTool sliceTool = new SliceTool(commandData.Application.ActiveUIDocument);
            // X axis with WorkPlane alignment; the Y and Z commands below differ only in axis and
            // name.
            sliceTool.Execute(AxisType.XAxis, AlignmentType.WorkPlane,"SliceX");
            return Result.Succeeded; 
        }
    }

    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class DefineSliceY : CwExternalCommandModeling
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            SliceTool sliceTool = new SliceTool(commandData.Application.ActiveUIDocument);
            sliceTool.Execute(AxisType.YAxis, AlignmentType.WorkPlane,"SliceY");
            return Result.Succeeded;
        }
    }

    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class DefineSliceZ : CwExternalCommandModeling
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            SliceTool sliceTool = new SliceTool(commandData.Application.ActiveUIDocument);
            sliceTool.Execute(AxisType.ZAxis, AlignmentType.WorkPlane,"SliceZ");
            return Result.Succeeded; 
        }
    }

    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class DefineSliceViewX : CwExternalCommandModeling
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            SliceTool sliceTool = new SliceTool(commandData.Application.ActiveUIDocument);
            // Both view-aligned commands use the name SliceV, unlike the axis-specific names of
            // the work-plane commands.
            sliceTool.Execute(AxisType.XAxis, AlignmentType.View,"SliceV");
            return Result.Succeeded; 
        }
    }

    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class DefineSliceViewY : CwExternalCommandModeling
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            SliceTool sliceTool = new SliceTool(commandData.Application.ActiveUIDocument);
            sliceTool.Execute(AxisType.YAxis, AlignmentType.View, "SliceV");
            return Result.Succeeded; 
        }
    }

    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class MoveSliceForward : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {          
            SliceTool sliceTool = new SliceTool(commandData.Application.ActiveUIDocument);                 
            // The tool is created fresh here, so which slice moves depends on what SliceTool
            // treats as active, not on anything this command creates.
            sliceTool.MoveActiveSlice(1);

            return Result.Succeeded; 
        }
    }
}
