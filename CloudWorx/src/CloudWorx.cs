/*
 * Revit external commands that create or adjust a point-cloud quick slice. The floor/wall commands
 * pick cloud points, fit a plane at each pick through SketchUtils.WorkPlaneGetPlane, pass the
 * origin and normal arrays to CwApi, then align the Revit work plane to the resulting slice and
 * refresh the view. QuickSliceOrigin needs an active 3D view and an existing slice matching that
 * view's directions, and moves the slice origin to a picked point. QuickSliceThickness reads the
 * current thickness, edits it in a dialog and applies it only if it changed. Each command reads or
 * changes the single current slice held behind CwApi.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using CloudWorx.UI;
using CloudWorx.UIDialog;
using CloudWorx.UIDialog.Helpers;
using CloudWorx.Utils;
using SelviZa.AutodeskPlatform;
using SelviZa.CloudWorx;
using Autodesk.Revit.Attributes;
using AP = SelviZa.AutodeskPlatform;
using CW = SelviZa.CloudWorx;

namespace CloudWorx
{
    [Transaction(TransactionMode.Manual)]
    public class QuickSliceFloorWall : CwExternalCommandModeling
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            var uiDoc = commandData.Application.ActiveUIDocument;
            // Index 0 holds the floor fit and index 1 the wall fit, in the order the prompts ask
            // for them.
            var origin = new PNT3D[2];
            var normal = new PNT3D[2];

            // A cancelled pick or a failed fit returns before CwApi is called, so no slice is
            // created from a half-filled array.
            if (!SketchUtils.WorkPlaneGetPlane(uiDoc, CwUtil.RscGetString(IDS.PickFloorPoint), out origin[0], out normal[0]))
                return Result.Failed;

            if (!SketchUtils.WorkPlaneGetPlane(uiDoc, CwUtil.RscGetString(IDS.PickWallPoint), out origin[1], out normal[1]))
                return Result.Failed;

            // Any non-zero status from CwApi is treated as failure.
            if (CwApi.QuickSliceFloorWall(origin, normal) != 0)
            {
                return Result.Failed;
            }

            // Aligns the Revit work plane to the new slice, so later sketching lands on it.
            SketchUtils.OrientQuickSlice(uiDoc);
            uiDoc.RefreshActiveView();
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class QuickSliceWallWall : CwExternalCommandModeling
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            var uiDoc = commandData.Application.ActiveUIDocument;
            var origin = new PNT3D[2];
            var normal = new PNT3D[2];

            if (!SketchUtils.WorkPlaneGetPlane(uiDoc, CwUtil.RscGetString(IDS.PickWallPoint1), out origin[0], out normal[0]))
                return Result.Failed;

            if (!SketchUtils.WorkPlaneGetPlane(uiDoc, CwUtil.RscGetString(IDS.PickWallPoint2), out origin[1], out normal[1]))
                return Result.Failed;

            if (CwApi.QuickSliceWallWall(origin, normal) != 0)
            {
                return Result.Failed;
            }

            SketchUtils.OrientQuickSlice(uiDoc);
            uiDoc.RefreshActiveView();
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class QuickSliceWall : CwExternalCommandModeling
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            var uiDoc = commandData.Application.ActiveUIDocument;
            // Single-element arrays keep the same array-based call shape as the two-pick commands.
            var origin = new PNT3D[1];
            var normal = new PNT3D[1];

            if (!SketchUtils.WorkPlaneGetPlane(uiDoc, CwUtil.RscGetString(IDS.PickWallPoint), out origin[0], out normal[0]))
                return Result.Failed;

            if (CwApi.QuickSliceWall(origin, normal) != 0)
            {
                return Result.Failed;
            }

            SketchUtils.OrientQuickSlice(uiDoc);
            uiDoc.RefreshActiveView();
            return Result.Succeeded;
        }
    }

    /// <summary>
    /// This command operates only in 3D view.
    /// Direction is the normal of the current 3D view.
    /// This command requires a previously set QuickSlice plane.
    /// The user is then asked to pick additional point to adjust the distance.
    /// The QuickSlice is updated using existing Thickness setting.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class QuickSliceOrigin : CwExternalCommandModeling
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            var uiDoc = commandData.Application.ActiveUIDocument;
            var d = uiDoc.Document;
            
            // Check Revit active view.
            var view = CloudWorxProj.GetActiveView(uiDoc) as View3D;
            // The 'as' cast yields null for any non-3D view, which is rejected here.
            if (null == view)
            {
                CrLog.ErrorBox(null, UI.ResManager.GetString(Properties.Resources.RunsOn3DViewOnly), null);
                return Result.Failed;
            }

            // Quick slice normal
            XYZ sliceNormal = -view.ViewDirection;
            // Quick slice x axis
            XYZ sliceXAxis = view.RightDirection;

            // Directions are passed through the point conversion, and the converted origin is
            // subtracted so any translation of the basis cancels out.
            PNT3D basisOrigin = CrCvt.ToPNT3D(ConvertToDocumentBasis.FromXYZPoint(d, XYZ.Zero));
            // If the basis maps p to R·p + t, converting (0,0,1) gives R·z + t, and subtracting
            // the converted origin t leaves the rotated direction R·z.
            PNT3D dir0 = CrCvt.ToPNT3D(ConvertToDocumentBasis.FromXYZPoint(d, sliceNormal)) - basisOrigin;
            PNT3D dir1 = CrCvt.ToPNT3D(ConvertToDocumentBasis.FromXYZPoint(d, sliceXAxis)) - basisOrigin;

            // Get previous origin, normal.
            if (0 != CwApi.QuickSliceFromSlice(dir0, dir1))
            {
                // The slice is built from these view directions, so a non-zero status means no
                // existing slice fits them.
                CrLog.ErrorBox(null, UI.ResManager.GetString(Properties.Resources.ExpectMatchingSlice), null);
               
                return Result.Failed;
            }

                
            // The previous origin, x axis and normal are reused; the y axis and thickness outputs
            // are discarded, so the thickness stays as it was.
            CwApi.GetSlicePlaneCs(out var origin, out var xdir, out var _, out var normal, out var _);

            // Pick 
            var seed = new PNT3D[1];
            // Cancelling the pick ends the command as Cancelled rather than Failed.
            if (!SketchUtils.PickCloudPoint(uiDoc, UI.ResManager.GetString(Properties.Resources.PickPoint), out seed[0]))
                return Result.Cancelled;

            // Projects the seed onto the plane through the previous origin, taking normal as unit
            // length: origin (0,0,0), normal (0,0,1), seed (3,4,5) gives (3,4,0).
            origin = seed[0] - (seed[0] - origin).Dot(normal) * normal;

            // A status of zero means a line was grown from the seed; otherwise the projected
            // origin and the old x axis are kept.
            if (0 == CwApi.SketchGrowLine(seed, 1, out var start, out var end))
            {
                // position along the grown line
                var tangent = (end - start).UnitVector();
                // Flips the line direction to agree with the view's right axis: tangent (-1,0,0)
                // against dir1 (1,0,0) has dot -1, so it becomes (1,0,0).
                if (tangent.Dot(dir1) <= 0)
                    tangent = -tangent;

                // Moves the origin onto the grown line: start (0,0,0), tangent (1,0,0), origin
                // (3,4,0) gives (3,0,0).
                origin = start + (origin - start).Dot(tangent) * tangent;
                xdir = tangent;
            }

            if (0 != CwApi.QuickSliceFromPlane(ref origin, ref normal, ref xdir))
            {
                return Result.Failed;
            }
            SketchUtils.OrientQuickSlice(uiDoc);
            uiDoc.RefreshActiveView();
            return Result.Succeeded;
        }
    }

    /// <summary>
    /// Change thickness of current quickslice.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class QuickSliceThickness : CwExternalCommandModeling
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            var uiDoc = commandData.Application.ActiveUIDocument;
            var document = uiDoc.Document;

            // A non-zero status means no slice is set; on success this also supplies the current
            // thickness shown in the dialog.
            if (CwApi.GetSlicePlaneCs(out _, out _, out _, out _, out double currentThickness) != 0)
            {
                CrLog.ErrorBox(null, UI.ResManager.GetString(Properties.Resources.NoQuickSliceSet), null);
                return Result.Failed;
            }

            using (var form = new SingleInputForm(document))
            {
                form.Title = ResManager.GetString(Properties.Resources.QuickSlice);
                form.Prompt = ResManager.GetString(Properties.Resources.InputQuickSliceThk);
                // Pre-fills the dialog with the current thickness.
                form.ChangeValue(currentThickness);
                if (System.Windows.Forms.DialogResult.OK ==
                    form.ShowDialog(UITool.GetRevitWindowHandle(uiDoc)))
                {
                    var newThickness = form.DistanceValue;
                    // An unchanged value skips the update and refresh but still counts as success.
                    if (newThickness != currentThickness)
                    {
                        CwApi.QuickSliceChangeThickness(newThickness);
                        uiDoc.RefreshActiveView();
                    }
                    return Result.Succeeded;
                }
            }
            // Reached when the dialog closes with anything other than OK.
            return Result.Cancelled;
        }
    }
}
