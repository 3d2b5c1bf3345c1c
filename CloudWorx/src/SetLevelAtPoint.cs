/*
 * Creates a level at the height of a point the user picks on the point cloud. If the active view
 * has no sketch plane, it first gets one through the view origin, normal to the view direction, in
 * its own transaction. The picked Z pre-fills the SetLevel dialog. From there the flow matches the
 * typed-in level command: the dialog repeats while the name exists, cancelling ends the command,
 * and a new level plus an optional plan view are created in one transaction.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using View = Autodesk.Revit.DB.View;
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog;
using CloudWorx.UIDialog.Helpers;

namespace CloudWorx
{
    [Transaction(TransactionMode.Manual)]
    public class SetLevelAtPoint : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document document = uiDoc.Document;
            View view = uiDoc.ActiveGraphicalView;
            if (view.SketchPlane == null)
            {
                // This transaction commits before the pick, so the plane stays on the view even if
                // the user cancels later.
                Util.DoTransaction(document, "Plane creation", () =>
                {
                    Plane plane = Util.CreatePlane(document, view.Origin, view.ViewDirection);
                    view.SketchPlane = SketchPlane.Create(document, plane);
                });
            }

            XYZ floorPoint = PickTool.PickPointCloud(uiDoc, ResManager.GetString(Resources.PickCloudPointForLevel),
                false);
            // A null pick returns Failed, whereas cancelling the dialog below returns Cancelled.
            if (floorPoint == null)
            {
                return Result.Failed;
            }

            bool isLevelExisting = true;

            do
            {
                using (SetLevel form = new SetLevel(document))
                {
                    // Only the starting value comes from the pick. A point with Z 12.5 passes 12.5
                    // here, but Level.Create uses form.Elevation, so any edit made in the dialog
                    // wins.
                    form.SetElevation(floorPoint.Z);
                    if (form.ShowDialog(UITool.GetRevitWindowHandle(uiDoc)) != DialogResult.OK)
                    {
                        return Result.Cancelled;
                    }

                    isLevelExisting = PointCloudInstanceMaintain.VerifyLevelExisting(document, form.LevelName);
                    if (!isLevelExisting)
                    {
                        using (SafeTransaction transaction = new SafeTransaction(document, "create level"))
                        {
                            transaction.Start();
                            Level level = Level.Create(document, form.Elevation);
                            // Unlike the typed-in command, a name made only of spaces is treated
                            // as empty here and left to Revit's default.
                            if (!String.IsNullOrWhiteSpace(form.LevelName))
                            {
                                level.Name = form.LevelName;
                            }

                            if (form.CreateViewplane != ResManager.GetString(Resources.None))
                            {
                                // The None text skips this block above; the CeilingPlan text picks
                                // a ceiling plan and anything else a floor plan.
                                ViewPlanType viewplanType =
                                    form.CreateViewplane == ResManager.GetString(Resources.CeilingPlan)
                                        ? ViewPlanType.CeilingPlan
                                        : ViewPlanType.FloorPlan;
                                RevitVerUtil.NewViewPlan(document, viewplanType, level);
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
