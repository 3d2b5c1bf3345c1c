/*
 * Revit command that calls SliceTool.MoveActiveSlice with argument 0 on the active document, then
 * returns Succeeded unless that call throws.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace CloudWorx;

[Transaction(TransactionMode.Manual)]
public class MoveSliceBackward : CwExternalCommand
{
    public override Result Execute(ExternalCommandData commandData)
    {
        SliceTool sliceTool = new(commandData.Application.ActiveUIDocument);
        sliceTool.MoveActiveSlice(0);
        return Result.Succeeded;
    }
}
