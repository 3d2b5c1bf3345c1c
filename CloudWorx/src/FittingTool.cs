/*
 * Fits geometry to point-cloud data through native CwApi calls. FittingTool grows a cylinder or
 * patch from one seed point, or fits one inside a screen fence, and turns the native result into a
 * shape; a zero return code means success. For patches, the vertices are copied out of a native
 * buffer, which is then freed. For polylines, FitSectionToolkit flattens the selected curves into
 * typed vertices, FitSection adjusts them in the active work plane's frame, and the toolkit
 * rebuilds lines, arcs and circles. ToGeometries relies on the vertex-type sequences that
 * FromGeometries writes, so the two must change together.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Geometrical3D;
using SelviZa.CloudWorx.CoClass;
using SelviZa.LinearAlgebra;
using Point3D = SelviZa.LinearAlgebra.Point3D;
using Vector3D = SelviZa.LinearAlgebra.Vector3D;
using SelviZa.CloudWorx.Interface;
using CwDouble3D = SelviZa.CloudWorx.Interface.CwDouble3D;
using Quaternion = SelviZa.LinearAlgebra.Quaternion;
using ICwArc3d = SelviZa.CloudWorx.Interface.ICwArc3d;
using ICwCurve3d = SelviZa.CloudWorx.Interface.ICwCurve3d;
using ICwGeometricObj = SelviZa.CloudWorx.Interface.ICwGeometricObj;
using ICwLine3d = SelviZa.CloudWorx.Interface.ICwLine3d;
using ICwPolyline3d = SelviZa.CloudWorx.Interface.ICwPolyline3d;

namespace CloudWorx
{
    class FittingTool
    {
        readonly UIDocument _UIDoc;

        public FittingTool(UIDocument uidoc)
        {
            _UIDoc = uidoc;
        }

        /// <summary>
        /// Returns a cylinder or patch grown from the seed point, or null after logging when the
        /// native call fails or the type is neither Cylinder nor Patch. The tolerance comes from
        /// the shared FitParameters, so every call uses the current settings.
        /// </summary>
        public ICwGeometricObj FindFromPoint(FittingGeoType geotype, CwDouble3D seedpoint)
        {
            double rms_error = FitParameters.RmsError;
            // The native grow functions take an array of seeds; here it always holds exactly one
            // point, so pts.Length is 1.
            PNT3D[] pts = new PNT3D[] { CrCvt.ToPNT3D(seedpoint) };

            if (geotype == FittingGeoType.Cylinder)
            {
                CloudWorx.Utils.LoggerWithTimer.WriteStartMessage("GrowCylinderA");

                PNT3D point, direction;
                double radius;
                // Only the axis point, direction and radius are used; the cylinder is built with
                // no length.
                int res = CwApi.GrowCylinderA(pts, pts.Length, rms_error, out point, out direction, out radius);

                CloudWorx.Utils.LoggerWithTimer.WriteFinishMessage("GrowCylinderA");

                if (res == 0)
                {
                    CwDouble3D origin = new CwDouble3D(point.x, point.y, point.z);
                    CwDouble3D norm = new CwDouble3D(direction.x, direction.y, direction.z);
                    return FactoryCreator.ShapeFactory.CreateCylinder(origin, norm, radius);
                }
                CrLog.WriteLine("Failed call to GrowCylinderA.");
            }
            else if (geotype == FittingGeoType.Patch)
            {
                CloudWorx.Utils.LoggerWithTimer.WriteStartMessage("GrowPatchA");

                int nrVertices;
                IntPtr handle;
                PNT3D normalDir, originPoint;
                int res = CwApi.GrowPatchA(pts, pts.Length, rms_error, 1, out nrVertices, out handle, out normalDir, out originPoint);

                CloudWorx.Utils.LoggerWithTimer.WriteFinishMessage("GrowPatchA");

                if (res == 0)
                {
                    // CwDouble3D is read straight from unmanaged memory through a pointer cast, so
                    // the native buffer must hold nrVertices consecutive values of that layout.
                    CwDouble3D[] vertices = new CwDouble3D[nrVertices];
                    unsafe
                    {
                        CwDouble3D* curveptr = (CwDouble3D*)handle.ToPointer();
                        for (int i = 0; i < nrVertices; ++i)
                        {
                            vertices[i] = curveptr[i];
                        }
                    }
                    // The handle is freed only after every vertex has been copied into the managed
                    // array; reading curveptr after this call would touch released memory.
                    CwUtil.FreeMem(ref handle);

                    return FactoryCreator.ShapeFactory.CreatePatch(nrVertices, vertices);
                }
                CrLog.WriteLine("Failed call to GrowPatchA.");
            }
            else
            {
                CrLog.WriteLine("Unsupported geotype = {0}", geotype);
            }

            return null;
        }
    
        /// <summary>
        /// fencePts is a flat array of screen coordinates taken in pairs, so the point count is
        /// Length / 2; for example, 8 ints describe a 4-corner fence, and an odd trailing value is
        /// ignored. The fence is interpreted in the view identified by the camera of the active UI
        /// document.
        /// </summary>
        public ICwGeometricObj FittingFencedPoints(FittingGeoType geotype, int[] fencePts)
        {
            RevitViewCamera viewCamera = CloudWorxProj.GetCameraParameters(_UIDoc);
            double rms_error = FitParameters.RmsError;

            if (geotype == FittingGeoType.Cylinder)
            {
                CloudWorx.Utils.LoggerWithTimer.WriteStartMessage("FitFenceCylinder");

                PNT3D point, direction;
                double radius, length;
                // Unlike the seed version, this call also returns a length, but only the axis,
                // direction and radius reach the created cylinder.
                int res = CwApi.FitFenceCylinder(viewCamera._ViewId, fencePts.Length / 2, fencePts, rms_error, out point, out direction, out radius, out length);

                CloudWorx.Utils.LoggerWithTimer.WriteFinishMessage("FitFenceCylinder");

                if (res == 0)
                {
                    CwDouble3D origin = new CwDouble3D(point.x, point.y, point.z);
                    CwDouble3D norm = new CwDouble3D(direction.x, direction.y, direction.z);
                    return FactoryCreator.ShapeFactory.CreateCylinder(origin, norm, radius);
                }
                CrLog.WriteLine("Failed call to FitFencedCylinder.");
            }
            else if (geotype == FittingGeoType.Patch)
            {
                CloudWorx.Utils.LoggerWithTimer.WriteStartMessage("FitFencePatch");

                int nrVertices;
                IntPtr handle;
                PNT3D normalDir, originPoint;
                double error;
                // The achieved error returned in error is not used; only the vertex buffer
                // determines the patch.
                int res = CwApi.FitFencePatch(viewCamera._ViewId, fencePts.Length / 2, fencePts, rms_error, 1, out nrVertices, out handle, out normalDir, out originPoint, out error);

                CloudWorx.Utils.LoggerWithTimer.WriteFinishMessage("FitFencePatch");

                if (res == 0)
                {
                    CwDouble3D[] vertices = new CwDouble3D[nrVertices];
                    unsafe
                    {
                        CwDouble3D* curveptr = (CwDouble3D*)handle.ToPointer();
                        for (int i = 0; i < nrVertices; ++i)
                        {
                            vertices[i] = curveptr[i];
                        }
                    }
                    CwUtil.FreeMem(ref handle);

                    return FactoryCreator.ShapeFactory.CreatePatch(nrVertices, vertices);
                }
                CrLog.WriteLine("Failed call to FitFencePatch.");
            }
            else
            {
                CrLog.WriteLine("Unsupported geotype = {0}", geotype);
            }
            return null;
        }

        /// <summary>
        /// Returns the fitted curves, or null when the input yields fewer than two curve points or
        /// FitSection reports failure.
        /// </summary>
        public List<ICwCurve3d> FittingPolyline(List<ICwCurve3d> cwcurve3d, Element workplaneGrid)
        {
            // Each call to FitSection reads from the static (fitting) parameters
            // so we just take them from there directly

            ActiveWorkPlane wp = ActiveWorkPlane.FromWorkPlaneGrid(_UIDoc.Document, workplaneGrid);
            // The section frame comes from the work plane, with Z as its normal and X as its
            // x-vector; Y is computed as Z cross X and normalized, giving a right-handed frame
            // even if XVec is not exactly unit.
            CwDouble3D origin = ConvertToDocumentBasis.FromXYZPoint(_UIDoc.Document, wp.Origin);
            CwDouble3D[] axes = new CwDouble3D[3];
            axes[2] = ConvertToDocumentBasis.FromXYZVector(_UIDoc.Document, wp.Normal);
            axes[0] = ConvertToDocumentBasis.FromXYZVector(_UIDoc.Document, wp.XVec);
            axes[1] = axes[2].Cross(axes[0]).UnitVector();

            List<ICwGeometricObj> cwGeometricObjectList = new List<ICwGeometricObj>();
            foreach (ICwCurve3d cwCurve3d in cwcurve3d)
            {
                // Each curve is passed through unchanged; a null entry is skipped in
                // FromGeometries because the is-test fails on null.
                cwGeometricObjectList.Add(cwCurve3d as ICwGeometricObj);
            }

            var toolkit = new FitSectionToolkit();
            toolkit.FromGeometries(cwGeometricObjectList);

            // Get current section as curve points
            toolkit.GetCurvePoints(out PNT3D[] curvePoints, out int[] curvePointTypes);
            // Only lines, polylines, arcs and circles produce points; for example, an empty list
            // or unsupported objects give length 0. Any single supported curve gives at least two
            // points.
            if (curvePoints.Length < 2)
            {
                CrLog.WriteLine("Did not get any supported curve objects (Line/Polyline/Arc/Circle).");
                return null;
            }

            // Fit to current section
            bool fixedShape = FitParameters.FixedShape;
            double rmsError = FitParameters.RmsError;
            double curveAccuracy = FitParameters.CurveAccuracy;
            double intersectionTol = FitParameters.IntersectionTol;
            double perpendicularityTol = FitParameters.PerpendicularityTol;
            // When a grid is switched off, 0 is passed instead of the stored grid value.
            double angularGrid = FitParameters.HasAngularGrid ? FitParameters.AngularGrid : 0;
            double spatialGrid = FitParameters.HasSpatialGrid ? FitParameters.SpatialGrid : 0;

            PNT3D secOrigin = CrCvt.ToPNT3D(origin);
            PNT3D secNorm = CrCvt.ToPNT3D(axes[2]);
            PNT3D secXAxis = CrCvt.ToPNT3D(axes[0]);
            // FitSection edits curvePoints and curvePointTypes in place; those arrays are then
            // written back into the toolkit.
            if (CwApi.FitSection(ref secOrigin,
                                 ref secNorm,
                                 ref secXAxis,
                                 curvePoints,
                                 curvePointTypes,
                                 curvePoints.Length,
                                 fixedShape,
                                 rmsError,
                                 curveAccuracy,
                                 intersectionTol,
                                 perpendicularityTol,
                                 angularGrid,
                                 spatialGrid) == 0)
            {
                // Successful fit: update curve points and see what
                // we ended up with

                toolkit.ApplyCurvePoints(curvePoints, curvePointTypes);

                // The frame computed before the fit is passed on; ToGeometries only uses it to
                // place the three points of a full circle.
                toolkit.ToGeometries(origin, axes, out List<ICwGeometricObj> ICwGeometricObjList);

                List<ICwCurve3d> cwCurve3dList = new List<ICwCurve3d>();
                for (int i = 0; i < ICwGeometricObjList.Count; i++)
                {
                    cwCurve3dList.Add((ICwCurve3d)ICwGeometricObjList[i]);
                }

                return cwCurve3dList;
            }

            CrLog.WriteLine("Failed call to FitSection.");
            return null;
        }

    }

    /// <summary>
    /// Holds one fitting session: an ordered list of typed vertices, plus the number of segments
    /// those vertices describe.
    /// </summary>
    internal class FitSectionToolkit
    {
        // Segment types used internally by the trace tool

        private const int FITSECTION_NO_TYPE = 0;
        /// <summary>
        /// A line run is START_LINE vertices ending with END_CURVE, an arc is START_ARC,
        /// POINT_ON_ARC, END_CURVE, and a circle is CIRCLE_CENTER followed by POINT_ON_CIRCLE;
        /// these codes are exchanged with FitSection.
        /// </summary>
        private const int FITSECTION_START_LINE = 1;
        private const int FITSECTION_START_ARC = 2;
        private const int FITSECTION_ARC_CENTER = 3;
        private const int FITSECTION_POINT_ON_ARC = 4;
        private const int FITSECTION_END_CURVE = 5;
        private const int FITSECTION_CIRCLE_CENTER = 6;
        private const int FITSECTION_POINT_ON_CIRCLE = 7;

        /// <summary>
        /// Counts line pieces, arcs and circles; ToGeometries stops after emitting this many.
        /// </summary>
        private int mNumSegment;
        private readonly List<MsPolylineVertex> mVertices = new List<MsPolylineVertex>();

        public FitSectionToolkit()
        {
        }

        // Get curve points of the current session suitable for FitSection.
        //
        public void GetCurvePoints(out PNT3D[] rCurvePoints, out int[] rCurvePointTypes)
        {
            // Produces parallel arrays in list order, so index i of the points and types refers to
            // the same vertex.
            int nPnts = mVertices.Count;
            rCurvePoints = new PNT3D[nPnts];
            rCurvePointTypes = new int[nPnts];
            for (int i = 0; i < nPnts; ++i)
            {
                rCurvePoints[i] = CrCvt.ToPNT3D(mVertices[i].point);
                rCurvePointTypes[i] = mVertices[i].vertexType;
            }
        }

        // Apply the result of FitSection to the current session. 
        public void ApplyCurvePoints(PNT3D[] rCurvePoints, int[] rCurvePointTypes)
        {
            // If FitSection returns fewer points than are stored, the surplus vertices are
            // dropped; for example, 5 returned against 7 stored keeps 5 and removes 2.
            int nPnts = Math.Min(rCurvePoints.Length, mVertices.Count);
            for (int i = 0; i < nPnts; ++i)
            {
                // MsPolylineVertex is a class, so changing v updates the entry held in the list.
                MsPolylineVertex v = mVertices[i];
                v.point = new Point3D(rCurvePoints[i].x, rCurvePoints[i].y, rCurvePoints[i].z);
                v.vertexType = rCurvePointTypes[i];
            }
            if (nPnts < mVertices.Count)
            {
                mVertices.RemoveRange(nPnts, mVertices.Count - nPnts);
            }
        }

        // Populate session with curve points using geometric objects 'selection'
        public void FromGeometries(IList<ICwGeometricObj> selection)
        {
            // Only the segment count is reset here; vertices already in the list stay and new ones
            // are appended after them.
            mNumSegment = 0;
            for (int i = 0; i < selection.Count; ++i)
            {
                ICwGeometricObj geometry = selection[i];
                if (geometry is ICwCurve3d)
                {
                    if (geometry is ICwLine3d)
                    {
                        ICwLine3d line3d = geometry as ICwLine3d;
                        // A line contributes two vertices and one segment.
                        AddPoint(i, FITSECTION_START_LINE, CwConvert.ToPoint3D(line3d.StartPoint));
                        AddPoint(i, FITSECTION_END_CURVE, CwConvert.ToPoint3D(line3d.EndPoint));
                        mNumSegment += 1;
                    }
                    else if (geometry is ICwPolyline3d)
                    {
                        ICwPolyline3d polyline3d = geometry as ICwPolyline3d;
                        int nVert = polyline3d.VertexCount;
                        for (int iv = 0; iv < nVert; ++iv)
                        {
                            // Every vertex but the last opens a line piece, and the last closes
                            // the run; for example, 4 vertices become START, START, START, END and
                            // count as 3 segments.
                            int msPointType = (iv != nVert - 1) ? FITSECTION_START_LINE : FITSECTION_END_CURVE;
                            AddPoint(i, msPointType, CwConvert.ToPoint3D(polyline3d.Vertex(iv)));
                        }
                        mNumSegment += (nVert - 1); // Only count real segments
                    }
                    else if (geometry is ICwArc3d)
                    {
                        ICwArc3d arc3d = geometry as ICwArc3d;
                        // The arc is sampled in its pose frame: p0 lies at radius along the
                        // rotated X axis, while p1 and p2 are that direction turned about the
                        // rotated Z axis by half and all of EndAngle. For example, with EndAngle =
                        // π/2, p1 is at 45° and p2 at 90°.
                        Vector3D vx = CwConvert.ToVector3D(arc3d.Pose.Rotate(CwDouble3D.XAxis));
                        Vector3D vz = CwConvert.ToVector3D(arc3d.Pose.Rotate(CwDouble3D.ZAxis));
                        Point3D org = CwConvert.ToPoint3D(arc3d.Pose.Translation);
                        Point3D p0 = org + arc3d.Radius * vx;
                        Point3D p1 = org + arc3d.Radius * (new Quaternion(vz, 0.5 * arc3d.EndAngle) * vx);
                        Point3D p2 = org + arc3d.Radius * (new Quaternion(vz, 1.0 * arc3d.EndAngle) * vx);
                        // An end angle within 1E-5 of 0 or 2π is treated as a full circle. In that
                        // case only the center and one point at distance Radius are needed,
                        // because p1 lies on the circle either way.
                        if (Math.Abs(arc3d.EndAngle) < 1E-5 || Math.Abs(arc3d.EndAngle - 2.0 * Math.PI) < 1E-5)
                        {
                            // Full circle
                            AddPoint(i, FITSECTION_CIRCLE_CENTER, org);
                            AddPoint(i, FITSECTION_POINT_ON_CIRCLE, p1);
                        }
                        else
                        {
                            AddPoint(i, FITSECTION_START_ARC, p0);
                            AddPoint(i, FITSECTION_POINT_ON_ARC, p1);
                            AddPoint(i, FITSECTION_END_CURVE, p2);
                        }
                        // An arc or a circle counts as one segment regardless of how many vertices
                        // it adds.
                        mNumSegment += 1;
                    }
                }
            }
        }

        //
        // Generate appropriate geometric objects in current session using fitting curve points.
        //
        // Parameters:
        // [in]  origin, axes - The coordinate system in which the result will be evaluated
        //
        public void ToGeometries(CwDouble3D origin, CwDouble3D[] axes, out List<ICwGeometricObj> rGeometries)
        {
            // iseg counts emitted segments and bounds the loop by mNumSegment, so vertices beyond
            // the counted segments are ignored.
            int iseg = 0;
            rGeometries = new List<ICwGeometricObj>();
            for (int i = 0; i < mVertices.Count; ++i)
            {
                if (iseg >= mNumSegment)
                {
                    break;
                }
                MsPolylineVertex v = mVertices[i];
                int msVertexType = v.vertexType;
                if (msVertexType == FITSECTION_START_LINE)
                {
                    // Straight-line segment from now on
                    List<CwDouble3D> chain = new List<CwDouble3D>();
                    chain.Add(CwConvert.TOCW(v.point));
                    // Consumes vertices up to the closing END_CURVE and leaves i on it, so the
                    // for-loop increment moves to the next run; this depends on every line run
                    // being terminated, as FromGeometries writes it.
                    do
                    {
                        ++i;
                        v = mVertices[i];
                        chain.Add(CwConvert.TOCW(v.point));
                    }
                    while (v.vertexType != FITSECTION_END_CURVE);
                    // Consecutive points become separate lines; for example, a 4-point chain gives
                    // 3 lines and adds 3 to iseg.
                    if (chain.Count > 2)
                    {
                        for (int j = 0; j < chain.Count - 1; ++j)
                        {
                            rGeometries.Add(FactoryCreator.ShapeFactory.CreateLine(chain[j], chain[j + 1]));
                            ++iseg;
                        }
                    }
                    else
                    {
                        rGeometries.Add(FactoryCreator.ShapeFactory.CreateLine(chain[0], chain[1]));
                        ++iseg;
                    }
                }
                else if (msVertexType == FITSECTION_START_ARC)
                {
                    // Arc from now on
                    CwDouble3D[] ps = new CwDouble3D[3];
                    // An arc consumes exactly three vertices and is rebuilt through them, so the
                    // fitted middle point fixes its curvature.
                    ps[0] = CwConvert.TOCW(v.point); // <- This vertex was START_ARC
                    ++i;
                    ps[1] = CwConvert.TOCW(mVertices[i].point); // <- This vertex is POINT_ON_ARC
                    ++i;
                    ps[2] = CwConvert.TOCW(mVertices[i].point); // <- This vertex is END_CURVE
                    rGeometries.Add(FactoryCreator.ShapeFactory.CreateArc3P(ps[0], ps[1], ps[2]));
                    ++iseg;
                }
                else if (msVertexType == FITSECTION_CIRCLE_CENTER)
                {
                    // Arc from now on
                    CwDouble3D center = CwConvert.TOCW(v.point); // <- This vertex was CIRCLE_CENTER
                    ++i;
                    // The radius is the distance from the fitted center to the fitted point on the
                    // circle; the circle is then rebuilt through three points in the section
                    // plane. For example, with center (0,0,0), radius 2 and standard axes, the
                    // points are (2,0,0), (0,2,0) and (-2,0,0).
                    double rad = (CwConvert.TOCW(mVertices[i].point) - center).Length; // <- This vertex is POINT_ON_ARC
                    CwDouble3D p0 = center + rad * axes[0];
                    CwDouble3D p1 = center + rad * axes[1];
                    CwDouble3D p2 = center - rad * axes[0];
                    rGeometries.Add(FactoryCreator.ShapeFactory.CreateCircle3P(p0, p1, p2));
                    ++iseg;
                }
                else
                {
                    // No curve type; stop iteration as it's no good to continue
                    break;
                }
            }
        }

        private void AddPoint(int epos, int vType, Point3D point)
        {
            mVertices.Add(new MsPolylineVertex(epos, vType, point));
        }

        // Internally we use a "vertex" as the adding principle. This type contains
        // all relevant data pretaining to a vertex and what kinds of curves it must
        // be connected to in order to generate an MS polyline. The typical case is
        // to have consecutive vertices that are all linked by lines. It gets
        // complicated once we include other types of primitive curves.
        sealed class MsPolylineVertex
        {
            public int entityPos;       // Session entity position
            public int vertexType;      // One of FITSECTION_DATA_POINT_TYPES
            public Point3D point;       // The actual point

            public MsPolylineVertex()
            {
                // A vertex built without arguments carries NO_TYPE, which ToGeometries treats as
                // the end of the usable data.
                this.vertexType = FITSECTION_NO_TYPE;
            }

            public MsPolylineVertex(int epos, int vtype, Point3D pt)
            {
                this.entityPos = epos;
                this.vertexType = vtype;
                this.point = pt;
            }
        }
    }
}
