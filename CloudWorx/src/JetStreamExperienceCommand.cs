/*
 * Revit command that hands control to CloudWorxProj.JetStreamExperience and reports Succeeded
 * regardless of the outcome; it reads nothing from commandData.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.SelectionUIOptions;
using CloudWorx.UIDialog.Helpers;
using CloudWorx.UI;

namespace CloudWorx
{
    [Transaction(TransactionMode.Manual)]
    public class JetStreamExperienceCommand : CwExternalCommandProjectless
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            CloudWorxProj.JetStreamExperience();
            return Result.Succeeded;
        }
    }
}
