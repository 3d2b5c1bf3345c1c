/*
 * Runs interactive multi-pick tools that turn picks in a Revit view, on model geometry or on the
 * point cloud into a vertex list, and then apply or cancel the current CwApi tool. StartMultiLine
 * hands the fence tool to the base class and sends every other tool ID to either
 * CreateFloorPattern or CreateMultiLine. Those pick under a view-aligned sketch plane and call one
 * of the Define* loops. Each Define* loop resets the inherited _Vertices list, and after every
 * pick it shows a preview through ShowMultiLineFromPicks, whose return value and backupUsed flag
 * decide whether the loop ends, keeps the pick or drops it. Picks on the point cloud are turned
 * into planes or pipe axes by growing a patch or cylinder from the seed point with CwApi.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.UI;
using Coe4Revit;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;

namespace CloudWorx
{
    /// <summary>
    /// Adds tool-ID dispatch and plane, pipe-axis and floor-pattern picking on top of the inherited
    /// fence tool.
    /// </summary>
    public class MultiLineTool : FenceTool
    {
        /// <summary>
        /// Fence 단일 도구 ID. Fence tool ID
        /// </summary>
        private const int TOOL_FENCE = 1;
        /// <summary>
        /// Floor Pattern 도구 ID. Floor pattern tool ID
        /// </summary>
        private const int TOOL_FLOOR_PATTERN = 2;
        /// <summary>
        /// 단일 Pick 도구 ID. Single pick tool ID
        /// </summary>
        private const int TOOL_PICK = 3;
        /// <summary>
        /// 다중 Pick 점 도구 ID. Multi-pick point tool ID
        /// </summary>
        private const int TOOL_PICK_POINTS = 4;
        /// <summary>
        /// 다중 Pick 평면 도구 ID. Multi-pick planes tool ID
        /// </summary>
        private const int TOOL_PICK_PLANES = 5;
        /// <summary>
        /// 다중 Pick 파이프 도구 ID. Multi-pick pipes tool ID
        /// </summary>
        private const int TOOL_PICK_PIPES = 6;

        /// <summary>
        /// Keeps the UI document in the base class; every pick and camera lookup below reads it
        /// through _UIDoc.
        /// </summary>
        public MultiLineTool(UIDocument uiDoc) : base(uiDoc) { }

        /// <summary> 다중 Pick 작업 시작.
        /// Start multi-pick operation.
        /// </summary>
        /// <param name="toolId">도구 ID. Tool ID</param>
        /// <param name="toolParam">비트 플래그. Bit flags</param>
        /// <param name="rIds">리소스 ID들. Resource IDs</param>
        /// <returns>1: 다이얼 종결, 0: 다이얼 계속. 1: Close dialog, 0: Continue dialog</returns>
        public int StartMultiLine(int toolId, int toolParam, int[] rIds)
        {
            // Tool 1 is handled entirely by the inherited fence tool, and its return value is
            // passed through unchanged.
            if (toolId == TOOL_FENCE)
                return base.StartFenceTool(toolParam, rIds);

            // The camera is read before any picking, so the view ID used by ToolApply or
            // ToolCancel is that of the view active at the start.
            RevitViewCamera camera = CloudWorxProj.GetCameraParameters(_UIDoc);
            string[] prompts = LoadStrings(rIds);
            bool successful;

            // Both branches return 1 on success and also fall through to a return of 1 on failure,
            // so the dialog is closed whatever the outcome; only the apply or cancel call differs.
            if (toolId == TOOL_FLOOR_PATTERN)
            {
                PNT3D[] vertices;
                successful = this.CreateFloorPattern(prompts, out vertices);
                if (successful)
                {
                    // The vertices from the picks are handed to the tool definition first, and
                    // only then is the tool applied to the camera's view.
                    DefineMultiLineFromPicks(vertices);
                    CwApi.ToolApply(camera._ViewId);
                    return 1;
                }
            }
            else
            {
                PNT3D[] vertices;
                successful = this.CreateMultiLine(toolId, prompts, toolParam, out vertices);
                if (successful)
                {
                    DefineMultiLineFromPicks(vertices);
                    CwApi.ToolApply(camera._ViewId);
                    return 1;
                }
            }

            // Reached when picking was cancelled or produced nothing, so the pending tool is reset
            // rather than applied.
            CwApi.ToolCancel(camera._ViewId); // Reset the command.
            return 1;
        }

        /// <summary> 바닥패턴 작성.
        /// Create floor pattern.
        /// </summary>
        /// <param name="cwPrompts">cwPrompts.</param>
        /// <param name="vertices">vertices.</param>
        /// <returns>검사 결과.</returns>
        private bool CreateFloorPattern(string[] cwPrompts, out PNT3D[] vertices)
        {
            // The camera is needed to unproject the 2D view coordinates returned by
            // DefineMultiLineInView back into 3D points.
            RevitViewCamera camera = CloudWorxProj.GetCameraParameters(_UIDoc);
            int[] platShape = null;
            // The view-aligned sketch plane is held only while the user picks; the using block
            // disposes it before the coordinates are unprojected.
            using (var swp = new LocalSwitchSketchPlane(_UIDoc, LocalSwitchSketchPlanEnum.AlignView))
                platShape = DefineMultiLineInView(cwPrompts, true);
            if (platShape != null)
            {
                // platShape holds flat x,y pairs, for example a length of 6 gives 3 vertices taken
                // from indices (0,1), (2,3) and (4,5); an odd trailing value is dropped by the
                // integer division.
                int vertexCount = platShape.Length / 2;
                vertices = new PNT3D[vertexCount];
                CwDouble3D pos = default(CwDouble3D);
                for (int i = 0; i < vertexCount; ++i)
                {
                    camera._ViewCamera.UnprojectPoint(platShape[2 * i], platShape[2 * i + 1], ref pos);
                    vertices[i] = CrCvt.ToPNT3D(pos);
                }

                // An empty pick list still yields a non-null zero-length array, but the method
                // reports failure.
                return (vertexCount > 0);
            }
            else
            {
                vertices = null;
                return false;
            }
        }

        /// <summary> 다중 선 작성.
        /// Create multiline.
        /// </summary>
        /// <param name="toolId">도구 식별자.</param>
        /// <param name="cwPrompts">cwPrompts.</param>
        /// <param name="toolParam">도구 매개변수.</param>
        /// <param name="vertices">vertices.</param>
        /// <returns>검사 결과.</returns>
        private bool CreateMultiLine(int toolId, string[] cwPrompts, int toolParam, out PNT3D[] vertices)
        {
            // Set first so that an unrecognised tool ID leaves it null and makes the method return
            // false.
            vertices = null;
            using (var swp = new LocalSwitchSketchPlane(_UIDoc, LocalSwitchSketchPlanEnum.AlignView))
            {
                // Tool IDs 3 and 4 both use plain point picking; they differ only in the prompts
                // and toolParam bits the caller passes.
                if (toolId == TOOL_PICK || toolId == TOOL_PICK_POINTS)
                    vertices = DefineMultiLine(cwPrompts, toolParam);
                else if (toolId == TOOL_PICK_PLANES)
                    vertices = DefineMultiPlane(cwPrompts, toolParam);
                else if (toolId == TOOL_PICK_PIPES)
                    vertices = DefineMultiAxes(cwPrompts, toolParam);
                else
                    CrLog.WriteLine("Invalid toolId {0}", toolId);
                
                return vertices != null;
            }
        }

        /// <summary> 선택 시드에서 평면 찾기.
        /// Find a plane from seed.
        /// </summary>
        /// <param name="document">document.</param>
        /// <param name="seedPoint">seedPoint.</param>
        /// <param name="origin">original 원본 원점. original</param>
        /// <param name="normal">normal.</param>
        /// <returns>True if a plane was found.</returns>
        private bool FindPlaneFromSeed(Document document, XYZ seedPoint, out XYZ origin, out XYZ normal)
        {
            // The seed is moved from Revit coordinates into the point-cloud basis before it is
            // passed to the native fit, and the results are moved back at the end.
            CwDouble3D pos = ConvertToDocumentBasis.FromXYZPoint(document, seedPoint);
            PNT3D[] seeds = new PNT3D[] { CrCvt.ToPNT3D(pos) };
            int count;
            IntPtr start;
            PNT3D resCentroid, resNormal;

            CloudWorx.Utils.LoggerWithTimer.WriteStartMessage("GrowPatchA");
            // A single seed is grown into a planar patch within the configured RMS error; a result
            // of 0 means success, and the boundary is returned as count points in native memory at
            // start.
            int res = CwApi.GrowPatchA(seeds, 1, FitParameters.RmsError, 0,
                                       out count, out start, out resCentroid, out resNormal);
            CloudWorx.Utils.LoggerWithTimer.WriteFinishMessage("GrowPatchA");

            if (res == 0)
            {
                CwDouble3D[] boundary = new CwDouble3D[count];
                // The boundary is copied into a managed array before FreeMem releases the native
                // buffer, so the buffer must not be read after the free.
                unsafe
                {
                    CwDouble3D* pBdry = (CwDouble3D*)start.ToPointer();
                    for (int j = 0; j < count; ++j)
                        boundary[j] = pBdry[j];
                }

                CwUtil.FreeMem(ref start);

                // The patch is rebuilt from the boundary; its origin becomes the plane point, and
                // its normal is the pose's rotation of the Z axis.
                ICwPlanarPatch result = FactoryCreator.ShapeFactory.CreatePatch(count, boundary);
                origin = ConvertToDocumentBasis.ToXYZPoint(document, result.Origin);
                normal = ConvertToDocumentBasis.ToXYZVector(document, result.Pose.Rotate(CwDouble3D.ZAxis));
                return true;
            }
            else
            {
                // On failure both outputs are null, and callers must check the return value before
                // using them.
                CrLog.WriteLine("Failed call to CwApi_GrowPatchA.");
                origin = null;
                normal = null;
                return false;
            }
        }

        /// <summary> 선택 시드에서 파이프를 찾으십시오.
        /// Find a pipe from seed.
        /// </summary>
        /// <param name="document">document.</param>
        /// <param name="seedPoint">seedPoint.</param>
        /// <param name="origin">original 원본 원점. original</param>
        /// <param name="dir">방향. direction</param>
        /// <param name="radius">반경.</param>
        /// <returns>True if a pipe was found.</returns>
        public static bool FindPipeFromSeed(Document document, XYZ seedPoint, out XYZ origin, out XYZ dir, out double radius)
        {
            // Public and static, so it can be used without a tool instance; it follows the same
            // seed-conversion and fit pattern as FindPlaneFromSeed.
            CwDouble3D pos = ConvertToDocumentBasis.FromXYZPoint(document, seedPoint);
            PNT3D[] seeds = new PNT3D[] { CrCvt.ToPNT3D(pos) };

            PNT3D endPt0, endPt1;

            CloudWorx.Utils.LoggerWithTimer.WriteStartMessage("GrowCylinderA");
            // The cylinder fit returns its two axis end points and the radius directly, without
            // native memory to free.
            int res = CwApi.GrowCylinderA(seeds, 1, FitParameters.RmsError, out endPt0, out endPt1, out radius);
            CloudWorx.Utils.LoggerWithTimer.WriteFinishMessage("GrowCylinderA");
            if (res == 0)
            {
                CwDouble3D center0 = new CwDouble3D(endPt0.x, endPt0.y, endPt0.z);
                CwDouble3D center1 = new CwDouble3D(endPt1.x, endPt1.y, endPt1.z);
                // The cylinder is rebuilt from the end points so that its pose supplies the axis
                // direction as the rotated Z axis.
                ICwCylinder result = FactoryCreator.ShapeFactory.CreateCylinder(center0, center1, radius);
                origin = ConvertToDocumentBasis.ToXYZPoint(document, result.Origin);
                dir = ConvertToDocumentBasis.ToXYZVector(document, result.Pose.Rotate(CwDouble3D.ZAxis));
                return true;
            }
            else
            {
                CrLog.WriteLine("Failed call to GrowCylinderA.");
                origin = null;
                dir = null;
                // radius is reset to 0 so that every out value has a defined result on failure.
                radius = 0;
                return false;
            }
        }

        /// <summary> 다중 도면 정의.
        /// Define multi plane.
        /// </summary>
        /// <param name="prompts">prompts.</param>
        /// <param name="toolParam">도구 매개변수.</param>
        /// <returns>PNT3D.</returns>
        private PNT3D[] DefineMultiPlane(string[] prompts, int toolParam)
        {
            RevitViewCamera camera = CloudWorxProj.GetCameraParameters(_UIDoc);
            Document document = _UIDoc.Document;

            // _Vertices is reset and then filled in pairs, a point on the plane followed by its
            // normal, so the plane count is Count / 2.
            _Vertices = new System.Collections.Generic.List<XYZ>();
            XYZ lastPoint = null;
            bool mustConfirm = false;

            // Decode the attributes
            int promptsCount = prompts == null ? 0 : prompts.Length;
            // toolParam packs 2 bits per prompt, lowest bits first; for example toolParam 9 with
            // two prompts gives attrib_props [1, 2]. With no prompts one entry is still decoded so
            // that index 0 stays valid.
            int[] attrib_props = new int[Math.Max(promptsCount, 1)];
            int attrib = toolParam;
            for (int i = 0; i < attrib_props.Length; ++i)
            {
                attrib_props[i] = attrib & 3;
                attrib >>= 2;
            }

            while (true)
            {
                // Picks past the last prompt reuse the last prompt; for example with 3 prompts and
                // 4 planes already picked, index is 2.
                int index = _Vertices.Count / 2 >= promptsCount ? Math.Max(promptsCount - 1, 0) : _Vertices.Count / 2;

                string msg;
                if (promptsCount == 0)
                    msg = ResManager.GetString(CloudWorx.Properties.Resources.PickPoint);
                else
                    msg = prompts[index];
                // A leading newline in a prompt is dropped before it is shown.
                if (msg[0] == '\n')
                    msg = msg.Substring(1);
                if (mustConfirm)
                    msg += "*";

                // Attribute 1 picks a plane from model geometry, and any other value fits a plane
                // to the point cloud around a picked seed.
                if (attrib_props[index] == 1)
                {
                    XYZ point, normal;
                    Garrolor.Coe.Models.PlanarPatchModel planar;
                    var result = PickTool.PickPlane(_UIDoc, msg, out lastPoint, out normal, out planar);

                    // Cancelling ends the loop, while a failed pick prompts again without storing
                    // anything.
                    if (result == Result.Cancelled)
                        break;
                    else if (result == Result.Failed)
                        continue;

                    _Vertices.Add(lastPoint);
                    _Vertices.Add(normal);
                    CrLog.WriteLine("ML_plane from model {0}  {1}", lastPoint, normal);
                }
                else
                {
                    lastPoint = PickTool.PickPointCloud(_UIDoc, msg, false);

                    // A null point-cloud pick ends the loop and leaves lastPoint null, so the
                    // method returns null and earlier planes are discarded.
                    if (lastPoint == null)
                        break;

                    XYZ origin, normal;
                    // A failed fit prompts again, so a seed with no plane around it never adds a
                    // pair.
                    if (!FindPlaneFromSeed(document, lastPoint, out origin, out normal))
                        continue;

                    // The picked point is projected onto the fitted plane, so the stored point
                    // lies exactly on the plane it is paired with.
                    lastPoint = PickTool.ProjectPointOnPlane(lastPoint, origin, normal);

                    _Vertices.Add(lastPoint);
                    _Vertices.Add(normal);
                    CrLog.WriteLine("ML_plane from fit {0}  {1}", lastPoint, normal);
                }

                int nCount = _Vertices.Count / 2;
                // The preview array mirrors _Vertices in point-cloud coordinates: even slots hold
                // points and odd slots hold normals, which are converted as vectors rather than
                // points.
                PNT3D[] cwVertices3D = new PNT3D[nCount * 2];

                for (int i = 0; i < nCount; ++i)
                {
                    var pos = ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, _Vertices[i * 2]);
                    cwVertices3D[2 * i] = CrCvt.ToPNT3D(pos);

                    var pos2 = ConvertToDocumentBasis.FromXYZVector(_UIDoc.Document, _Vertices[i * 2 + 1]);
                    cwVertices3D[2 * i + 1] = CrCvt.ToPNT3D(pos2);
                }
                // A return of 1 from the preview confirms the selection and ends the loop with the
                // last plane kept.
                mustConfirm = (1 == ShowMultiLineFromPicks(cwVertices3D, out bool backupUsed));
                if (mustConfirm)
                    break;

                // If the preview reports that backup was not used, the pair just added is removed
                // again, so that pick does not count.
                if (!backupUsed)
                {
                    _Vertices.RemoveAt(_Vertices.Count - 1);
                    _Vertices.RemoveAt(_Vertices.Count - 1);
                }
            }
            // Clear the temporary line segments.
            CloudWorxProj.ClearLineEntity(_UIDoc, this.ToolId);

            if (lastPoint == null)
                return null;

            return GetLine3D();
        }

        /// <summary> 다중 축 정의.
        /// Define multi axes.
        /// </summary>
        /// <param name="prompts">prompts.</param>
        /// <param name="toolParam">도구 매개변수.</param>
        /// <returns>PNT3D.</returns>
        private PNT3D[] DefineMultiAxes(string[] prompts, int toolParam)
        {
            RevitViewCamera camera = CloudWorxProj.GetCameraParameters(_UIDoc);
            Document document = _UIDoc.Document;

            // It mirrors DefineMultiPlane, but each pair is an axis point and its direction.
            _Vertices = new System.Collections.Generic.List<XYZ>();
            XYZ lastPoint = null;
            bool mustConfirm = false;

            // Decode the attributes
            int promptsCount = prompts == null ? 0 : prompts.Length;
            int[] attrib_props = new int[Math.Max(promptsCount, 1)];
            int attrib = toolParam;
            for (int i = 0; i < attrib_props.Length; ++i)
            {
                attrib_props[i] = attrib & 3;
                attrib >>= 2;
            }

            while (true)
            {
                int index = _Vertices.Count / 2 >= promptsCount ? Math.Max(promptsCount - 1, 0) : _Vertices.Count / 2;

                string msg;
                if (promptsCount == 0)
                    msg = ResManager.GetString(CloudWorx.Properties.Resources.PickPoint);
                else
                    msg = prompts[index];
                if (msg[0] == '\n')
                    msg = msg.Substring(1);
                if (mustConfirm)
                    msg += "*";

                // Attribute 1 takes an axis from model geometry, and any other value fits a pipe
                // cylinder to the point cloud around a picked seed.
                if (attrib_props[index] == 1)
                {
                    XYZ point, direction;
                    var result = PickTool.PickAxis(_UIDoc, msg, out lastPoint, out direction, true);

                    if (result == Result.Cancelled)
                        break;
                    else if (result == Result.Failed)
                        continue;

                    _Vertices.Add(lastPoint);
                    _Vertices.Add(direction);
                    CrLog.WriteLine("ML_picking axis from model {0} {1}", lastPoint, direction);
                }
                else
                {
                    lastPoint = PickTool.PickPointCloud(_UIDoc, msg, false);

                    if (lastPoint == null)
                        break;

                    XYZ origin, direction;
                    double radius;
                    // The fitted radius is not stored; only the axis point and direction go into
                    // _Vertices.
                    if (!FindPipeFromSeed(document, lastPoint, out origin, out direction, out radius))
                        continue;

                    // The seed is projected onto the fitted axis, so the stored point lies on the
                    // line it is paired with.
                    lastPoint = PickTool.ProjectPointOnLine(lastPoint, origin, direction);

                    _Vertices.Add(lastPoint);
                    _Vertices.Add(direction);
                    CrLog.WriteLine("ML_picking axis from pc {0}  {1}", lastPoint, direction);
                }

                int nCount = _Vertices.Count / 2;
                PNT3D[] cwVertices3D = new PNT3D[nCount * 2];

                for (int i = 0; i < nCount; ++i)
                {
                    var pos = ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, _Vertices[i * 2]);
                    cwVertices3D[2 * i] = CrCvt.ToPNT3D(pos);

                    var pos2 = ConvertToDocumentBasis.FromXYZVector(_UIDoc.Document, _Vertices[i * 2 + 1]);
                    cwVertices3D[2 * i + 1] = CrCvt.ToPNT3D(pos2);
                }
                mustConfirm = (1 == ShowMultiLineFromPicks(cwVertices3D, out bool backupUsed));
                if (mustConfirm)
                    break;

                if (!backupUsed)
                {
                    _Vertices.RemoveAt(_Vertices.Count - 1);
                    _Vertices.RemoveAt(_Vertices.Count - 1);
                }
            }
            // Clear the temporary line segments.
            CloudWorxProj.ClearLineEntity(_UIDoc, this.ToolId);

            if (lastPoint == null)
                return null;

            return GetLine3D();
        }

        /// <summary> 다중 라인 정의.
        /// Define multi line.
        /// </summary>
        /// <param name="prompts">prompts.</param>
        /// <param name="toolParam">도구 매개변수.</param>
        /// <returns>PNT3D.</returns>
        private PNT3D[] DefineMultiLine(string[] prompts, int toolParam)
        {
            ICwViewCamera campara = null;
            // The camera is used by AreSamePoint to decide whether two picks count as the same
            // point in this view.
            campara = CloudWorxProj.GetCameraParameters(_UIDoc)._ViewCamera;

            // Here _Vertices holds single points, so the prompt index below uses Count directly
            // rather than Count / 2.
            _Vertices = new System.Collections.Generic.List<XYZ>();
            XYZ lastPoint = null;
            XYZ prePoint = null;
            XYZ pt = null;
            bool mustConfirm = false;
            // Decode the attributes
            int promptsCount = prompts == null ? 0 : prompts.Length;
            int[] attrib_props = new int[Math.Max(promptsCount, 1)];
            int attrib = toolParam;
            for (int i = 0; i < attrib_props.Length; ++i)
            {
                attrib_props[i] = attrib & 3;
                attrib >>= 2;
            }
            while (true)
            {
                // As the 3D vertices keep growing, the prompt will remain the last one
                int index = _Vertices.Count >= promptsCount ? Math.Max(promptsCount - 1, 0) : _Vertices.Count;

                string msg;
                if (promptsCount == 0)
                    msg = ResManager.GetString(CloudWorx.Properties.Resources.PickPoint);
                else
                    msg = prompts[index];
                if (msg[0] == '\n')
                    msg = msg.Substring(1);
                if (mustConfirm)
                    msg += "*";

                // Attribute 0 picks in the view plane, attribute 1 picks a point on a model
                // entity, and 2 or 3 pick from the point cloud.
                if (attrib_props[index] == 0)
                {
                    pt = PickTool.PickPointInView(_UIDoc, msg);

                    if (pt != null)
                        CrLog.WriteLine("ML_pick in view {0}", pt);
                }
                else if (attrib_props[index] == 1)
                {
                    var result = PickTool.PickEntityPoint(_UIDoc, msg, out pt);

                    if (result == Result.Cancelled)
                        break;
                    else if (result == Result.Failed)
                        continue;

                    if (pt != null)
                        CrLog.WriteLine("ML_pick in model {0}", pt);
                }
                else
                {
                    pt = PickTool.PickPointCloud(_UIDoc, msg, false);

                    if (pt != null)
                        CrLog.WriteLine("ML_pick from pc {0}", pt);
                }

                // The PickTool cancel flag is checked after every kind of pick, so Esc ends the
                // loop whichever picker was used.
                if (PickTool.Cancelled)
                    break;

                // A null pick without cancellation simply prompts again.
                if (pt != null)
                {
                    prePoint = lastPoint;
                    lastPoint = pt;
                    // When a confirmation is pending, picking the same spot as the previous pick,
                    // as judged in the camera's view, ends the loop.
                    if (mustConfirm && _Vertices.Count != 0 &&
                        (CompareUtils.AreSamePoint(campara, ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, prePoint),
                                                            ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, lastPoint))))
                        break;


                    // Otherwise, while a confirmation is pending, the new pick replaces the last
                    // stored vertex instead of being appended.
                    if (mustConfirm && _Vertices.Count != 0)
                        _Vertices.RemoveAt(_Vertices.Count - 1);
                    _Vertices.Add(pt);

                    PNT3D[] cwVertices3D = GetLine3D();

                    mustConfirm = (1 == ShowMultiLineFromPicks(cwVertices3D, out bool backupUsed));
                    if (mustConfirm)
                        break;

                    // The preview can reject the pick, and then the vertex just added is removed.
                    if (!backupUsed)
                        _Vertices.RemoveAt(_Vertices.Count - 1);
                }
            }
            // Clear the temporary line segments.
            CloudWorxProj.ClearLineEntity(_UIDoc, this.ToolId);

            // A cancelled final pick leaves pt null, so nothing is returned even if earlier
            // vertices were kept.
            if (pt == null)
                return null;

            return GetLine3D();
        }

        /// <summary> 뷰에 다중 라인 정의.
        /// Define multi line in view.
        /// </summary>
        /// <param name="prompts">prompts.</param>
        /// <param name="needConfirm">needConfirm.</param>
        private int[] DefineMultiLineInView(string[] prompts, bool needConfirm)
        {
            // The camera is used for both the same-point test and the final projection to 2D view
            // coordinates.
            ICwViewCamera campara = CloudWorxProj.GetCameraParameters(_UIDoc)._ViewCamera;

            XYZ pt;
            XYZ prePoint = null;
            _Vertices = new System.Collections.Generic.List<XYZ>();
            bool mustConfirm = false;

            int promptsCount = prompts == null ? 0 : prompts.Length;

            while (true)
            {
                // As the 3D vertices keep growing, the prompt will remain the last one
                int index = _Vertices.Count >= promptsCount ? promptsCount - 1 : _Vertices.Count;

                string msg;
                if (promptsCount == 0)
                    msg = ResManager.GetString(CloudWorx.Properties.Resources.PickPoint);
                else
                    msg = prompts[index];
                if (msg[0] == '\n')
                    msg = msg.Substring(1);
                if (mustConfirm)
                    msg += "*";

                pt = PickTool.PickPointInView(_UIDoc, msg);

                // Unlike DefineMultiLine, a null pick ends the loop here instead of prompting
                // again.
                if (PickTool.Cancelled || pt == null)
                    break;

                CrLog.WriteLine("ML_point in view {0}", pt);

                // The previous pick is kept so that a repeated pick on the same spot can end the
                // loop once a confirmation is pending.
                XYZ lastPoint = prePoint;
                prePoint = pt;
                if (mustConfirm && _Vertices.Count != 0 &&
                    (CompareUtils.AreSamePoint(campara, ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, lastPoint),
                                                        ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, prePoint))))
                    break;

                if (mustConfirm && _Vertices.Count != 0)
                    _Vertices.RemoveAt(_Vertices.Count - 1);
                _Vertices.Add(pt);

                PNT3D[] cwVertices3D = GetLine3D();

                mustConfirm = (1 == ShowMultiLineFromPicks(cwVertices3D, out bool backupUsed));
                // With needConfirm set, as CreateFloorPattern sets it, a confirmation from the
                // preview does not end the loop; the next prompt gets a "*" and the user must
                // repeat the pick on the same spot, while a different pick replaces the last
                // vertex.
                if (!needConfirm && mustConfirm)
                    break;
                else if (!backupUsed)
                    _Vertices.RemoveAt(_Vertices.Count - 1);
            }

            // Clear the temporary line segments.
            CloudWorxProj.ClearLineEntity(_UIDoc, this.ToolId);

            if (pt == null)
                return null;

            // The picks are returned as 2D view coordinates packed as flat x,y pairs, which
            // CreateFloorPattern unprojects through the camera.
            var v2D = GetLine2D(campara);
            return v2D;
        }
    }
}
