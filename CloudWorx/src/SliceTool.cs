/*
 * Lets the user define a slice of a point cloud between two picked points along one axis, or shift
 * the active slice. Execute picks a first point and draws a square marking its plane. It then
 * loops on a second pick, drawing a square at that pick's projection onto the slice direction,
 * until the same second point is picked twice. Both points and the direction go to
 * ClippingServices.AddSlice in document basis, and the point cloud instance is refreshed when the
 * slice is added. DrawRectangle builds each preview square as highlighted model lines and returns
 * an empty list if its transaction fails to commit.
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
public class SliceTool
{
    /// <summary>
    /// UI document whose Document is edited and whose view hosts the picks and previews.
    /// </summary>
    private readonly UIDocument _UIDoc;

    public SliceTool(UIDocument uiDoc)
    {
        _UIDoc = uiDoc;
    }

    /// <summary>
    /// Returns false when the view cannot be aligned or either pick is cancelled, and true
    /// otherwise, whether or not AddSlice added a slice.
    /// </summary>
    public bool Execute(AxisType axisType, AlignmentType align, string name)
    {
        Document doc = _UIDoc.Document;
        ClippingServices.GetAxes(doc, align, out XYZ axisX, out XYZ axisY, out XYZ axisZ);
        XYZ pickPoint;
        XYZ pickPoint2;
        // The direction carries no sign here, as the two picked points bound the slice on both
        // sides.
        XYZ dir = ((axisType != AxisType.XAxis) ? ((axisType == AxisType.YAxis) ? axisY : axisZ) : axisX);
        ActiveWorkPlane currentWP = ActiveWorkPlane.GetCurrent(doc);
        IDisposable localWP = ((axisType == AxisType.ZAxis && align == AlignmentType.WorkPlane) ? ((!RevitUtil.IsViewDirPerpendicularToWorkingPlaneWithTolerance(doc)) ? new LocalSwitchSketchPlane(_UIDoc, LocalSwitchSketchPlanEnum.AlignViewAndAgainstCurrentSketchPlane, new object[1] { currentWP.Origin }) : null) : new LocalSwitchSketchPlane(_UIDoc, LocalSwitchSketchPlanEnum.AlignView));
        if (localWP == null)
        {
            CrLog.MessageBox(ResManager.GetString(Resources.Error), ResManager.GetString(Resources.ViewDirectionPerp));
            return false;
        }
        using (localWP)
        {
            using (AutoReleaseSketchLines sketchLines = new AutoReleaseSketchLines(_UIDoc))
            {
                pickPoint = PickTool.PickPointCloud(_UIDoc, ResManager.GetString(Resources.Slice1stPoint), true);
                if (pickPoint == null)
                {
                    return false;
                }
                // The first square stays in the outer holder for the whole second-pick loop.
                sketchLines.AddLines(DrawRectangle(pickPoint, axisX, axisY, axisZ, axisType));
                using (AutoReleaseSketchLines sketchLine2 = new AutoReleaseSketchLines(_UIDoc))
                {
                    // prePickPoint keeps the raw pick, before projection, so the comparison below
                    // is raw against raw.
                    XYZ prePickPoint = null;
                    while (true)
                    {
                        pickPoint2 = PickTool.PickPointCloud(_UIDoc, ResManager.GetString(Resources.Slice2ndPointRepeat), true);
                        if (pickPoint2 == null)
                        {
                            return false;
                        }
                        // A second pick matching the previous one confirms; pickPoint2 then holds
                        // that raw pick, since the projection below runs only on continuing
                        // iterations.
                        if (prePickPoint != null && CompareUtils.AreSamePoint(CloudWorxProj.GetCameraParameters(_UIDoc)._ViewCamera, ConvertToDocumentBasis.FromXYZPoint(doc, prePickPoint), ConvertToDocumentBasis.FromXYZPoint(doc, pickPoint2)))
                        {
                            break;
                        }
                        prePickPoint = pickPoint2;
                        sketchLine2.DeleteAll();
                        // Projects the pick onto the line through pickPoint along dir, an
                        // orthogonal projection when dir has unit length: first point (0,0,0), dir
                        // (0,0,1) and pick (3,4,5) give (0,0,5).
                        pickPoint2 = pickPoint + (pickPoint2 - pickPoint).DotProduct(dir) * dir;
                        sketchLine2.AddLines(DrawRectangle(pickPoint2, axisX, axisY, axisZ, axisType));
                    }
                }
            }
        }
        if (ClippingServices.AddSlice(name, ConvertToDocumentBasis.FromXYZPoint(doc, pickPoint), ConvertToDocumentBasis.FromXYZPoint(doc, pickPoint2), ConvertToDocumentBasis.FromXYZVector(doc, dir)))
        {
            PointCloudInstanceMaintain.UpdatePointCloudInstance(doc);
        }
        return true;
    }

    private List<Element> DrawRectangle(XYZ point, XYZ xDir, XYZ yDir, XYZ zDir, AxisType type)
    {
        return DrawRectangle(ConvertPoint.XYZToPoint3D(point), ConvertPoint.XYZToVector3D(xDir), ConvertPoint.XYZToVector3D(yDir), ConvertPoint.XYZToVector3D(zDir), type);
    }

    /// <summary>
    /// Draws a 100 by 100 square centred on point, with axisZ as the plane normal along the slice
    /// axis; for YAxis the square spans xDir and zDir.
    /// </summary>
    private List<Element> DrawRectangle(Point3D point, Vector3D xDir, Vector3D yDir, Vector3D zDir, AxisType type)
    {
        Document doc = _UIDoc.Document;
        Vector3D axisX;
        Vector3D axisY;
        Vector3D axisZ;
        switch (type)
        {
            case AxisType.XAxis:
                axisX = zDir;
                axisY = yDir;
                axisZ = xDir;
                break;
            case AxisType.YAxis:
                axisX = xDir;
                axisY = zDir;
                axisZ = yDir;
                break;
            default:
                axisX = xDir;
                axisY = yDir;
                axisZ = zDir;
                break;
        }
        Point3D[] pts =
        [
            point - 50.0 * axisX - 50.0 * axisY,
            default(Point3D),
            default(Point3D),
            default(Point3D)
        ];
        pts[1] = pts[0] + 100.0 * axisY;
        pts[2] = pts[0] + 100.0 * axisX + 100.0 * axisY;
        pts[3] = pts[0] + 100.0 * axisX;
        List<Element> list = [];
        using SafeTransaction tr = new SafeTransaction(doc, "slice line");
        tr.Start();
        XYZ normal = ConvertPoint.Vector3DToXYZ(axisZ);
        Autodesk.Revit.DB.Plane geomPlane = RevitVerUtil.CreatePlane(doc, normal, ConvertPoint.Point3DToXYZ(pts[0]));
        SketchPlane sketchPlane = SketchPlane.Create(doc, geomPlane);
        for (int i = 0; i < 4; i++)
        {
            XYZ startPoint = ConvertPoint.Point3DToXYZ(pts[i]);
            XYZ endPoint = ConvertPoint.Point3DToXYZ(pts[(i + 1) % 4]);
            Autodesk.Revit.DB.Line line = RevitVerUtil.NewLine(startPoint, endPoint, true);
            ModelLine newLine = doc.Create.NewModelCurve(line, sketchPlane) as ModelLine;
            CreateUtils.SetColor(doc, newLine, CreateUtils.HilitColor);
            StringEntityData.SetEntityName(newLine, "CwDraftLine");
            list.Add(newLine);
        }
        // When the commit fails, an empty list is returned so the caller tracks no lines.
        if (tr.Commit() != TransactionStatus.Committed)
        {
            list = new List<Element>();
        }
        return list;
    }

    /// <summary>
    /// Returns true whether or not ClippingServices moved the slice, and refreshes the point cloud
    /// instance only when it did.
    /// </summary>
    public bool MoveActiveSlice(int direction)
    {
        Document doc = _UIDoc.Document;
        if (ClippingServices.MoveActiveSlice(direction))
        {
            PointCloudInstanceMaintain.UpdatePointCloudInstance(doc);
        }
        return true;
    }
}
