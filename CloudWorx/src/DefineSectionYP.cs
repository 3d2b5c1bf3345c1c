/*
 * Revit command that runs SectionTool on the active document along the positive Y axis, aligned to
 * the work plane and named "SectionY+", then returns Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace CloudWorx;

[Transaction(TransactionMode.Manual)]
public class DefineSectionYP : CwExternalCommandModeling
{
    public override Result Execute(ExternalCommandData commandData)
    {
        SectionTool sectionTool = new(commandData.Application.ActiveUIDocument);
        sectionTool.Execute(AxisType.YAxis, 1, AlignmentType.WorkPlane, "SectionY+");
        return Result.Succeeded;
    }
}
