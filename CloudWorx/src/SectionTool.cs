/*
 * Lets the user place a section cut on a point cloud by picking a point, previewing the cut and
 * confirming it. Execute derives the signed section direction from the aligned axes and switches
 * the view's sketch plane for the pick. It then calls PickTool.PickPointCloud in a loop, where
 * each new pick clears the preview held by an AutoReleaseSketchLines and redraws it through
 * DrawSection. Picking the same point twice ends the loop, after which the section goes to
 * ClippingServices in document basis and the point cloud instance is refreshed.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Coe.Revit.Api.Util;
using Coe.Revit.Util;
using CloudWorx.Netcore;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UI.LocalSwitchWorkingPlane;
using SelviZa.LinearAlgebra;

namespace CloudWorx;
public class SectionTool
{
    /// <summary>
    /// UI document whose Document every method edits and whose view the picks and preview lines
    /// appear in.
    /// </summary>
    private readonly UIDocument _UIDoc;

    public SectionTool(UIDocument uiDoc)
    {
        _UIDoc = uiDoc;
    }

    /// <summary>
    /// Returns false when the view cannot be aligned or the user cancels a pick, and true
    /// otherwise, even if ClippingServices.AddSection reports that no section was added.
    /// </summary>
    public bool Execute(AxisType axisType, int direction, AlignmentType align, string name)
    {
        Document doc = _UIDoc.Document;
        ClippingServices.GetAxes(doc, align, out XYZ axisX, out XYZ axisY, out XYZ axisZ);
        // The sign of direction flips the chosen axis, so YAxis with direction -1 gives dir =
        // -axisY.
        XYZ dir = ((axisType != AxisType.XAxis) ? ((axisType == AxisType.YAxis) ? ((double)direction * axisY) : ((double)direction * axisZ)) : ((double)direction * axisX));
        ActiveWorkPlane currentWP = ActiveWorkPlane.GetCurrent(doc);
        // A Z section aligned to the work plane keeps the current sketch plane through its origin,
        // which needs the view direction not to be perpendicular to the working plane; in that
        // case null is chosen, and every other case aligns the sketch plane to the view.
        IDisposable localWP = ((axisType == AxisType.ZAxis && align == AlignmentType.WorkPlane) ? ((!RevitUtil.IsViewDirPerpendicularToWorkingPlaneWithTolerance(doc)) ? new LocalSwitchSketchPlane(_UIDoc, LocalSwitchSketchPlanEnum.AlignViewAndAgainstCurrentSketchPlane, new object[1] { currentWP.Origin }) : null) : new LocalSwitchSketchPlane(_UIDoc, LocalSwitchSketchPlanEnum.AlignView));
        // Null only arises from the perpendicular-view case above.
        if (localWP == null)
        {
            CrLog.MessageBox(ResManager.GetString(Resources.Error), ResManager.GetString(Resources.ViewDirectionPerp));
            return false;
        }
        XYZ pickPoint;
        // Leaving these using blocks, by cancel or by confirmation, disposes the sketch-line
        // holder and then the sketch plane switch.
        using (localWP)
        {
            using (AutoReleaseSketchLines sketchLines = new AutoReleaseSketchLines(_UIDoc))
            {
                XYZ prePickPoint = null;
                // The first pick only draws a preview; each later pick either confirms, if it
                // matches the previous pick, or moves the preview.
                while (true)
                {
                    pickPoint = PickTool.PickPointCloud(_UIDoc, ResManager.GetString(Resources.SectionPointRepeat), true);
                    if (pickPoint == null)
                    {
                        return false;
                    }
                    // Both picks are compared in document basis against the current view camera,
                    // so closeness is judged as seen in the view rather than by exact coordinates.
                    if (prePickPoint != null && CompareUtils.AreSamePoint(CloudWorxProj.GetCameraParameters(_UIDoc)._ViewCamera, ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, prePickPoint), ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, pickPoint)))
                    {
                        break;
                    }
                    prePickPoint = pickPoint;
                    // The old preview is removed before the new one is added, so only one preview
                    // is visible at a time.
                    sketchLines.DeleteAll();
                    sketchLines.AddLines(DrawSection(pickPoint, axisX, axisY, axisZ, axisType, direction));
                }
            }
        }
        if (ClippingServices.AddSection(name, ConvertToDocumentBasis.FromXYZPoint(doc, pickPoint), ConvertToDocumentBasis.FromXYZVector(doc, dir)))
        {
            // The point cloud instance is refreshed only when a section was actually added.
            PointCloudInstanceMaintain.UpdatePointCloudInstance(doc);
        }
        return true;
    }

    private List<Element> DrawSection(XYZ point, XYZ xDir, XYZ yDir, XYZ zDir, AxisType type, int direction)
    {
        return DrawSection(ConvertPoint.XYZToPoint3D(point), ConvertPoint.XYZToVector3D(xDir), ConvertPoint.XYZToVector3D(yDir), ConvertPoint.XYZToVector3D(zDir), type, direction);
    }

    /// <summary>
    /// Draws a 100 by 100 square centred on point in the section plane, plus four edges of length
    /// 25 showing which side the signed normal points to.
    /// </summary>
    private List<Element> DrawSection(Point3D point, Vector3D xDir, Vector3D yDir, Vector3D zDir, AxisType type, int direction)
    {
        Document doc = _UIDoc.Document;
        Vector3D axisX;
        Vector3D axisY;
        Vector3D axisZ;
        // The rectangle's axes span the plane across the section axis, and axisZ is that axis
        // signed by direction; for XAxis the square lies along zDir and yDir and its normal is
        // direction * xDir.
        switch (type)
        {
            case AxisType.XAxis:
                axisX = zDir;
                axisY = yDir;
                axisZ = (double)direction * xDir;
                break;
            case AxisType.YAxis:
                axisX = xDir;
                axisY = zDir;
                axisZ = (double)direction * yDir;
                break;
            default:
                axisX = xDir;
                axisY = yDir;
                axisZ = (double)direction * zDir;
                break;
        }
        // pts[0] is the corner at -50, -50 in the local frame; with point (0,0,0), ZAxis and
        // direction 1 the corners run (-50,-50,0), (-50,50,0), (50,50,0), (50,-50,0).
        Point3D[] pts =
        [
            point - 50.0 * axisX - 50.0 * axisY,
            default(Point3D),
            default(Point3D),
            default(Point3D),
            default(Point3D),
            default(Point3D),
            default(Point3D),
            default(Point3D)
        ];
        pts[1] = pts[0] + 100.0 * axisY;
        pts[2] = pts[0] + 100.0 * axisX + 100.0 * axisY;
        pts[3] = pts[0] + 100.0 * axisX;
        // pts[4..7] repeat the corners moved 25 along axisZ, so the example above gives pts[4] =
        // (-50,-50,25).
        for (int j = 0; j < 4; j++)
        {
            pts[4 + j] = pts[j] + 25.0 * axisZ;
        }
        List<Element> list = [];
        // All preview lines are created in one transaction, so they appear together.
        using (SafeTransaction tr = new SafeTransaction(doc, "slice line"))
        {
            tr.Start();
            XYZ normal = ConvertPoint.Vector3DToXYZ(axisZ);
            Autodesk.Revit.DB.Plane geomPlane = RevitVerUtil.CreatePlane(doc, normal, ConvertPoint.Point3DToXYZ(pts[0]));
            SketchPlane sketchPlane = SketchPlane.Create(doc, geomPlane);
            for (int i = 0; i < 4; i++)
            {
                XYZ startPoint = ConvertPoint.Point3DToXYZ(pts[i]);
                // The index wraps at 4 so the last edge joins pts[3] back to pts[0].
                XYZ endPoint = ConvertPoint.Point3DToXYZ(pts[(i + 1) % 4]);
                Autodesk.Revit.DB.Line line = RevitVerUtil.NewLine(startPoint, endPoint, true);
                ModelLine newLine = doc.Create.NewModelCurve(line, sketchPlane) as ModelLine;
                CreateUtils.SetColor(doc, newLine, CreateUtils.HilitColor);
                // Each line is tagged by name so draft lines can be told apart from other model
                // lines.
                StringEntityData.SetEntityName(newLine, "CwDraftLine");
                list.Add(newLine);
            }
            // Each offset edge runs along axisZ, so a sketch plane with normal axisX through its
            // start corner contains it.
            normal = ConvertPoint.Vector3DToXYZ(axisX);
            for (int k = 0; k < 4; k++)
            {
                XYZ startPoint2 = ConvertPoint.Point3DToXYZ(pts[k]);
                XYZ endPoint2 = ConvertPoint.Point3DToXYZ(pts[k + 4]);
                Autodesk.Revit.DB.Plane planeHor = RevitVerUtil.CreatePlane(doc, normal, startPoint2);
                SketchPlane sketchHor = SketchPlane.Create(doc, planeHor);
                Autodesk.Revit.DB.Line line2 = RevitVerUtil.NewLine(startPoint2, endPoint2, true);
                ModelLine newLine2 = doc.Create.NewModelCurve(line2, sketchHor) as ModelLine;
                CreateUtils.SetColor(doc, newLine2, CreateUtils.HilitColor);
                StringEntityData.SetEntityName(newLine2, "CwDraftLine");
                list.Add(newLine2);
            }
            tr.Commit();
        }
        return list;
    }
}
