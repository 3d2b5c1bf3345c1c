/*
 * Turns interactive picks in the active Revit view into fence outlines for clipping point clouds,
 * and into single picked points. Each pick is taken in Revit model coordinates and converted to
 * the point cloud SDK basis with ConvertToDocumentBasis. The view's camera then projects it to
 * integer pixels, so a fence leaves here as a flat array of x,y pixel pairs. Rectangles, circles
 * and pick boxes are expanded into such polygon arrays before ClippingServices, the ortho image
 * dialog or the SDK line-draw tool receive them. An instance carries its polygon vertices and
 * prompt between calls, and preview lines and curves are cleared once picking ends.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CloudWorx.UI;
using CloudWorx.Properties;
using CloudWorx.Tools.RPCClippingTool;

namespace CloudWorx
{
    /// <summary>
    /// Holds one UI document and its document for its whole life; the static point helpers build a
    /// throwaway instance only to reuse its pick box logic.
    /// </summary>
    public class FenceTool
    {
        #region Fields

        protected readonly UIDocument _UIDoc;            // Represent Revit's front-end.
        protected readonly Document _document;           // Represent Revit's back-end.
        /// <summary>
        /// Overrides the default pick prompt in DefinePickBox; while it stays null, the resource
        /// string for picking a point is used.
        /// </summary>
        protected string _Prompt;

        private const int FenceType_Polygon = 0;
        private const int FenceType_Rectangle = 1;
        private const int FenceType_Circle = 2;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// Canvas for PolyLine.
        /// </summary>
        public List<XYZ> _Vertices { get; set; } = new List<XYZ>();

        /// <summary>
        /// DrawPolygon and ShowMultiLineFromPicks draw their preview under this id, and
        /// ClearLineEntity with the same id removes that preview before a redraw or when picking
        /// ends.
        /// </summary>
        protected int ToolId = 100; // ID in Revit Cloudworx/Draw, arbitrary named
        #endregion // Properties

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="uiDoc"></param>
        public FenceTool(UIDocument uiDoc)
        {
            _UIDoc = uiDoc;
            // The document is taken from the UI document once, so every transaction in this class
            // runs against the document open when the tool was built.
            _document = _UIDoc.Document;
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// The prompt when picking points.
        /// </summary>
        public string Prompt { set { _Prompt = value; } }

        /// <summary>
        /// Be true only when select the point cloud instance.
        /// </summary>
        public bool PickPointCloud { get; set; } = false;

        /// <summary>
        /// Returns true when the pick operation has been successfully performed.
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <param name="prompt"></param>
        /// <param name="retPoint">The returned point</param>
        /// <param name="pointInView">The Revit point in view, can be used in drawing, for example to draw a measure line.</param>
        public static bool GetPoint(UIDocument uiDoc, string prompt, out CwDouble3D retPoint, out XYZ pointInView)
        {
            // Set first so that every early false return still leaves a defined out value.
            retPoint = CwDouble3D.Zero;

            FenceTool fenceTool = new FenceTool(uiDoc)
            {
                Prompt = prompt
            };

            pointInView = null;
            // The view pick yields the centre pixel of a small box around the clicked point; those
            // pixel coordinates, not the Revit point, drive the SDK pick below.
            if (!fenceTool.PickPointInview(out pointInView, out ICwViewCamera cam, out int ufx, out int ufy))
                return false;

            // The view id tells the SDK which view's pixel grid ufx and ufy belong to.
            RevitViewCamera view = CloudWorxProj.GetCameraParameters(uiDoc);

            CwApi.SetPrecisePick(true);                                             // Extend the visible area for point cloud.

            CYPICKPNT pick = new CYPICKPNT();
            // PickPoint looks for a cloud point at pixel (ufx, ufy) and fills pick; success needs
            // both a zero return and a non-zero hasPick.
            int ret = CwApi.PickPoint(view._ViewId, ufx, ufy, 5, pick);

            CwApi.SetPrecisePick(false);                                            // Resume the visible area for point cloud.

            // On failure retPoint stays zero while pointInView still holds the Revit point picked
            // in the view, so callers must check the return value before using retPoint.
            if (ret != 0 || pick.hasPick == 0) return false;
            retPoint = new CwDouble3D(pick.point.x, pick.point.y, pick.point.z);
            return true;
        }

        /// <summary>
        /// This function will return TRUE when the pick operation has been successfully performed.
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <param name="prompt"></param>
        /// <param name="retPoint">the returned point</param>
        /// <param name="pointInView">The Revit point in view, can be used in drawing, for example to draw a measure line</param>
        /// <returns></returns>
        public static bool GetPointOnSurface(UIDocument uiDoc, string prompt, out CwDouble3D retPoint, out XYZ pointInView)
        {
            // Unlike GetPoint, this regenerates the document first and calls PickOnSurface instead
            // of PickPoint; the rest of the flow is the same.
            CloudWorxProj.ForceRegenerate(uiDoc);
            retPoint = CwDouble3D.Zero;

            FenceTool fenceTool = new FenceTool(uiDoc)
            {
                Prompt = prompt
            };

            pointInView = null;
            if (!fenceTool.PickPointInview(out pointInView, out ICwViewCamera cam, out int ufx, out int ufy))
                return false;

            RevitViewCamera view = CloudWorxProj.GetCameraParameters(uiDoc);

            CwApi.SetPrecisePick(true);                                             // Extend the visible area for point cloud.

            CYPICKPNT pick = new CYPICKPNT();
            int ret = CwApi.PickOnSurface(view._ViewId, ufx, ufy, 5, pick);

            CwApi.SetPrecisePick(false);                                            // Resume the visible area for point cloud.

            if (ret != 0 || pick.hasPick == 0) return false;
            retPoint = new CwDouble3D(pick.point.x, pick.point.y, pick.point.z);
            return true;
        }

        #region Fence Creation related methods

        /// <summary>  
        /// Create a fence of the given type of shape.
        /// </summary>
        /// <param name="fenceType">The type of the fence, refers the defination in ClippingServices.</param>
        /// <param name="vertices">The return point collection.</param>
        public bool CreateFence(FenceToolState fenceType, out int[] vertices)
        {
            return CreateFence(fenceType, null, 0, out vertices);
        }

        /// <summary>
        /// Shared worker for every fence shape: each branch collects its own picks and yields a
        /// flat array of x,y pixel pairs in view coordinates, or returns false with vertices left
        /// null when the picking is abandoned.
        /// </summary>
        protected bool CreateFence(FenceToolState fenceType, int[] Ids, int toolParam, out int[] vertices)
        {
            vertices = null;

            // As Revit ask the sketch plane should ALWAY be Horizontal, while SDK can accept sketch plane anywhere.
            using (LocalSwitchSketchPlane ls = new LocalSwitchSketchPlane(_UIDoc, LocalSwitchSketchPlanEnum.AlignView))
            {
                if (fenceType == FenceToolState.Rectangle)
                {
                    int[] vs = DefineRectangle(out ICwViewCamera cam);
                    if (vs is null) return false;

                    // Corners go out in the order min-min, max-min, max-max, min-max: vs
                    // {10,20,50,60} becomes 10,20, 50,20, 50,60, 10,60, a four-point polygon.
                    vertices = new int[8];
                    vertices[0] = vs[0]; vertices[1] = vs[1];
                    vertices[2] = vs[2]; vertices[3] = vs[1];
                    vertices[4] = vs[2]; vertices[5] = vs[3];
                    vertices[6] = vs[0]; vertices[7] = vs[3];
                    return true;
                }

                if (fenceType == FenceToolState.Polygon)
                {
                    // DefinePolygon's projected vertices pass through unchanged; null means the
                    // pick sequence was cancelled.
                    vertices = DefinePolygon(out ICwViewCamera cam);
                    return vertices is not null;
                }

                if (fenceType == FenceToolState.Circle)
                {
                    int[] vs = DefineCircle(out ICwViewCamera cam);
                    if (vs is null) return false;
                    // The segment count grows with the pixel radius but is capped at 32, or 16
                    // under IsRecap: radius 3 gives min(32,12) = 12 points, radius 100 gives 32. A
                    // radius of 0 gives segmentCount = 0 and an empty vertex array.
                    int segmentCount = Math.Min(CloudWorxProj.IsRecap() ? 16 : 32, vs[2] * 4);
                    vertices = new int[2 * segmentCount];
                    for (int i = 0; i < segmentCount; i++)
                    {
                        // For centre (100,100), radius 10 and 32 segments the step is 2π/32; i = 8
                        // gives angle π/2 and the point (100,110), each coordinate truncated
                        // toward zero by the int cast.
                        double angle = i * Math.PI * 2.0 / segmentCount;
                        vertices[i * 2] = (int)(vs[0] + vs[2] * Math.Cos(angle));
                        vertices[i * 2 + 1] = (int)(vs[1] + vs[2] * Math.Sin(angle));
                    }
                    return true;
                }

                if (fenceType == FenceToolState.Pick)
                {
                    // The 6-pixel square from DefinePickBox is expanded into the same four-corner
                    // layout as the rectangle branch.
                    int[] vs = DefinePickBox(out ICwViewCamera cam, out XYZ pointInView);
                    if (vs is null) return false;

                    vertices = new int[8];
                    vertices[0] = vs[0]; vertices[1] = vs[1];
                    vertices[2] = vs[2]; vertices[3] = vs[1];
                    vertices[4] = vs[2]; vertices[5] = vs[3];
                    vertices[6] = vs[0]; vertices[7] = vs[3];
                    return true;
                }
            }

            // Reached for any state other than the four handled above, with vertices still null.
            return false;
        }

        /// <summary>
        /// Create a clip pick aperture.
        /// </summary>
        /// <param name="pointInView">Point in view, will be used in pc color rendering.</param>
        public ICwFence CreatePickAperture(out XYZ pointInView)
        {
            pointInView = null;
            // The box comes back as minX,minY,maxX,maxY and goes straight to the clipping factory
            // as a rectangle fence in the picked view's camera.
            int[] ret = DefinePickBox(out ICwViewCamera cam, out pointInView);
            if (ret is null) return null;
            return FactoryCreator.ClippingFactory.CreateRectangle(cam, ret[0], ret[1], ret[2], ret[3]);
        }

        /// <summary>
        /// Create a clip pick aperture.
        /// </summary>
        /// <param name="pointInView">point in view, will be used in pc color rendering.</param>
        /// <param name="cwViewCamera">The return cwViewCamera will be used in user specified color rendering.</param>
        /// <param name="vertices">The vertices of the created fence, will be used in SiteSurvey.</param>
        public bool CreatePickAperture(out XYZ pointInView, out ICwViewCamera cwViewCamera, out int[] vertices)
        {
            pointInView = null;
            cwViewCamera = null;
            vertices = null;

            int[] ret = DefinePickBox(out cwViewCamera, out pointInView);
            if (ret is null) return false;

            // Same corner order as CreateFence's rectangle branch, so callers can treat the result
            // as a four-point polygon.
            vertices = new int[8];
            vertices[0] = ret[0]; vertices[1] = ret[1];
            vertices[2] = ret[2]; vertices[3] = ret[1];
            vertices[4] = ret[2]; vertices[5] = ret[3];
            vertices[6] = ret[0]; vertices[7] = ret[3];
            return true;
        }

        /// <summary>
        /// Pick a point in the Revit view.
        /// </summary>
        /// <param name="pointInView">The Revit point in view.</param>
        /// <param name="viewX">Point in view.</param>
        /// <param name="viewY">Point in view.</param>
        public bool PickPointInview(out XYZ pointInView, out ICwViewCamera cwViewCamera, out int viewX, out int viewY)
        {
            viewX = viewY = 0;

            // Switch the current work plane to Revit view plane(from sdk function PickPointInView)
            using (new LocalSwitchSketchPlane(_UIDoc, LocalSwitchSketchPlanEnum.AlignView))
            {
                int[] vs = DefinePickBox(out cwViewCamera, out pointInView);
                if (vs is null) return false;

                // The box centre is the projected pick itself: a pick at pixel (200,150) gives the
                // box 197,147,203,153 and viewX,viewY = 200,150.
                viewX = (vs[0] + vs[2]) / 2;
                viewY = (vs[1] + vs[3]) / 2;
                return true;
            }
        }

        /// <summary>
        /// Executes a point cloud clipping in the current Revit view.
        /// </summary>
        /// <param name="fenceType"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool Execute(FenceToolState fenceType, string name)
        {
            // Every shape, rectangle and circle included, arrives here as a polygon pixel array,
            // which is why AddFence is told Polygon whatever fenceType was.
            if (CreateFence(fenceType, out int[] vertices))
            {
                RevitViewCamera view = CloudWorxProj.GetCameraParameters(_UIDoc);
                if (ClippingServices.AddFence(name, view._ViewId, FenceToolState.Polygon, vertices))
                {
                    // Point cloud instances are refreshed only when AddFence reports success; the
                    // method still returns true once the shape itself was completed.
                    PointCloudInstanceMaintain.UpdatePointCloudInstance(_UIDoc.Document);
                }
                return true;
            }
            return false;
        }
        #endregion

        #region Fence shape related methods

        /// <summary>
        /// Get What has been drawed so far.
        /// </summary>
        /// <returns></returns>
        public List<XYZ> GetPolygon()
        {
            // Returns the live list, not a copy; DefinePolygon assigns a new list at the start of
            // each polygon, so a reference taken before then stops tracking new vertices.
            return _Vertices;
        }

        /// <summary>
        /// convert the Revit polygon coordinates to pixelsroom within Revit's current view.
        /// </summary>
        /// <param name="cwViewCamera"></param>
        protected int[] GetLine2D(ICwViewCamera cwViewCamera)
        {
            // Output is interleaved: vertex i lands at indices 2i and 2i+1, so n vertices give 2n
            // ints.
            int vertexCount = _Vertices.Count;
            int[] vs = new int[vertexCount * 2];
            for (int i = 0; i < vertexCount; ++i)
            {
                cwViewCamera.ProjectPoint(ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, _Vertices[i]), out int ux, out int uy);
                vs[i * 2] = ux;
                vs[i * 2 + 1] = uy;
            }

            return vs;
        }

        /// <summary>
        /// convert the Revit polygon coordinates to 3D points in the SDK basis.
        /// </summary>
        protected SelviZa.CloudWorx.PNT3D[] GetLine3D()
        {
            SelviZa.CloudWorx.PNT3D[] fence3d = new SelviZa.CloudWorx.PNT3D[_Vertices.Count];
            for (int i = 0; i < _Vertices.Count; i++)
            {
                // Each Revit point is moved into the SDK basis before the PNT3D conversion; no
                // camera projection is applied, so the points keep their depth.
                CwDouble3D pTmp = ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, _Vertices[i]);
                fence3d[i] = CrCvt.ToPNT3D(pTmp);
            }
            return fence3d;
        }

        /// <summary>
        /// Draw a polygon in Revit's current view.
        /// </summary>
        /// <param name="point">Stay to support user pick to run around.</param>
        public void DrawPolygon(XYZ point)
        {
            List<XYZ> vs = new List<XYZ>();
            // With no vertices nothing is drawn and any earlier preview stays on screen.
            if (_Vertices.Count == 0)
            {
                return;
            }

            // Consecutive vertices are added as start/end pairs, so n vertices give n-1 segments;
            // the edge back to the first vertex is not added here.
            for (int i = 0; i < _Vertices.Count - 1; i++)
            {
                XYZ p1 = _Vertices[i];
                XYZ p2 = _Vertices[i + 1];
                RevitViewCamera view = CloudWorxProj.GetCameraParameters(_UIDoc);
                vs.Add(p1);
                vs.Add(p2);
            }

            // A cursor point adds rubber-band edges from the first and the last vertex to it; with
            // one vertex those coincide, so only one edge is added.
            if (point is not null)
            {
                vs.Add(_Vertices[0]);
                vs.Add(point);
                if (_Vertices.Count >= 2)
                {
                    vs.Add(_Vertices[_Vertices.Count - 1]);
                    vs.Add(point);
                }
            }

            // Clearing by ToolId first makes each call replace the previous preview instead of
            // stacking on it.
            CloudWorxProj.ClearLineEntity(_UIDoc, ToolId);
            CloudWorxProj.ShowMultiLine(_UIDoc, vs.ToArray(), ToolId, true, true);
        }

        #endregion

        #region Define Shape methods

        /// <summary>
        /// Draws a polygon fence
        /// </summary>
        /// <param name="cwViewCamera"></param>
        private int[] DefinePolygon(out ICwViewCamera cwViewCamera)
        {
            cwViewCamera = null;
            // A fresh list per call discards any outline left from an earlier polygon.
            _Vertices = new List<XYZ>();

            // Logic here is to make sure at least 3 points is present before drawing a polygon with no cross line 
            XYZ pt_n = null;
            // pt_f keeps the first pick, pt_c the latest and pt_p the one before it; the closing
            // tests below compare these.
            XYZ pt_p = null;
            XYZ pt_c = null;
            XYZ pt_f = null;

            using (new AutoReleaseSketchLines(_UIDoc))
            {
                while (true)
                {
                    string prompt;
                    if (_Vertices.Count == 0)
                        prompt = ResManager.GetString(Resources.FencePoly1stVertex);
                    else if (_Vertices.Count == 1)
                        prompt = ResManager.GetString(Resources.FencePoly2ndVertex);
                    else
                        prompt = ResManager.GetString(Resources.FencePolyNextVertexRepeat);

                    // A null pick, as on cancel, ends the loop.
                    pt_n = PickTool.PickPointCloud(_UIDoc, prompt, !PickPointCloud);

                    if (pt_n is null)
                        break;
                    // The first pick seeds all three trackers; later picks shift pt_c into pt_p
                    // and take its place.
                    if (pt_f is null)
                        pt_c = pt_p = pt_f = pt_n;
                    else
                    {
                        pt_p = pt_c;
                        pt_c = pt_n;
                    }

                    RevitViewCamera view = CloudWorxProj.GetCameraParameters(_UIDoc);
                    cwViewCamera = view._ViewCamera;

                    // Once three vertices exist, picking the previous point again or the first
                    // point again closes the polygon, and that closing pick is not added: picks A,
                    // B, C, then A again stop with three vertices.
                    if (_Vertices.Count >= 3)
                    {
                        if (CompareUtils.AreSamePoint(cwViewCamera,
                                            ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, pt_p),
                                            ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, pt_c)))
                            break;
                        if (CompareUtils.AreSamePoint(cwViewCamera,
                                            ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, pt_f),
                                            ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, pt_c)))
                            break;
                    }

                    _Vertices.Add(pt_n);

                    // Under IsRecap the outline stops after the 17th vertex, with a message, and
                    // those vertices are returned as a finished polygon.
                    if (_Vertices.Count == 17 && CloudWorxProj.IsRecap())
                    {
                        RcpPointService.ShowMaxPlanesCountInformationMessage();
                        break;
                    }
                    // Redraws the open outline after each accepted vertex; no cursor point is
                    // passed, so no rubber band appears.
                    DrawPolygon(null);
                }
            }

            // Preview lines are removed however the loop ended, by cancel, by closing or by the
            // vertex cap.
            CloudWorxProj.ClearLineEntity(_UIDoc, ToolId);

            CrLog.WriteLine("Done picking #{0} points", _Vertices.Count);

            // pt_n is non-null only when the loop ended by closing or by the vertex cap, so null
            // here means cancel and discards any vertices collected.
            if (pt_n is null) return null;

            int count = _Vertices.Count;
            int[] vs = new int[count * 2];

            // Projection uses the camera read on the final pick, turning each vertex into a pixel
            // pair.
            for (int i = 0; i < count; i++)
            {
                cwViewCamera.ProjectPoint(ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, _Vertices[i]), out int ux, out int uy);
                vs[i * 2] = ux;
                vs[i * 2 + 1] = uy;
            }
            return vs;
        }

        /// <summary>
        /// Picks a rectangular fence and projects it into the current view.
        /// </summary>
        /// <param name="cwViewCamera"></param>
        private int[] DefineRectangle(out ICwViewCamera cwViewCamera)
        {
            PickedBox pb;
            try
            {
                // PickBox throws when the user cancels, which the catch treats as abandoning the
                // rectangle.
                pb = _UIDoc.Selection.PickBox(PickBoxStyle.Enclosing, ResManager.GetString(Resources.SelectRegionPc));
            }
            catch (Exception)
            {
                CrLog.WriteLine("error: the definition of rect has been cancelled.");
                cwViewCamera = null;
                return null;
            }
            XYZ bbmin = pb.Min;     // A view coordinate, might should be transform to value layout in point cloud. 
            XYZ bbmax = pb.Max;     // same as above

            CwDouble3D p0 = ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, bbmin);
            CwDouble3D p1 = ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, bbmax);
            CrLog.WriteLine2("Pick box min in Revit: [{0:g6},{1:g6},{2:g6}]", bbmin.X, bbmin.Y, bbmin.Z);
            CrLog.WriteLine2("Pick box max in Revit: [{0:g6},{1:g6},{2:g6}]", bbmax.X, bbmax.Y, bbmax.Z);
            CrLog.WriteLine2("Pick box min in SDK: [{0:g6},{1:g6},{2:g6}]", p0.X, p0.Y, p0.Z);
            CrLog.WriteLine2("Pick box max in SDK: [{0:g6},{1:g6},{2:g6}]", p1.X, p1.Y, p1.Z);

            RevitViewCamera view = CloudWorxProj.GetCameraParameters(_UIDoc);
            cwViewCamera = view._ViewCamera;

            // A box whose corners coincide under the camera's comparison is rejected before
            // projection.
            if (CompareUtils.AreSamePoint(cwViewCamera, p0, p1))
            {
                CrLog.WriteLine("error: the min is the same to the max when defining rect.");
                return null;
            }
            bool result0 = cwViewCamera.ProjectPoint(p0, out int vx0, out int vy0);
            bool result = cwViewCamera.ProjectPoint(p1, out int vx1, out int vy1);

            CrLog.WriteLine("AreSamePoint ({0},{1},{2}) - ({3},{4},{5})", result0, vx0, vy0, result, vx1, vy1);
            // Min and max are taken again in pixels because model-space min and max need not map
            // to the smaller pixel values: projected corners (40,90) and (10,30) give 10,30,40,90.
            return new int[] { Math.Min(vx0, vx1), Math.Min(vy0, vy1), Math.Max(vx0, vx1), Math.Max(vy0, vy1) };
        }

        /// <summary>
        /// Draws a circular fence based on the camera orientation.
        /// </summary>
        /// <param name="cwViewCamera"></param>
        private int[] DefineCircle(out ICwViewCamera cwViewCamera)
        {
            cwViewCamera = null;
            // The centre is picked before any sketch plane switch; the border picks below use a
            // view-aligned plane through this centre.
            XYZ center = PickTool.PickPointInView(_UIDoc, ResManager.GetString(Resources.FenceCirCenter));
            if (center is null)
            {
                CrLog.WriteLine("error: Define the center point returns null point.");
                return null;
            }
            // Starting value that the first pick is compared against; the loop below runs until a
            // pick lies within dis of the pick before it.
            XYZ border = new XYZ(1000, 1000, 1000);
            ModelCurve curve = null;

            try
            {
                double dis = 0.001;  // Max tolerance
                XYZ pt;
                // Each pass keeps the previous border in pt, so picking the same spot twice in a
                // row confirms the radius, while every other pick redraws the preview circle.
                do
                {
                    pt = border;
                    using (new LocalSwitchSketchPlane(_UIDoc, LocalSwitchSketchPlanEnum.AlignView, sketchPlaneOrigin: center))
                    {
                        border = PickTool.PickPointInView(_UIDoc, ResManager.GetString(Resources.FenceCirPonCircle));
                    }
                    if (border is null)
                    {
                        CrLog.WriteLine("error: Define the point on circle returns null point.");
                        return null;
                    }
                    // A border closer to the centre than Revit's short curve tolerance shows an
                    // error and draws nothing, yet still becomes the point the next pick is
                    // compared against.
                    if ((border - center).GetLength() < CloudWorxProj.Application.ShortCurveTolerance)
                    {
                        CrLog.ErrorBox(null, ResManager.GetString(Resources.LineLengthTooSmall));
                    }
                    else
                    {
                        // The old preview curve is deleted in its own transaction before a new one
                        // is drawn, so at most one preview exists at a time.
                        Util.DoTransaction(_document, "Circle deleting", () =>
                        {
                            if (curve is not null) _document.Delete(curve.Id);
                        });
                        curve = DrawCircle(center, border);
                    }
                } while (border.DistanceTo(pt) > dis);
            }
            finally
            {
                // Removes the last preview curve whether the loop ended by confirmation, by cancel
                // or by an exception.
                Util.DoTransaction(_document, "Circle deleting", () =>
                {
                    if (curve is not null) _document.Delete(curve.Id);
                });
            }

            CwDouble3D p0 = ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, center);
            CwDouble3D p1 = ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, border);
            CrLog.WriteLine("Pick circle cen in Revit:[{0:g6},{1:g6},{2:g6}]", center.X, center.Y, center.Z);
            CrLog.WriteLine("Pick circle pnt in Revit[{0:g6},{1:g6},{2:g6}]", border.X, border.Y, border.Z);
            CrLog.WriteLine("Pick circle cen in SDK:[{0:g6},{1:g6},{2:g6}]", p0.X, p0.Y, p0.Z);
            CrLog.WriteLine("Pick circle pnt in SDK: [{0:g6},{1:g6},{2:g6}]", p1.X, p1.Y, p1.Z);

            RevitViewCamera view = CloudWorxProj.GetCameraParameters(_UIDoc);
            cwViewCamera = view._ViewCamera;
            if (CompareUtils.AreSamePoint(cwViewCamera, p0, p1))
            {
                CrLog.WriteLine("error: the center point is the same to the point on circle.");
                return null;
            }

            bool result0 = cwViewCamera.ProjectPoint(p0, out int vx0, out int vy0);
            bool result = cwViewCamera.ProjectPoint(p1, out int vx1, out int vy1);

            CrLog.WriteLine("AreSamePoint ({0},{1},{2}) - ({3},{4},{5})", result0, vx0, vy0, result, vx1, vy1);

            // The radius is the pixel distance between projected centre and border, truncated to
            // int: offsets dx = 3, dy = 4 give r = 5.
            int r = (int)Math.Sqrt((vx1 - vx0) * (vx1 - vx0) + (vy1 - vy0) * (vy1 - vy0));
            return new int[] { vx0, vy0, r };
        }

        /// <summary>
        /// Draws a temporary full-circle model curve on a view-aligned sketch plane through the
        /// centre and returns it so that the caller can delete it.
        /// </summary>
        private ModelCurve DrawCircle(XYZ center, XYZ border)
        {
            ModelCurve curve;
            using (new LocalSwitchSketchPlane(_UIDoc, LocalSwitchSketchPlanEnum.AlignView, sketchPlaneOrigin: center))
            {
                ActiveWorkPlane wp = ActiveWorkPlane.GetCurrent(_document);
                // The border is projected onto the active sketch plane so the radius is measured
                // within the plane the arc lies in.
                border = RevitUtil.ProjectOnto(_document.ActiveView.SketchPlane.GetPlane(), border);

                // The arc spans 0 to 2π along the current work plane's X and Y axes.
                Arc arc = Arc.Create(center, center.DistanceTo(border), 0, 2 * Math.PI,
                                    wp.XVec, wp.YVec);
                curve = null;

                // Model changes need a transaction; the lambda assigns the outer curve variable,
                // which is then returned.
                Util.DoTransaction(_document, "Circle creating", () =>
                {
                    curve = _document.Create.NewModelCurve(arc, _document.ActiveView.SketchPlane);
                });
                return curve;
            }
        }

        /// <summary>
        /// Picks one point in the view and returns a pixel square minX,minY,maxX,maxY reaching 3
        /// pixels to each side of its projection, along with the camera used and the Revit point
        /// itself.
        /// </summary>
        private int[] DefinePickBox(out ICwViewCamera cwViewCamera, out XYZ pointInView)
        {
            cwViewCamera = null;
            pointInView = PickTool.PickPointInView(_UIDoc, _Prompt ?? ResManager.GetString(Resources.PickPoint));
            if (pointInView is null) return null;

            // Compute 3d coodinate from view coordinate in SDK
            CwDouble3D p0 = ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, pointInView);

            RevitViewCamera view = CloudWorxProj.GetCameraParameters(_UIDoc);
            cwViewCamera = view._ViewCamera;
            // ProjectPoint's success flag goes only to the log; the box is built from vx0 and vy0
            // either way.
            bool result = cwViewCamera.ProjectPoint(p0, out int vx0, out int vy0);
            CrLog.WriteLine("Pick point in view: ({0}, {1},{2})", result, vx0, vy0);

            return new int[] { vx0 - 3, vy0 - 3, vx0 + 3, vy0 + 3 };
        }

        #endregion

        #region Orthographic Image related methods

        /// <summary>
        /// Launch an orthographic image dialog.
        /// </summary>
        public bool OrthoImage()
        {
            RevitViewCamera view = CloudWorxProj.GetCameraParameters(_UIDoc);

            // Ortho images need an orthographic camera; otherwise a resource message is shown and
            // no rectangle is picked.
            if (!view._ViewCamera.IsOrthographic)
            {
                string errstr = CwUtil.RscGetString(5942);
                CrLog.MessageBox("Error", errstr);
                return false;
            }

            // 1. pick a rectangle 
            if (!CreateFence(FenceToolState.Rectangle, out int[] vertices))
            {
                return false;
            }

            // The axis array holds the origin, the view's z direction and its y direction, each
            // converted as a vector into the SDK basis.
            SelviZa.CloudWorx.PNT3D[] axis = new SelviZa.CloudWorx.PNT3D[3];
            Document doc = _UIDoc.Document;
            ClippingServices.GetAxes(doc, AlignmentType.View, out XYZ xVec, out XYZ yVec, out XYZ zVec);
            axis[0] = CrCvt.ToPNT3D(ConvertToDocumentBasis.FromXYZVector(doc, XYZ.Zero));
            axis[1] = CrCvt.ToPNT3D(ConvertToDocumentBasis.FromXYZVector(doc, zVec));
            axis[2] = CrCvt.ToPNT3D(ConvertToDocumentBasis.FromXYZVector(doc, yVec));

            // The rectangle's four pixel corners are passed together with their count,
            // vertices.Length / 2 = 4.
            CwApi.LaunchOthoImageDialog(view._ViewId, vertices.Length / 2, vertices, axis);
            return true;
        }

        #endregion

        #region Draw Polyline related methods

        /// <summary>
        /// Maps toolParam 0 to a polygon, 1 to a rectangle and any other value to a circle, lets
        /// the user draw it, turns its pixel corners back into 3D points and hands them to the SDK
        /// line tool, then applies or cancels the tool; 1 is returned either way.
        /// </summary>
        public int StartFenceTool(int toolParam, int[] rIds)
        {
            RevitViewCamera view = CloudWorxProj.GetCameraParameters(_UIDoc);
            FenceToolState lineType = (toolParam == 0 ? FenceToolState.Polygon :
                                        toolParam == 1 ? FenceToolState.Rectangle : FenceToolState.Circle);
            CrLog.WriteLine("lineType {0} ", lineType);
            if (CreateFence(lineType, rIds, toolParam, out int[] vertices))
            {
                int pointCount = vertices.Length / 2;
                SelviZa.CloudWorx.PNT3D[] farray = new SelviZa.CloudWorx.PNT3D[pointCount];
                CwDouble3D tmp = new CwDouble3D();
                for (int i = 0; i < pointCount; i++)
                {
                    // UnprojectPoint reverses the camera projection, turning each pixel pair back
                    // into an SDK point written into tmp.
                    view._ViewCamera.UnprojectPoint(vertices[2 * i], vertices[2 * i + 1], ref tmp);
                    farray[i] = CrCvt.ToPNT3D(tmp);
                }
                // A rectangle is reduced to its two diagonal corners: index 2 holds the max-max
                // corner, which moves into slot 1 beside the min-min corner in slot 0.
                if (toolParam == 1)
                {
                    farray[1] = farray[2];
                    pointCount = 2;
                }
                // Only the first pointCount points are passed on, so a rectangle sends two points
                // and the other shapes send all of theirs.
                SelviZa.CloudWorx.PNT3D[] pnt = new SelviZa.CloudWorx.PNT3D[pointCount];
                for (int i = 0; i < pointCount; i++)
                    pnt[i] = new SelviZa.CloudWorx.PNT3D(farray[i].x, farray[i].y, farray[i].z);
                DefineMultiLineFromPicks(pnt);
                // ToolApply follows a completed shape, and ToolCancel below follows a cancelled
                // one.
                CwApi.ToolApply(view._ViewId);
                return 1;
            }
            CwApi.ToolCancel(view._ViewId);
            return 1;
        }

        /// <summary>
        /// Resolves each resource id to its string in the same order; a null id array yields null
        /// rather than an empty array.
        /// </summary>
        protected static string[] LoadStrings(int[] Ids)
        {
            string[] strings = null;
            if (Ids is not null)
            {
                strings = new string[Ids.Length];
                for (int i = 0; i < Ids.Length; i++)
                    strings[i] = CwUtil.RscGetString(Ids[i]);
            }
            return strings;
        }

        /// <summary>
        /// Lets the user pick elements repeatedly until cancel and returns the distinct ModelCurve
        /// elements among them, keyed by the hash codes of their ids.
        /// </summary>
        public IList<int> PickObjects(int[] Ids)
        {
            string[] prompts = LoadStrings(Ids);
            RevitViewCamera view = CloudWorxProj.GetCameraParameters(_UIDoc);

            int promptCount = prompts is null ? 0 : prompts.Length;
            Dictionary<int, int> vs = new Dictionary<int, int>();
            for (; ; )
            {
                // The prompt index is the vertex count clamped to the last prompt: with 3 prompts
                // and 5 vertices it is 2. With no prompts the index is -1, which is not used
                // because the default string is taken instead.
                int i = _Vertices.Count >= promptCount ? promptCount - 1 : _Vertices.Count;
                string prompt = promptCount == 0 ? ResManager.GetString(Resources.PickPoint) : prompts[i];
                Selection sel = _UIDoc.Selection;
                // PickObject throws when the user cancels; that ends the loop and the ids picked so
                // far are returned.
                Element revitElem;
                try
                {
                    revitElem = _UIDoc.Document.GetElement(sel.PickObject(ObjectType.Element, prompt));
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    break;
                }

                // A pick that resolves to no element also ends the loop.
                if (revitElem is null) break;
                // Writing into a dictionary key makes repeated picks of the same curve count once;
                // elements that are not model curves are passed over.
                if (revitElem is ModelCurve)
                    vs[revitElem.Id.GetHashCode()] = 1;
            }
            return new List<int>(vs.Keys);
        }

        /// <summary>
        /// Sends the points to the SDK line-draw tool; the 1000-slot output buffer and both counts
        /// it fills are discarded.
        /// </summary>
        protected void DefineMultiLineFromPicks(SelviZa.CloudWorx.PNT3D[] fence3d)
        {
            RevitViewCamera view = CloudWorxProj.GetCameraParameters(_UIDoc);
            CwApi.ToolGetLineDraw(view._ViewId, fence3d.Length, fence3d, new SelviZa.CloudWorx.PNT3D[1000], out _, out _);
        }

        protected int ShowMultiLineFromPicks(SelviZa.CloudWorx.PNT3D[] fence3d, out bool acceptPoint)
        {
            int retVal = 0;
            RevitViewCamera view = CloudWorxProj.GetCameraParameters(_UIDoc);

            SelviZa.CloudWorx.PNT3D[] lines = new SelviZa.CloudWorx.PNT3D[1000];
            // The SDK fills lines with up to 1000 points and reports their count, whose sign
            // carries meaning below.
            retVal = CwApi.ToolGetLineDraw(view._ViewId, fence3d.Length, fence3d, lines, out int pointCount, out _);
            List<XYZ> vs = new List<XYZ>();

            // A positive count marks a closed line; a negative count means the point was not
            // accepted and its magnitude is the count; a count of 0 shows an empty open line with
            // acceptPoint true.
            bool closed = (pointCount > 0);
            acceptPoint = true;
            if (pointCount < 0)
            {
                pointCount = -pointCount;
                acceptPoint = false;
            }
            for (int i = 0; i < pointCount; i++)
                vs.Add(ConvertToDocumentBasis.ToXYZPoint(_UIDoc.Document, lines[i]));
            CloudWorxProj.ShowMultiLine(_UIDoc, vs.ToArray(), ToolId, closed, true);

            return retVal;
        }

        #endregion

        #endregion // Methods
    }
}
