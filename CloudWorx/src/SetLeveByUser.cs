/*
 * Creates a new Revit level from values typed into the SetLevel dialog, and optionally a floor or
 * ceiling plan for it. The dialog is shown again while VerifyLevelExisting reports the entered
 * name as existing. Cancelling in any round ends the command with Cancelled. Once a name passes,
 * the level, its name and any plan view are created in one transaction, and the loop ends.
 */
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog;
using CloudWorx.UIDialog.Helpers;

namespace CloudWorx
{
    [Transaction(TransactionMode.Manual)]
    public class SetLeveByUser : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document document = uiDoc.Document;

            // The first round overwrites this value before the loop condition ever reads it.
            bool isLevelExisting = true;

            do
            {
                using (SetLevel form = new SetLevel(document))
                {
                    if (form.ShowDialog(UITool.GetRevitWindowHandle(uiDoc)) != DialogResult.OK)
                    {
                        return Result.Cancelled;
                    }

                    // True here sends the user back to the dialog; no level is created in that
                    // round.
                    isLevelExisting = PointCloudInstanceMaintain.VerifyLevelExisting(document, form.LevelName);

                    if (!isLevelExisting)
                    {
                        using (SafeTransaction transaction = new SafeTransaction(document, "create level"))
                        {
                            transaction.Start();
                            Level level = Level.Create(document, form.Elevation);
                            // An empty name leaves the level with the name Revit gives it on
                            // creation.
                            if (form.LevelName != "")
                            {
                                level.Name = form.LevelName;
                            }

                            // The plan type is chosen by comparing against localized resource
                            // strings. The None text creates no view, the CeilingPlan text creates
                            // a ceiling plan, and any other value creates a floor plan.
                            if (form.CreateViewplane != ResManager.GetString(Resources.None))
                            {
                                // Create new floor plan for new level
                                if (form.CreateViewplane == ResManager.GetString(Resources.CeilingPlan))
                                {
                                    RevitVerUtil.NewViewPlan(document, ViewPlanType.CeilingPlan, level);
                                }
                                else
                                {
                                    RevitVerUtil.NewViewPlan(document, ViewPlanType.FloorPlan, level);
                                }
                            }

                            transaction.Commit();
                        }
                    }
                }
            } while (isLevelExisting);

            return Result.Succeeded;
        }
    }
}
