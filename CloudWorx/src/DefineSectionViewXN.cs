/*
 * Revit command that runs SectionTool on the active document along the negative X axis, aligned to
 * the view and named "SectionV", then returns Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace CloudWorx;

[Transaction(TransactionMode.Manual)]
public class DefineSectionViewXN : CwExternalCommandModeling
{
    public override Result Execute(ExternalCommandData commandData)
    {
        SectionTool sectionTool = new(commandData.Application.ActiveUIDocument);
        sectionTool.Execute(AxisType.XAxis, -1, AlignmentType.View, "SectionV");
        return Result.Succeeded;
    }
}
