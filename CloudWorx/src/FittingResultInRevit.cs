/*
 * Turns fitted point-cloud geometry into Revit elements. It takes lines and arcs, cylinders and
 * planar patches and makes model curves, pipes (or pipe placeholders, or plain model lines as a
 * last resort), walls and sketch workplanes from them. It also reconnects existing MEP curves to
 * recalculated axis points. Each public entry point opens its own SafeTransaction, or a
 * TransactionGroup of several transactions that is assimilated into one undo step, on the document
 * taken from the UIDocument passed to the constructor. Created pipes and curves get the shared
 * ModelPipeColor and a string entity name, so later code can find them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Plumbing;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.CoClass;
using SelviZa.CloudWorx.Interface;
using SelviZa.LinearAlgebra;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.Tools.ConnectMepCurves.Utils;

namespace CloudWorx
{
    using System.Linq;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.DB.Electrical;

    /*
     * interpret CwFitting result as Revit elements
     */
    public class FittingResultInRevit
    {
        /// <summary>
        /// Keeps the UIDocument for the active view and its Document for all element creation; both
        /// fields are read by every member that creates elements.
        /// </summary>
        public FittingResultInRevit(UIDocument uiDoc)
        {
            _uiDoc = uiDoc;
            _document = _uiDoc.Document;
        }

        /// <summary>
        /// Makes one model curve per fitted curve on the active view's sketch plane, inside a
        /// single transaction. A curve whose creation throws is skipped, so the returned list can
        /// be shorter than cwCurves and its indexes need not match the inputs. The segment at the
        /// same index, when there is one, gives the colour; for arcs it must also be a ModelArc,
        /// because its boundedness decides full circle or partial arc.
        /// </summary>
        public List<Element> CurveInRevit(List<ICwCurve3d> cwCurves, List<Element> segments)
        {
            List<Element> fitCurves = new List<Element>();
            using (SafeTransaction trans = new SafeTransaction(_document, "add section curves"))
            {
                trans.Start();
                // All new curves share the active view's sketch plane; a curve that does not lie
                // in that plane throws and is skipped by the catch below.
                SketchPlane sketchPlane = _uiDoc.ActiveView.SketchPlane;

                int nCurves = cwCurves.Count;
                for (int i = 0; i < nCurves; i++)
                {
                    ICwCurve3d cwCurve = cwCurves[i];
                    try
                    {
                        if (cwCurve is ICwLine3d)
                        {
                            ICwLine3d cwLine3d = cwCurve as ICwLine3d;
                            // Lines need only their two end points, each converted from the fit's
                            // coordinates into the document basis.
                            XYZ startPoint =
                                ConvertToDocumentBasis.ToXYZPoint(_document,
                                                                    ((ICwCurve3d)cwLine3d).StartPoint);

                            XYZ endPoint =
                                ConvertToDocumentBasis.ToXYZPoint(_document,
                                                                    ((ICwCurve3d)cwLine3d).EndPoint);
                            var newLine = RevitVerUtil.NewLine(startPoint, endPoint, true);
                            ModelLine mline = _document.Create.NewModelCurve(newLine, sketchPlane) as ModelLine;
                            if (i < segments.Count)
                                CreateUtils.SetColorFrom(_document, mline, segments[i]);
                            fitCurves.Add(mline);
                        }

                        else if (cwCurve is ICwArc3d)
                        {
                            ICwArc3d cwArc3d = cwCurve as ICwArc3d;

                            // The existing segment is used only to learn whether the original arc
                            // was a closed circle (unbound) or a bounded arc.
                            Curve oldarc = ((ModelArc)segments[i]).GeometryCurve;
                            // The arc pose gives the centre (its translation) and the arc's
                            // in-plane X and Y axes (the pose applied to the unit X and Y axes).
                            XYZ xyz = ConvertToDocumentBasis.ToXYZPoint(_document,
                                                                        cwArc3d.Pose.Translation);
                            XYZ xnormal = ConvertToDocumentBasis.ToXYZVector(_document,
                                                                                cwArc3d.Pose.Rotate(CwDouble3D.XAxis));
                            XYZ ynormal = ConvertToDocumentBasis.ToXYZVector(_document,
                                                                                cwArc3d.Pose.Rotate(CwDouble3D.YAxis));

                            if (oldarc.IsBound == false)
                            {
                                // An unbound original is rebuilt as a full 0 to 2π circle and then
                                // unbound again, so the result is also a closed circle rather than
                                // an arc with end points.
                                var newArc = Arc.Create(xyz, cwArc3d.Radius, 0, 2 * Math.PI, xnormal,
                                                                   ynormal);
                                newArc.MakeUnbound();

                                ModelArc modelArc =
                                    _document.Create.NewModelCurve(newArc, sketchPlane) as ModelArc;
                                if (i < segments.Count)
                                    CreateUtils.SetColorFrom(_document, modelArc, segments[i]);

                                fitCurves.Add(modelArc);
                            }
                            else
                            {
                                // Bound arcs run from angle 0 to EndAngle; an end angle beyond one
                                // full turn either way, e.g. 7.0 radians, skips this curve without
                                // creating anything.
                                if (cwArc3d.EndAngle < -2 * Math.PI || cwArc3d.EndAngle > 2 * Math.PI)
                                    continue;
                                var newArc = Arc.Create(xyz, cwArc3d.Radius, 0, cwArc3d.EndAngle, xnormal, ynormal);
                                ModelArc modelArc =
                                    _document.Create.NewModelCurve(newArc, sketchPlane) as ModelArc;
                                if (i < segments.Count)
                                    CreateUtils.SetColorFrom(_document, modelArc, segments[i]);
                                fitCurves.Add(modelArc);
                            }
                        }
                    }
                    catch (Exception) //model curve is coplanar with host workplane
                    {
                        // Any failure here only drops this one curve; the loop goes on and the
                        // transaction is still committed with the curves made so far.
                        continue;
                    }
                }
                trans.Commit();
            }
            return fitCurves;
        }

        /// <summary>
        /// Draws a straight axis line from bottom to top, coloured and tagged "CwCenterline". It
        /// returns null after logging if anything fails, including a transaction that does not
        /// reach Committed.
        /// </summary>
        public ModelLine Centerline(XYZ bottom, XYZ top)
        {
            try
            {
                XYZ startPoint = bottom;
                XYZ endPoint = top;
                // A normal perpendicular to the axis direction makes a plane that contains the
                // whole line, as a model curve must lie in its sketch plane.
                var normal = CompareUtils.PerpendicularVector((endPoint - startPoint).Normalize());

                using (SafeTransaction trans = new SafeTransaction(_document, "add pipe axis"))
                {
                    trans.Start();
                    var newLine = RevitVerUtil.NewLine(startPoint, endPoint, true);

                    // The workplane passes through bottom, so both end points lie on it.
                    Plane workplane = RevitVerUtil.CreatePlane(_document, normal,
                                                                 bottom);
                    SketchPlane sketchPlane = SketchPlane.Create(_document, workplane);
                    ModelLine modelLine = _document.Create.NewModelCurve(newLine, sketchPlane) as ModelLine;
                    //Apply selected color to new model lines

                    CreateUtils.SetColor(_document, modelLine, ModelPipeColor);
                    //store a string entity to the revit model curve
                    StringEntityData.SetEntityName(modelLine, "CwCenterline");
                    // A commit that does not reach Committed is turned into an exception, so the
                    // catch logs it and the method returns null instead of a line that does not
                    // exist.
                    if (trans.Commit() != TransactionStatus.Committed)
                    {
                        throw new Exception("failed to commit transaction [" + trans.GetName() + "]");
                    }

                    return modelLine;
                }
            }
            catch (Exception ex)
            {
                CrLog.WriteLine("Exception in Centerline:\n{0}", ex.ToString());
            }

            return null;
        }

        /// <summary>
        /// Draws a full circle of the given radius centred on center in the plane whose normal is
        /// given, coloured and tagged "CwPipeCircle"; it returns null after logging on failure.
        /// </summary>
        public Element Circle(XYZ center, XYZ normal, double radius)
        {
            try
            {
                using (SafeTransaction trans = new SafeTransaction(_document, "add pipe circle"))
                {
                    trans.Start();

                    Plane workplane = RevitVerUtil.CreatePlane(_document, normal, center);

                    // The arc is built directly on the workplane, so its orientation follows the
                    // plane's own axes, and a new sketch plane is made from the same plane to host
                    // it.
                    Arc newArc = Arc.Create(workplane, radius, 0, 2 * Math.PI);
                    SketchPlane sketchPlane = SketchPlane.Create(_document, workplane);
                    ModelArc modelline = _document.Create.NewModelCurve(newArc, sketchPlane) as ModelArc;
                    //Apply selected color to new model lines
                    CreateUtils.SetColor(_document, modelline, ModelPipeColor);
                    //store a string entity to the revit model curve
                    StringEntityData.SetEntityName(modelline, "CwPipeCircle");

                    if (trans.Commit() != TransactionStatus.Committed)
                    {
                        throw new Exception("failed to commit transaction [" + trans.GetName() + "]");
                    }

                    return modelline;
                }
            }
            catch (Exception ex)
            {
                CrLog.WriteLine("Exception in Circle:\n{0}", ex.ToString());
            }

            return null;
        }
        /// <summary>
        /// Virtual entry point for subclasses; it passes only the pipe type, end points, radius,
        /// segment and system type on to the six-argument overload.
        /// </summary>
        protected virtual Element PipeAxis(ElementId pipeId, XYZ bottom, XYZ top, double radius, ElementId pipeSegmentId, ElementId systemTypeId, bool createInsulation = false, double insulationThickness = 0, Level level = null)
        {
            return PipeAxis(pipeId, bottom, top, radius, pipeSegmentId, systemTypeId);
        }
        /// <summary>
        /// Tries, in order, a real pipe (twice), then a pipe placeholder, then a plain coloured
        /// model line, and returns the first that succeeds or null. Callers can tell the last
        /// fallback apart by checking whether the result is a ModelLine. The radius is a cylinder
        /// radius; every creation call is given radius * 2 as the diameter.
        /// </summary>
        protected Element PipeAxis(ElementId pipeId, XYZ bottom, XYZ top, double radius, ElementId pipeSegmentId = null, ElementId pipeSystemId = null)
        {
            var startPoint = bottom;
            var endPoint = top;
            var normal = CompareUtils.PerpendicularVector((endPoint - startPoint).Normalize());

            // Every pipe and placeholder is placed on the level named "CwPlaceholder", which is
            // looked up or created before any transaction starts.
            Level level = PointCloudInstanceMaintain.GetOrCreateLevel(_document, "CwPlaceholder");
            try
            {
                Pipe pipe = null;
                //try create a pipe first
                using (SafeTransaction trans = new SafeTransaction(_document, "add pipe axis"))
                {
                    trans.Start();
                    bool inches;
                    // The out flag reports whether a size had to be added for this pipe; in that
                    // case the size check below is skipped and the pipe is made again.
                    pipe = RevitVerUtil.CreatePipe(_document, pipeSystemId, pipeId, pipeSegmentId,
                        level.Id, startPoint, endPoint, radius * 2, out inches);
                    // When no pipe is made, nothing is committed here and control falls through to
                    // the second attempt.
                    if (pipe != null)
                    {
                        CreateUtils.SetColor(_document, pipe, ModelPipeColor);
                        StringEntityData.SetEntityName(pipe, "CwCenterline R" + radius);
                        if (trans.Commit() != TransactionStatus.Committed)
                        {
                            throw new Exception("failed to commit transaction [" + trans.GetName() + "]");
                        }
                        // A size added for this pipe (inches) is not checked: the pipe is made again below, now
                        // that the size exists, as FittingPipeInRevit does.
                        if (false == inches)
                        {
                            double param = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble();
                            // The actual diameter must be within 6% of the requested one, measured
                            // relative to the actual diameter. Example: radius 0.25 requests 0.5;
                            // an actual 0.52 gives 0.02/0.52 ≈ 0.038 and is accepted; an actual
                            // 0.6 gives 0.1/0.6 ≈ 0.17 and falls through.
                            if (Math.Abs(param - radius * 2) / param < 0.06)
                            {
                                return pipe;
                            }
                        }
                    }
                }

                // The second attempt first removes the pipe from the first attempt, so only one
                // pipe is left whatever the outcome.
                using (SafeTransaction trans = new SafeTransaction(_document, "add pipe axis"))
                {
                    trans.Start();
                    // pipe still refers to the element committed by the first transaction, so its
                    // id is valid for deletion here.
                    if (pipe != null)
                        _document.Delete(pipe.Id);

                    bool inches;
                    pipe = RevitVerUtil.CreatePipe(_document, pipeSystemId, pipeId, pipeSegmentId,
                        level.Id, startPoint, endPoint, radius * 2, out inches);
                    if (pipe != null)
                    {
                        CreateUtils.SetColor(_document, pipe, ModelPipeColor);
                        StringEntityData.SetEntityName(pipe, "CwCenterline R" + radius);
                        if (trans.Commit() != TransactionStatus.Committed)
                        {
                            throw new Exception("failed to commit transaction [" + trans.GetName() + "]");
                        }
                        if (false == inches)
                        {
                            double param = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble();
                            if (Math.Abs(param - radius * 2) / param < 0.06)
                            {
                                return pipe;
                            }
                        }
                        // A second pipe that still misses the 6% tolerance is removed in its own
                        // transaction, leaving nothing behind before the placeholder attempt.
                        using (SafeTransaction delTrans = new SafeTransaction(_document, "remove pipe axis"))
                        {
                            delTrans.Start();
                            _document.Delete(pipe.Id);
                            delTrans.Commit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures of both pipe attempts are only logged; control continues to the
                // placeholder fallback.
                CrLog.WriteLine("Exception in CyclnderAxis:\n{0}", ex.ToString());
            }

            try
            {
                using (SafeTransaction trans = new SafeTransaction(_document, "add pipe placeholder"))
                {
                    trans.Start();
                    // Unlike the pipe attempts, the placeholder is created with no system type
                    // (null) and without any diameter tolerance check.
                    Pipe placeholder = RevitVerUtil.CreatePlaceholder(_document, null, pipeId, pipeSegmentId,
                        level.Id, startPoint, endPoint, radius * 2);
                    if (placeholder != null)
                    {
                        CreateUtils.SetColor(_document, placeholder, ModelPipeColor);
                        StringEntityData.SetEntityName(placeholder, "CwCenterline R" + radius);
                        if (trans.Commit() != TransactionStatus.Committed)
                        {
                            throw new Exception("failed to commit transaction [" + trans.GetName() + "]");
                        }

                        return placeholder;
                    }
                }
            }
            catch (Exception ex)
            {
                CrLog.WriteLine("Exception in CyclnderAxis:\n{0}", ex.ToString());
            }

            // Last fallback: a plain model line along the axis, made the same way as in Centerline
            // but tagged with the radius, so the radius is still recorded in its name.
            try
            {
                using (SafeTransaction trans = new SafeTransaction(_document, "add cylinder axis"))
                {
                    trans.Start();
                    var newLine = RevitVerUtil.NewLine(startPoint, endPoint, true);

                    Plane workplane = RevitVerUtil.CreatePlane(_document, normal,
                                                                 bottom);
                    SketchPlane sketchPlane = SketchPlane.Create(_document, workplane);
                    ModelLine modelLine = _document.Create.NewModelCurve(newLine, sketchPlane) as ModelLine;
                    CreateUtils.SetColor(_document, modelLine, ModelPipeColor);
                    StringEntityData.SetEntityName(modelLine, "CwCenterline R" + radius);
                    if (trans.Commit() != TransactionStatus.Committed)
                    {
                        throw new Exception("failed to commit transaction [" + trans.GetName() + "]");
                    }
                    return modelLine;
                }
            }
            catch (Exception ex)
            {
                CrLog.WriteLine("Exception in CyclnderAxis:\n{0}", ex.ToString());
            }
            return null;
        }


        /// <summary>
        /// Converts a fitted cylinder into bottom and top axis points in the document basis and
        /// hands them to CreateCylinderInRevit. The top is the origin moved by Height along the
        /// pose's rotated Z axis. Example: origin (0,0,0), height 2 and identity rotation give a
        /// top at (0,0,2).
        /// </summary>
        public void FitCylinderInRevit(ElementId pipeId, ICwCylinder cylinder)
        {
            Quaternion rot = ((ICwSurface)cylinder).Pose.Rotation.ToQuaternion();
            Point3D origin = ((ICwSurface)cylinder).Origin.ToPoint3D();
            Point3D topEnd = origin + cylinder.Height * (rot * Vector3D.ZAxis);
            double radius = cylinder.Radius;
            XYZ bottomXyz = ConvertToDocumentBasis.ToXYZ(_document, origin);
            XYZ topXyz = ConvertToDocumentBasis.ToXYZ(_document, topEnd);

            CreateCylinderInRevit(pipeId, bottomXyz, topXyz, radius);
        }

        /// <summary>
        /// Wraps the pipe creation and any fallback circles in one TransactionGroup, so they
        /// assimilate into a single undo step. Any exception is shown in a message box rather than
        /// passed on.
        /// </summary>
        public void CreateCylinderInRevit(
            ElementId pipeId, XYZ bottom, XYZ top, double radius)
        {
            try
            {
                using (TransactionGroup trans = new TransactionGroup(_document, "_cwFitPipe"))
                {
                    trans.Start();

                    // When only the model-line fallback worked, end circles at both ends give the
                    // line a visible cylinder outline; each circle's normal points along the axis
                    // toward the other end.
                    if (PipeAxis(pipeId, bottom, top, radius) is ModelLine) //could not create pipes in Revit
                    {
                        Circle(bottom, (top - bottom).Normalize(), radius);
                        Circle(top, (bottom - top).Normalize(), radius);
                    }

                    // Assimilate merges the inner transactions into the one named group.
                    trans.Assimilate();
                }
            }
            catch (Exception ex)
            {
                CrLog.MessageBox(ResManager.GetString(Resources.Info)
                    , ResManager.GetString(Resources.FailFitPipeFmt), ex.ToString());
            }
        }

        /// <summary>
        /// Converts the patch outline into document-basis vertices and fits them with a computed
        /// normal, since null is passed for the normal.
        /// </summary>
        public Wall FitPatchInRevit(
            ICwPlanarPatch patch, Level level = null,
            bool createWall = false,
            Action<Wall> afterWallCreation = null)
        {
            var vertices = GetVerticesFromPatch(patch);
            return FitPatchInRevit(vertices, null, createWall, level,
                afterWallCreation);
        }

        /// <summary>
        /// Each patch vertex is stored as 2D in the patch's own plane. It is lifted to z = 0 in
        /// that local frame, moved by the patch pose into 3D and converted into the document basis.
        /// The output keeps the vertex count and order.
        /// </summary>
        public XYZ[] GetVerticesFromPatch(ICwPlanarPatch patch)
        {
            var nVertex = patch.VertexCount;
            var vertices = new XYZ[nVertex];
            for (int i = 0; i < nVertex; i++)
            {
                CwDouble2D vertex2d = patch.Vertex(i);
                CwDouble3D vertex3d = new CwDouble3D(vertex2d.X, vertex2d.Y, 0);
                CwDouble3D vertIn3d = ((ICwSurface)patch).Pose.Transform(vertex3d);

                vertices[i] = ConvertToDocumentBasis.ToXYZPoint(_document,
                                                                vertIn3d);
            }
            return vertices;
        }

        /// <summary>
        /// Either creates a wall from the outline or makes the outline's plane the active view's
        /// sketch workplane, and shows that workplane. The wall is returned when one is made; the
        /// workplane branch returns null. Fewer than three distinct vertices, a near-horizontal
        /// plane when a wall is asked for, or any exception also give null.
        /// </summary>
        public Wall FitPatchInRevit(
            XYZ[] vertices,
            XYZ normal,
            bool createWall,
            Level level,
            Action<Wall> afterWallCreation = null)
        {
            try
            {
                int nVerts = vertices.Length;
                if (nVerts < 3)
                {
                    return null;
                }

                // A closing vertex that repeats the first (within 1e-5) is not counted, so a
                // closed 4-point square given as 5 points still counts as 4.
                if (vertices[nVerts - 1].DistanceTo(vertices[0]) < 1e-5)
                {
                    --nVerts;
                }

                if (nVerts < 3)
                    return null;

                XYZ origin = vertices[0];

                // The normal is worked out from two averages. center1 averages vertices 0..n-3 and
                // center2 averages vertices 1..n-2, giving two directions from vertex 0. Example:
                // the square (0,0,0),(1,0,0),(1,1,0),(0,1,0) gives d1 = (0.5,0,0) and d2 =
                // (1,0.5,0), both in the plane z = 0.
                if (normal == null)
                {
                    XYZ center1 = new XYZ();
                    XYZ center2 = new XYZ();
                    for (int i = 0; i < nVerts - 2; i++)
                    {
                        center1 += vertices[i];
                        center2 += vertices[i + 1];
                    }

                    center1 = center1 / (nVerts - 2);
                    center2 = center2 / (nVerts - 2);

                    XYZ d1 = center1 - origin;
                    XYZ d2 = center2 - origin;

                    normal = CompareUtils.GetPerpendicular(d1, d2); // inner product with d1 should be 0
                }

                // A wall needs a near-vertical plane. When the normal is within WallDeviation
                // degrees of Z, i.e. |normal·Z| ≥ cos 5° ≈ 0.9962, the plane counts as horizontal
                // and is rejected with a message.
                if (createWall &&
                    Math.Abs(normal.DotProduct(XYZ.BasisZ)) >= Math.Cos(FittingResultInRevit.WallDeviation * Math.PI / 180.0))
                {
                    CrLog.MessageBox(ResManager.GetString(Resources.Error)
                        , ResManager.GetString(Resources.SelectVerticalPlane));
                    return null;
                }

                using (TransactionGroup trans = new TransactionGroup(_document, "_cwFitPlane"))
                {
                    trans.Start();
                    // The inner transaction is named after which of the two branches runs.
                    string transName = createWall ? "define wall" : "define workplane";
                    Wall wall = null;

                    using (SafeTransaction transSafe = new SafeTransaction(_document, transName))
                    {
                        transSafe.Start();
                        try
                        {
                            if (createWall)
                            {
                                // Get the level from the model.
                                if (level == null)
                                {
                                    level = PointCloudInstanceMaintain.GetOrCreateLevel(_document, "CwPlaceholder");
                                }

                                // The wall follows the first edge, starting from vertex 1, that is
                                // not close to vertical. Its end points are flattened onto the
                                // horizontal plane through vertex 0, so the wall's base line sits
                                // at that vertex's height.
                                for (int i = 1; i < vertices.Length - 1; i++)
                                {
                                    XYZ edgeDir = (vertices[i] - vertices[i + 1]).Normalize();
                                    // cos(WallDeviationRad) ≈ 0.087, so an edge qualifies when the
                                    // Z component of its unit direction is at most about 0.087 in
                                    // size.
                                    if (Math.Abs(XYZ.BasisZ.DotProduct(edgeDir)) <= Math.Cos(FittingResultInRevit.WallDeviationRad))
                                    {
                                        XYZ startPoint = WorkPlaneUtils.ProjectPointOnPlane(vertices[i], origin, XYZ.BasisZ);
                                        XYZ endPoint = WorkPlaneUtils.ProjectPointOnPlane(vertices[i + 1], origin, XYZ.BasisZ);
                                        Line newLine = Line.CreateBound(startPoint, endPoint);
                                        // The wall is created as non-structural on the chosen
                                        // level; the callback, if any, runs inside the same
                                        // transaction before it commits.
                                        wall = Wall.Create(_document, newLine, level.Id, false);
                                        if (afterWallCreation != null)
                                            afterWallCreation(wall);
                                        break;
                                    }
                                }
                            }
                            else //assign normal, distance and origin to a new created workplane
                            {
                                Plane wrkPlane = RevitVerUtil.CreatePlane(_document, normal, origin);

                                SketchPlane sketchPlane = SketchPlane.Create(_document, wrkPlane);
                                // Setting the active view's sketch plane makes later sketching in
                                // that view use the fitted plane.
                                _document.ActiveView.SketchPlane = sketchPlane;
                                _document.ActiveView.ShowActiveWorkPlane();
                            }
                        }
                        catch (Exception ex)
                        {
                            CrLog.ErrorBox(ResManager.GetString(Resources.Exception)
                                            , ex.Message, ex.StackTrace);
                            return null;
                        }
                        finally
                        {
                            // The commit in finally runs on both the success and the error path,
                            // so whatever was created before an exception is still committed.
                            transSafe.Commit();
                        }
                    }
                    trans.Assimilate();
                    return wall;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                return null;
            }
        }

        /// <summary>
        /// Static form of the wall geometry: it gives a horizontal base line and the matching
        /// unprojected edge (profile) without creating anything. It fills in normal when null and
        /// throws for a near-horizontal plane unless allowSlantedWall is set. Both outputs stay
        /// null when there are fewer than three distinct vertices or no edge qualifies.
        /// </summary>
        public static void GetWallParameters(XYZ[] vertices, out Line baseLine,
            ref XYZ normal, out Line profile, bool allowSlantedWall = false)
        {
            profile = null;
            baseLine = null;

            int nVerts = vertices.Length;
            if (vertices[nVerts - 1].DistanceTo(vertices[0]) < 1e-5)
            {
                --nVerts;
            }

            if (nVerts <= 2)
            {
                return;
            }

            XYZ origin = vertices[0];

            if (normal == null)
            {
                normal = GetNormal(vertices, nVerts, origin);
            }

            // The error box is shown before the throw, so callers get both a message and an
            // exception.
            if (Math.Abs(normal.DotProduct(XYZ.BasisZ)) >= Math.Cos(FittingResultInRevit.WallDeviation * Math.PI / 180.0)
                && !allowSlantedWall)
            {
                CrLog.ErrorBox(ResManager.GetString(Resources.Error)
                    , ResManager.GetString(Resources.SelectVerticalPlane), null);
                throw new Exception(ResManager.GetString(Resources.SelectVerticalPlane));
            }

            // All edges, including the closing edge from the last vertex back to the first, are
            // checked. Of those not close to vertical, the one with the lowest end point wins.
            // Example: a rectangle with edges at z = 0 and z = 3 picks the z = 0 edge.
            double minz = Double.MaxValue;
            for (int i = 0; i < vertices.Length; i++)
            {
                XYZ edgeStart = vertices[i];
                XYZ edgeEnd = vertices[(i + 1) % vertices.Length];
                XYZ edgeDir = (edgeStart - edgeEnd).Normalize();
                if (Math.Abs(XYZ.BasisZ.DotProduct(edgeDir))
                    <= Math.Cos(FittingResultInRevit.WallDeviationRad))
                {
                    var edgeMinZ = Math.Min(edgeStart.Z, edgeEnd.Z);
                    if (edgeMinZ < minz)
                    {
                        minz = edgeMinZ;
                        // The base line is flattened onto the horizontal plane through vertex 0,
                        // while the profile keeps the edge's real 3D end points.
                        XYZ startPoint = WorkPlaneUtils.ProjectPointOnPlane(edgeStart, origin, XYZ.BasisZ);
                        XYZ endPoint = WorkPlaneUtils.ProjectPointOnPlane(edgeEnd, origin, XYZ.BasisZ);
                        baseLine = Line.CreateBound(startPoint, endPoint);
                        startPoint = vertices[i];
                        endPoint = vertices[(i + 1) % nVerts];
                        profile = Line.CreateBound(startPoint, endPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Gives a normal for the polygon from two vertex averages, exactly as FitPatchInRevit does
        /// inline. nVertex is the count after dropping a repeated closing vertex and must exceed 2
        /// for the divisions.
        /// </summary>
        public static XYZ GetNormal(XYZ[] vertices, int nVertex, XYZ origin)
        {
            XYZ center1 = new XYZ();
            XYZ center2 = new XYZ();
            for (int i = 0; i < nVertex - 2; i++)
            {
                center1 += vertices[i];
                center2 += vertices[i + 1];
            }
            center1 = center1 / (nVertex - 2);
            center2 = center2 / (nVertex - 2);

            XYZ d1 = center1 - origin;
            XYZ d2 = center2 - origin;

            return CompareUtils.GetPerpendicular(d1, d2); // inner product with d1 should be 0
        }

        /// <summary>
        /// Moves existing MEP curves onto recalculated axis points so that adjacent cylinders meet,
        /// and sets each diameter from the first radius. Returns false when the connection cannot
        /// be computed. cylinderaxis holds two points per cylinder, and mepCurves must have at
        /// least one curve per cylinder counted; curve i takes points 2i and 2i+1.
        /// </summary>
        public bool ConnectCylinderInRevit(List<XYZ> cylinderaxis,
            List<double> cylinderradius, List<MEPCurve> mepCurves)
        {
            // we need the same count for the cylinder surfaces (points) and the appropriate radii
            int nCylinders = Math.Min(cylinderaxis.Count / 2, cylinderradius.Count);

            // recalculated connecting points:
            PNT3D[] recalcPoints = new PNT3D[nCylinders * 2];
            // Example: 5 axis points and 3 radii give min(5/2, 3) = 2 cylinders, using points 0 to
            // 3 and radii 0 and 1.
            double[] recalcRadii = new double[nCylinders];

            int j = 0;
            // Get the outline of one cylinder
            for (int i = 0; i < nCylinders; i++)
            {
                recalcPoints[j] = cylinderaxis[j].ToPNT3D();
                j++;
                recalcPoints[j] = cylinderaxis[j].ToPNT3D();
                j++;

                recalcRadii[i] = cylinderradius[i];
            }

            // Exactly two curves that ArePipeParallelWithTolerance judges parallel (tolerance 10)
            // are joined at a common point computed here rather than by the library.
            if (mepCurves.Count == 2
                && mepCurves[0].ArePipeParallelWithTolerance(mepCurves[1], 10))
            {
                recalcPoints = this.ConnectCylinders(mepCurves[0], mepCurves[1]);

                if (recalcPoints.Length == 0)
                {
                    return false;
                }
            }
            else
            {
                // Any positive return from the library counts as failure; otherwise the connected
                // points and radii are read back from these same arrays.
                if (CwApi.ConnectCylinders(nCylinders, recalcPoints, recalcRadii) > 0)
                {
                    return false;
                }
            }

            // Every curve is given the first cylinder's radius, so all connected curves end up the
            // same size.
            double radius = recalcRadii[0];
            using (TransactionGroup trans = new TransactionGroup(_document, "_cwConnectPipe"))
            {
                trans.Start();

                bool isModelLine = false;
                XYZ beginpt3 = null, endpt3 = null;
                for (int i = 0; i < nCylinders; i++)
                {
                    beginpt3 = recalcPoints[i * 2].ToXYZ();
                    endpt3 = recalcPoints[i * 2 + 1].ToXYZ();

                    MEPCurve mepCurve = mepCurves[i];
                    LocationCurve locationCurve = (LocationCurve)mepCurve.Location;

                    Line newLine = Line.CreateBound(beginpt3, endpt3);
                    // Each curve is moved and resized in its own transaction inside the group;
                    // setting the location curve changes the existing element rather than making a
                    // new one.
                    using (Transaction tr =
                        new Transaction(_document, "Changing pipe settings"))
                    {
                        tr.Start();
                        locationCurve.Curve = newLine;
                        Parameter pp = null;
                        if (mepCurve is Pipe)
                        {
                            pp = mepCurve.get_Parameter(
                                BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                        }
                        else if (mepCurve is Duct)
                        {
                            pp = mepCurve.get_Parameter(
                                BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                        }
                        else if (mepCurve is Conduit)
                        {
                            pp = mepCurve.get_Parameter(
                                BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM);
                        }
                        // The diameter parameter depends on the curve kind (pipe, duct or
                        // conduit); for any other kind pp stays null and only the location
                        // changes.
                        double radiusval = radius * 2;
                        pp?.Set(radiusval);
                        tr.Commit();
                    }
                    isModelLine = mepCurve is ModelLine;
                }

                if (isModelLine)
                {
                    beginpt3 = ConvertToDocumentBasis.ToXYZPoint(
                        _document, recalcPoints[0]);
                    endpt3 = ConvertToDocumentBasis.ToXYZPoint(
                        _document, recalcPoints[1]);
                    Circle(beginpt3, (endpt3 - beginpt3).Normalize(), radius);

                    beginpt3 = ConvertToDocumentBasis.ToXYZPoint(
                        _document, recalcPoints[nCylinders]);
                    endpt3 = ConvertToDocumentBasis.ToXYZPoint(
                        _document, recalcPoints[nCylinders - 1]);
                    Circle(beginpt3, (endpt3 - beginpt3).Normalize(), radius);
                }

                trans.Assimilate();
            }
            return true;
        }

        /// <summary>
        /// Joins two curves at the common point given by ConnectorHelper.GetCentralPoint. It
        /// returns [far end of first, common, far end of second, common], so each curve runs from
        /// its outer end to the joint. A null input gives an empty array, which the caller treats
        /// as failure.
        /// </summary>
        private PNT3D[] ConnectCylinders(MEPCurve firstMEPCurve, MEPCurve secondMEPCurve)
        {
            if (firstMEPCurve == null || secondMEPCurve == null)
            {
                return new PNT3D[0];
            }

            XYZ commonConnectionPoint = ConnectorHelper.GetCentralPoint(
                firstMEPCurve, secondMEPCurve);

            return new[]
            {
                GetFarPointFrom(firstMEPCurve, commonConnectionPoint).ToPNT3D(),
                commonConnectionPoint.ToPNT3D(),
                GetFarPointFrom(secondMEPCurve, commonConnectionPoint).ToPNT3D(),
                commonConnectionPoint.ToPNT3D()
            };
        }

        /// <summary>
        /// Returns whichever end of the curve lies farther from point; on equal distances, end 1 is
        /// returned.
        /// </summary>
        private XYZ GetFarPointFrom(MEPCurve mepCurve, XYZ point)
        {
            Curve curve = mepCurve.GetCurve();

            return curve.GetEndPoint(0).DistanceTo(point) > curve.GetEndPoint(1).DistanceTo(point)
                ? curve.GetEndPoint(0)
                : curve.GetEndPoint(1);
        }

        /// <summary>
        /// Set once in the constructor; subclasses use them directly.
        /// </summary>
        protected UIDocument _uiDoc;
        protected Document _document;
        /// <summary>
        /// Kept in degrees and converted to radians where it is compared.
        /// </summary>
        protected internal const int WallDeviation = 5; // 5 degree deviation
        /// <summary>
        /// Angle whose cosine (about 0.087) is the largest Z component an edge direction may have
        /// to count as a wall base edge.
        /// </summary>
        protected const double WallDeviationRad = 1.4835298641951802;
        /// <summary>
        /// One shared colour, given as RGB components, applied to every pipe, placeholder, axis
        /// line and circle this class creates.
        /// </summary>
        protected static readonly Color ModelPipeColor = new Color(0x00, 0x32, 0xB9);
    }
}
