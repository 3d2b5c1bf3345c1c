/*
 * Static helpers that bridge Revit document coordinates (XYZ) and CwApi cloud coordinates (PNT3D)
 * through ConvertToDocumentBasis. They pick cloud points, fit a plane patch around a picked seed,
 * create coloured and tagged model centerlines, and sync the Revit work plane with the quick
 * slice. The slice-related helpers all read the current slice from CwApi.GetSlicePlaneCs, where
 * status 0 means a slice exists.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Utils;
using SelviZa.CloudWorx;
using AP = SelviZa.AutodeskPlatform;
using CW = SelviZa.CloudWorx;

namespace CloudWorx
{
    public static class SketchUtils
    {
        /// <summary>
        /// Adds the line in its own transaction, colours it and tags it with the entity name
        /// CwCenterline; the sketch plane comes from GetSketchPlane.
        /// </summary>
        public static void CreateLine(Document document, XYZ p1, XYZ p2)
        {
            using (var t = new SafeTransaction(document, "Adding line"))
            {
                t.Start();

                var line = RevitVerUtil.NewLine(p1, p2, true);
                var modelCurve = document.Create.NewModelCurve(line, GetSketchPlane(document, line)) as ModelLine;
                CreateUtils.SetColor(document, modelCurve, new Color(0, 255, 127));
                StringEntityData.SetEntityName(modelCurve, "CwCenterline");

                t.Commit();
            }
        }

        public static void CreateArc3P(Document document, XYZ p1, XYZ p2, XYZ p3)
        {
            using (var t = new SafeTransaction(document, "Adding arc"))
            {
                t.Start();

                // Arc.Create takes the two end points first and a point on the arc last, so p1 and
                // p3 are the ends and p2 lies on the arc between them.
                var arc = Autodesk.Revit.DB.Arc.Create(p1, p3, p2);
                var modelCurve = document.Create.NewModelCurve(arc, GetSketchPlane(document, arc)) as ModelArc;
                CreateUtils.SetColor(document, modelCurve, new Color(0, 255, 127));
                StringEntityData.SetEntityName(modelCurve, "CwCenterline");

                t.Commit();
            }
        }

        /// <summary>
        /// Only the status is used; every plane output is discarded.
        /// </summary>
        public static bool HasQuickSlice()
        {
            return CwApi.GetSlicePlaneCs(out var _, out var _, out var _, out var _, out var _) == 0;
        }

        /// <summary>
        /// When a slice exists the curve is placed on the slice plane; otherwise on a plane built
        /// to contain the curve.
        /// </summary>
        static public SketchPlane GetSketchPlane(Document document, Autodesk.Revit.DB.Curve curve)
        {
            if (GetSlicePlane(document, out var origin, out var normal))
            {
                var plane = RevitVerUtil.CreatePlane(document, normal, origin);
                return SketchPlane.Create(document, plane);
            }
            return NewSketchPlaneContainCurve(document, curve);
        }

        static public SketchPlane NewSketchPlaneContainCurve(Document document, Autodesk.Revit.DB.Curve curve)
        {
            Plane plane = RevitVerUtil.CreatePlane(document, GetCurveNormal(curve), curve.GetEndPoint(0));
            return SketchPlane.Create(document, plane);
        }

        /// <summary>
        /// Finds a normal from the tessellated points. For a straight line (two points) it crosses
        /// the chord with Z, or with Y when the chord is vertical: chord (1,0,0) gives (0,-1,0),
        /// chord (0,0,1) gives (-1,0,0). Otherwise it crosses the chord with p[i]-p0 for i from 1
        /// to n-2 and returns the first non-zero result, normalized.
        /// </summary>
        static public XYZ GetCurveNormal(Autodesk.Revit.DB.Curve curve)
        {
            var p = curve.Tessellate();
            int n = p.Count;
            var p0 = p[0];
            var axis = p[n - 1] - p0;
            if (2 == n)
            {
                var sumXY = Math.Abs(axis.X) + Math.Abs(axis.Y);
                return axis.CrossProduct(sumXY > 1e-9 ? XYZ.BasisZ : XYZ.BasisY).Normalize();
            }
            XYZ cross = null;
            for (int i = 0; ++i < n - 1;)
            {
                cross = axis.CrossProduct(p[i] - p0);
                if (!cross.IsZeroLength())
                    return cross.Normalize();
            }
            // When every interior point is collinear with the chord, the last zero-length cross
            // product is returned unnormalized.
            return cross;
        }

        public static bool GetSlicePlane(
            Document document, out XYZ origin, out XYZ normal)
        {
            if (CwApi.GetSlicePlaneCs(out var origin0, out var _, out var _, out var normal0, out var _) == 0)
            {
                origin = ConvertToDocumentBasis.ToXYZPoint(document, origin0);
                normal = ConvertToDocumentBasis.ToXYZVector(document, normal0);
                return true;
            }
            // With no slice, the outputs default to the Z=0 plane through the origin.
            origin = XYZ.Zero;
            normal = XYZ.BasisZ;
            return false;
        }

        // Pick a point from the WorkPlane. The Z axis of the plane is the normal of the plane.
        // Fit a plane from the seed point.
        public static bool WorkPlaneGetPlane(
            UIDocument uiDoc, string prompt, out PNT3D origin, out PNT3D normal)
        {
            // The outputs are set before any early return, as out parameters require.
            origin = PNT3D.Zero;
            normal = PNT3D.ZAxis;

            var p0 = PickTool.PickPointCloud(uiDoc, prompt, false);
            if (p0 == null)
                return false;

            // Converts the Revit pick into the cloud basis that CwApi works in.
            var point = ConvertToDocumentBasis.FromXYZPoint(uiDoc.Document, p0);
            CrLog.WriteLine("Fit wall from seed [{0}]", point);

            var seed = new PNT3D[] { CrCvt.ToPNT3D(point) };
            // Start fit wall command.
            LoggerWithTimer.WriteStartMessage("GrowPatchInRangeA");
            // Grows a patch from the one seed within a range of one length-scale unit and the fit
            // RMS tolerance, returning the fitted plane's origin and normal directly in the out
            // parameters.
            var status = CwApi.GrowPatchInRangeA(seed, 1, 1.0 * CwApi.GetLengthScale(),
                 FitParameters.RmsError, 0, out int nSeed, out IntPtr pSeed, out origin, out normal);
            LoggerWithTimer.WriteFinishMessage("GrowPatchInRangeA");

            if (0 != status)
            {
                CrLog.MessageBox(
                    UI.ResManager.GetString(Properties.Resources.Info),
                    UI.ResManager.GetString(Properties.Resources.FailFitPatch));
                return false;
            }
            // Releases the seed buffer returned through pSeed; its contents are not read here.
            CwUtil.FreeMem(ref pSeed);
            return true;
        }

        public static void OrientQuickSlice(UIDocument uiDoc)
        {
            // The status is not checked, so this relies on a slice having been set just before the
            // call.
            CwApi.GetSlicePlaneCs(out var origin0, out var xDir0,
                out var yDir0, out var normal0, out double _);

            var document = uiDoc.Document;
            var origin = ConvertToDocumentBasis.ToXYZPoint(document, origin0);
            var xDir = ConvertToDocumentBasis.ToXYZVector(document, xDir0);
            var yDir = ConvertToDocumentBasis.ToXYZVector(document, yDir0);
            var normal = ConvertToDocumentBasis.ToXYZVector(document, normal0);

            // The slice's origin and its three axes, converted into the document basis, define the
            // new work plane.
            WorkPlaneUtils.SetCurrentWorkPlane(uiDoc, origin, xDir, yDir, normal);
        }

        public static Result PickPoint(UIDocument uiDoc, string prompt, out PNT3D point)
        {
            point = PNT3D.Zero;
            var p = PickTool.PickPointCloud(uiDoc, prompt, true);
            // Checks PickTool.Cancelled before the null result, so a cancel is reported as
            // Cancelled and any other empty pick as Failed.
            if (PickTool.Cancelled)
                return Result.Cancelled;
            if (p == null)
                return Result.Failed;
            point = CrCvt.ToPNT3D(ConvertToDocumentBasis.FromXYZPoint(uiDoc.Document, p));
            return Result.Succeeded;
        }
        public static bool PickCloudPoint(UIDocument uiDoc, string prompt, out PNT3D point)
        {
            point = PNT3D.Zero;
            // Unlike PickPoint, a cancel and a failed pick both return false here.
            var p = PickTool.PickPointCloud(uiDoc, prompt, false);
            if (p == null)
                return false;
            point = CrCvt.ToPNT3D(ConvertToDocumentBasis.FromXYZPoint(uiDoc.Document, p));
            return true;
        }
    }
}
