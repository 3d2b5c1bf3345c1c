/*
 * Builds a limit box interactively: the user picks points on the point cloud while a live preview
 * is drawn, corners are computed, and ClippingServices.AddLimitBox receives them before the point
 * cloud instances refresh. Execute calls GetLimitBoxCorners, which picks two base corners with
 * PickPointsSimpleUpdateLast. It then gets heights either by picking with
 * PickPointsSmartUpdateClosestAlongRefAxis or by typing them in GetInputForm. The axis and tool
 * type fields are set in GetLimitBoxCorners and read by DynamicLimitboxDisplay during picking.
 * Each pick loop keeps accepting refining picks until the user picks again at the last point.
 */
using System;
using System.Collections.Generic;
using CloudWorx.UIDialog;
using CloudWorx.UIDialog.Helpers;
using SelviZa.CloudWorx;
using SelviZa.LinearAlgebra;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace CloudWorx;

public class LimitBoxTool
{
    private readonly UIDocument _UIDoc;
    /// <summary>
    /// X axis of the active work plane; together with the Y axis it orients the box, and their
    /// cross product gives the box's height direction.
    /// </summary>
    private Vector3D _LimitBoxXAxis;
    private Vector3D _LimitBoxYAxis;
    /// <summary>
    /// Effective tool type, which can differ from the requested one when the view looks along the
    /// sketch plane normal.
    /// </summary>
    private LimitBoxToolType _ToolType;

    public LimitBoxTool(UIDocument uiDoc)
    {
        _UIDoc = uiDoc;
    }
    
    public bool Execute(LimitBoxToolType toolType, string name)
    {
        // Object snapping is off while picking and is set back to null once the box has been
        // added.
        PickTool.ObjectSnapTypes = ObjectSnapTypes.None;
        
        if (!GetLimitBoxCorners(toolType, out var pts))
            return false;
        var document = _UIDoc.Document;
        // Corners are converted to the document basis; the instances refresh only when AddLimitBox
        // reports success, and Execute returns true either way.
        if (ClippingServices.AddLimitBox(name, ConvertToDocumentBasis.XYZListToCwDouble3DArray(document, pts)))
        {
            PointCloudInstanceMaintain.UpdatePointCloudInstance(document);
        }

        PickTool.ObjectSnapTypes = null;
        return true;
    }

    public delegate void PickPointsCb(IList<Point3D> points);

    /// <summary>
    /// Requires a horizontal sketch plane and a view direction that does not lie in that plane;
    /// either failure shows a message and returns false with corners left null.
    /// </summary>
    public bool GetLimitBoxCorners(LimitBoxToolType toolType, out IList<XYZ> limitBoxCorners)
    {
        limitBoxCorners = null;
        var document = _UIDoc.Document;
        var view = document.ActiveView;
        var sketchPlane = view.SketchPlane;
        var plane = sketchPlane.GetPlane();
        var normalVec = ConvertPoint.XYZToVector3D(plane.Normal).UnitVector();
        var viewDir = ConvertPoint.XYZToVector3D(view.ViewDirection).UnitVector();
        // The sketch plane normal must be parallel to global Z within tolerance.
        if (!CompareUtils.AreVectorsParallelWithTolerance(normalVec, new Vector3D(0, 0, 1)))
        {
            CrLog.MessageBox(UI.ResManager.GetString(Properties.Resources.Error), 
                UI.ResManager.GetString(Properties.Resources.SketchPlaneNeedsHoriz));
            return false;
        }

        // Rejects views whose direction lies in the horizontal plane, such as a side-on view.
        if (CompareUtils.AreVectorParallelToPlaneWithTolerance(viewDir, normalVec))
        {
            CrLog.MessageBox(UI.ResManager.GetString(Properties.Resources.Error), UI.ResManager.GetString(Properties.Resources.ViewDirParallWp));
            return false;
        }
        _ToolType = toolType;
        // When the view looks straight along the plane normal, heights are always picked as two
        // extra points.
        if (CompareUtils.AreVectorsParallelWithTolerance(normalVec, viewDir))
        {
            _ToolType = LimitBoxToolType.TwoPointsAndHeight;
        }

        var wp = ActiveWorkPlane.GetCurrent(document);
        _LimitBoxXAxis = ConvertPoint.XYZToVector3D(wp.XVec);
        _LimitBoxYAxis = ConvertPoint.XYZToVector3D(wp.YVec);
        // Both helpers are scoped with using, so their effects end on every return, including a
        // cancelled pick.
        using (new HideOrShowSketchPlane(_UIDoc, true))
        using (new AutoReleaseSketchLines(_UIDoc))
        {
            // Picks the two base corners; 0.00001 is both the duplicate-pick tolerance and the
            // confirm distance.
            if (!PickPointsSimpleUpdateLast(2, out var points, null, 0.00001, new[] { UI.ResManager.GetString(Properties.Resources.LimitBox1stPoint), UI.ResManager.GetString(Properties.Resources.LimitBox2ndPoint) }))
            {
                return false;
            }
            
            var pt1 = ConvertPoint.XYZToPoint3D(points[0]);
            var pt2 = ConvertPoint.XYZToPoint3D(points[1]);
            if (_ToolType == LimitBoxToolType.ThreePoints || _ToolType == LimitBoxToolType.TwoPointsAndHeight)
            {
                // The sketch plane is switched for the height picks only, using the midpoint of
                // the base corners.
                var midPnt = 0.5 * (pt1 + pt2);
                using (new LocalSwitchSketchPlane(_UIDoc, LocalSwitchSketchPlanEnum.AlignViewAndAgainstCurrentSketchPlane, new object[]{midPnt}))
                {
                    IList<XYZ> otherPoints = null;
                    // TwoPointsAndHeight picks two more points, for four in total; ThreePoints
                    // picks one, for three.
                    int pickNum = _ToolType == LimitBoxToolType.TwoPointsAndHeight ? 2 : 1;
                    string[] messages = _ToolType == LimitBoxToolType.TwoPointsAndHeight
                        ? new[]
                        {
                            UI.ResManager.GetString(Properties.Resources.LimitBox3rdPoint),
                            UI.ResManager.GetString(Properties.Resources.LimitBox4thPoint)
                        }
                        : new[] { UI.ResManager.GetString(Properties.Resources.LimitBox3rdPoint) };
                    // The confirm tolerance scales with the base diagonal: a diagonal of 10 gives
                    // 0.0001.
                    var diagVec = pt2 - pt1;
                    var diagLen = diagVec.Length;
                    // The reference axis is X×Y, the box height direction; the picked heights are
                    // appended after the two base corners.
                    if (!PickPointsSmartUpdateClosestAlongRefAxis(pickNum, out otherPoints,
                            _LimitBoxXAxis.Cross(_LimitBoxYAxis), points, 0.00001 * diagLen, messages)) return false;

                    foreach (var pt in otherPoints)
                    {
                        points.Add(pt);
                    }
                }
            }
            else
            {
                // Any other tool type takes the two heights from a dialog instead of picks.
                using var form = new GetInputForm(document.GetUnits());
                if (form.ShowDialog(UITool.GetRevitWindowHandle(this._UIDoc)) != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }
                var height1 = form.Height1;
                var height2 = form.Height2;
                var zVec = _LimitBoxXAxis.Cross(_LimitBoxYAxis);
                var unitZVec = zVec.UnitVector();
                // The first corner's Z is dropped, so heights count from Z = 0 along the normal.
                // For example, corner (3,4,7) with height1 2 and a +Z normal gives (3,4,2).
                var ptP = new XYZ(points[0].X, points[0].Y, 0);
                points.Add(ConvertPoint.Point3DToXYZ(ConvertPoint.XYZToPoint3D(ptP) + height1 * unitZVec));
                points.Add(ConvertPoint.Point3DToXYZ(ConvertPoint.XYZToPoint3D(ptP) + height2 * unitZVec));
            }

            // Builds the box from the three or four points; a null result makes the method return
            // false.
            limitBoxCorners = LimitBoxDynamicDisplayer.GenerateLimitBoxCorners(points, _LimitBoxXAxis, _LimitBoxYAxis);
        }
        if (limitBoxCorners == null)
        {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Concatenates two lists, treating a null list as empty; used to preview the fixed points plus
    /// those picked so far.
    /// </summary>
    private static IList<XYZ> CombinePoints(IList<XYZ> points1, IList<XYZ> points2)
    {
        var result = new List<XYZ>((points1?.Count ?? 0) + (points2?.Count ?? 0));
        if (points1 != null)
        {
            foreach (var point in points1)
            {
                result.Add(point);
            }
        }

        if (points2 != null)
        {
            foreach (var point in points2)
            {
                result.Add(point);
            }
        }
        return result;
    }

    /// <summary>
    /// First loop picks pickNumber points, retrying (via --ii) when a pick repeats the previous one
    /// within tolerance. A prompt is used only when the message count equals pickNumber. Then a
    /// refinement loop lets each new pick replace the last point until the user picks the same spot
    /// again. A cancelled pick (null) returns false at any stage.
    /// </summary>
    private bool PickPointsSimpleUpdateLast(int pickNumber, out IList<XYZ> points, IList<XYZ> initialPoints, double tolerance, string[] promptMessages)
    {
        points = new List<XYZ>();
        XYZ lastPickedPnt = null;
        var promptMessage = "";
        for (int ii = 0; ii < pickNumber; ++ii)
        {
            DynamicLimitboxDisplay(CombinePoints(initialPoints, points));
            if (promptMessages != null && promptMessages.Length == pickNumber)
            {
                promptMessage = promptMessages[ii];
            }
            var ptXYZShare = PickTool.PickPointCloud(_UIDoc, promptMessage, true);
            if (ptXYZShare == null)
            {
                CrLog.WriteLine("PickPointsSimpleUpdateLast returns null selection");
                return false;
            }
            if (lastPickedPnt != null && CompareUtils.EqualsWithinAbsoluteTolerance(ptXYZShare, lastPickedPnt, tolerance))
            {
                CrLog.WriteLine("PickPointsSimpleUpdateLast gets the continuous same points");
                --ii;
                continue;
            }
            points.Add(ptXYZShare);
            lastPickedPnt = ptXYZShare;
            CrLog.WriteLine2("PickPointsSimpleUpdateLast: picked point:({0}, {1}, {2})", ptXYZShare.X, ptXYZShare.Y, ptXYZShare.Z);
        }

        // Refinement starts from the last point of the first loop, and the prompt stays the last
        // one shown.
        lastPickedPnt = points[pickNumber-1];
        while (true)
        {
            DynamicLimitboxDisplay(CombinePoints(initialPoints, points));
            var ptXYZ = PickTool.PickPointCloud(_UIDoc, promptMessage, true);
            if (ptXYZ == null)
            {
                return false;
            }

            var ptXYZShare = ptXYZ;
            var dist = ConvertPoint.XYZToPoint3D(ptXYZShare) - ConvertPoint.XYZToPoint3D(lastPickedPnt);
            CrLog.WriteLine2("PickPointsSimpleUpdateLast: smartly picked point:({0}, {1}, {2}), last point:({3}, {4}, {5}), dist: {6}", ptXYZShare.X, ptXYZShare.Y, ptXYZShare.Z, lastPickedPnt.X, lastPickedPnt.Y, lastPickedPnt.Z, dist.Length);
            // A pick whose X or Y offset from the first corner is within ShortCurveTolerance would
            // give a zero-width rectangle, so it is rejected and the last point is kept.
            var vec = ptXYZShare - points[0];
            var tol = CloudWorxProj.Application.ShortCurveTolerance;
            if (Math.Abs(vec.X) <= tol || Math.Abs(vec.Y) <= tol)
            {
                CrLog.ErrorBox(null, UI.ResManager.GetString(Properties.Resources.LineLengthTooSmall));
            }
            else
            {
                points[pickNumber - 1] = ptXYZShare;
                lastPickedPnt = ptXYZShare;
                // Confirmation is checked only for accepted picks: picking twice at the same spot
                // ends the loop.
                if (dist.Length < tolerance)
                {
                    break;
                }
            }
        }

        return true;
    }
    
    /// <summary>
    /// Picks height points, rejecting any pick whose Z is within ShortCurveTolerance of
    /// initialPoints[0].Z, so initialPoints must hold at least one point. In refinement, each pick
    /// replaces the existing point whose offset along refAxis is smallest. For example, with unit Z
    /// and heights 2 and 8, a pick at 7 replaces 8, since |7−8|=1 &lt; |7−2|=5. Scaling refAxis
    /// does not change which point is nearest.
    /// </summary>
    public bool PickPointsSmartUpdateClosestAlongRefAxis(int pickNumber, out IList<XYZ> points, Vector3D refAxis, IList<XYZ> initialPoints, double tolerance, string[] promptMessages)
    {
        points = new List<XYZ>();
        var promptMessage = "";
        for (int ii = 0; ii < pickNumber; ii++)
        {
            DynamicLimitboxDisplay(CombinePoints(initialPoints, points));
            if (promptMessages != null && promptMessages.Length == pickNumber)
            {
                promptMessage = promptMessages[ii];
            }
            var ptXYZ = PickTool.PickPointCloud(_UIDoc, promptMessage, true);
            if (ptXYZ == null)
            {
                return false;
            }

            var ptXYZShare = ptXYZ;
            if (Math.Abs(initialPoints[0].Z - ptXYZShare.Z) < CloudWorxProj.Application.ShortCurveTolerance)
            {
                CrLog.ErrorBox(null, UI.ResManager.GetString(Properties.Resources.LineLengthTooSmall));
                --ii;
                continue;
            }
            points.Add(ptXYZShare);
            CrLog.WriteLine2("PickPointsSmartUpdateClosestAlongRefAxis: picked point:({0}, {1}, {2})", ptXYZShare.X, ptXYZShare.Y, ptXYZShare.Z);
        }
        // lastPt changes only when a pick is accepted, so rejected picks do not move the confirm
        // target.
        var lastPt = ConvertPoint.XYZToPoint3D(points[pickNumber-1]);
        while (true)
        {
            DynamicLimitboxDisplay(CombinePoints(initialPoints, points));
            var ptXYZ = PickTool.PickPointCloud(_UIDoc, promptMessage, true);
            if (ptXYZ == null)
            {
                return false;
            }

            var ptXYZShare = ptXYZ;
            var pt = ConvertPoint.XYZToPoint3D(ptXYZShare);
            var dist = pt - lastPt;
            CrLog.WriteLine2("PickPointsSmartUpdateClosestAlongRefAxis: smartly picked point:({0}, {1}, {2}), last point:({3}, {4}, {5}), dist: {6}", pt.X, pt.Y, pt.Z, lastPt.X, lastPt.Y, lastPt.Z, dist.Length);
            // Confirmation is tested before the Z check, so picking the last point again always
            // ends the loop.
            if (dist.Length < tolerance)
            {
                break;
            }

            if (Math.Abs(initialPoints[0].Z - ptXYZShare.Z) < CloudWorxProj.Application.ShortCurveTolerance)
            {
                CrLog.ErrorBox(null, UI.ResManager.GetString(Properties.Resources.LineLengthTooSmall));
                continue;
            }
            var minDist = double.MaxValue;
            var minDistIndex = 0;
            for (int jj = 0; jj < pickNumber; jj++)
            {
                var cur = pt - ConvertPoint.XYZToPoint3D(points[jj]);
                var ntr = cur.Dot(refAxis);
                if (Math.Abs(ntr) < minDist)
                {
                    minDist = Math.Abs(ntr);
                    minDistIndex = jj;
                }
            }
            points[minDistIndex] = ConvertPoint.Point3DToXYZ(pt);
            lastPt = pt;
        }

        return true;
    }

    /// <summary>
    /// Public entry that converts Revit points before drawing the preview.
    /// </summary>
    public void DynamicLimitboxDisplay(IList<XYZ> points)
    {
        DynamicLimitboxDisplay(ConvertPoint.XYZListToPoint3DList(points));
    }

    private void DynamicLimitboxDisplay(IList<Point3D> points)
    {
        // Draws nothing while either box axis is zero length.
        if (_LimitBoxXAxis.IsZeroLength || _LimitBoxYAxis.IsZeroLength)
        {
            return;
        }
        // Fewer than two points draw nothing; a null list fails every count test and also draws
        // nothing.
        if (points?.Count < 2)
        {
            return;
        }
        if (points?.Count == 2)
        {
            //limit box 1
            IList<Point3D> rectPts = null;
            if (!LimitBoxDynamicDisplayer.GetRectCorners(points[0], points[1], _LimitBoxXAxis, _LimitBoxYAxis, out rectPts))
                return;
            LimitBoxDynamicDisplayer.DynamicDisplayLimitboxTopSurface(rectPts);
            return;
        }

        if (points?.Count == 3)
        {
            // The third point's offset along X×Y lifts the base rectangle. For example, base
            // corners at z=0 and a third point at z=5 with a unit +Z cross product draw the
            // rectangle at z=5.
            if (_ToolType == LimitBoxToolType.TwoPointsAndHeight)
            {
                Vector3D vecHeight = points[2] - points[0];
                Vector3D unitZ = _LimitBoxXAxis.Cross(_LimitBoxYAxis);

                double height = vecHeight.Dot(unitZ);
                IList<Point3D> rectPts = null;
                if (!LimitBoxDynamicDisplayer.GetRectCorners(points[0] + height * unitZ, points[1] + height * unitZ, _LimitBoxXAxis, _LimitBoxYAxis, out rectPts))
                    return;
                LimitBoxDynamicDisplayer.DynamicDisplayLimitboxTopSurface(rectPts);
                return;
            }
            // With ThreePoints, three points already define the whole box.
            if (_ToolType == LimitBoxToolType.ThreePoints)
            {
                var outBox = LimitBoxDynamicDisplayer.GenerateLimitBoxCorners(points, _LimitBoxXAxis, _LimitBoxYAxis);
                if (outBox == null)
                {
                    return;
                }
                LimitBoxDynamicDisplayer.DynamicDisplayLimitbox(outBox);
                return;
            }
        }
        else if (points?.Count == 4)
        {
            // Four points always preview the full box, whatever the tool type.
            var outBox = LimitBoxDynamicDisplayer.GenerateLimitBoxCorners(points, _LimitBoxXAxis, _LimitBoxYAxis);
            if (outBox == null)
            {
                return;
            }
            LimitBoxDynamicDisplayer.DynamicDisplayLimitbox(outBox);
        }
    }
}
