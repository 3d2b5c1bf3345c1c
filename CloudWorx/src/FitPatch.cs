/*
 * Fits one planar patch to the point cloud and places it in Revit. FitPatchForm chooses the
 * selection mode. A single picked point is grown into a patch with CwApi.GrowPatchA, while a box,
 * polygon or circle fence drawn on the view is fitted with CwApi.FitFencePatch. Either branch
 * leaves patch null on failure. The shared final step then passes a non-null patch to
 * FittingResultInRevit, or shows a failure message and returns Failed.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using CloudWorx.UIDialog;
using CloudWorx.UIDialog.Helpers;
using SelviZa.RevitModeling;
using MessageBox = System.Windows.Forms.MessageBox;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;
using CloudWorx.Factories;
using CloudWorx.Utils;

namespace CloudWorx
{
    [Transaction(TransactionMode.Manual)]
    public class FitPatch : CwExternalCommandModeling
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            UIApplication app = commandData.Application;
            UIDocument revitDocument = app.ActiveUIDocument;
            Document document = revitDocument.Document;
            // Holds the mode text taken from the form. It is compared below against localized
            // resource strings, so the form must return that same text.
            string pickType = null;

            using (var form = new FitPatchForm(document))
            {
                if (form.ShowDialog(UITool.GetRevitWindowHandle(revitDocument)) != System.Windows.Forms.DialogResult.OK)
                {
                    return Result.Cancelled; //Dialog is cancelled by user
                }
                // Read inside the using block because the form is disposed when the block ends.
                pickType = form.PicktypecomboBox;
            }

            ICwPlanarPatch patch = null;

            if (pickType == UI.ResManager.GetString(Properties.Resources.PickTypePickPoint))
            {
                XYZ revitSeed = PickTool.PickPointCloud(revitDocument, UI.ResManager.GetString(Properties.Resources.PickPlaneSeed), false);
                // A null point ends the command with Failed rather than Cancelled.
                if(revitSeed == null)
                    return Result.Failed;
                // The Revit point is converted into the document basis before it is handed to
                // CwApi.
                var seed = ConvertToDocumentBasis.FromXYZPoint(revitDocument.Document, revitSeed);
                CrLog.WriteLine("Fit patch from seed [{0}]", seed);

                // GrowPatchA takes an array plus a count. Here the array holds a single seed,
                // which is why the count below is 1.
                var pSeed = new[] { CrCvt.ToPNT3D(seed) };

                LoggerWithTimer.WriteStartMessage(GetType());
                int pNrPoints;
                IntPtr ppCWPoint;
                PNT3D pOrigin;
                PNT3D pNormal;

                int res = CwApi.GrowPatchA(pSeed, 1, FitParameters.RmsError, 0, out pNrPoints, out ppCWPoint,
                    out pOrigin, out pNormal);
                LoggerWithTimer.WriteFinishMessage(GetType());

                // Only 0 counts as success. Any other value leaves patch null, so the failure
                // message at the end is shown.
                if (res == 0)
                {
                    // Converts pNrPoints points from the native buffer returned in ppCWPoint into
                    // managed points for the patch factory.
                    var points = Util.GetCwDouble3Ds(ppCWPoint,pNrPoints);
                    patch = FactoryCreator.ShapeFactory.CreatePatch(pNrPoints, points);
                }
                else
                {
                    CrLog.WriteLine(@"Failed call to CwApi_GrowPatchA.");
                }
            }
            else
            {
                var fence = new FenceTool(revitDocument);
                FenceToolState fenceType;
                // Any mode that is neither pick point, box nor polygon falls through to the circle
                // fence.
                if (pickType == UI.ResManager.GetString(Properties.Resources.PickTypeBox))
                {
                    fenceType = FenceToolState.Rectangle;
                }
                else if(pickType == UI.ResManager.GetString(Properties.Resources.PickTypePolygon))
                {
                    fenceType = FenceToolState.Polygon;
                }
                else
                    fenceType = FenceToolState.Circle;
                int[] pixelCoordinate;
                // pixelCoordinate comes back as flat x,y pairs in view pixels. A false result ends
                // the command with Failed.
                if (!fence.CreateFence(fenceType, out pixelCoordinate))
                    return Result.Failed;

                CrLog.WriteLine("Fit patch from fence points.");

                var viewParameters = CloudWorxProj.GetCameraParameters(revitDocument);

                LoggerWithTimer.WriteStartMessage(GetType());
                int pNrPoints;
                IntPtr ppCWPoint;
                PNT3D pOrigin;
                PNT3D pNormal;

                double pRmsError;
                // The point count is half the array length, so eight integers describe four fence
                // points. The view id tells the fit which view those pixels belong to.
                var result = CwApi.FitFencePatch(viewParameters._ViewId, pixelCoordinate.Length / 2, pixelCoordinate,
                    FitParameters.RmsError, 0, out pNrPoints, out ppCWPoint, out pOrigin, out pNormal, out pRmsError);
                LoggerWithTimer.WriteFinishMessage(GetType());

                if (result == 0)
                {
                    // Unlike the seed branch, a fence fit is kept only when its RMS error is
                    // strictly below FitParameters.RmsError. With a limit of 0.01, a fit at 0.012
                    // or exactly 0.01 is rejected and patch stays null.
                    if (pRmsError < FitParameters.RmsError)
                    {
                        var points = Util.GetCwDouble3Ds(ppCWPoint, pNrPoints);
                        patch = FactoryCreator.ShapeFactory.CreatePatch(pNrPoints, points);
                        CrLog.WriteLine("Fit was successful with deviation = {0}", pRmsError);
                    }
                    else
                    {
                        CrLog.WriteLine("Fit was successful but the quality is bad: deviation = {0}", pRmsError);
                    }
                }
                else
                {
                    CrLog.WriteLine(@"Failed call to FitFencePatch.");
                }
            }

            if (patch != null)
            {
                var fitInRevit = new FittingResultInRevit(revitDocument);

                fitInRevit.FitPatchInRevit(patch);

                // The logged normal is the patch pose applied to the Z axis, which is the patch's
                // local Z direction.
                CrLog.WriteLine("Found patch origin = [{0}] normal = [{1}]", patch.Origin, patch.Pose.Rotate(CwDouble3D.ZAxis));
            }
            else
            {
                // Reached from either branch whenever no acceptable patch was produced.
                CrLog.MessageBox(UI.ResManager.GetString(Properties.Resources.Info), UI.ResManager.GetString(Properties.Resources.FailFitPatch));
                return Result.Failed;
            }

            return Result.Succeeded;
        }
    }
}
