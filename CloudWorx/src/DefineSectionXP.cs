/*
 * Revit command that runs SectionTool on the active document along the positive X axis, aligned to
 * the work plane and named "SectionX+", then returns Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace CloudWorx;

[Transaction(TransactionMode.Manual)]
public class DefineSectionXP : CwExternalCommandModeling
{
    public override Result Execute(ExternalCommandData commandData)
    {
        SectionTool sectionTool = new(commandData.Application.ActiveUIDocument);
        sectionTool.Execute(AxisType.XAxis, 1, AlignmentType.WorkPlane, "SectionX+");
        return Result.Succeeded;
    }
}
