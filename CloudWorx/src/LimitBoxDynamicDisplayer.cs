/*
 * Draws a temporary wireframe limit box in a Revit document as highlighted model lines, and
 * removes it again. The state is static and shared: _Doc is the target document, and
 * ActiveLimitBoxLineIds holds every line drawn, so only one box exists at a time. Each redraw
 * deletes the previous lines and draws new ones inside one transaction group, which is assimilated
 * into a single undo step or rolled back if drawing fails. Each rectangle gets its own transaction
 * and a new sketch plane. Setting Doc to another document first ends display in the old one. The
 * geometry helpers turn picked points into an origin plus three adjacent corners, and expand those
 * into eight corners.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using CloudWorx.UI;
using SelviZa.LinearAlgebra;

namespace CloudWorx
{
    #region "Region LimitBoxDynamicDisplayer
    public class LimitBoxDynamicDisplayer
    {
        #region "fields"
        /// <summary>
        /// This list is filled by both DrawLine and the list overload of DrawRectangle. It is
        /// emptied only by DeleteActiveLimitBox, so it always names the lines of the one box on
        /// screen, plus any already removed from the document.
        /// </summary>
        public static readonly IList<ElementId> ActiveLimitBoxLineIds = new List<ElementId>();
        public const string TransName = "DynamicLimitBoxDisplayingTrans";
        /// <summary>
        /// TransGroupName names the undo step for a delete-and-redraw. TransName names each inner
        /// rectangle transaction.
        /// </summary>
        public const string TransGroupName = "_cwcbDisplayLimitBox";
        private static Document _Doc;
        #endregion //fields

        #region "methods"
        /// <summary>
        /// Builds a rectangle in the plane of the two axes with p1 and p2 as opposite corners. It
        /// projects the diagonal p2 - p1 onto each axis and walks the corners in ring order.
        /// Example with unit X and Y axes, p1=(0,0,0) and p2=(2,3,0): u=2 and v=3, giving (0,0,0),
        /// (2,0,0), (2,3,0), (0,3,0). It returns false when the diagonal is parallel to either
        /// axis, because the rectangle would collapse to a line.
        /// </summary>
        public static bool GetRectCorners(
            Point3D p1,
            Point3D p2,
            Vector3D xAxis,
            Vector3D yAxis,
            out IList<Point3D> corners)
        {
            // The list is created before the check, so on false the out parameter is an empty
            // list, not null.
            corners = new List<Point3D>(4);
            var dir = p2 - p1;
            if (CompareUtils.AreVectorsParallelWithTolerance(dir, xAxis) || CompareUtils.AreVectorsParallelWithTolerance(dir, yAxis))
            {
                return false;
            }
            // u and v keep their sign, so the corners sit on p2's side of p1 whichever way the
            // user dragged.
            var u = dir.Dot(xAxis);
            var v = dir.Dot(yAxis);
            corners.Add(p1);
            corners.Add(p1 + u * xAxis);
            corners.Add(p1 + u * xAxis + v * yAxis);
            corners.Add(p1 + v * yAxis);
            return true;
        }
        public static IList<XYZ> GenerateLimitBoxCorners(IList<XYZ> points,
            Vector3D xaxis,
            Vector3D yaxis)
        {
            // Converts the XYZ points and delegates to the Point3D overload below.
            return GenerateLimitBoxCorners(ConvertPoint.XYZListToPoint3DList(points), xaxis, yaxis);
        }

        public static IList<XYZ> GenerateLimitBoxCorners(IList<Point3D> points,
            Vector3D xaxis,
            Vector3D yaxis)
        {
            // With three points, points[1] sets the x and y extents from points[0], and points[2]
            // sets the height along z. With four points, points[2] and points[3] set the bottom
            // and top heights. Any other count returns null.
            var count = points.Count;
            if (count != 3 && count != 4)
            {
                return null;
            }

            var zaxis = xaxis.Cross(yaxis).UnitVector();
            var origin = points[0];
            var u = (points[1] - points[0]).Dot(xaxis);
            var v = (points[1] - points[0]).Dot(yaxis);
            var w = (points[2] - points[0]).Dot(zaxis);
            if (count == 4)
            {
                // The origin is lifted to points[2]'s height, and w becomes the height from
                // points[2] to points[3], measured along zaxis.
                var w0 = (points[2] - points[0]).Dot(zaxis);
                w = (points[3] - points[0]).Dot(zaxis) - w0;
                origin = points[0] + w0 * zaxis;
            }
            var points3Ds = new XYZ[4];
            // The center is taken from the signed extents, so it is the same whichever corner the
            // user started from. Example with X and Y axes and points (0,0,0), (4,-2,0), (0,0,3):
            // u=4, v=-2, w=3, so center=(2,-1,1.5).
            var center = origin + 0.5 * (u * xaxis + v * yaxis + w * zaxis);

            u = Math.Abs(u);
            v = Math.Abs(v);
            w = Math.Abs(w);
            // Continuing the example, origin = (2,-1,1.5) - 0.5*(4,2,3) = (0,-2,0), the corner
            // lowest along every axis. The result is origin, (4,-2,0), (0,0,0) and (0,-2,3), in
            // the order that GenerateLimitBoxAllCorners expects.
            origin = center - 0.5 * (u * xaxis + v * yaxis + w * zaxis);
            points3Ds[0] = ConvertPoint.Point3DToXYZ(origin);
            points3Ds[1] = ConvertPoint.Point3DToXYZ(origin + u * xaxis);
            points3Ds[2] = ConvertPoint.Point3DToXYZ(origin + v * yaxis);
            points3Ds[3] = ConvertPoint.Point3DToXYZ(origin + w * zaxis);
            return points3Ds;
        }

        /// <summary>
        /// Generates all 8 corners of the limit box from its origin and the three adjacent corners
        /// </summary>
        /// <param name="corners">origin, origin + x, origin + y, origin + z</param>
        public static IList<Point3D> GenerateLimitBoxAllCorners(IList<Point3D> corners)
        {
            if (corners == null || corners.Count != 4)
            {
                return null;
            }
            // Corners 0 to 3 are the bottom ring in order origin, +x, +x+y, +y. Corners 4 to 7
            // repeat that ring offset by the z edge, so corner i+4 lies directly above corner i.
            var xDir = corners[1] - corners[0];
            var yDir = corners[2] - corners[0];
            var allCorners = new List<Point3D>(8);
            allCorners.Add(corners[0]);
            allCorners.Add(corners[1]);
            allCorners.Add(corners[1] + yDir);
            allCorners.Add(corners[2]);
            allCorners.Add(corners[3]);
            allCorners.Add(corners[3] + xDir);
            allCorners.Add(corners[3] + xDir + yDir);
            allCorners.Add(corners[3] + yDir);
            return allCorners;
        }
        public delegate void LimitBoxDisplayCb(IList<Point3D> points);

        #endregion //methods

        #region "properties"
        /// <summary>
        /// The active document
        /// </summary>
        public static Document Doc
        {
            get { return _Doc; }
            // Assigning a different document, including null, while one is set first removes the
            // box from the old document. Exceptions from that are logged, not thrown, so the
            // assignment always completes. Assigning the same document again does nothing.
            set
            {
                if (_Doc != value && _Doc != null)
                {
                    try
                    {
                        EndDynamicDisplayLimitbox();
                    }
                    catch (Exception ex)
                    {
                        CrLog.WriteLine("Exception in LimieBoxDynamicDisplayer.Doc.set. Possibly due to document undone.\n{0}", ex);
                    }
                }
                _Doc = value;
            }
        }
        #endregion //properties
        /// <summary>
        /// Dynamically display the limit box with input Xyz corners
        /// </summary>
        /// <param name="corners">point3D vector</param>
        public static void DynamicDisplayLimitbox(IList<XYZ> corners)
        {
            // Expects the origin followed by the corners at origin+x, origin+y and origin+z, as
            // produced by LimitBoxUtils.GetLimitBoxCorners.
            DynamicDisplayLimitbox(ConvertPoint.XYZListToPoint3DList(corners));
        }
        /// <summary>
        /// Dynamically display the limit box with input Point3D corners
        /// </summary>
        /// <param name="corners">Point3D vector</param>
        private static void DynamicDisplayLimitbox(IList<Point3D> corners)
        {
            // Without a document, or after it stops being a valid object, the call is a silent
            // no-op.
            if (!IsDocumentValid())
            {
                return;
            }

            using (new AutoResetInaccurateLineWarning(true))
            {
                using (var transGroup = new TransactionGroup(_Doc, TransGroupName))
                {
                    bool transGroupStarted = false;
                    try
                    {
                        // transGroupStarted tells the catch block whether there is a started group
                        // to roll back.
                        transGroup.Start();
                        transGroupStarted = true;
                        // The old lines are deleted inside the same group as the new drawing, so
                        // the removal and the redraw become one undo step.
                        DeleteActiveLimitBox();
                        if (!DrawCubeWire(corners))
                        {
                            // Rolling back the group also undoes the deletion of the previous
                            // lines.
                            transGroup.RollBack();
                            return;
                        }
                        transGroup.Assimilate();
                    }
                    catch (Exception ex)
                    {
                        if (transGroupStarted)
                            transGroup.RollBack();
                        // Errors are reported in a message box and not rethrown, so callers never
                        // see an exception from here.
                        CrLog.ErrorBox(ResManager.GetString(Properties.Resources.Exception), ex.Message, ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Only the top sufrace of the limitbox is displayed
        /// </summary>
        /// <param name="corners"></param>
        public static void DynamicDisplayLimitboxTopSurface(IList<Point3D> corners)
        {
            // Follows the same group pattern as DynamicDisplayLimitbox, but draws one rectangle
            // from four corners in ring order, as GetRectCorners produces. These lines are not
            // pinned, and this path does not use the AutoResetInaccurateLineWarning scope.
            if (!IsDocumentValid())
            {
                return;
            }
            using (var transGroup = new TransactionGroup(_Doc, TransGroupName))
            {
                bool transGroupStarted = false;
                try
                {
                    transGroup.Start();
                    transGroupStarted = true;
                    DeleteActiveLimitBox();
                    if (!DrawRectangle(corners))
                    {
                        transGroup.RollBack();
                        return;
                    }
                    transGroup.Assimilate();
                }
                catch (Exception ex)
                {
                    if (transGroupStarted)
                        transGroup.RollBack();
                    CrLog.ErrorBox(ResManager.GetString(Properties.Resources.Exception), ex.Message, ex.StackTrace);
                }
            }
            
        }
        /// <summary>
        /// Ends the dynamic display limitbox.
        /// </summary>
        public static void EndDynamicDisplayLimitbox()
        {
            if (!IsDocumentValid())
            {
                return;
            }
            // A read-only document gets no transaction group, so its lines stay in place and their
            // ids stay in the list.
            if (_Doc.IsReadOnly)
            {
                return;
            }
            // A separate group name gives hiding its own undo entry, distinct from a redraw.
            using (var transGroup = new TransactionGroup(_Doc, "_cwcbUndisplayLimitBox"))
            {
                bool transGroupStarted = false;
                try
                {
                    transGroup.Start();
                    transGroupStarted = true;
                    DeleteActiveLimitBox();
                    transGroup.Assimilate();
                }
                catch (Exception ex)
                {
                    if (transGroupStarted)
                        transGroup.RollBack();
                    CrLog.ErrorBox(ResManager.GetString(Properties.Resources.Exception), ex.Message, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// delete the active limit box
        /// </summary>
        private static void DeleteActiveLimitBox()
        {
            // Must run inside an open transaction group or with no other transaction active,
            // because it opens its own transaction on _Doc.
            using (var tran = new SafeTransaction(_Doc, "delete active limit box"))
            {
                tran.Start();
                foreach (var id in ActiveLimitBoxLineIds)
                {
                    try
                    {
                        // The null check skips ids whose elements are already gone from the
                        // document. Any other failure on one element is logged, and the loop goes
                        // on with the rest.
                        if (_Doc.GetElement(id) != null)
                            _Doc.Delete(id);
                    }
                    catch (Exception ex)
                    {
                        // For some unknow reason, the whole thing fails when user undo a LimitBox command
                        // So we have to add expception handling there.
                        CrLog.WriteLine(string.Format("LimibBoxDynamicDisplay.DeleteActiveLimitBox gets exception with element{0}:{1}", id, ex.Message));
                    }
                }
                tran.Commit();
            }
            // The list is cleared after the transaction whatever the commit status was, so ids are
            // forgotten even if their deletion did not commit.
            ActiveLimitBoxLineIds.Clear();
        }

        private static bool DrawCubeWire(IList<Point3D> corners)
        {
            IList<Point3D> allcorners = GenerateLimitBoxAllCorners(corners);
            // Four faces cover all twelve edges. They are the bottom (0,1,2,3), the top (4,5,6,7),
            // the face 0,3,7,4 and the face 1,2,6,5, and edges 0-3, 4-7, 1-2 and 5-6 are drawn
            // twice. Because of short-circuit evaluation, drawing stops at the first failing face.
            if (!DrawRectangle(
                    allcorners[0],
                    allcorners[1] - allcorners[0],
                    allcorners[3] - allcorners[0],
                    TransName
                    )
                || !DrawRectangle(
                    allcorners[4],
                    allcorners[5] - allcorners[4],
                    allcorners[7] - allcorners[4],
                    TransName
                    )
                || !DrawRectangle(
                    allcorners[0],
                    allcorners[3] - allcorners[0],
                    allcorners[4] - allcorners[0],
                    TransName
                    )
                || !DrawRectangle(
                    allcorners[1],
                    allcorners[2] - allcorners[1],
                    allcorners[5] - allcorners[1],
                    TransName
                    )
                )
            {
                // Removes the lines of faces that had already committed, so a failed cube leaves
                // no partial wireframe.
                DeleteActiveLimitBox();
                return false;
            }
            return true;
        }
        // 4 points consist of a rectangle
        private static bool DrawRectangle(
            Point3D origin,
            Vector3D xAxis,
            Vector3D yAxis,
            string transName
            )
        {
            // An edge shorter than Epsilon returns true without drawing anything. A flat box
            // therefore skips its degenerate faces without counting as a failure.
            var tol = Tolerances.Epsilon;
            if (xAxis.Length < tol || yAxis.Length < tol)
            {
                return true;
            }
            var pts = new Point3D[4];
            pts[0] = origin;
            pts[1] = origin + xAxis;
            pts[2] = origin + xAxis + yAxis;
            pts[3] = origin + yAxis;
            // The sketch plane is built through the origin with the normal of the two edges, so
            // all four lines lie in it.
            var n = xAxis.Cross(yAxis).UnitVector();
            using (var tran = new SafeTransaction(_Doc, transName))
            {
                tran.Start();
                var plane = RevitVerUtil.CreatePlane(_Doc, ConvertPoint.Vector3DToXYZ(n), ConvertPoint.Point3DToXYZ(origin));
                var plnBoundary = SketchPlane.Create(_Doc, plane);
                // The points are in ring order, and the index (i + 1) % 4 closes the rectangle
                // with the edge from pts[3] back to pts[0].
                for (var i = 0; i < 4; i++)
                {
                    // The 1st one starts from origin
                    if (!DrawLine(pts[i % 4], pts[(i + 1) % 4], plnBoundary))
                    {
                        // Ids that DrawLine already recorded for this rectangle stay in the list
                        // after the rollback. DeleteActiveLimitBox later skips them through its
                        // GetElement null check.
                        tran.RollBack();
                        return false;
                    }
                }
                tran.Commit();
            }
            return true;
        }

        // 4 points consist of a rectangle
        private static bool DrawRectangle(
            IList<Point3D> points
            )
        {
            // A wrong count, or a zero-length first or last edge, returns true with nothing drawn,
            // so degenerate input is not treated as a failure.
            if (points == null || points.Count != 4)
            {
                return true;
            }
            if ((points[1] - points[0]).Length < Tolerances.Epsilon)
            {
                return true;
            }
            if ((points[3] - points[0]).Length < Tolerances.Epsilon)
            {
                return true;
            }
            using (var tran = new SafeTransaction(_Doc, TransName))
            {
                var count = points.Count;
                tran.Start();
                // The edges p0 to p1 and p0 to p3 both leave points[0] in ring order, so their
                // cross product is the rectangle's normal.
                var n = (points[1] - points[0]).UnitVector().Cross((points[3] - points[0]).UnitVector());
                var activeRevitPlane = RevitVerUtil.CreatePlane(_Doc, ConvertPoint.Vector3DToXYZ(n), ConvertPoint.Point3DToXYZ(points[0]));
                var plane = SketchPlane.Create(_Doc, activeRevitPlane);
                for (var i = 0; i < count; i++)
                {
                    /*
                     * p0 -- p1
                     *  |     |
                     * p3-- p2
                     */

                    var a = ConvertPoint.Point3DToXYZ(points[i % count]);
                    var b = ConvertPoint.Point3DToXYZ(points[(i + 1) % count]);
                    Line line;
                    line = RevitVerUtil.NewLine(a, b, true);
                    var revitLine = _Doc.Create.NewModelCurve(line, plane) as ModelLine;
                    // A curve that is not a ModelLine rolls back this rectangle and reports
                    // failure. Ids added earlier in the loop stay in the list.
                    if (revitLine == null)
                    {
                        tran.RollBack();
                        return false;
                    }
                    CreateUtils.SetColor(_Doc, revitLine, CreateUtils.HilitColor);
                    ActiveLimitBoxLineIds.Add(revitLine.Id);
                }
                // A failed commit is only logged, and the method still returns true.
                var status = tran.Commit();
                if (status != TransactionStatus.Committed)
                {
                    CrLog.WriteLine("LimitBoxDynamicdisplayer.DrawRectangle fails at commit:");
                }
            }
            return true;
        }

        private static bool DrawLine(Point3D p1, Point3D p2, SketchPlane sketchPlane)
        {
            // The id is recorded only when a line was actually created.
            var id = DrawLineInner(p1, p2, sketchPlane);
            if (id == null)
            {
                return false;
            }
            ActiveLimitBoxLineIds.Add(id);
            return true;
        }
        private static ElementId DrawLineInner(Point3D p1, Point3D p2, SketchPlane sketchPlane)
        {
            var revitP1 = ConvertPoint.Point3DToXYZ(p1);
            var revitP2 = ConvertPoint.Point3DToXYZ(p2);
            var line = RevitVerUtil.NewLine(revitP1, revitP2, true);
            ModelLine revitLine;
            revitLine = _Doc.Create.NewModelCurve(line, sketchPlane) as ModelLine;
            if (revitLine == null)
            {
                return null; 
            }
            CreateUtils.SetColor(_Doc, revitLine, CreateUtils.HilitColor);
            // Lines drawn on the cube path are pinned, which stops Revit from moving them. The
            // rectangle-list path does not pin its lines.
            revitLine.Pinned = true;
            return revitLine.Id;
        }
        private static bool IsDocumentValid()
        {
            // IsValidObject turns false once the underlying document object is no longer usable,
            // for example after the document is closed.
            return _Doc != null && _Doc.IsValidObject;
        }
    }
    #endregion //LimitBoxDynamicDisplayer
}
