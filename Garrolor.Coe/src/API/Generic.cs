/*
 * Builds Revit geometry from points and radii: circular lofts and extrusions, polygon extrusions,
 * planar mesh patches, a torus, spheres and a tessellated pyramid, plus helpers that wrap solids
 * in DirectShape elements. Most builders return a Solid or a geometry list and leave element
 * creation to the caller, which passes the solids to CreateDirectShape inside its own transaction.
 * The two instance methods instead open their own transaction and create the DirectShape
 * themselves. Circular profiles are made of two half arcs on a plane from CreatePlane, and polygon
 * profiles go through Create2DProfile, which drops segments shorter than Revit's short-curve
 * tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Garrolor.Coe.API
{
    public class Generic
    {
        /// <summary>
        /// Sets the target, fallback and graphics style before Build, because these govern how the
        /// faces already added become geometry. The face set must be closed before this is called.
        /// </summary>
        private static TessellatedShapeBuilderResult BuildTessellation(TessellatedShapeBuilder builder,
            TessellatedShapeBuilderTarget target, TessellatedShapeBuilderFallback fallback, ElementId graphicsStyleId)
        {
            builder.Target = target;
            builder.Fallback = fallback;
            builder.GraphicsStyleId = graphicsStyleId;
            builder.Build();
            return builder.GetBuildResult();
        }

        #region prepare datas

        /// <summary>
        /// Chains the points into bound lines and skips any point closer than the short-curve
        /// tolerance to the last kept point, since Revit rejects lines that short. For points A, B,
        /// C with B within tolerance of A, the result is the single line A–C. An empty list throws
        /// on points[0], and a single point gives no lines.
        /// </summary>
        public static List<Line> Create2DProfile(Document doc, List<XYZ> points)
        {
            var line2Ds = new List<Line>();
            var startPoint = points[0];
            for (int i = 1; i < points.Count; i++)
            {
                if (points[i].LengthTo(startPoint) >= doc.Application.ShortCurveTolerance)
                {
                    line2Ds.Add(doc.CreateNewLineBound(startPoint, points[i]));
                    startPoint = points[i];
                }
            }

            return line2Ds;
        }
        #endregion

        #region create solids

        /// <summary>
        /// Blends a circle of radius1 at startPoint into a circle of radius2 at endPoint. Both
        /// circles lie on planes normal to startPoint − endPoint, and each is built from two half
        /// arcs so the loop closes. Any failure is shown to the user and null is returned.
        /// </summary>
        public static Solid CreateLoft(Document doc, XYZ startPoint, XYZ endPoint, double radius1, double radius2)
        {
            try
            {
                var plane1 = CreatePlane(startPoint - endPoint, startPoint);
                var curveLoop0 = CurveLoop.Create(
                    [Arc.Create(plane1, radius1.GetValidRadiusForArc(), 0.0, Math.PI),
                    Arc.Create(plane1, radius1.GetValidRadiusForArc(), Math.PI, Math.PI * 2)]
                    );
                var plane2 = CreatePlane(startPoint - endPoint, endPoint);
                var curveLoop1 = CurveLoop.Create(
                    [Arc.Create(plane2, radius2.GetValidRadiusForArc(), 0.0, Math.PI),
                    Arc.Create(plane2, radius2.GetValidRadiusForArc(), Math.PI, Math.PI * 2)]);

                return GeometryCreationUtilities.CreateBlendGeometry(curveLoop0, curveLoop1, null);
            }
            catch (Exception ex)
            {
                Messages.ShowError("ERROR", ex.Message);
            }
            
            return default;
        }

        /// <summary>
        /// Makes one planar mesh face from a closed polygon. The last point is left out, so pts
        /// must repeat its first point at the end. The graphics style is the one named
        /// &lt;Sketch&gt;, else any projection style, else any style whose name contains '&lt;',
        /// else a null id. Exceptions are written to error and null is returned; an empty pts fails
        /// at the list capacity of -1.
        /// </summary>
        public static IList<GeometryObject> CreatePlanarPatch(Document doc, List<XYZ> pts, ref string error)
        {
            try
            {
                var _GraphicsStyles = new FilteredElementCollector(doc).OfClass(typeof(GraphicsStyle));
                var gStyle = _GraphicsStyles.Cast<GraphicsStyle>().FirstOrDefault(gs => gs.Name.Equals("<Sketch>"));
                if (gStyle == null)
                {
                    gStyle = _GraphicsStyles.Cast<GraphicsStyle>().FirstOrDefault(gs => gs.GraphicsStyleType == GraphicsStyleType.Projection);
                }
                if (gStyle == null)
                {
                    gStyle = _GraphicsStyles.Cast<GraphicsStyle>().FirstOrDefault(gs => gs.Name.Contains('<'));
                }

                var styledObjectId = (gStyle != null ? gStyle.Id : null);

                var ptsList = new List<XYZ>(pts.Count - 1);
                var tsb = new TessellatedShapeBuilder();
                tsb.OpenConnectedFaceSet(false);

                for (int i = 0; i < pts.Count - 1; i++) ptsList.Add(pts[i]);

                tsb.AddFace(new TessellatedFace(ptsList, ElementId.InvalidElementId));
                tsb.CloseConnectedFaceSet();

                return BuildTessellation(tsb, TessellatedShapeBuilderTarget.Mesh, TessellatedShapeBuilderFallback.Salvage, styledObjectId).
                        GetGeometricalObjects();
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            return default;
        }

        /// <summary>
        /// Works like the overload above but adds inner loops. The first loop is the outer
        /// boundary, each entry of holePoints adds one hole, and every loop drops its repeated last
        /// point. Unlike that overload, this one lets exceptions reach the caller.
        /// </summary>
        internal static IList<GeometryObject> CreatePlanarPatch(Document doc, List<XYZ> pts, List<List<XYZ>> holePoints)
        {
            var _GraphicsStyles = new FilteredElementCollector(doc).OfClass(typeof(GraphicsStyle));
            var gStyle = _GraphicsStyles.Cast<GraphicsStyle>().FirstOrDefault(gs => gs.Name.Equals("<Sketch>"));
            if (gStyle == null)
            {
                gStyle = _GraphicsStyles.Cast<GraphicsStyle>().FirstOrDefault(gs => gs.GraphicsStyleType == GraphicsStyleType.Projection);
            }
            if (gStyle == null)
            {
                gStyle = _GraphicsStyles.Cast<GraphicsStyle>().FirstOrDefault(gs => gs.Name.Contains('<'));
            }

            var styledObjectId = (gStyle != null ? gStyle.Id : null);

            var tsb = new TessellatedShapeBuilder();
            tsb.OpenConnectedFaceSet(false);

            IList<IList<XYZ>> ptsList = new List<IList<XYZ>>();

            var ptsOuter = new List<XYZ>();
            for (int i = 0; i < pts.Count - 1; i++) ptsOuter.Add(pts[i]);
            ptsList.Add(ptsOuter);

            foreach (var holePts in holePoints)
            {
                var hPts = new List<XYZ>();
                for (int i = 0; i < holePts.Count - 1; i++) hPts.Add(holePts[i]);
                ptsList.Add(hPts);
            }

            var tf = new TessellatedFace(ptsList, ElementId.InvalidElementId);
            tsb.AddFace(tf);
            tsb.CloseConnectedFaceSet();

            return BuildTessellation(tsb, TessellatedShapeBuilderTarget.Mesh, TessellatedShapeBuilderFallback.Salvage, styledObjectId).GetGeometricalObjects();
        }

        /// <summary>
        /// Extrudes a circle of radius1, centred on startPoint, by height along startPoint −
        /// endPoint, which points away from endPoint. The two points fix only the direction, not
        /// the length. Failures are swallowed and null is returned.
        /// </summary>
        public static Solid CreateExtrustion(Document doc, XYZ startPoint, XYZ endPoint, double radius1, double height)
        {
            try
            {
                // start base line
                var plane1 = CreatePlane(startPoint - endPoint, startPoint);
                var curveLoop0 = new List<Curve>
                {
                    Arc.Create(plane1, radius1.GetValidRadiusForArc(), 0.0, Math.PI),
                    Arc.Create(plane1, radius1.GetValidRadiusForArc(), Math.PI, Math.PI * 2)
                };

                return GeometryCreationUtilities.CreateExtrusionGeometry(
                    new List<CurveLoop> { CurveLoop.Create(curveLoop0) },
                    startPoint - endPoint,
                    height);
            }
            catch (Exception ) { }

            return default;
        }

        /// <summary>
        /// Extrudes the polygon pts by height along axis. The lines from Create2DProfile must form
        /// a closed loop, so the last point has to return to the first; otherwise the extrusion
        /// fails, the failure is swallowed and null is returned.
        /// </summary>
        public static Solid CreateExtrustion(Document Doc, List<XYZ> pts, XYZ axis, double height)
        {
            try
            {
                // Prepare data
                var prfCurves = new List<Curve>();
                foreach (var r in Create2DProfile(Doc, pts))
                {
                    prfCurves.Add(r);
                }
                return GeometryCreationUtilities.CreateExtrusionGeometry(
                    new List<CurveLoop> { CurveLoop.Create(prfCurves) },
                    axis,
                    height);
            }
            catch (Exception ) { }

            return default;
        }

        /// <summary>
        /// Revolves a half disc a full turn about the Y axis through center. The line p1–p2 lies on
        /// that axis and the arc bulges toward +X. The frame's Z axis is XYZ.BasisY, which is the
        /// axis CreateRevolvedGeometry turns around. The method opens its own transaction, so it
        /// can't run while another transaction on doc is open.
        /// </summary>
        public void CreateSphereDirectShape2(Document doc, XYZ center, double radius)
        {
            var p1 = center + new XYZ(0, radius, 0);
            var p2 = center - new XYZ(0, radius, 0);
            var loop = CurveLoop.Create(
                [
                Line.CreateBound(p1, p2),
                Arc.Create(p2, p1, center + new XYZ(radius, 0, 0)),
                ]
                );

            SolidOptions options = new SolidOptions(ElementId.InvalidElementId, ElementId.InvalidElementId);
            var solid = GeometryCreationUtilities.CreateRevolvedGeometry(new Frame(center, XYZ.BasisX, -XYZ.BasisZ, XYZ.BasisY), [loop], 0, 2 * Math.PI, options);
            using var trans2 = new Transaction(doc, "Create sphere direct shape".Translate());
            trans2.Start();
            DSCreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel), "GARROLOR COE", "COEImporter").SetShape([solid]);
            trans2.Commit();
        }

        /// <summary>
        /// Revolves a circle of radius radiusMinor, lying in the XZ plane, a full turn about the
        /// global Z axis. The circle is two arcs, one over the top and one under the bottom, joined
        /// at p1 and p2. With minor 2 and major 10, the torus spans radii 8 to 12 in plan.
        /// </summary>
        public static Solid CreateTorus(Document doc, double radiusMinor, double radiusMajor)
        {
            // midRadius is the tube radius and the centre sits at radiusMajor along X; e.g. minor
            // 2 and major 10 give a tube of radius 2 centred at X 10.
            var midRadius = radiusMinor;
            var center = new XYZ(radiusMajor, 0, 0);

            var p1 = center + new XYZ(midRadius, 0, 0);
            var p2 = center - new XYZ(midRadius, 0, 0);
            var loop = CurveLoop.Create(
                [
                Arc.Create(p2, p1, center + new XYZ(0, 0, midRadius)),
                Arc.Create(p1, p2, center + new XYZ(0, 0, -midRadius)),
                ]
                );

            SolidOptions options = new SolidOptions(ElementId.InvalidElementId, ElementId.InvalidElementId);
            return GeometryCreationUtilities.CreateRevolvedGeometry(new Frame(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ), [loop], 0, 2 * Math.PI, options);

        }

        /// <summary>
        /// Builds a closed square pyramid with a 4 by 4 base at z 0 and its apex at (2, 2, 5). Each
        /// of the four triangular sides runs from a base corner to the apex to the next corner.
        /// OpenConnectedFaceSet(true) declares a closed shell, and with target Solid and fallback
        /// Abort the build produces nothing rather than a mesh if the faces don't form a solid. The
        /// DirectShape is made in the method's own transaction, which can't start while another
        /// transaction is open on doc.
        /// </summary>
        public void CreateTessellatedShape(Document doc, ElementId materialId)
        {
            var points = new List<XYZ>(4);
            var tsb = new TessellatedShapeBuilder();
            tsb.OpenConnectedFaceSet(true);

            var scale = 4.0;
            var height = 5.0;

            XYZ base0 = XYZ.Zero;
            XYZ base1 = new XYZ(scale, 0, 0);
            XYZ base2 = new XYZ(scale, scale, 0);
            XYZ base3 = new XYZ(0, scale, 0);
            XYZ top = new XYZ(scale / 2, scale / 2, height);

            // Base
            points.Add(base0);
            points.Add(base1);
            points.Add(base2);
            points.Add(base3);

            tsb.AddFace(new TessellatedFace(points, materialId));
            points.Clear();

            // Sides
            points.Add(base0);
            points.Add(top);
            points.Add(base1);

            tsb.AddFace(new TessellatedFace(points, materialId));
            points.Clear();

            points.Add(base1);
            points.Add(top);
            points.Add(base2);

            tsb.AddFace(new TessellatedFace(points, materialId));
            points.Clear();

            points.Add(base2);
            points.Add(top);
            points.Add(base3);

            tsb.AddFace(new TessellatedFace(points, materialId));
            points.Clear();

            points.Add(base3);
            points.Add(top);
            points.Add(base0);

            tsb.AddFace(new TessellatedFace(points, materialId));

            tsb.CloseConnectedFaceSet();

            TessellatedShapeBuilderResult result = BuildTessellation(tsb, TessellatedShapeBuilderTarget.Solid, TessellatedShapeBuilderFallback.Abort, ElementId.InvalidElementId);

            using var trans2 = new Transaction(doc, "Create tessellated direct shape".Translate());
            trans2.Start();
            DSCreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel), "GARROLOR COE", "COEImporter").SetShape(result.GetGeometricalObjects());
            trans2.Commit();
        }

        /// <summary>
        /// Wraps the non-null solids in one new DirectShape of category bic. Null entries are
        /// skipped, so an all-null list gives an element with an empty shape. No transaction is
        /// opened here, so the caller must already have one open on doc.
        /// </summary>
        public static DirectShape CreateDirectShape(Document doc, List<Solid> solids, BuiltInCategory bic, string appGuid, string appDataGuid)
        {
            var ds = DSCreateElement(doc, new ElementId(bic), appGuid, appDataGuid);
            var geometryObjectsList = new List<GeometryObject>();
            foreach (var s in solids)
            {
                if (s != null)
                {
                    geometryObjectsList.Add(s);
                }
            }
            ds.SetShape(geometryObjectsList);
            return ds;
        }

        /// <summary>
        /// Creates the element and stamps it with the given application ids; the shape itself is
        /// set by the caller.
        /// </summary>
        internal static DirectShape DSCreateElement(Document doc, ElementId elmId, string appGuid, string appDataGuid)
        {
            DirectShape ds = DirectShape.CreateElement(doc, elmId);
            ds.ApplicationId = appGuid;
            ds.ApplicationDataId = appDataGuid;

            return ds;
        }

        /// <summary>
        /// The normal is normalised first, so a vector of any nonzero length can be passed.
        /// </summary>
        internal static Plane CreatePlane(XYZ normal, XYZ origin)
        {
            return Plane.CreateByNormalAndOrigin(normal.Normalize(), origin);
        }

        internal static Plane CreatePlane(XYZ basisX, XYZ basisY, XYZ origin)
        {
            return Plane.CreateByOriginAndBasis(origin, basisX, basisY);
        }

        /// <summary>
        /// Normalises the three axes, builds a matrix from them and converts the transpose of that
        /// matrix to a quaternion. Only the lengths are fixed, not the angles, so the axes must
        /// already be mutually perpendicular for the matrix to be a rotation.
        /// </summary>
        public static SelviZa.LinearAlgebra.Quaternion CalculatePose(
            SelviZa.LinearAlgebra.Vector3D x,
            SelviZa.LinearAlgebra.Vector3D y,
            SelviZa.LinearAlgebra.Vector3D z)
        {
            x = x.UnitVector();
            y = y.UnitVector();
            z = z.UnitVector();

            var Rmatrix = new SelviZa.LinearAlgebra.Matrix3x3(x, y, z);

            return new SelviZa.LinearAlgebra.Quaternion(Rmatrix.Transpose());
        }

        #endregion

        #region create solids
        /// <summary>
        /// Revolves a half disc about the vertical axis through centre. The arc runs from bottom to
        /// top through the +X side, and the closing line runs back down the axis. For centre
        /// (0,0,0) and radius 1, the arc goes from (0,0,-1) to (0,0,1) through (1,0,0).
        /// </summary>
        public static Solid CreateSphereAt(XYZ centre, double radius)
        {
            var frame = new Frame(centre, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
            var arc = Arc.Create(centre - radius * XYZ.BasisZ, centre + radius * XYZ.BasisZ, centre + radius * XYZ.BasisX);
            Line closingLine = Line.CreateBound(arc.GetEndPoint(1), arc.GetEndPoint(0));
            var curveLoop = new CurveLoop();
            curveLoop.Append(arc);
            curveLoop.Append(closingLine);
            var profile = new List<CurveLoop>(1)
            {
                curveLoop,
            };
            return GeometryCreationUtilities.CreateRevolvedGeometry(frame, profile, 0, 2 * Math.PI);
        }

        /// <summary>
        /// Returns the last Solid among the top-level objects and sets countSolid to how many
        /// solids there were. Solids nested inside GeometryInstance objects are not visited. A null
        /// geomElement yields null and 0.
        /// </summary>
        public static Solid FindSolidObject(GeometryElement geomElement, out int countSolid)
        {
            Solid retVal = null;
            countSolid = 0;
            foreach (var geomObj in GeometryVisitor.GetGeometryEnumerable(geomElement))
            {
                if (geomObj is Solid)
                {
                    retVal = geomObj as Solid;
                    countSolid++;
                }
            }
            return retVal;
        }
        #endregion
    }
}
