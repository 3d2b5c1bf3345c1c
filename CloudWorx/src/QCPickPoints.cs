/*
 * Lets the user draw QA/QC construct lines between pairs of points picked on the point cloud. It
 * first checks that a view is active and that point clouds are visible, and shows a titled message
 * and stops if either check fails. It then loops: each start/end pair becomes a green, named model
 * line on a sketch plane through the start point, in its own transaction.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;

namespace CloudWorx
{
    [Transaction(TransactionMode.Manual)]
    public class QCPickPoints : CwExternalCommandProjectless
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            int view = CloudWorxProj.ViewIsActive();
            // A zero from ViewIsActive is reported with the EmptyProject message, and nothing is
            // drawn.
            if (view == 0)
            {
                CrLog.MessageBox("QA/QC Construct Line", ResManager.GetString(Resources.EmptyProject));
                return Result.Succeeded;
            }

            if (!PointCloudVisible(false)) // Revit 2024 and later will ask the user if we don't say false
            {
                CrLog.MessageBox("QA/QC Construct Line", ResManager.GetString(Resources.PointsNotVisible));
                return Result.Succeeded;
            }

            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document document = uiDoc.Document;

            XYZ start;
            XYZ end;
            // Because of &&, the end point is only asked for once a start point was picked; a null
            // from either pick ends the loop, while lines already committed stay.
            while ((start = PickTool.PickPointCloud(uiDoc, ResManager.GetString(Resources.PickStartPoint), false)) !=
                   null &&
                   (end = PickTool.PickPointCloud(uiDoc, ResManager.GetString(Resources.PickEndPoint), false)) != null)
            {
                // The plane normal comes from the start-to-end direction through
                // PerpendicularVector, and the plane is anchored at start.
                XYZ normal = (end - start).Normalize().PerpendicularVector();

                // Each pair gets its own transaction, so a later cancelled pick never undoes
                // earlier lines.
                using (SafeTransaction transaction = new SafeTransaction(document, "Add model line"))
                {
                    transaction.Start();

                    Line circleGeom = RevitVerUtil.NewLine(start, end, true);

                    Plane geomPlane = RevitVerUtil.CreatePlane(document, normal, start);
                    SketchPlane skPlane = SketchPlane.Create(document, geomPlane);
                    ModelLine ln = document.Create.NewModelCurve(circleGeom, skPlane) as ModelLine;
                    CreateUtils.SetColor(document, ln, new Color(0, 255, 0)); //green
                    // The name holds the CwCenterline prefix followed by the text of both picked
                    // XYZ points.
                    ln.SetEntityName("CwCenterline " + start + " " + end);
                    transaction.Commit();
                }
            }

            return Result.Succeeded;
        }
    }
}
