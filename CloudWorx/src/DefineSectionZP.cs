/*
 * Revit command that runs SectionTool on the active document along the positive Z axis, aligned to
 * the work plane and named "SectionZ+", then returns Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace CloudWorx;

[Transaction(TransactionMode.Manual)]
public class DefineSectionZP : CwExternalCommandModeling
{
    public override Result Execute(ExternalCommandData commandData)
    {
        SectionTool sectionTool = new(commandData.Application.ActiveUIDocument);
        sectionTool.Execute(AxisType.ZAxis, 1, AlignmentType.WorkPlane, "SectionZ+");
        return Result.Succeeded;
    }
}
